/*
 * Describes one plugin as a serializable record: an integer ID, a Name, a Code and three flags.
 * New instances start with Visible and Enable true and AllowExtend false, so a default-constructed
 * plugin counts as shown and enabled.
 */
using System;

namespace Meta.Contents.Common
{
    /// <summary>
    /// 插件数据结构
    /// </summary>
    [Serializable]
    public class PluginData
    {
        /// <summary>
        /// Name and Code start as "" rather than null, so callers can read them without a null
        /// check unless null is assigned later.
        /// </summary>
        private string code = "";
        private string name = "";
        private int id;
        private bool visible = true;
        private bool enable = true;
        private bool allowExtend = false;

        /// <summary>
        /// 已安装
        /// </summary>
        public bool Enable
        {
            get { return enable; }
            set { enable = value; }
        }

        /// <summary>
        /// 插件允许扩展
        /// </summary>
        public bool AllowExtend
        {
            get { return allowExtend; }
            set { allowExtend = value; }
        }

        /// <summary>
        /// 显示模块
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        /// <summary>
        /// 插件ID
        /// </summary>
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// 插件名称
        /// </summary>
        public string Name { get { return name; } set { name = value; } }
        /// <summary>
        /// 插件转换器代码
        /// </summary>
        public string Code { get { return code; } set { code = value; } }
    }
}
