/*
 * Collects monitoring events into one in-memory queue and posts them to the configured URL as a
 * JSON beacon. Start must run first; before it and after Shutdown nothing is captured, and the
 * action and timing factories hand out null objects. Every event passes through Record, which
 * drops it unless the current privacy level allows it. This holds whether the event is reported
 * directly, by a root action when it is left, or by a web request timing. FlushEvents sends the
 * queue with the application id and the visit number, which EndVisit advances.
 */
using Prisatix.MAUI.Abstraction.Core;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Prisatix.MAUI;

public class Agent : IPrisatix
{
    readonly Logger logger = new ConsoleLogger();
    /// <summary>
    /// Every read and write of the queue happens under a lock on the list itself, so callers on any
    /// thread can record.
    /// </summary>
    readonly List<JsonObject> queue = new();
    Configuration? configuration;
    HttpClient? client;
    UserPrivacyOptions privacy = new(DataCollectionLevel.Off, false);
    bool started;
    int visit = 1;

    internal bool Capturing => started && privacy.DataCollectionLevel != DataCollectionLevel.Off;

    /// <summary>
    /// Events marked as user data are kept only at UserBehavior. At Performance, a value or a user
    /// identity is dropped, while errors and actions still pass.
    /// </summary>
    internal bool Records(bool userData) => Capturing && (!userData || privacy.DataCollectionLevel == DataCollectionLevel.UserBehavior);

    internal void Record(JsonObject e, bool userData = false)
    {
        if (Records(userData)) lock (queue) queue.Add(e);
    }

    public void Start(Configuration configuration)
    {
        this.configuration = configuration;
        logger.SetLogLevel(configuration.DebugLogging ? LogLevel.Debug : LogLevel.Info);
        // Without opt-in the agent collects everything and treats crashes as opted in; with opt-in
        // nothing is collected until ApplyUserPrivacyOptions is called. A second Start resets
        // privacy this way but keeps the queue and the visit count.
        privacy = configuration.UserOptIn ? new(DataCollectionLevel.Off, false) : new(DataCollectionLevel.UserBehavior, true);
        var handler = new HttpClientHandler();
        if (!configuration.CertificateValidation) handler.ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
        client = new HttpClient(handler);
        started = true;
        logger.Release("Started: " + configuration);
    }

    public IRootAction EnterAction(string actionName) => Capturing ? new RootAction(this, actionName) : new NullRootAction();

    [Obsolete("SetupHttpClient is deprecated, please use GetHttpMessageHandler instead and set the handler manually in your HttpClient.")]
    public void SetupHttpClient(HttpClient httpClient) => httpClient.DefaultRequestHeaders.Add(GetRequestTagHeader(), Guid.NewGuid().ToString());

    public DelegatingHandler GetHttpMessageHandler(HttpMessageHandler? innerHandler, HttpClientOptions? options) => new AgentHttpMessageHandler(this, innerHandler, options);

    public void EndVisit()
    {
        // Events go out under the old visit number before it is raised. If the send fails they
        // stay queued and later go out under the new number.
        FlushEvents();
        visit++;
    }

    public void Shutdown()
    {
        // The flush comes first because Record refuses new events once started is false;
        // FlushEvents itself does not check started.
        FlushEvents();
        started = false;
    }

    /// <summary>
    /// The callback decides where the finished timing lands. Capture state is checked here, and
    /// again through Record or Add when the timing stops.
    /// </summary>
    internal IWebRequestTiming Timing(Action<JsonObject> record, string requestTag, string url) =>
        Capturing ? new WebRequestTiming(record, requestTag, url) : new NullWebRequestTiming();

    public IWebRequestTiming GetWebRequestTiming(string requestTag, string url) => Timing(e => Record(e), requestTag, url);

    public string GetRequestTagHeader() => "x-prisatix";

    public void IdentifyUser(string user) => Record(new JsonObject { ["type"] = "user", ["name"] = user }, true);

    public void SetGPSLocation(double latitude, double longitude) =>
        Record(new JsonObject { ["type"] = "location", ["latitude"] = latitude, ["longitude"] = longitude }, true);

    public void FlushEvents()
    {
        JsonObject[] events;
        lock (queue) events = queue.ToArray();
        if (events.Length == 0 || configuration == null || client == null) return;
        try
        {
            var beacon = JsonSerializer.Serialize(new { applicationId = configuration.ApplicationId, visit, events });
            using var response = client.Send(new HttpRequestMessage(HttpMethod.Post, configuration.BeaconUrl)
            {
                Content = new StringContent(beacon, Encoding.UTF8, "application/json")
            });
            response.EnsureSuccessStatusCode();
            // Removes only as many events as were sent. Events recorded while the request ran stay
            // queued, because Record only appends after them.
            lock (queue) queue.RemoveRange(0, events.Length);
            logger.Debug("Sent " + events.Length + " events");
        }
        catch (Exception exception)
        {
            // On any failure the queue is left as it was, so the next flush resends the same
            // events first.
            logger.Release("Sending events failed: " + exception.Message, LogMessageLevel.Error);
        }
    }

    public UserPrivacyOptions GetUserPrivacyOptions() => new(privacy.DataCollectionLevel, privacy.CrashReportingOptedIn);

    public void ApplyUserPrivacyOptions(UserPrivacyOptions userPrivacyOptions) =>
        privacy = new(userPrivacyOptions.DataCollectionLevel, userPrivacyOptions.CrashReportingOptedIn);

    public void ReportCrash(string crashName, string reason, string stacktrace)
    {
        // Needs crash reporting in the configuration and crash opt-in in the privacy options, and
        // Record still requires capturing to be on.
        if (configuration?.CrashReporting == true && privacy.CrashReportingOptedIn)
            Record(new JsonObject { ["type"] = "crash", ["name"] = crashName, ["reason"] = reason, ["stacktrace"] = stacktrace });
    }

    public void ReportCrashWithException(string crashName, Exception exception) => ReportCrash(crashName, exception.Message, exception.StackTrace ?? "");

    public void ReportError(string errorName, Exception exception) =>
        ReportErrorStacktrace(errorName, exception.GetType().Name, exception.Message, exception.StackTrace ?? "");

    public void ReportErrorStacktrace(string errorName, string errorValue, string reason, string stacktrace) =>
        Record(new JsonObject { ["type"] = "error", ["name"] = errorName, ["value"] = errorValue, ["reason"] = reason, ["stacktrace"] = stacktrace });

    public void SendBizEvent(string type, Dictionary<string, object>? attributes = null) =>
        Record(new JsonObject { ["type"] = "bizEvent", ["eventType"] = type, ["attributes"] = JsonSerializer.SerializeToNode(attributes ?? new()) });
}
