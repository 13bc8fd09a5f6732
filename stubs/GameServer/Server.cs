// Stands in for the game's server: the HTTP side, a small loopback listener that hands each POST's form field "data" to the game state.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Listens on 127.0.0.1. A POST's urlencoded form field "data" is the call (JSON); the answer is
    /// JSON with "error" (0 when it went well). Any GET answers 200 with an empty body.
    /// One request per connection; the answer closes it.
    /// </summary>
    public sealed class Server
    {
        private readonly Game _game;
        private TcpListener _listener;
        private Thread _acceptThread;
        private volatile bool _running;

        /// <summary>Quests from quests.json next to this assembly; players, sessions and the rest kept in the given JSON file.</summary>
        public Server(string stateFile)
        {
            _game = new Game(Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "quests.json"), stateFile);
        }

        /// <summary>The bound port, once started.</summary>
        public int Port { get; private set; }

        public string Url
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        /// <summary>The lowest client version served (GetVersion's "version"); env SNIPER_SERVER_VERSION, default "1.0".</summary>
        public string Version
        {
            get { return _game.Version; }
            set { _game.Version = value; }
        }

        /// <summary>Length of a rating period; env SNIPER_RATING_PERIOD_SECONDS, default 7 days.</summary>
        public long RatingPeriodSeconds
        {
            get { return _game.RatingPeriodSeconds; }
            set { _game.RatingPeriodSeconds = value; }
        }

        /// <summary>When set, one line per call is written to it.</summary>
        public TextWriter Log
        {
            get { return _game.Log; }
            set { _game.Log = value; }
        }

        /// <summary>Starts listening; port 0 takes a free one. Returns the bound port.</summary>
        public int Start(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _running = true;
            _acceptThread = new Thread(AcceptLoop);
            _acceptThread.IsBackground = true;
            _acceptThread.Name = "GameServer";
            _acceptThread.Start();
            return Port;
        }

        public void Stop()
        {
            _running = false;
            if (_listener != null)
            {
                _listener.Stop();
            }
            if (_acceptThread != null && _acceptThread != Thread.CurrentThread)
            {
                _acceptThread.Join();
            }
            _game.CloseStateFile();
        }

        private void AcceptLoop()
        {
            while (_running)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    string method;
                    byte[] body;
                    if (!ReadRequest(stream, out method, out body))
                    {
                        return;
                    }

                    if (method == "POST")
                    {
                        string data = FormField(Encoding.UTF8.GetString(body), "data");
                        string answer = data == null ? Game.ErrorAnswer(Game.InternalServerError) : _game.Handle(data);
                        WriteResponse(stream, "200 OK", answer);
                    }
                    else if (method == "GET" || method == "HEAD")
                    {
                        WriteResponse(stream, "200 OK", string.Empty);
                    }
                    else
                    {
                        WriteResponse(stream, "405 Method Not Allowed", string.Empty);
                    }
                }
                catch (IOException)
                {
                }
                catch (SocketException)
                {
                }
            }
        }

        /// <summary>Reads the request line, the headers and a body of Content-Length bytes.</summary>
        private static bool ReadRequest(Stream stream, out string method, out byte[] body)
        {
            method = null;
            body = new byte[0];

            MemoryStream head = new MemoryStream();
            byte[] buffer = new byte[4096];
            int headerEnd = -1;
            while (headerEnd < 0)
            {
                int read = stream.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                {
                    return false;
                }
                head.Write(buffer, 0, read);
                headerEnd = IndexOfHeaderEnd(head.GetBuffer(), (int)head.Length);
            }

            byte[] received = head.ToArray();
            string[] lines = Encoding.ASCII.GetString(received, 0, headerEnd).Split(new[] { "\r\n" }, StringSplitOptions.None);
            string[] requestLine = lines[0].Split(' ');
            method = requestLine[0].ToUpperInvariant();

            int contentLength = 0;
            for (int i = 1; i < lines.Length; i++)
            {
                int colon = lines[i].IndexOf(':');
                if (colon <= 0)
                {
                    continue;
                }
                string name = lines[i].Substring(0, colon).Trim();
                string value = lines[i].Substring(colon + 1).Trim();
                if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                {
                    contentLength = int.Parse(value);
                }
            }

            body = new byte[contentLength];
            int already = Math.Min(received.Length - (headerEnd + 4), contentLength);
            Array.Copy(received, headerEnd + 4, body, 0, already);
            int offset = already;
            while (offset < contentLength)
            {
                int read = stream.Read(body, offset, contentLength - offset);
                if (read <= 0)
                {
                    return false;
                }
                offset += read;
            }
            return true;
        }

        private static int IndexOfHeaderEnd(byte[] bytes, int length)
        {
            for (int i = 0; i + 3 < length; i++)
            {
                if (bytes[i] == '\r' && bytes[i + 1] == '\n' && bytes[i + 2] == '\r' && bytes[i + 3] == '\n')
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>The value of one field of an application/x-www-form-urlencoded body, or null.</summary>
        private static string FormField(string body, string field)
        {
            foreach (string pair in body.Split('&'))
            {
                int equals = pair.IndexOf('=');
                string name = WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals));
                if (name == field)
                {
                    return equals < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(equals + 1));
                }
            }
            return null;
        }

        private static void WriteResponse(Stream stream, string status, string body)
        {
            byte[] content = Encoding.UTF8.GetBytes(body);
            string head = "HTTP/1.1 " + status + "\r\n"
                + "Content-Type: application/json; charset=utf-8\r\n"
                + "Content-Length: " + content.Length + "\r\n"
                + "Connection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(content, 0, content.Length);
            stream.Flush();
        }
    }
}
