/*
 * Drives a real Agent against a local Collector and checks the exact JSON events each flush
 * delivers. Each test records actions, timings, errors, user data or privacy changes, then flushes
 * and compares the event text. Console output goes to a StringWriter so that log lines can be
 * asserted.
 */
#pragma warning disable CS0618 // SetupHttpClient is obsolete
using System.Net;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Prisatix.MAUI;
using Prisatix.MAUI.Abstraction.Core;
using Xunit;

public class AgentTests : IDisposable
{
    readonly Collector collector = new();
    readonly StringWriter output = new();

    /// <summary>
    /// xUnit builds a new instance per test, so each test gets a fresh writer. Redirecting the
    /// process-wide console is why parallel runs are turned off for the assembly.
    /// </summary>
    public AgentTests() => Console.SetOut(output);

    public void Dispose() => collector.Dispose();

    Configuration Config(Func<ConfigurationBuilder, ConfigurationBuilder>? with = null, string? url = null) =>
        (with ?? (b => b))(new ConfigurationBuilder(url ?? collector.Url, "app")).BuildConfiguration();

    Agent Started(Configuration? configuration = null)
    {
        var agent = new Agent();
        agent.Start(configuration ?? Config());
        return agent;
    }

    // The events that one flush sends, with durations zeroed; "" when nothing is sent.
    string Flush(Agent agent)
    {
        // Beacons received earlier are skipped. FlushEvents waits for the response, and the
        // collector stores the body before answering, so the new beacon is already listed when the
        // flush returns.
        var seen = collector.Beacons.Count;
        agent.FlushEvents();
        var sent = string.Join("", collector.Beacons.Skip(seen).Select(b => b["events"]!.ToJsonString()));
        return Regex.Replace(sent, "\"durationMs\":\\d+", "\"durationMs\":0");
    }

    static (DataCollectionLevel, bool) Privacy(Agent agent) =>
        (agent.GetUserPrivacyOptions().DataCollectionLevel, agent.GetUserPrivacyOptions().CrashReportingOptedIn);

    [Fact]
    public void StartLogsTheConfigurationAndTakesPrivacyFromUserOptIn()
    {
        var agent = Started();
        // Without debug logging Start sets the Info level, so the Release line appears with the
        // configuration's ToString text.
        Assert.Contains("Prisatix MAUI: [INFO]: Started: Configuration{appIdEncoded='app', beaconUrl='" + collector.Url + "'", output.ToString());
        Assert.Equal((DataCollectionLevel.UserBehavior, true), Privacy(agent));

        // With opt-in the agent starts at Off, so not even a root action is created.
        var optIn = Started(Config(b => b.WithUserOptIn(true)));
        Assert.Equal((DataCollectionLevel.Off, false), Privacy(optIn));
        Assert.IsType<NullRootAction>(optIn.EnterAction("a"));
    }

    [Fact]
    public void ActionsNestRenameCancelAndRecordNothingOnceDone()
    {
        var agent = Started();
        var root = agent.EnterAction("load");
        root.ReportValue("items", 3);
        root.ReportValue("mode", "fast");
        root.ReportError("timeout", 408, "slow");
        var child = root.EnterAction("fetch");
        child.ReportValue("size", 1.5);
        child.LeaveAction();
        // Dropped, because the child has already been left.
        child.ReportValue("late", 1);
        var cancelled = root.EnterAction("dropped");
        cancelled.ReportValue("x", 1);
        cancelled.CancelAction();
        // Leaving after a cancel does nothing, so this action and its value never reach the root.
        cancelled.LeaveAction();
        // Makes the root last at least 20 ms, which the range check reads from the raw beacon
        // before any zeroing.
        Thread.Sleep(20);
        root.ReTagAction("renamed");
        root.LeaveAction();
        // A second leave is ignored, so the root is queued once.
        root.LeaveAction();
        var gone = agent.EnterAction("gone");
        gone.ReportValue("x", 1);
        gone.CancelAction();
        // A cancelled root is never handed to the agent, so the flush holds only the renamed root.
        gone.LeaveAction();

        Assert.Equal("""[{"type":"action","name":"renamed","durationMs":0,"events":[{"type":"value","name":"items","value":3},{"type":"value","name":"mode","value":"fast"},{"type":"error","name":"timeout","code":408,"reason":"slow"},{"type":"action","name":"fetch","durationMs":0,"events":[{"type":"value","name":"size","value":1.5}]}]}]""", Flush(agent));
        Assert.InRange((long)collector.Beacons.Last()["events"]![0]!["durationMs"]!, 20, 60000);
    }

