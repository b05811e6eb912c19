/*
 * Tests NetworkManager's TCP framing, signing and dispatch. A frame is "{", the base64 of the JSON
 * message, the MD5 hex of that base64 text followed by the private secret key, then "}". Frame
 * builds one the same way, so a bare TcpListener can play the server. Replies go to the handler
 * registered for their "mid", and private fields are read by reflection. Each test calls Init
 * first, then registers handlers, then sends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

// NetworkManager: signed {base64 + md5} frames over TCP, replies dispatched by "mid".
public class NetworkManagerTests
{
    /// <summary>
    /// Pumps frames 0.05 s at a time, at most 60 times: 3 frames each, with a 16 ms sleep per
    /// frame, so about 2.9 s of real time. It returns quietly on timeout, and the asserts that
    /// follow report the failure.
    /// </summary>
    static void WaitFor(Func<bool> done)
    {
        for (int i = 0; i < 60 && !done(); i++) TestWorld.Run(0.05f);
    }

    static object Field(NetworkManager nm, string name) => typeof(NetworkManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(nm);

    static string Frame(NetworkManager nm, string json, bool good = true)
    {
        string key = (string)Field(nm, "_secretKey");
        string b64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
        using (var md5 = MD5.Create())
        {
            // The hash covers the base64 text plus the key, not the raw JSON; when good is false
            // the literal "wrong" replaces the key, so the signature cannot match.
            return "{" + b64 + NetworkManager.GetMd5Hash(md5, b64 + (good ? key : "wrong")) + "}";
        }
    }

    [Fact]
    public void SentMessagesComeBackThroughTheEchoToTheirHandlers()
    {
        using (var world = new TestWorld())
        {
            var nm = NetworkManager.Instance;
            nm.Init(IPAddress.Loopback, 0, IPAddress.Loopback, world.TcpPort);
            var got = new Dictionary<int, List<JObject>>();
            foreach (int id in new[] { MsgID.login, MsgID.heartbeat, MsgID.logout, MsgID.wizard })
            {
                var list = got[id] = new List<JObject>();
                nm.AddMsgHandler(id, s => list.Add(JObject.Parse(s)));
            }
            nm.SendMsg(MsgID.login, "hello");
            nm.SendMsg(MsgID.heartbeat, new JObject { ["x"] = 3 });
            nm.SendMsg(MsgID.logout);
            // SendClientMsg sends the raw JSON, so only its "mid" of 1006 routes the echo; the
            // test passes only if MsgID.wizard is 1006.
            nm.SendClientMsg("{\"mid\":1006,\"name\":\"w\"}");
            // Waiting on the wizard reply, the last one sent, relies on echoes arriving in send
            // order.
            WaitFor(() => got[MsgID.wizard].Count > 0);

            Assert.Equal("hello", (string)Assert.Single(got[MsgID.login])["data"]);
            Assert.Equal(3, (int)Assert.Single(got[MsgID.heartbeat])["data"]["x"]);
            Assert.Equal(MsgID.logout, (int)Assert.Single(got[MsgID.logout])["mid"]);
            Assert.Equal("w", (string)Assert.Single(got[MsgID.wizard])["name"]);

            // With the login handler removed, its echo is dropped; the second logout, sent after
            // it, marks that the login echo has already been processed.
            nm.RemoveMsgHandler(MsgID.login);
            nm.SendMsg(MsgID.login, "again");
            nm.SendMsg(MsgID.logout);
            WaitFor(() => got[MsgID.logout].Count > 1);
            Assert.Equal(2, got[MsgID.logout].Count);
            Assert.Single(got[MsgID.login]);
            Assert.DoesNotContain("invalid sign", world.Printed);
            nm.Close();
        }
    }

    [Fact]
    public void BadSignaturesAreDroppedAndSplitOrJoinedFramesHandledOnceThenCloseEndsTheConnection()
    {
        using (var world = new TestWorld())
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var nm = NetworkManager.Instance;
                nm.Init(IPAddress.Loopback, 0, IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                // Poll with 3,000,000 microseconds waits up to 3 s for Init's connection to be
                // pending.
                Assert.True(listener.Server.Poll(3000000, SelectMode.SelectRead));
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    stream.ReadTimeout = 3000;
                    Action<string> write = s => { byte[] b = Encoding.ASCII.GetBytes(s); stream.Write(b, 0, b.Length); };
                    var got = new List<string>();
                    nm.AddMsgHandler(MsgID.login, s => got.Add((string)JObject.Parse(s)["data"]));

                    // A badly signed frame, then the first 20 characters of a good one: the bad
                    // frame is logged and dropped, and the partial one must not be dispatched
                    // while its rest is missing.
                    write(Frame(nm, "{\"mid\":1001,\"data\":\"bad\"}", good: false));
                    string split = Frame(nm, "{\"mid\":1001,\"data\":\"split\"}");
                    write(split.Substring(0, 20));
                    WaitFor(() => world.Printed.Contains("invalid sign"));
                    Assert.Contains("[error] drop message with invalid sign", world.Printed);
                    TestWorld.Run(0.2f);
                    Assert.Empty(got);

                    write(split.Substring(20));
                    WaitFor(() => got.Count > 0);
                    // Two whole frames in one write must both be dispatched, in order.
                    write(Frame(nm, "{\"mid\":1001,\"data\":\"one\"}") + Frame(nm, "{\"mid\":1001,\"data\":\"two\"}"));
                    WaitFor(() => got.Count > 2);
                    TestWorld.Run(0.2f);
                    Assert.Equal(new[] { "split", "one", "two" }, got);
                    // Splitting on "invalid sign" gives two pieces, so the error was printed
                    // exactly once; neither the split frame nor the joined pair counted as a bad
                    // signature.
                    Assert.Equal(2, world.Printed.Split("invalid sign").Length);

                    // Close ends the connection: FIN, or RST as .NET closes a socket with a receive pending.
                    nm.Close();
                    try { Assert.Equal(0, stream.Read(new byte[16], 0, 16)); }
                    catch (IOException e) when ((e.InnerException as SocketException)?.SocketErrorCode == SocketError.ConnectionReset) { }
                }
            }
            finally
            {
                listener.Stop();
            }
        }
    }

    [Fact]
    public void AFailedConnectIsLoggedAndStartsNoReceive()
    {
        using (var world = new TestWorld())
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The port is taken and the listener stopped, so nothing listens there and the connect
            // is refused.
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            NetworkManager.Instance.Init(IPAddress.Loopback, 0, IPAddress.Loopback, closedPort);
            WaitFor(() => world.Printed.Contains("connect failed"));
            Assert.Contains("[error] connect failed: ConnectionRefused", world.Printed);
            Assert.DoesNotContain("processReceive", world.Printed);
        }
    }

    [Fact]
    public void WhenTheServerDropsTheConnectionItIsClosedAndLaterMessagesWait()
    {
        using (var world = new TestWorld())
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var nm = NetworkManager.Instance;
                nm.Init(IPAddress.Loopback, 0, IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                Assert.True(listener.Server.Poll(3000000, SelectMode.SelectRead));
                // The server accepts and closes at once; NetworkManager then logs a processReceive
                // error and clears _connected.
                listener.AcceptTcpClient().Close();
                WaitFor(() => world.Printed.Contains("processReceive error") && !(bool)Field(nm, "_connected"));
                // A send while disconnected stays queued: exactly one entry in _sendData, and
                // _connected is still false 0.2 s later.
                nm.SendMsg(MsgID.login, "later");
                TestWorld.Run(0.2f);
                Assert.False((bool)Field(nm, "_connected"));
                Assert.Single((Queue<byte[]>)Field(nm, "_sendData"));
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
