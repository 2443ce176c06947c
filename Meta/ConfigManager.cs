/*
 * Reads and writes XML config files under AppSettings.ConfigPath. Typed configs are deserialized
 * once and cached under a key from the lower-cased file name with a file dependency, so editing
 * the file evicts them; SaveConfig serializes and removes the same key so the next read reloads.
 * The key/value form read by name is parsed on every call and not cached.
 */
using System;
using System.IO;
using System.Text;
using System.Web.Caching;
using System.Xml;
using System.Xml.Serialization;

namespace Meta
{
    /// <summary>
    /// {configPath} 下以 XmlSerializer 存取的配置文件, 读出的对象缓存到文件改动为止
    /// </summary>
    public static class ConfigManager
    {
        private static string FileName(string file)
        {
            return MContext.MapPath(AppSettings.ConfigPath + file);
        }

        public static object GetConfig(string file, Type type)
        {
            string key = "MCACHE_CONFIG_" + file.ToLower();
            object config = MCache.Get(key);
            if (config == null)
            {
                string path = FileName(file);
                // A missing file returns null and nothing is cached, so the file is checked again
                // next time.
                if (!File.Exists(path)) return null;
                config = SerializationHelper.Load(type, path);
                MCache.Max(key, config, new CacheDependency(path));
            }
            return config;
        }

        /// <summary>
        /// 键值形式的配置文件 {name}.config, 根元素下各项为 &lt;add key="" value=""/&gt;
        /// </summary>
        public static object GetConfig(string name)
        {
            string path = FileName(name + ".config");
            if (!File.Exists(path)) return null;
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return new NameValueCollectionConfig(doc.DocumentElement);
        }

        public static void SaveConfig(IConfig config)
        {
            SaveConfig(config.GetConfigfile(), config);
        }

        public static void SaveConfig(string file, object config)
        {
            string path = FileName(file);
            // The parent folder is created when absent, and the file is overwritten as indented
            // UTF-8.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (XmlTextWriter writer = new XmlTextWriter(path, Encoding.UTF8))
            {
                writer.Formatting = System.Xml.Formatting.Indented;
                SerializationHelper.GetXmlSerializer(config.GetType()).Serialize(writer, config);
            }
            // The key must be built exactly as in GetConfig for the cached copy to be dropped.
            MCache.Remove("MCACHE_CONFIG_" + file.ToLower());
        }
    }
}
