/*
 * Measures one web request from StartWebRequestTiming to a Stop call, then builds a "webRequest"
 * event and hands it to the record callback, which is the agent's queue or an action's list.
 * Status and reason phrase are added only by the overloads that take them, and so are the sizes.
 */
using System.Diagnostics;
using System.Text.Json.Nodes;

namespace Prisatix.MAUI;

public class WebRequestTiming : IWebRequestTiming
{
    readonly Action<JsonObject> record;
    readonly string tag;
    readonly string url;
    Stopwatch? clock;

    internal WebRequestTiming(Action<JsonObject> record, string tag, string url)
    {
        this.record = record;
        this.tag = tag;
        this.url = url;
    }

    public void StartWebRequestTiming() => clock = Stopwatch.StartNew();
    /// <summary>
    /// Uses the URL given at construction; the other overloads use the URL passed in.
    /// </summary>
    public void StopWebRequestTiming() => Stop(url, null, null, null, null);
    public void StopWebRequestTiming(string url, int statusCode, string respPhrase) => Stop(url, statusCode, respPhrase, null, null);
    public void StopWebRequestTiming(string url, int statusCode, string respPhrase, long requestSize, long responseSize) =>
        Stop(url, statusCode, respPhrase, requestSize, responseSize);

    void Stop(string url, int? statusCode, string? respPhrase, long? requestSize, long? responseSize)
    {
        // A stop before any start records nothing. After one start, each stop records its own
        // event, timed from that same start.
        if (clock == null) return;
        var e = new JsonObject { ["type"] = "webRequest", ["tag"] = tag, ["url"] = url, ["durationMs"] = clock.ElapsedMilliseconds };
        if (statusCode != null)
        {
            e["statusCode"] = statusCode;
            e["reasonPhrase"] = respPhrase;
        }
        if (requestSize != null)
        {
            e["requestSize"] = requestSize;
            e["responseSize"] = responseSize;
        }
        record(e);
    }
}
