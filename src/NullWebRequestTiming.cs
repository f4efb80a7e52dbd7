using System;

namespace Prisatix.MAUI
{
    public class NullWebRequestTiming : IWebRequestTiming
    {
        public NullWebRequestTiming() { }

        public void StartWebRequestTiming()
        {
            // must NOT be implemented but public to comply with IWebRequestTiming interface
        }

        public void StopWebRequestTiming()
        {
            // must NOT be implemented but public to comply with IWebRequestTiming interface
        }

        public void StopWebRequestTiming(String url, Int32 statusCode, String respPhrase)
        {
            // must NOT be implemented but public to comply with IWebRequestTiming interface
        }

        public void StopWebRequestTiming(String url, Int32 statusCode, String respPhrase, Int64 requestSize, Int64 responseSize)
        {
            // must NOT be implemented but public to comply with IWebRequestTiming interface
        }
    }
}