    [Fact]
    public void WebRequestTimingsRecordIntoTheirActionOrTheAgent()
    {
        var agent = Started();
        Assert.Equal("x-prisatix", agent.GetRequestTagHeader());
        var timing = agent.GetWebRequestTiming("t1", "http://a/");
        // This stop records nothing because the timing has not started. The two stops after the
        // start give two events with the same tag, the second carrying URL b and status 404.
        timing.StopWebRequestTiming();
        timing.StartWebRequestTiming();
        timing.StopWebRequestTiming();
        timing.StopWebRequestTiming("http://b/", 404, "Not Found");
        var root = agent.EnterAction("page");
        // A timing taken from an action lands in that action's events, not directly in the queue.
        var inAction = root.GetWebRequestTiming("t2", "http://c/");
        inAction.StartWebRequestTiming();
        inAction.StopWebRequestTiming("http://c/", 200, "OK", 10, 20);
        root.LeaveAction();

        Assert.Equal("""[{"type":"webRequest","tag":"t1","url":"http://a/","durationMs":0},{"type":"webRequest","tag":"t1","url":"http://b/","durationMs":0,"statusCode":404,"reasonPhrase":"Not Found"},{"type":"action","name":"page","durationMs":0,"events":[{"type":"webRequest","tag":"t2","url":"http://c/","durationMs":0,"statusCode":200,"reasonPhrase":"OK","requestSize":10,"responseSize":20}]}]""", Flush(agent));
    }

