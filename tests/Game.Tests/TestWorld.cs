using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine and the game keep static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh world for one test: the engine cleared, the game's static state reset, the server
/// stand-in on free ports that GAME_SERVER_URL points at, and what is printed captured.
/// </summary>
public sealed class TestWorld : IDisposable
{
    private readonly TextWriter _console = Console.Out;
    public readonly StringWriter Output = new StringWriter();
    public readonly Server.GameServer Server;
    public readonly int HttpPort = FreePort();
    public readonly int TcpPort = FreePort();

    public TestWorld()
    {
        Engine.Reset();
        ((IDictionary)typeof(EventCenter).GetField("_listeners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        typeof(DataMapConfig).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        MapManager.MapItems.Clear();
        PlayerManager.Instance.PrePos(new Vector2(17f, 2f));
        PlayerManager.Instance.Hero = null;
        Input.touches = new Touch[0];
        Server = new Server.GameServer(HttpPort, TcpPort);
        Server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + HttpPort);
        Console.SetOut(Output);
    }

    public string Printed => Output.ToString();

    // A request to the server stand-in, as the partner's client would make it.
    public string Get(string pathAndQuery)
    {
        using (var client = new System.Net.Http.HttpClient())
        {
            return client.GetStringAsync("http://127.0.0.1:" + HttpPort + pathAndQuery).GetAwaiter().GetResult();
        }
    }

    // Frames at 60 a second, paced to the clock for the web requests.
    public static void Run(float seconds)
    {
        for (int i = 0; i < Mathf.RoundToInt(seconds * 60); i++)
        {
            Engine.Frame(1 / 60f);
            System.Threading.Thread.Sleep(16);
        }
    }

    // Frames until the condition holds, at most the given seconds (web requests take real time).
    public static void RunUntil(Func<bool> condition, float seconds = 5f)
    {
        for (float waited = 0; waited < seconds && !condition(); waited += 0.05f)
        {
            Run(0.05f);
        }
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        Engine.Reset();
        Server.Stop();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
