/*
 * Collects value, error, web-request and nested-action events into its own JSON array while timing
 * itself from construction. LeaveAction wraps them into one "action" event with the elapsed
 * milliseconds. That event goes into the parent's array, or to the agent queue when there is no
 * parent. Once the action is left or cancelled, nothing more is added to it.
 */
using System.Diagnostics;
using System.Text.Json.Nodes;

namespace Prisatix.MAUI;

public class UserAction : IAction
{
    protected readonly Agent agent;
    readonly UserAction? parent;
    readonly JsonArray events = new();
    readonly Stopwatch clock = Stopwatch.StartNew();
    string name;
    bool done;

    internal UserAction(Agent agent, UserAction? parent, string name)
    {
        this.agent = agent;
        this.parent = parent;
        this.name = name;
    }

    void Add(JsonObject e, bool userData = false)
    {
        // The privacy level is checked at each add, so events can be dropped even while the action
        // is open.
        if (!done && agent.Records(userData)) events.Add(e);
    }

    public void ReportValue(string valueName, string value) => Add(new JsonObject { ["type"] = "value", ["name"] = valueName, ["value"] = value }, true);
    public void ReportValue(string valueName, double value) => Add(new JsonObject { ["type"] = "value", ["name"] = valueName, ["value"] = value }, true);
    public void ReportError(string error, int code, string reason) => Add(new JsonObject { ["type"] = "error", ["name"] = error, ["code"] = code, ["reason"] = reason });
    public void CancelAction() => done = true;

    public void LeaveAction()
    {
        if (done) return;
        var action = new JsonObject { ["type"] = "action", ["name"] = name, ["durationMs"] = clock.ElapsedMilliseconds, ["events"] = events };
        // Child events reach the agent only when their root is left, so cancelling a root discards
        // everything nested in it.
        if (parent == null) agent.Record(action); else parent.Add(action);
        done = true;
    }

    public void ReTagAction(string tag) => name = tag;

    public IWebRequestTiming GetWebRequestTiming(string requestTag, string url) => agent.Timing(e => Add(e), requestTag, url);
}
