/*
 * Wraps an inner HTTP handler so that each request gets a fresh GUID tag header. The request is
 * timed from before the send until the response arrives. The result goes straight into the agent's
 * queue rather than into any action.
 */
using Prisatix.MAUI.Abstraction.Core;

namespace Prisatix.MAUI;

public class AgentHttpMessageHandler : DelegatingHandler
{
    readonly IPrisatix agent;
    readonly HttpClientOptions options;

    public AgentHttpMessageHandler(IPrisatix agent, HttpMessageHandler? innerHandler, HttpClientOptions? options) : base(innerHandler ?? new HttpClientHandler())
    {
        this.agent = agent;
        this.options = options ?? new HttpClientOptions();
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var tag = Guid.NewGuid().ToString();
        var url = request.RequestUri?.ToString() ?? "";
        request.Headers.Add(agent.GetRequestTagHeader(), tag);
        var timing = agent.GetWebRequestTiming(tag, url);
        timing.StartWebRequestTiming();
        // If the inner send throws, the timing is never stopped and no event is recorded.
        var response = await base.SendAsync(request, cancellationToken);
        var headers = request.Headers.Concat(options.requestHeaders.Select(h => KeyValuePair.Create(h.Key, h.Value.AsEnumerable())));
        // Each header counts as the characters of "Name: v1, v2\r\n", so "Accept: a, b\r\n" counts
        // 14. The options' extra headers are counted alongside the request's own headers, which by
        // now include the tag.
        var requestSize = (request.Content?.Headers.ContentLength ?? 0) + headers.Sum(h => (h.Key + ": " + string.Join(", ", h.Value) + "\r\n").Length);
        timing.StopWebRequestTiming(url, (int)response.StatusCode, response.ReasonPhrase ?? "", requestSize, response.Content.Headers.ContentLength ?? 0);
        return response;
    }
}
