/*
 * Measures elapsed wall-clock time from the most recent start() call to each stop() call.
 */
using System;

namespace Symbol
{
    public class Stopwatch
    {
        DateTime dt;

        public void start()
        {
            dt = DateTime.Now;
        }

        public TimeSpan stop()
        {
            return DateTime.Now - dt;
        }

    }
}
