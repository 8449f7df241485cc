/*
 * Measures elapsed wall-clock time between Start and Stop calls. It keeps the latest interval and
 * a running total across all intervals, and writes either one at debug level through Logger.
 */
using System;

namespace VS.Logging
{
    public class TimeSpanLogger
    {
        DateTime _LastStartTime;
        TimeSpan _LastTimeSpan;
        TimeSpan _TotalTimeSpan;

        public void Start()
        {
            _LastStartTime = DateTime.Now;
        }

        public void Stop()
        {
            _LastTimeSpan = DateTime.Now.Subtract(_LastStartTime);
            // The total is never reset, so it sums every Stop since construction.
            _TotalTimeSpan += _LastTimeSpan;
        }

        public void StopAndLog(string message)
        {
            Stop();
            LogLastSpan(message);
        }

        public void LogLastSpan(string message)
        {
            Logger.LogDebug($"{message} : Last Span ({_LastTimeSpan.TotalMilliseconds}) Milliseconds");
        }

        public void LogTotal(string message)
        {
            Logger.LogDebug($"{message} : Total ({_TotalTimeSpan.TotalMilliseconds}) Milliseconds");
        }
    }
}
