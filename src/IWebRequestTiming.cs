/*
 * Times one web request between Start and a Stop overload, which may add the URL, status, response
 * phrase and byte sizes.
 */
using System;

namespace Prisatix.MAUI
{
    public interface IWebRequestTiming
    {
        void StartWebRequestTiming();
        void StopWebRequestTiming();
        void StopWebRequestTiming(String url, Int32 statusCode, String respPhrase);
        void StopWebRequestTiming(String url, Int32 statusCode, String respPhrase, Int64 requestSize, Int64 responseSize);
    }
}
