// Replacement of the Pomelo .NET client: TCP, framed with the project's own PackageProtocol and
// Package and read through StateObject. The message inside a data package is this replacement's own
// format, shared with stubs/GameServer: UTF-8 JSON {"id", "type", "route", "body"}. Callbacks come on
// the socket's thread.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SimpleJson;

namespace Pomelo.DotNetClient
{
    public class PomeloClient
    {
        readonly string mHost;
        readonly int mPort;
        readonly object mLock = new object();
        readonly Dictionary<uint, Action<Message>> mRequests = new Dictionary<uint, Action<Message>>();
        readonly Dictionary<string, List<Action<Message>>> mPushes = new Dictionary<string, List<Action<Message>>>();
        Socket mSocket;
        Action<JsonObject> mOnConnect;
        uint mNextId;
        volatile bool mClosing;

        /// <summary>The server closed the connection.</summary>
        public event Action OnDisconnect;
        /// <summary>A socket error, with its message.</summary>
        public event Action<string> OnException;

        public PomeloClient(string host, int port)
        {
            mHost = host;
            mPort = port;
        }

        /// <summary>Connects and shakes hands; the callback gets the server's answer.</summary>
        public void connect(Action<JsonObject> callback)
        {
            mOnConnect = callback;
            mClosing = false;
            Thread thread = new Thread(Run) { IsBackground = true, Name = "pomelo " + mHost + ":" + mPort };
            thread.Start();
        }

        public void request(string route, JsonObject msg, Action<Message> action)
        {
            uint id;
            lock (mLock)
            {
                id = ++mNextId;
                if (null != action)
                    mRequests[id] = action;
            }
            Send(MessageType.MSG_REQUEST, id, route, msg);
        }

        /// <summary>Pushes of that route go to the action.</summary>
        public void on(string route, Action<Message> action)
        {
            lock (mLock)
            {
                List<Action<Message>> list;
                if (!mPushes.TryGetValue(route, out list))
                    mPushes[route] = list = new List<Action<Message>>();
                list.Add(action);
            }
        }

        public void disconnect()
        {
            mClosing = true;
            Socket socket = mSocket;
            mSocket = null;
            if (null != socket)
            {
                try
                {
                    socket.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException)
                {
                }
                socket.Close();
            }
        }

        void Send(MessageType type, uint id, string route, JsonObject body)
        {
            JsonObject envelope = new JsonObject { { "id", id }, { "type", (int)type }, { "route", route }, { "body", body ?? new JsonObject() } };
            SendPackage(PackageType.PKG_DATA, Encoding.UTF8.GetBytes(envelope.ToString()));
        }

        void SendPackage(PackageType type, byte[] body)
        {
            Socket socket = mSocket;
            try
            {
                if (null == socket)
                    throw new SocketException((int)SocketError.NotConnected);
                lock (socket)
                    socket.Send(PackageProtocol.encode(type, body));
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                OnException?.Invoke(e.Message);
            }
        }

        void Run()
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Connect(mHost, mPort);
                mSocket = socket;
                JsonObject shake = new JsonObject { { "sys", new JsonObject { { "type", "dotnet" }, { "version", "0.1" } } }, { "user", new JsonObject() } };
                SendPackage(PackageType.PKG_HANDSHAKE, Encoding.UTF8.GetBytes(shake.ToString()));

                List<byte> pending = new List<byte>();
                StateObject state = new StateObject();
                while (true)
                {
                    int read = socket.Receive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None);
                    if (0 == read)
                        break;
                    for (int i = 0; i < read; ++i)
                        pending.Add(state.buffer[i]);
                    while (pending.Count >= PackageProtocol.HEADER_LENGTH)
                    {
                        int length = (pending[1] << 16) | (pending[2] << 8) | pending[3];
                        if (pending.Count < PackageProtocol.HEADER_LENGTH + length)
                            break;
                        byte[] bytes = pending.GetRange(0, PackageProtocol.HEADER_LENGTH + length).ToArray();
                        pending.RemoveRange(0, bytes.Length);
                        if (!Process(PackageProtocol.decode(bytes)))
                            break;
                    }
                }
                if (!mClosing)
                {
                    mSocket = null;
                    OnDisconnect?.Invoke();
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                if (!mClosing)
                {
                    mSocket = null;
                    OnException?.Invoke(e.Message);
                }
            }
        }

        bool Process(Package package)
        {
            switch (package.type)
            {
                case PackageType.PKG_HANDSHAKE:
                    SendPackage(PackageType.PKG_HANDSHAKE_ACK, new byte[0]);
                    mOnConnect?.Invoke(SimpleJson.SimpleJson.DeserializeObject(Encoding.UTF8.GetString(package.body)) as JsonObject);
                    return true;
                case PackageType.PKG_DATA:
                    Dispatch(SimpleJson.SimpleJson.DeserializeObject(Encoding.UTF8.GetString(package.body)) as JsonObject);
                    return true;
                case PackageType.PKG_KICK:
                    return false;
                // A heartbeat package is dropped here, and this stub never sends one, unlike the
                // Pomelo .NET client, which keeps a heartbeat with the server at the interval the
                // handshake gives.
                default:
                    return true;
            }
        }

        void Dispatch(JsonObject envelope)
        {
            MessageType type = (MessageType)Convert.ToInt32(envelope["type"]);
            uint id = Convert.ToUInt32(envelope["id"]);
            string route = envelope["route"] as string;
            Message message = new Message(type, id, route, envelope["body"] as JsonObject);
            List<Action<Message>> actions = new List<Action<Message>>();
            lock (mLock)
            {
                Action<Message> action;
                if (MessageType.MSG_RESPONSE == type && mRequests.TryGetValue(id, out action))
                {
                    mRequests.Remove(id);
                    actions.Add(action);
                }
                List<Action<Message>> list;
                if (MessageType.MSG_PUSH == type && null != route && mPushes.TryGetValue(route, out list))
                    actions.AddRange(list);
            }
            foreach (Action<Message> action in actions)
                action(message);
        }
    }
}
