/*
 * Runs registered IAsyncTask jobs on background threads and keeps the running ones in a shared
 * synchronized table keyed by a generated ID. RegistTask builds the AsyncTask, stores it, then
 * starts it. The thread's finally block calls back to remove the entry, so a task leaves the table
 * however Target ends. Holders of an entry can read progress and liveness or call Stop.
 */
using System;
using System.Collections;
using System.Threading;
using Meta.Diagnostics;

namespace Meta.Tasking
{
    /// <summary>
    /// 后台任务: 每个登记的 IAsyncTask 在自己的线程里执行 Target
    /// </summary>
    public class AsyncTask
    {
        private readonly IAsyncTask task;
        private readonly Thread thread;

        internal AsyncTask(IAsyncTask task, string name, ThreadStart finished)
        {
            this.task = task;
            ID = Guid.NewGuid().ToString();
            Name = name;
            // Exceptions from Target are logged with the task name instead of escaping the thread.
            // The abort raised by Stop is swallowed without logging, and then finished removes the
            // task.
            thread = new Thread(delegate()
            {
                try
                {
                    task.Target();
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    Log.WriteError(name + ": " + ex);
                }
                finally
                {
                    finished();
                }
            });
            // A background thread does not keep the process alive.
            thread.IsBackground = true;
        }

        internal void Start()
        {
            // StartedTime keeps its default value until Start is called.
            StartedTime = DateTime.Now;
            thread.Start();
        }

        public string ID { get; private set; }

        public string Name { get; private set; }

        public DateTime StartedTime { get; private set; }

        public bool IsAlive
        {
            get { return thread.IsAlive; }
        }

        public string TaskProgress()
        {
            return task.Progress();
        }

        public void Stop()
        {
            if (thread.IsAlive) thread.Abort();
        }
    }

    /// <summary>
    /// 正在执行的后台任务, 按任务ID存放, 任务结束后移除
    /// </summary>
    public class AsyncTaskRuntime
    {
        private static readonly AsyncTaskRuntime runtime = new AsyncTaskRuntime();
        private readonly Hashtable currentTasks = Hashtable.Synchronized(new Hashtable());

        private AsyncTaskRuntime()
        {
        }

        public static AsyncTaskRuntime Instance()
        {
            return runtime;
        }

        public Hashtable CurrentTasks
        {
            get { return currentTasks; }
        }

        public AsyncTask RegistTask(IAsyncTask task, string name)
        {
            // at is declared first so the removal delegate can capture it. The delegate runs only
            // after Start, by which time at is assigned.
            AsyncTask at = null;
            at = new AsyncTask(task, name, delegate() { currentTasks.Remove(at.ID); });
            // The entry is added before Start so that a task which ends at once still finds its
            // entry to remove.
            currentTasks[at.ID] = at;
            at.Start();
            return at;
        }
    }
}
