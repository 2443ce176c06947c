/*
 * Holds the list of Score entries read from scoreset.config. The list is cached in MCache with a
 * dependency on that file and reloaded when the entry is gone. An entry is found by Name through
 * the indexer or by ExtendName through Get, both ignoring case, and Save writes the list back as
 * XML.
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
    /// 评分机制设置对象
    /// </summary>
    [Serializable]
    [XmlRoot("Scoreset")]
    public class Scoreset
    {

        /// <summary>
        /// Starts as an empty list, so Items is non-null on a newly constructed instance.
        /// </summary>
        private List<Score> items = new List<Score>();

        [XmlArray("Items")]
        public List<Score> Items
        {
            get { return items; }
            set { items = value; }
        }

        public static Scoreset GetConfig
        {
            get
            {
                string fileName = MContext.Current.MapPath(AppSettings.ConfigPath + "scoreset.config");
                string cacheKey = "__Scoreset";
                Scoreset config = MCache.Get(cacheKey) as Scoreset;
                if (config == null)
                {
                    XmlSerializer mySerializer = new XmlSerializer(typeof(Scoreset));
                    CacheDependency cd = new CacheDependency(fileName);
                    XmlDocument document = new XmlDocument();
                    document.Load(fileName);
                    XmlNode node = document.SelectSingleNode("Scoreset");
                    XmlNodeReader reader = new XmlNodeReader(node);
                    config = mySerializer.Deserialize(reader) as Scoreset;
                    MCache.Max(cacheKey, config, cd);
                }
                return config;
            }
        }
        public Score this[string name]
        {
            get
            {
                foreach (Score i in Items)
                {
                    // Both sides are lower-cased, so "Post" matches "post". The first match in
                    // list order wins, and null is returned when none match.
                    if (i.Name.ToLower() == name.ToLower()) return i;
                }
                return null;
            }

        }

        public Score Get(string ext)
        {
            foreach (Score i in Items)
            {
                // Entries without an ExtendName are skipped rather than compared; as with the
                // indexer, null means no match.
                if (i.ExtendName != null && i.ExtendName.ToLower() == ext.ToLower()) return i;
            }
            return null;
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            string configpath = AppSettings.ConfigPath;
            string filename = MContext.Current.MapPath(configpath + "/scoreset.config");
            Save(filename);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="fileName">文件名.</param>
        public void Save(string fileName)
        {
            XmlSerializer s = new XmlSerializer(typeof(Scoreset));
            XmlWriter writer = XmlWriter.Create(fileName);
            s.Serialize(writer, this);
            writer.Close();
        }
    }
}
