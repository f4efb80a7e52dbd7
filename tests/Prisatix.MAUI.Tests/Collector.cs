/*
 * Parses each request body as JSON into Beacons before closing the response. The constructor
 * starts the receive loop without awaiting it, and Dispose closes the listener.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;

// Receives beacons on 127.0.0.1 as the collector would, answering 200.
sealed class Collector : IDisposable
{
    readonly HttpListener listener = new();
    public readonly List<JsonNode> Beacons = new();
    public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";

    public Collector()
    {
        listener.Prefixes.Add(Url);
        listener.Start();
        _ = Serve();
    }

    async Task Serve()
    {
        while (true)
        {
            var context = await listener.GetContextAsync();
            Beacons.Add(JsonNode.Parse(context.Request.InputStream)!);
            context.Response.Close();
        }
    }

    public static int FreePort()
    {
        // Port 0 lets the system pick a free port, which is released at once, so it is only likely
        // to stay free.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public void Dispose() => listener.Close();
}
