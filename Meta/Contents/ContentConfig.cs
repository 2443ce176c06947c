/*
 * Holds the list of content types, read by XML serialization from contents.config. Types can be
 * looked up by numeric ID or by code, and the first configured type is the default.
 */
using System.Collections.Generic;


namespace Meta.Contents
{
    /// <summary>
    /// 内容配置
    /// </summary>    
    [System.Xml.Serialization.XmlRoot("Contents")]
    [System.Serializable]
    public class ContentConfig : IConfig
    {
        private List<PluginItem> items;
        /// <summary>
        /// 内容列表
        /// </summary>
        [System.Xml.Serialization.XmlArray("Items")]
        public List<PluginItem> Items
        {
            get { return this.items; }
            set { this.items = value; }
        }

        /// <summary>
        /// The static helpers call this on each use; the as-cast yields null if the manager returns
        /// another type.
        /// </summary>
        public static ContentConfig GetConfig()
        {
            return ConfigManager.GetConfig("contents.config", typeof(ContentConfig)) as ContentConfig;
        }

        /// <summary>
        /// 得到指定类型
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public PluginItem Get(int id)
        {
            // Linear scan where the first item with a matching ID wins, and null is returned when
            // none match.
            foreach (PluginItem c in this.Items)
            {
                if (c.ID == id)
                {
                    return c;
                }
            }
            return null;
        }

        public PluginItem Get(string code)
        {
            foreach (PluginItem c in this.Items)
            {
                // Codes compare case-insensitively by lowering both sides, so "News" matches
                // "news".
                if (c.Code.ToLower() == code.ToLower())
                {
                    return c;
                }
            }
            return null;
        }

        public static string GetCode(int id)
        {
            List<PluginItem> items = GetConfig().Items;
            foreach (PluginItem item in items)
            {
                if (item.ID == id)
                {
                    return item.Code;
                }
            }
            // An empty string rather than null marks an unknown ID, and Attach.Owner tests for
            // this with IsNullOrEmpty.
            return "";
        }

        public static PluginItem DefaultType()
        {
            List<PluginItem> items = GetConfig().Items;
            // The first item in file order is the default, and an empty list gives null.
            if (items.Count > 0)
            {
                return items[0];
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// 获取内容配置文件
        /// </summary>
        /// <returns></returns>
        public string GetConfigfile()
        {
            return "contents.config";
        }
    }
}
