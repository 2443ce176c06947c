/*
 * Holds the scheduled-task settings loaded from tasks.config through ConfigManager: the service
 * switch, default interval, timer kind and list of task nodes. GetConfig never returns null; when
 * ConfigManager yields nothing or another type, a new instance with defaults is used.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Meta.Tasking
{
    /// <summary>
    /// 计划任务设定 {configPath}tasks.config
    /// </summary>
    [Serializable, XmlRoot("Tasks")]
    public class TaskConfig : IConfig
    {
        private List<TaskNode> items = new List<TaskNode>();
        /// <summary>
        /// 15 minutes stays in effect when the Interval attribute is absent.
        /// </summary>
        private int interval = 15;

        public static TaskConfig GetConfig()
        {
            TaskConfig config = ConfigManager.GetConfig("tasks.config", typeof(TaskConfig)) as TaskConfig;
            return config ?? new TaskConfig();
        }

        public string GetConfigfile()
        {
            return "tasks.config";
        }

        /// <summary>
        /// 是否随站点启动任务服务
        /// </summary>
        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// 默认间隔(分钟)
        /// </summary>
        [XmlAttribute("Interval")]
        public int Interval
        {
            get { return interval; }
            set { interval = value; }
        }

        /// <summary>
        /// 时钟类型: thread 为独立线程时钟, 其它为 System.Threading.Timer
        /// </summary>
        [XmlAttribute("TimerType")]
        public string TimerType { get; set; }

        /// <summary>
        /// Repeated TaskNode elements map directly into this list, with no wrapping element around
        /// them.
        /// </summary>
        [XmlElement("TaskNode")]
        public List<TaskNode> Items
        {
            get { return items; }
            set { items = value; }
        }

        public TaskNode this[string name]
        {
            // Returns the first node whose name matches exactly, case included, or null when none
            // does.
            get { return items.Find(delegate(TaskNode n) { return n.Name == name; }); }
        }
    }
}
