/*
 * Wraps System.Threading.Timer behind ITimer, passing the callback, state, due time and period
 * straight through so it can be swapped with the thread-based timer.
 */
using System;
using System.Threading;

namespace Meta.Tasking
{
    /// <summary>
    /// System.Threading.Timer 时钟
    /// </summary>
    public class NetTimer : ITimer
    {
        private readonly Timer timer;

        public NetTimer(TimerCallback callback, Guid state, int dueTime, int period)
        {
            timer = new Timer(callback, state, dueTime, period);
        }

        public void Change(int dueTime, int period)
        {
            timer.Change(dueTime, period);
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
