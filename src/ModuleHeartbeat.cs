/*
 * Sends a heartbeat notification through ServiceMessage every five minutes, addressed to the route
 * set in mRoute.
 */
using SimpleJson;
using zaldelin.evdaza.www;
using UnityEngine;

// 模块心跳
public class ModuleHeartbeat:MonoBehaviour
{
    public string mRoute;

    void Start()
    {
        // Both the delay and the interval are 300 seconds, so nothing is sent when Start runs.
        InvokeRepeating("SendHeartbeat", 60 * 5, 60 * 5);
    }

    void SendHeartbeat()
    {
        JsonObject paramHeat = new JsonObject();
        paramHeat.Add("name", "heartbeat");
        ServiceMessage.GetInstance().Notify<string, JsonObject, System.Action<Pomelo.DotNetClient.Message>>("client_request", mRoute, paramHeat, null);
    }
}
