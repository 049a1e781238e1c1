// Stand-in for the game's servers (song files, hottest lists, soundbanks): a small HTTP/1.1
// responder on 127.0.0.1 that the game reaches through http_proxy. A proxy-style request for
// http://HOST/PATH?QUERY answers the bytes of the file ROOT/HOST/PATH?QUERY (200), else 404.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class Server
    {
        private TcpListener listener;
        private string root;

        /// <summary>Starts serving ROOT on 127.0.0.1:port (0 picks a free port); returns the port.</summary>
        public int Start(string root, int port)
        {
            this.root = Path.GetFullPath(root);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start(listener);
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            listener?.Stop();
            listener = null;
        }

        private void AcceptLoop(object state)
        {
            var tcp = (TcpListener)state;
            try
            {
                while (true)
                {
                    TcpClient client = tcp.AcceptTcpClient();
                    new Thread(Serve) { IsBackground = true }.Start(client);
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(object state)
        {
            using (var client = (TcpClient)state)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    string[] requestLine = ReadHead(stream).Split('\n')[0].Trim().Split(' ');
                    int status = 400;
                    byte[] body = new byte[0];
                    if (requestLine.Length == 3 && Uri.TryCreate(requestLine[1], UriKind.Absolute, out Uri uri))
                    {
                        string path = Path.Combine(root, uri.Host,
                            Uri.UnescapeDataString(uri.AbsolutePath.TrimStart('/') + uri.Query));
                        status = File.Exists(path) ? 200 : 404;
                        if (status == 200)
                        {
                            body = File.ReadAllBytes(path);
                        }
                    }
                    Console.WriteLine("GameServer: " + string.Join(" ", requestLine) + " -> " + status);
                    string head = "HTTP/1.1 " + status + " " + Reason(status) + "\r\n"
                        + "Content-Type: application/octet-stream\r\n"
                        + "Content-Length: " + body.Length + "\r\n"
                        + "Connection: close\r\n\r\n";
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(body, 0, body.Length);
                    stream.Flush();
                }
                catch (IOException) { }
            }
        }

        /// <summary>Reads the request line and headers, up to the blank line that ends them.</summary>
        private static string ReadHead(Stream stream)
        {
            var head = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1)
            {
                head.Append((char)b);
                if (head.Length >= 4 && head.ToString(head.Length - 4, 4) == "\r\n\r\n")
                {
                    break;
                }
            }
            return head.ToString();
        }

        private static string Reason(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 404: return "Not Found";
                default: return "Bad Request";
            }
        }
    }
}
