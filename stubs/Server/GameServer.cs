// Stand-in for the game's HTTP server and TCP server: not that server. Rooms live in memory.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
    public class GameServer
    {
        private static readonly string[] Keys = { "pos", "fixhole", "fixbear", "succ" };

        private class Room
        {
            public string CreatorRole;
            public readonly Dictionary<string, List<string>> CreateInbox = new Dictionary<string, List<string>>();
            public readonly Dictionary<string, List<string>> FollowInbox = new Dictionary<string, List<string>>();
        }

        private readonly int httpPort;
        private readonly int tcpPort;
        private readonly object gate = new object();
        private readonly Dictionary<int, Room> rooms = new Dictionary<int, Room>();
        private int nextRoom = 1;
        private HttpListener http;
        private TcpListener tcp;

        public GameServer(int httpPort = 10015, int tcpPort = 10016)
        {
            this.httpPort = httpPort;
            this.tcpPort = tcpPort;
        }

        public void Start()
        {
            http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            http.Start();
            tcp = new TcpListener(IPAddress.Loopback, tcpPort);
            tcp.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            tcp.Start();
            new Thread(HttpLoop) { IsBackground = true }.Start();
            new Thread(TcpLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            try { http?.Close(); } catch (Exception) { }
            try { tcp?.Stop(); } catch (Exception) { }
        }

        private void HttpLoop()
        {
            HttpListener listener = http;
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                JsonObject reply = null;
                var query = context.Request.QueryString;
                if (context.Request.HttpMethod == "GET")
                {
                    switch (context.Request.Url.AbsolutePath)
                    {
                        case "/ready": reply = Ready(query["role"]); break;
                        case "/follow": reply = Follow(query["matchId"]); break;
                        case "/heartbeat": reply = Heartbeat(query["matchId"], query["who"], query); break;
                    }
                }
                byte[] body = Encoding.UTF8.GetBytes(reply == null ? "{\"code\":1,\"msg\":\"not found\"}" : reply.ToJsonString());
                context.Response.StatusCode = reply == null ? 404 : 200;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                try { context.Response.Abort(); } catch (Exception) { }
            }
        }

        private JsonObject Ready(string role)
        {
            string creatorRole = role == "night" ? "night" : "day";
            lock (gate)
            {
                int id = nextRoom++;
                rooms[id] = new Room { CreatorRole = creatorRole };
                return new JsonObject { ["code"] = 0, ["data"] = new JsonObject { ["role"] = creatorRole, ["room"] = id } };
            }
        }

        private JsonObject Follow(string matchId)
        {
            lock (gate)
            {
                if (!int.TryParse(matchId, out int id) || !rooms.TryGetValue(id, out Room room))
                {
                    return new JsonObject { ["code"] = 1, ["msg"] = "no such room" };
                }
                string role = room.CreatorRole == "night" ? "day" : "night";
                return new JsonObject { ["code"] = 0, ["data"] = new JsonObject { ["role"] = role, ["room"] = id } };
            }
        }

        private JsonObject Heartbeat(string matchId, string who, System.Collections.Specialized.NameValueCollection query)
        {
            lock (gate)
            {
                if (!int.TryParse(matchId, out int id) || !rooms.TryGetValue(id, out Room room) || (who != "create" && who != "follow"))
                {
                    return new JsonObject { ["code"] = "1", ["msg"] = "no such room" };
                }
                Dictionary<string, List<string>> self = who == "create" ? room.CreateInbox : room.FollowInbox;
                Dictionary<string, List<string>> partner = who == "create" ? room.FollowInbox : room.CreateInbox;
                var data = new JsonObject();
                foreach (string key in Keys)
                {
                    string value = query[key];
                    if (value != null)
                    {
                        if (!partner.TryGetValue(key, out List<string> queue))
                        {
                            partner[key] = queue = new List<string>();
                        }
                        queue.Add(value);
                    }
                    self.TryGetValue(key, out List<string> mine);
                    data[key] = mine == null || mine.Count == 0 ? null : string.Join("_", mine);
                }
                self.Clear();
                return new JsonObject { ["code"] = "0", ["data"] = data };
            }
        }

        private void TcpLoop()
        {
            TcpListener listener = tcp;
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                Task.Run(() => Echo(client));
            }
        }

        private static void Echo(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte[] buffer = new byte[4096];
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        stream.Write(buffer, 0, read);
                    }
                }
                catch (Exception) { }
            }
        }

        public static void Main(string[] args)
        {
            int httpPort = args.Length > 0 ? int.Parse(args[0]) : 10015;
            int tcpPort = args.Length > 1 ? int.Parse(args[1]) : 10016;
            var server = new GameServer(httpPort, tcpPort);
            server.Start();
            Console.WriteLine("game server stand-in: http://127.0.0.1:" + httpPort + "/ tcp 127.0.0.1:" + tcpPort);
            var done = new ManualResetEventSlim(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => done.Set();
            done.Wait();
            server.Stop();
        }
    }
}
