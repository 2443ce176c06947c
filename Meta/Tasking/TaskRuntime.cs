/*
 * Single service that starts scheduled tasks from TaskConfig. Start stops any running set, takes a
 * new CurrentId, creates a Task for each enabled node with its timer bound to that ID, and then
 * installs the new name table. Stop disposes every Task and clears the ID. Started is true only
 * while CurrentId is not empty.
 */
using System;
using System.Collections;

namespace Meta.Tasking
{
    /// <summary>
    /// 计划任务服务: 按 TaskConfig 为每个有效任务建立时钟. 每次启动换一个 CurrentId, 旧时钟到点时自行销毁
    /// </summary>
    public class TaskRuntime
    {
        private static readonly TaskRuntime runtime = new TaskRuntime();
        private Hashtable currentTasks = new Hashtable();
        private Guid currentId = Guid.Empty;
        private DateTime startedTime;

        private TaskRuntime()
        {
        }

        public static TaskRuntime Instance()
        {
            return runtime;
        }

        public Guid CurrentId
        {
            get { return currentId; }
        }

        public bool Started
        {
            get { return currentId != Guid.Empty; }
        }

        /// <summary>
        /// 任务名称到 Task 的表
        /// </summary>
        public Hashtable CurrentTasks
        {
            get { return currentTasks; }
        }

        public void Start()
        {
            lock (this)
            {
                // Stopping first disposes the previous timers. Stop takes the same lock again,
                // which a monitor allows on the same thread.
                Stop();
                currentId = Guid.NewGuid();
                startedTime = DateTime.Now;
                Hashtable tasks = new Hashtable();
                foreach (TaskNode node in TaskConfig.GetConfig().Items)
                {
                    // Disabled nodes are skipped, and when names repeat only the first enabled
                    // node gets a Task.
                    if (!node.Enabled || tasks.ContainsKey(node.Name)) continue;
                    Task task = new Task(node);
                    task.InitializeTimer(currentId);
                    tasks[node.Name] = task;
                }
                // The table is assigned only after every timer has been set up.
                currentTasks = tasks;
            }
        }

        public void Stop()
        {
            lock (this)
            {
                foreach (Task task in currentTasks.Values) task.Dispose();
                currentTasks = new Hashtable();
                currentId = Guid.Empty;
            }
        }

        public override string ToString()
        {
            if (!Started) return ResourceLoader.GetString("Task service stopped");
            // Appends the start time and the number of running tasks after the localized label.
            return ResourceLoader.GetString("Task service started") + ": " + startedTime + ", " + currentTasks.Count;
        }
    }
}
