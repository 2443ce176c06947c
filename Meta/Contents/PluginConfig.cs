/*
 * Holds the plugin configuration that ConfigManager reads from plugin.config: general plugin
 * items, app plugins and main menus, each an XML array under a Plugin root. Instance lookups scan
 * lists already loaded, while the static helpers call GetConfig first and then search the result.
 * Every lookup walks its list in order and returns the first match.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Meta.Contents
{
    /// <summary>
    /// 插件的配置文件
    /// </summary>
    [Serializable]
    [XmlRootAttribute("Plugin")]
    public class PluginConfig:IConfig
    {
        /// <summary>
        /// 获取插件项
        /// </summary>
        [XmlArray("Items")]
        public List<PluginItem> Items
        {
            get 
            {
                return _items ; 
            }
            set 
            {
                this._items = value; 
            }
        }

        /// <summary>
        /// 获得APP插件列表
        /// </summary>
        [XmlArray("Apps")]
        public List<PluginItem> Apps
        {
            get { return apps; }
            set { apps = value; }
        }

        /// <summary>
        /// 获取菜单
        /// </summary>
        [XmlArray("Menus")]
        public List<MainMenuItem> Menus
        {
            get { return menus; }
            set { menus = value; }
        }


        /// <summary>
        /// These fields are null until set, so the lookups below need the lists filled by
        /// deserialisation or by the setters first; a null list makes foreach throw.
        /// </summary>
        private List<PluginItem> _items;
        private List<PluginItem> apps;
        private List<MainMenuItem> menus;

        /// <summary>
        /// 获取插件配置
        /// </summary>
        /// <returns></returns>
        public static PluginConfig GetConfig()
        {
            // The cast uses as, so this returns null if ConfigManager yields something other than
            // a PluginConfig.
            return ConfigManager.GetConfig("plugin.config", typeof(PluginConfig)) as PluginConfig;
        }

        /// <summary>
        /// 获取插件
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public PluginItem Get(int id)
        {
            foreach(PluginItem item in Items )
                if (item.ID == id) return item;
            return null;
        }
        /// <summary>
        /// 获取插件
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public PluginItem Get(string code)
        {
            // Codes match ignoring case, so the code "News" finds an item stored as "news"; a null
            // code or a null item code throws.
            foreach (PluginItem item in Items)
                if (item.Code.ToLower() == code.ToLower()) return item;
            return null;
        }
        /// <summary>
        /// 根据ID获取插件代码
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string GetCode(int id)
        {
            // Unlike Get, a missing id gives an empty string rather than null.
            foreach (PluginItem item in GetConfig().Items)
                if (item.ID == id) return item.Code;
            return "";
        }

        /// <summary>
        /// 根据编号获取应用插件
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public PluginItem App(int id)
        {
            foreach (PluginItem item in Apps)
                if (item.ID == id) return item;
            return null;
        }
        /// <summary>
        /// 获取应用插件
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public PluginItem App(string code)
        {
            foreach (PluginItem item in Apps)
                if (item.Code.ToLower() == code.ToLower()) return item;
            return null;
        }

        /// <summary>
        /// 根据ID获取插件代码
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string AppCode(int id)
        {
            // Searches Apps, not Items, so an id present only in Items gives an empty string.
            foreach (PluginItem item in GetConfig().Apps)
                if (item.ID == id) return item.Code;
            return "";
        }

        /// <summary>
        /// 获取菜单
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public MainMenuItem GetMenu(int id)
        {
            // Compares ids only; when ids repeat, the first menu with that id wins.
            foreach (var menu in Menus)
                if (id == menu.ID) return menu;
            return null;
        }
        /// <summary>
        /// 根据实体编号获取实体菜单
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static MainMenuItem GetMainMenu(int id)
        {
            // Static counterpart of GetMenu that calls GetConfig on every call before scanning
            // Menus.
            foreach (var menu in GetConfig().Menus)
                if (menu.ID == id) return menu;
            return null;
        }

        #region IConfig 成员
        /// <summary>
        /// 获取配置文件
        /// </summary>
        /// <returns></returns>
        public string GetConfigfile()
        {
            // Must name the same file that GetConfig passes to ConfigManager.
            return "plugin.config"; 
        }
        #endregion
    }
}
