/*
 * Reads and writes sectioned key/value settings kept in meta.config under the configured config
 * path. Reads go through GetDocument, which caches the parsed XmlDocument with a dependency on the
 * file. GetSection wraps one section node in a NameValueCollectionConfig, which copies its <add
 * key value> items into an ordered list and a name-value collection. SetValue loads a separate
 * copy from disk under a lock, edits it, saves it and then drops the cached document so the next
 * read reloads the file. When the file does not exist, readers see an empty <meta> root.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Web.Caching;
using System.Xml;

namespace Meta
{
    /// <summary>
    /// {configPath}meta.config: 按节存放的键值设定, 如 &lt;meta&gt;&lt;appsettings&gt;&lt;add key="" value=""/&gt;&lt;/appsettings&gt;&lt;/meta&gt;
    /// </summary>
    public static class MetaConfig
    {
        /// <summary>
        /// Cache key shared by GetDocument, which stores the parsed document, and SetValue, which
        /// evicts it after saving.
        /// </summary>
        private const string key = "MCACHE_CONFIG_META";
        /// <summary>
        /// Serialises SetValue's load, edit and save sequence so two writers cannot overwrite each
        /// other's change; reads never take this lock.
        /// </summary>
        private static readonly object locker = new object();

        public static string ConfigFile
        {
            get { return MContext.MapPath(AppSettings.ConfigPath + "meta.config"); }
        }

        private static XmlDocument GetDocument()
        {
            XmlDocument doc = MCache.Get(key) as XmlDocument;
            if (doc == null)
            {
                doc = new XmlDocument();
                // A missing file gives an in-memory document holding only a <meta> root, and that
                // document is not cached, so every read checks the disk again until the file
                // exists.
                if (File.Exists(ConfigFile))
                {
                    doc.Load(ConfigFile);
                    // The CacheDependency on the file lets an outside edit of meta.config evict
                    // the entry.
                    MCache.Max(key, doc, CreateCacheDependency());
                }
                else
                {
                    doc.AppendChild(doc.CreateElement("meta"));
                }
            }
            return doc;
        }

        public static CacheDependency CreateCacheDependency()
        {
            return new CacheDependency(ConfigFile);
        }

        /// <summary>
        /// 取节点原始XML, 没有时返回null
        /// </summary>
        public static XmlNode GetXmlNode(string name)
        {
            // name is an XPath relative to the <meta> root, so "appsettings" selects the first
            // <appsettings> child; the result is null when nothing matches.
            return GetDocument().DocumentElement.SelectSingleNode(name);
        }

        /// <summary>
        /// 取一节设定, 没有该节时返回null
        /// </summary>
        public static NameValueCollectionConfig GetSection(string name)
        {
            XmlNode node = GetXmlNode(name);
            // Each call builds a new wrapper by scanning the node again.
            return node == null ? null : new NameValueCollectionConfig(node);
        }

        public static NameValueCollectionConfig _AppSettings
        {
            get { return GetSection("appsettings"); }
        }

        /// <summary>
        /// 写入一项设定并保存文件, 节或项不存在时添加
        /// </summary>
        public static void SetValue(string section, string name, string value)
        {
            lock (locker)
            {
                // Works on a document freshly loaded from disk rather than the cached one, so the
                // cached instance is never edited.
                XmlDocument doc = new XmlDocument();
                if (File.Exists(ConfigFile))
                    doc.Load(ConfigFile);
                else
                    doc.AppendChild(doc.CreateElement("meta"));
                XmlNode node = doc.DocumentElement.SelectSingleNode(section);
                if (node == null)
                    node = doc.DocumentElement.AppendChild(doc.CreateElement(section));
                XmlElement item = null;
                // The loop does not stop at the first hit, so when keys repeat the last matching
                // element is the one updated.
                foreach (XmlNode child in node.ChildNodes)
                {
                    if (child is XmlElement && ((XmlElement)child).GetAttribute("key") == name)
                        item = (XmlElement)child;
                }
                if (item == null)
                {
                    item = doc.CreateElement("add");
                    item.SetAttribute("key", name);
                    node.AppendChild(item);
                }
                item.SetAttribute("value", value);
                // Eviction follows the save so the next GetDocument reloads the written file.
                doc.Save(ConfigFile);
                MCache.Remove(key);
            }
        }
    }

    /// <summary>
    /// 一节键值设定, 各项为 &lt;add key="" value=""/&gt;
    /// </summary>
    public class NameValueCollectionConfig
    {
        /// <summary>
        /// 一项设定
        /// </summary>
        public class NVItem
        {
            public NVItem(string key, string value)
            {
                Key = key;
                Value = value;
            }

            public string Key { get; private set; }

            public string Value { get; private set; }
        }

        private readonly ArrayList items = new ArrayList();
        private readonly NameValueCollection collection = new NameValueCollection();

        /// <summary>
        /// Only element children that carry a key attribute are read, and a missing value attribute
        /// gives an empty string. With duplicate keys, items keeps every entry in document order,
        /// while the collection indexer keeps the last value; for example a="1" then a="2" gives
        /// Get("a") == "2".
        /// </summary>
        public NameValueCollectionConfig(XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                XmlElement e = child as XmlElement;
                if (e == null || !e.HasAttribute("key")) continue;
                items.Add(new NVItem(e.GetAttribute("key"), e.GetAttribute("value")));
                collection[e.GetAttribute("key")] = e.GetAttribute("value");
            }
        }

        public NameValueCollection Collection
        {
            get { return collection; }
        }

        /// <summary>
        /// 按原顺序的全部项(NVItem)
        /// </summary>
        public ArrayList GetArray()
        {
            return items;
        }

        public string Get(string key)
        {
            return collection[key];
        }

        public int GetInt(string key)
        {
            // Passes 0 as the default value to TypeParse.ToInt. GetBool passes false in the same
            // way.
            return TypeParse.ToInt(collection[key], 0);
        }

        public bool GetBool(string key)
        {
            return TypeParse.ToBoolean(collection[key], false);
        }
    }
}
