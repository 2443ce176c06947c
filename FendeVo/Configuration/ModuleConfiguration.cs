/*
 * Does for modules what the content configuration does for content types. It reads modules.config
 * through XmlSerializer on demand, caches the result in MCache tied to the file, and saves back
 * with the same serializer. GetPermissions flattens the modules into one permission list, and the
 * two path helpers resolve app settings with defaults.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Configuration;
using System.Web.Caching;
using System.Xml;

namespace FendeVo.Configuration
{
    /// <summary>
    /// 模块配置对象
    /// </summary>
    [Serializable]
    [XmlRoot("ModuleConfiguration")]
    public class ModuleConfiguration
    {

        private ModuleCollection items;
        /// <summary>
        /// 模块
        /// </summary>
        [XmlArray("Items")]
        public ModuleCollection Items
        {
            get { return items; }
            set { items = value; }
        }

        public static ModuleConfiguration Current
        {
            get
            {
                string fileName = MContext.Current.MapPath(AppSettings.ConfigPath + "modules.config");
                string cacheKey = "___ModuleConfiguration";
                // A null result, from a missing entry or another type under the key, sends control
                // into the reload below.
                ModuleConfiguration config = MCache.Get(cacheKey) as ModuleConfiguration;
                if (config == null)
                {
                    XmlSerializer mySerializer = new XmlSerializer(typeof(ModuleConfiguration));
                    CacheDependency cd = new CacheDependency(fileName);
                    XmlDocument document = new XmlDocument();
                    document.Load(fileName);
                    XmlNode node = document.SelectSingleNode("ModuleConfiguration");
                    XmlNodeReader reader = new XmlNodeReader(node);
                    config = mySerializer.Deserialize(reader) as ModuleConfiguration;
                    MCache.Max(cacheKey, config, cd);
                }
                return config;
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            string filename = MContext.Current.MapPath(AppSettings.ConfigPath + "modules.config");
            Save(filename);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="fileName">文件名.</param>
        public void Save(string fileName)
        {
            XmlSerializer s = new XmlSerializer(typeof(ModuleConfiguration));
            XmlWriter writer = XmlWriter.Create(fileName);
            s.Serialize(writer, this);
            writer.Close();
        }

        List<CMSPermission> ps;
        /// <summary>
        /// Cached for this instance after the first call, so modules changed later on the same
        /// instance are not reflected.
        /// </summary>
        public List<CMSPermission> GetPermissions()
        {
            if (ps == null)
            {
                ps = new List<CMSPermission>();
                string name;
                foreach (Module m in Items)
                {
                    // Only a module with an id above 9999 and ShowPermission set gets an entry
                    // built from the module itself. Other modules still add any permissions listed
                    // in their Permissions collection.
                    if (m.PermissionID > 9999 && m.ShowPermission)
                    {
                        name = m.Name;
                        // A name like "$abc" is looked up as resource "abc" through
                        // MContext.GetString. A bare "$" (length 1), or any name not starting with
                        // "$", is used as written.
                        if (name.Length > 1 && name[0] == '$') name = MContext.GetString(name.Substring(1));
                        ps.Add(new CMSPermission(name, m.PermissionID));
                    }
                    if (m.Permissions != null)
                    {
                        foreach (CMSPermission p in m.Permissions)
                            ps.Add(p);
                    }
                }
            }
            return ps;
        }

        public static string GetControlPath()
        {
            string r = AppSettings.GetValue("modulecontrolpath");
            if (string.IsNullOrEmpty(r)) r = "/skins/modules/";
            // Settings not starting with "~" are appended to the current theme's path, so the
            // default "/skins/modules/" becomes the theme path followed by "/skins/modules/".
            if (r[0] != '~')
            {
                r = Themes.GetThemePath(GeneralConfig.Theme) + r;
            }
            return r;
        }

        public static string GetPagePath()
        {
            string r = AppSettings.GetValue("modulepagepath");
            // The default keeps the "~" prefix, and this value is never combined with the theme
            // path.
            if (string.IsNullOrEmpty(r)) r = "~/admin/modules/";
            return r;
        }
    }
}
