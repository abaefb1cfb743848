/*
 * Runs a test login in stages and replaces mClient between them. It resolves the gate host by DNS,
 * connects to the first address on port 4001, and asks the gate for a connector. It then closes
 * the gate connection, connects to the first server the gate listed, and logs in there. Each
 * network callback hands its work to Loom.QueueOnMainThread. While enabled, it forwards client_on
 * and client_request messages from ServiceMessage to whichever client is current.
 */
using UnityEngine;
using System;
using System.Net;
using Pomelo.DotNetClient;
using SimpleJson;

public class ClientPomeloDonet : MonoBehaviour
{
    PomeloClient mClient;
    string mUsername;

    void Start ()
    {
        // Random.Next(1, 100) excludes its upper bound, so names run from root_1 to root_99.
        mUsername = string.Format ("root_{0}", new System.Random ().Next (1, 100));
        IPAddress [] ips = Dns.GetHostAddresses ("game-server.example");
        // With no address, mClient stays null, and the forwarding handlers below then do nothing.
        if (0 >= ips.Length) {
            Debug.LogError ("can not get ip from dns: game-server.example");
            return;
        }
        Debug.Log ("ip:" + ips [0]);
        mClient = new PomeloClient (ips [0].ToString (), 4001);
        mClient.connect (OnGate);
    }

    void OnEnable ()
    {
        ServiceMessage.GetInstance ().AddListener<string, System.Action<Message>> ("client_on", OnClientOn);
        ServiceMessage.GetInstance ().AddListener<string, JsonObject, System.Action<Message>> ("client_request"
                                                                                                , OnClientRequest);
    }

    void OnDisable ()
    {
        ServiceMessage.GetInstance ().RemoveListener<string, System.Action<Message>> ("client_on", OnClientOn);
        ServiceMessage.GetInstance ().RemoveListener<string, JsonObject, System.Action<Message>> ("client_request"
                                                                                                   , OnClientRequest);
    }

    void OnGate (JsonObject res)
    {
        Loom.QueueOnMainThread (() => {
            Debug.Log ("connect gate:" + res);

            mClient.request ("gate.gateHandler.queryConnector", res, OnQueryConnector);
        });
    }


    void OnQueryConnector (Message res)
    {
        Loom.QueueOnMainThread (() => {
            Debug.Log ("type:" + res.type + "; route:" + res.route + "; data:" + res.data);

            // The gate connection is closed before mClient is overwritten with the connector
            // client.
            mClient.disconnect ();

            // Only the first entry of the server array is used. The port is parsed from its string
            // form, so either a numeric or a string port value is accepted.
            JsonArray servers = res.data ["server"] as JsonArray;
            JsonObject server = servers [0] as JsonObject;
            string host = server ["host"] as string;
            int port = int.Parse (server ["port"].ToString ());
            mClient = new PomeloClient (host, port);
            // Disconnect and exception handlers are attached only to the connector client, never
            // to the gate client.
            mClient.OnDisconnect += OnDisconnect;
            mClient.OnException += OnException;
            mClient.connect (OnConnector);
        });
    }

    void OnConnector (JsonObject res)
    {
        Loom.QueueOnMainThread (() => {
            Debug.Log ("connect connector:" + res);

            JsonObject parameters = new JsonObject ();
            parameters.Add ("name", mUsername);
            parameters.Add ("password", "123");

            mClient.request ("connector.connectorHandler.login", parameters, OnLogin);
        });
    }

    void OnLogin (Message msg)
    {
        Loom.QueueOnMainThread (() => {
            Debug.Log ("login type:" + msg.type + "; route:" + msg.route + "; data:" + msg.data);
        });
    }

    void OnClientOn (string name, System.Action<Message> action)
    {
        // Subscriptions and requests that arrive before any client exists are dropped rather than
        // kept for later.
        if (null != mClient) {
            mClient.on (name, action);
        }
    }

    void OnClientRequest (string route, JsonObject json, System.Action<Message> action)
    {
        if (null != mClient) {
            mClient.request (route, json, action);
        }
    }


    void OnConnect ()
    {
        Debug.Log ("OnConnect");
    }

    void OnDisconnect ()
    {
        Debug.Log ("OnDisconnect, reconnect server");
        // Reconnecting reuses OnConnector, so each successful reconnect sends the login request
        // again.
        mClient.connect (OnConnector);
    }

    void OnException (string error)
    {
        Debug.LogError ("net error:" + error);
    }
}
