/*
 * A timer whose callback runs on its own background thread: the first call comes after dueTime
 * milliseconds, then one every period. Change and Dispose set an auto-reset event that wakes the
 * waiting thread, which then restarts from the new dueTime or exits.
 */
using System;
using System.Threading;

namespace Meta.Tasking
{
    /// <summary>
    /// 用独立后台线程计时的时钟
    /// </summary>
    public class MetaTimer : ITimer
    {
        private readonly TimerCallback callback;
        private readonly object state;
        private readonly AutoResetEvent changed = new AutoResetEvent(false);
        private int dueTime;
        private int period;
        private bool disposed;

        public MetaTimer(TimerCallback callback, Guid state, int dueTime, int period)
        {
            this.callback = callback;
            this.state = state;
            this.dueTime = dueTime;
            this.period = period;
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        private void Run()
        {
            int wait = dueTime;
            while (!disposed)
            {
                // A signal restarts the wait from dueTime, and a timeout fires the callback. A
                // negative wait blocks until the next signal, so a negative dueTime or period
                // pauses the timer.
                if (changed.WaitOne(wait < 0 ? Timeout.Infinite : wait))
                {
                    wait = dueTime;
                    continue;
                }
                // If disposed during the wait, the thread exits without one more callback.
                if (disposed) break;
                // The callback runs on this thread, so a slow callback delays the next tick;
                // period is counted from its end.
                callback(state);
                wait = period;
            }
        }

        public void Change(int dueTime, int period)
        {
            this.dueTime = dueTime;
            this.period = period;
            changed.Set();
        }

        public void Dispose()
        {
            disposed = true;
            changed.Set();
        }
    }
}
