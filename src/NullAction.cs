/*
 * Do-nothing IAction: every method returns at once, except GetWebRequestTiming, which returns a
 * new NullWebRequestTiming on each call, so callers never receive null.
 */
namespace Prisatix.MAUI;

public class NullAction : IAction
{
    public void ReportValue(string valueName, string value) { }
    public void ReportValue(string valueName, double value) { }
    public void ReportError(string error, int code, string reason) { }
    public void CancelAction() { }
    public void LeaveAction() { }
    public void ReTagAction(string tag) { }
    public IWebRequestTiming GetWebRequestTiming(string requestTag, string url) => new NullWebRequestTiming();
}
