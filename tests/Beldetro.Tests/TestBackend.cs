using System.Net;
using System.Net.Sockets;
using Beldetro.Backend;

namespace Beldetro.Tests;

/// <summary>The backend stand-in on a free loopback port, with the app's setting pointing at it.</summary>
sealed class TestBackend : IDisposable
{
    public readonly StringWriter Log = new();
    readonly Server server;

    public TestBackend()
    {
        // Port 0 lets the system pick a free port, which is read back and released so the server
        // can bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        server = new Server(port, Log);
        // A background thread does not keep the test process alive.
        new Thread(server.Run) { IsBackground = true }.Start();
        Environment.SetEnvironmentVariable("BELDETRO_API_URL", $"http://127.0.0.1:{port}/");
    }

    /// <summary>
    /// Each line is one request; RemoveEmptyEntries drops the empty piece after the last newline.
    /// </summary>
    public string[] Requests => Log.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("BELDETRO_API_URL", null);
        server.Dispose();
    }
}
