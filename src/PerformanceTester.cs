/*
 * Measures elapsed time from construction until disposal. Result can be read at any time. Dispose
 * stops the clock and, if a callback was given, passes it the final span, so it suits a using
 * block.
 */
using System;
using System.Diagnostics;

namespace MSPANotify
{
    /// <summary>
    /// Measures the time elapsed until it is disposed
    /// </summary>
    public class PerformanceTester : IDisposable
    {
        private Action<TimeSpan> _callback;
        private Stopwatch _stopwatch = new Stopwatch();

        public PerformanceTester()
        {
            _stopwatch.Start();
        }

        public PerformanceTester(Action<TimeSpan> callback) : this()
        {
            _callback = callback;
        }

        /// <summary>
        /// Shorthand for the callback constructor, handy in a using statement.
        /// </summary>
        public static PerformanceTester Start(Action<TimeSpan> callback)
        {
            return new PerformanceTester(callback);
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            if (_callback != null)
            {
                _callback(Result);
            }
        }

        public TimeSpan Result
        {
            get { return _stopwatch.Elapsed; }
        }
    }
}