    /// <summary>
    /// Keeps the request it received and answers 201 with a 3-byte body, which becomes
    /// responseSize.
    /// </summary>
    sealed class Inner : HttpMessageHandler
    {
        public HttpRequestMessage? Received;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Received = request;
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.Created) { Content = new StringContent("abc") });
        }
    }

    [Fact]
    public async Task HandlerTagsTimesAndSizesEachRequestIntoTheAgentQueue()
    {
        var agent = Started();
        var inner = new Inner();
        var root = agent.EnterAction("open");
        using var client = new HttpClient(agent.GetHttpMessageHandler(inner, new HttpClientOptions(new() { ["X-A"] = ["1", "2"] })));
        await client.PostAsync("http://host/path", new StringContent("hello"));
        // The handler records through the agent, so the web request event comes before the action,
        // whose events list stays empty.
        root.LeaveAction();

        var tag = inner.Received!.Headers.GetValues("x-prisatix").Single();
        Assert.True(Guid.TryParse(tag, out _));
        // 5 body bytes, "x-prisatix: <tag>\r\n" (50) and "X-A: 1, 2\r\n" (11)
        Assert.Equal($$"""[{"type":"webRequest","tag":"{{tag}}","url":"http://host/path","durationMs":0,"statusCode":201,"reasonPhrase":"Created","requestSize":66,"responseSize":3},{"type":"action","name":"open","durationMs":0,"events":[]}]""", Flush(agent));

        // This path puts one tag on the client's default headers rather than a fresh one per
        // request.
        agent.SetupHttpClient(client);
        Assert.True(Guid.TryParse(client.DefaultRequestHeaders.GetValues("x-prisatix").Single(), out _));
    }

    [Fact]
    public void ErrorsAndCrashesAreRecordedAndCrashesNeedReportingAndOptIn()
    {
        var agent = Started();
        Exception thrown;
        try { throw new InvalidOperationException("bad"); } catch (Exception e) { thrown = e; }
        agent.ReportError("load", thrown);
        agent.ReportErrorStacktrace("parse", "42", "why", "at x");
        // Recorded because crash reporting defaults to on and starting without opt-in counts
        // crashes as opted in.
        agent.ReportCrash("crash", "boom", "at y");
        agent.ReportCrashWithException("crash2", thrown);
        var sent = Flush(agent);
        Assert.StartsWith("""[{"type":"error","name":"load","value":"InvalidOperationException","reason":"bad","stacktrace":"   at AgentTests.""", sent);
        Assert.Contains("""},{"type":"error","name":"parse","value":"42","reason":"why","stacktrace":"at x"},{"type":"crash","name":"crash","reason":"boom","stacktrace":"at y"},{"type":"crash","name":"crash2","reason":"bad","stacktrace":"   at AgentTests.""", sent);

        // Crashes are dropped either with crash reporting off in the configuration or with crash
        // opt-in withdrawn, while collection stays at UserBehavior.
        var noCrashReporting = Started(Config(b => b.WithCrashReporting(false)));
        noCrashReporting.ReportCrash("c", "r", "s");
        agent.ApplyUserPrivacyOptions(new(DataCollectionLevel.UserBehavior, false));
        agent.ReportCrashWithException("c", thrown);
        Assert.Equal("", Flush(noCrashReporting) + Flush(agent));
    }

    [Fact]
    public void UserLocationAndBizEventsAreRecorded()
    {
        var agent = Started();
        agent.IdentifyUser("jane");
        agent.SetGPSLocation(48.2, 16.4);
        agent.SendBizEvent("purchase", new() { ["product"] = "book", ["amount"] = 12.5 });
        agent.SendBizEvent("open");
        Assert.Equal("""[{"type":"user","name":"jane"},{"type":"location","latitude":48.2,"longitude":16.4},{"type":"bizEvent","eventType":"purchase","attributes":{"product":"book","amount":12.5}},{"type":"bizEvent","eventType":"open","attributes":{}}]""", Flush(agent));
    }

    [Fact]
    public void PrivacyLevelsRuleWhatIsRecordedOnceApplied()
    {
        var agent = Started();
        var options = agent.GetUserPrivacyOptions();
        options.DataCollectionLevel = DataCollectionLevel.Performance;
        // The options object was changed but not applied, so the agent is still at UserBehavior
        // and records this user.
        agent.IdentifyUser("not applied yet");
        agent.ApplyUserPrivacyOptions(options);
        options.DataCollectionLevel = DataCollectionLevel.Off;
        // At Performance, user data is dropped: this user, the location and the action's value.
        // The error and the action itself remain.
        agent.IdentifyUser("joe");
        agent.SetGPSLocation(1, 2);
        var root = agent.EnterAction("a");
        root.ReportValue("v", 1);
        root.ReportError("e", 1, "r");
        root.LeaveAction();
        Assert.Equal("""[{"type":"user","name":"not applied yet"},{"type":"action","name":"a","durationMs":0,"events":[{"type":"error","name":"e","code":1,"reason":"r"}]}]""", Flush(agent));

        // The Off set after the first apply takes effect only now; crash opt-in stays true from
        // the earlier copy.
        agent.ApplyUserPrivacyOptions(options);
        Assert.Equal((DataCollectionLevel.Off, true), Privacy(agent));
        Assert.IsType<NullRootAction>(agent.EnterAction("b"));
        agent.SendBizEvent("off");
        Assert.Equal("", Flush(agent));
    }

    [Fact]
    public void FailedFlushKeepsEventsAndVisitsCount()
    {
        // A port with no listener makes the send fail, which is logged as an error and leaves the
        // event queued.
        var agent = Started(Config(b => b.WithDebugLogging(true), "http://127.0.0.1:" + Collector.FreePort() + "/"));
        agent.IdentifyUser("jane");
        agent.FlushEvents();
        Assert.Contains("Prisatix MAUI: [ERROR]: Sending events failed", output.ToString());

        // Restarting points the agent at the collector but keeps the queue and the visit number.
        // EndVisit sends jane under visit 1 and then raises it, so joe goes out under visit 2 on
        // Shutdown. The debug line prints with an INFO prefix.
        agent.Start(Config(b => b.WithDebugLogging(true)));
        agent.EndVisit();
        Assert.Contains("Prisatix MAUI: [INFO]: Sent 1 events", output.ToString());
        agent.IdentifyUser("joe");
        agent.Shutdown();
        Assert.Equal("""[{"applicationId":"app","visit":1,"events":[{"type":"user","name":"jane"}]},{"applicationId":"app","visit":2,"events":[{"type":"user","name":"joe"}]}]""",
            new JsonArray(collector.Beacons.Select(b => b.DeepClone()).ToArray()).ToJsonString());
    }

    [Fact]
    public void NotCapturingHandsOutNullObjectsAndRecordsNothing()
    {
        var agent = new Agent();
        Assert.IsType<NullRootAction>(agent.EnterAction("before start"));
        Assert.IsType<NullWebRequestTiming>(agent.GetWebRequestTiming("t", "u"));
        agent.Start(Config());
        var root = agent.EnterAction("open");
        // After Shutdown, the root created earlier hands out null children and timings, and its
        // reports and its leave record nothing, since each call checks capture state again.
        agent.Shutdown();
        Assert.IsType<NullAction>(root.EnterAction("child"));
        Assert.IsType<NullWebRequestTiming>(root.GetWebRequestTiming("t", "u"));
        Assert.IsType<NullRootAction>(agent.EnterAction("after"));
        root.ReportError("e", 1, "r");
        root.LeaveAction();
        agent.ReportErrorStacktrace("e", "v", "r", "s");
        Assert.Equal("", Flush(agent));
    }
}
