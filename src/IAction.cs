/*
 * Contract for an action that collects named values and errors, ends by being left or cancelled,
 * can be retagged, and hands out web request timings.
 */
using System;
using System.Net.Http;

namespace Prisatix.MAUI
{
    public interface IAction
    {
        void ReportValue(String valueName, String value);
        void ReportValue(String valueName, Double value);
        void ReportError(String error, Int32 code, String reason);
        void CancelAction();
        void LeaveAction();
        void ReTagAction(String tag);
        IWebRequestTiming GetWebRequestTiming(String requestTag, String url);
    }
}
