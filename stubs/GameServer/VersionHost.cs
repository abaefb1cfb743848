// Stand-in of the game's version host: serves the files of a folder (stubs/www) over plain HTTP GET.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class VersionHost : IDisposable
    {
        readonly string mRoot;
        readonly TcpListener mListener;

        public VersionHost(string root, IPAddress address, int port)
        {
            mRoot = Path.GetFullPath(root);
            mListener = new TcpListener(address, port);
            mListener.Start();
            new Thread(Accept) { IsBackground = true, Name = "version host" }.Start();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = mListener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
            }
            catch (Exception e) when (e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string request = reader.ReadLine() ?? string.Empty;
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    string[] parts = request.Split(' ');
                    string path = 3 == parts.Length ? Uri.UnescapeDataString(parts[1].Split('?')[0]) : "/";
                    string file = Path.GetFullPath(Path.Combine(mRoot, path.TrimStart('/')));
                    byte[] body;
                    string status;
                    if ("GET" == parts[0] && file.StartsWith(mRoot + Path.DirectorySeparatorChar) && File.Exists(file))
                    {
                        body = File.ReadAllBytes(file);
                        status = "200 OK";
                    }
                    else
                    {
                        body = Encoding.ASCII.GetBytes("not found");
                        status = "404 Not Found";
                    }
                    Console.WriteLine("http: " + request + " -> " + status);
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nContent-Type: application/octet-stream\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                }
                catch (IOException)
                {
                }
            }
        }

        public void Dispose() => mListener.Stop();
    }
}
