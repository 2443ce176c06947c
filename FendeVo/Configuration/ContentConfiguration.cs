/*
 * Loads the content-type list from contents.config under the configured config path with
 * XmlSerializer. The result is kept in MCache with a dependency on that file, so an edit to the
 * file drops the cached copy and the next read of Current parses it again. Get, GetCode and
 * GetPermissions all work over that cached instance, and Save writes the object back through the
 * same serializer. GetControlPath and GetPagePath turn app settings into folder paths and fall
 * back to defaults when a setting is empty.
 */
using System;
using System.Collections.Generic;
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
    /// 内容模块的配置文件
    /// </summary>
    [Serializable]
    [XmlRoot("ContentConfiguration")]
    public class ContentConfiguration
    {

        private ContentTypeCollection items;

        [XmlArray("Items")]
        public ContentTypeCollection Items
        {
            get { return items; }
            set { items = value; }
        }


        /// <summary>
        /// Returns the same object as Current; both read the same cache entry.
        /// </summary>
        public static ContentConfiguration GetConfig
        {
            get
            {
                return Current;
            }
        }

        public static ContentConfiguration Current
        {
            get
            {
                string fileName = MContext.Current.MapPath(AppSettings.ConfigPath + "contents.config");
                string cacheKey = "___ContentConfiguration";
                // A missing or evicted entry comes back as null and triggers a reload. The `as`
                // cast also gives null if an object of another type sits under this key.
                ContentConfiguration config = MCache.Get(cacheKey) as ContentConfiguration;
                if (config == null)
                {
                    XmlSerializer mySerializer = new XmlSerializer(typeof(ContentConfiguration));
                    CacheDependency cd = new CacheDependency(fileName);
                    XmlDocument document = new XmlDocument();
                    document.Load(fileName);
                    XmlNode node = document.SelectSingleNode("ContentConfiguration");
                    XmlNodeReader reader = new XmlNodeReader(node);
                    config = mySerializer.Deserialize(reader) as ContentConfiguration;
                    MCache.Max(cacheKey, config, cd);
                }
                return config;
            }
        }

        /// <summary>
        /// Gets the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public ContentType Get(int id)
        {
            return Items.Get(id);
        }

        /// <summary>
        /// Gets the code.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public static string GetCode(int id)
        {
            // Scans Current's items, not this instance's. The first match wins, and an unknown id
            // yields an empty string, which callers receive as the code.
            foreach (ContentType c in Current.Items)
            {
                if (c.ID == id) return c.Code;
            }
            return "";
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            string configpath = AppSettings.ConfigPath;
            string filename = MContext.Current.MapPath(configpath + "/contents.config");
            Save(filename);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="fileName">文件名.</param>
        public void Save(string fileName)
        {
            XmlSerializer s = new XmlSerializer(typeof(ContentConfiguration));
            XmlWriter writer = XmlWriter.Create(fileName);
            s.Serialize(writer, this);
            writer.Close();
        }

        List<CMSPermission> ps;

        public List<CMSPermission> GetPermissions()
        {
            // Built on the first call and then reused by this instance, so items changed
            // afterwards are not picked up. Types with null Permissions add nothing.
            if (ps == null)
            {
                ps = new List<CMSPermission>();
                foreach (ContentType ct in Items)
                {
                    if (ct.Permissions != null)
                    {
                        foreach (CMSPermission p in ct.Permissions)
                            ps.Add(p);
                    }
                }
            }
            return ps;
        }

        public static string GetControlPath()
        {
            string r = AppSettings.GetValue("contentcontrolpath");
            // The default makes sure r is non-empty before r[0] is read.
            if (string.IsNullOrEmpty(r)) r = "/skins";
            // A path not starting with "~" is taken as theme-relative: "/skins" becomes the
            // current theme's path followed by "/skins", while "~/controls" is returned unchanged.
            if (r[0] != '~')
            {
                r = Themes.GetThemePath(GeneralConfig.Theme) + r;
            }
            return r;
        }

        public static string GetPagePath()
        {
            string r = AppSettings.GetValue("contentpagepath");
            // Unlike the control path, the page path is never prefixed with the theme path.
            if (string.IsNullOrEmpty(r)) r = "~/admin";
            return r;
        }
    }
}
