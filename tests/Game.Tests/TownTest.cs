using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// The town of the example, made anew for each test, with the server stand-in on a free loopback port.
public abstract class TownTest : IDisposable
{
    protected readonly GameServer server;
    protected readonly DataManagerScript data;
    protected readonly CommonManagerScript common;

    protected TownTest()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new GameServer(port, "save.json");
        Environment.SetEnvironmentVariable("WWW_SERVER", "http://127.0.0.1:" + port);
        Town.Build("save.json");
        data = DataManagerScript.Instance;
        common = CommonManagerScript.Instance;
    }

    public void Dispose()
    {
        server.Dispose();
    }

    /// Does what the host does after a command: runs frames until nothing waits.
    protected static void Settle()
    {
        EngineHost.RunUntilIdle(600);
    }

    protected static void Open(string menuName)
    {
        GameObject.Find("Player").GetComponent<TownPlayer>().OpenMenu(menuName);
        Settle();
    }

    protected static void Tap(string label)
    {
        Assert.True(Town.Tap(label), "no active button reads " + label);
        Settle();
    }
}
