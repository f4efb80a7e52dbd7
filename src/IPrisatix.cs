using Prisatix.MAUI.Abstraction.Core;
using System;
using System.Collections.Generic;
using System.Net.Http;
using NameValueCollection = System.Collections.Generic.Dictionary<System.String, object>;

namespace Prisatix.MAUI
{
    /// <summary>
    /// In this file NameValueCollection aliases Dictionary&lt;string, object&gt;, not the
    /// System.Collections.Specialized type, so business event attributes can hold non-string
    /// values.
    /// </summary>
    public interface IPrisatix
    {
        /// <summary>
        /// Takes a Configuration, usually produced by ConfigurationBuilder.BuildConfiguration.
        /// </summary>
        void Start(Configuration configuration);
        IRootAction EnterAction(String actionName);
        [Obsolete("SetupHttpClient is deprecated, please use GetHttpMessageHandler instead and set the handler manually in your HttpClient.")]
        void SetupHttpClient(HttpClient httpClient);
        /// <summary>
        /// Replaces SetupHttpClient: the caller builds its own HttpClient around the returned
        /// handler, which wraps innerHandler.
        /// </summary>
        DelegatingHandler GetHttpMessageHandler(HttpMessageHandler innerHandler, HttpClientOptions options);
        void EndVisit();
        void Shutdown();
        IWebRequestTiming GetWebRequestTiming(String requestTag, String url);
        String GetRequestTagHeader();
        void IdentifyUser(String user);
        void SetGPSLocation(double latitude, double longitude);
        /// <summary>
        /// Flushes all events to the backend.
        /// </summary>
        void FlushEvents();
        /// <summary>
        /// UserPrivacyOptions has settable properties, so a result can be adjusted and then passed
        /// to ApplyUserPrivacyOptions.
        /// </summary>
        UserPrivacyOptions GetUserPrivacyOptions();
        void ApplyUserPrivacyOptions(UserPrivacyOptions userPrivacyOptions);
        /// <summary>
        /// Report a crash with the passed name, reason and stacktrace.
        /// </summary>
        void ReportCrash(String crashName, String reason, String stacktrace);
        /// <summary>
        /// Report a crash with the passed Exception's stacktrace
        /// </summary>
        void ReportCrashWithException(String crashName, Exception exception);
        /// <summary>
        /// Report a handled exception. This method will report an error with the passed exception.
        /// </summary>
        void ReportError(String errorName, Exception exception);
        /// <summary>
        /// Report an error with the passed value, reason and stacktrace.
        /// </summary>
        void ReportErrorStacktrace(String errorName, String errorValue, String reason, String stacktrace);
        /// <summary>
        ///  Send a BizEvent to Prisatix
        /// </summary>
        /// <param name="type">- Event type</param>
        /// <param name="attributes">- Event attributes</param>
        void SendBizEvent(String type, NameValueCollection? attributes = null);
    }
}
