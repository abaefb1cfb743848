// Stand-in of a Pomelo server (gate or connector): TCP, each package a type byte and a 3-byte
// big-endian length, then the body, as the project's PackageProtocol frames it. A data package holds
// this stand-in's own message format, shared with stubs/Pomelo: UTF-8 JSON {"id", "type", "route",
// "body"}; type 0 is a request, 2 its response, 3 a push.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public class Session
    {
        readonly Socket mSocket;
        public string Name;

        public Session(Socket socket) { mSocket = socket; }

        internal void Send(int type, byte[] body)
        {
            byte[] package = new byte[4 + body.Length];
            package[0] = (byte)type;
            package[1] = (byte)((body.Length >> 16) & 0xFF);
            package[2] = (byte)((body.Length >> 8) & 0xFF);
            package[3] = (byte)(body.Length & 0xFF);
            Array.Copy(body, 0, package, 4, body.Length);
            try
            {
                lock (mSocket)
                    mSocket.Send(package);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
        }

        internal void Message(int type, long id, string route, JsonNode body)
        {
            JsonObject envelope = new JsonObject { ["id"] = id, ["type"] = type, ["route"] = route, ["body"] = body };
            Send(4, Encoding.UTF8.GetBytes(envelope.ToJsonString()));
        }

        /// <summary>A push of that route.</summary>
        public void Push(string route, JsonNode body) => Message(3, 0, route, body);

        internal void Close()
        {
            try
            {
                mSocket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            mSocket.Close();
        }
    }

    public class PomeloServer : IDisposable
    {
        readonly string mName;
        readonly TcpListener mListener;
        readonly Func<Session, string, JsonObject, JsonNode> mHandler;
        readonly List<Session> mSessions = new List<Session>();

        /// <summary>The handler answers a request (route, body) of a session; null answers nothing.</summary>
        public PomeloServer(string name, IPAddress address, int port, Func<Session, string, JsonObject, JsonNode> handler)
        {
            mName = name;
            mHandler = handler;
            mListener = new TcpListener(address, port);
            mListener.Start();
            new Thread(Accept) { IsBackground = true, Name = name }.Start();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    Socket socket = mListener.AcceptSocket();
                    Session session = new Session(socket);
                    lock (mSessions)
                        mSessions.Add(session);
                    new Thread(() => Serve(socket, session)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
        }

        static byte[] Read(Socket socket, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int got = socket.Receive(buffer, read, count - read, SocketFlags.None);
                if (0 == got)
                    throw new EndOfStreamException();
                read += got;
            }
            return buffer;
        }

        void Serve(Socket socket, Session session)
        {
            try
            {
                while (true)
                {
                    byte[] head = Read(socket, 4);
                    byte[] body = Read(socket, (head[1] << 16) | (head[2] << 8) | head[3]);
                    // Only handshake (1) and data (4) packages get a reply. Every other type,
                    // heartbeat (3) included, is read and dropped, whereas a Pomelo server answers
                    // a client heartbeat with a heartbeat of its own.
                    switch (head[0])
                    {
                        case 1:
                            Console.WriteLine(mName + ": handshake");
                            JsonObject shake = new JsonObject { ["code"] = 200, ["sys"] = new JsonObject { ["heartbeat"] = 300 } };
                            session.Send(1, Encoding.UTF8.GetBytes(shake.ToJsonString()));
                            break;
                        case 4:
                            JsonObject envelope = JsonNode.Parse(Encoding.UTF8.GetString(body)).AsObject();
                            string route = (string)envelope["route"];
                            long id = (long)envelope["id"];
                            Console.WriteLine(mName + ": " + route + " " + envelope["body"]?.ToJsonString());
                            JsonNode answer = mHandler(session, route, envelope["body"] as JsonObject ?? new JsonObject());
                            if (0 == (int)envelope["type"] && null != answer)
                                session.Message(2, id, route, answer);
                            break;
                    }
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is EndOfStreamException)
            {
            }
            finally
            {
                lock (mSessions)
                    mSessions.Remove(session);
                socket.Close();
            }
        }

        /// <summary>Stops listening and closes every connection.</summary>
        public void Dispose()
        {
            mListener.Stop();
            lock (mSessions)
            {
                foreach (Session session in mSessions)
                    session.Close();
            }
        }
    }
}
