/*
 * Holds the list of TagDesgin entries that is XML-serialized to tagdesgin.config in the configured
 * config directory. On a cache miss, Current loads and deserializes the file and stores the result
 * with a dependency on it, so later reads share one cached instance until the file changes. The
 * name indexer searches that list, and Save serializes an instance back to disk.
 */
using System;
using System.Xml.Serialization;
using Meta;
using System.IO;
using System.Xml;
using Meta.Generating.Tags;
using System.Web;
using System.Web.Caching;

namespace Meta.Generating.Tags
{
    [Serializable()]
    [XmlRoot("TagDesginConfig")]
    public class TagDesginConfig
    {
        [XmlArray("Items")]
        public TagDesgin[] Items
        {
            get
            {
                return items;
            }
            set { items = value; }
        }
        TagDesgin[] items;

        /// <summary>
        /// Get
        /// </summary>
        public static TagDesginConfig GetConfig
        {
            get
            {
                return TagDesginConfig.Current;
            }
        }

        /// <summary>
        /// Current
        /// </summary>
        public static TagDesginConfig Current
        {
            get
            {
                string fileName =MContext.MapPath( AppSettings.ConfigPath+ "tagdesgin.config");
                string key = "___TagDesginConfig";
                TagDesginConfig data = MCache.Get(key) as TagDesginConfig;

                if (data == null)
                {
                    if (File.Exists(fileName))
                    {
                        XmlSerializer x = new XmlSerializer(typeof(TagDesginConfig));
                        System.Web.Caching.CacheDependency fileDependency = new System.Web.Caching.CacheDependency(fileName);
                        XmlDocument doc = new XmlDocument();
                        // With no resolver, external DTDs and entities referenced by the file are
                        // not fetched while loading.
                        doc.XmlResolver = null;
                        doc.Load(fileName);
                        XmlNode n = doc.SelectSingleNode("TagDesginConfig");
                        XmlNodeReader reader = new XmlNodeReader(n);
                        data = (TagDesginConfig)x.Deserialize(reader);
                        // The entry is cached with a CacheDependency on the config file, which in
                        // System.Web caching expires it when the file changes.
                        MCache.Max(key, data, fileDependency);
                    }
                    else
                    {
                        // A missing file yields an empty instance with null Items. It is not
                        // cached, so each read checks for the file again.
                        data = new TagDesginConfig();
                    }
                }
                return data;
            }
        }

       
        public TagDesgin this[string name]
        {
            get
            {
                // Names match case-insensitively and the first match wins. Null Items or no match
                // gives null, and every entry is expected to have a non-null Name.
                if (items == null) return null;
                foreach (TagDesgin tag in items)
                {
                    if (tag.Name.ToLower() == name.ToLower())
                    {
                        return tag;
                    }
                }
                return null;
            }
        }



        /// <summary>
        /// Save
        /// </summary>
        public void Save(string fileName)
        {
            XmlSerializer x = new XmlSerializer(typeof(TagDesginConfig));
            // XmlWriter.Create overwrites any existing file at that path.
            XmlWriter writer = XmlWriter.Create(fileName);
            x.Serialize(writer, this);
            writer.Close();
        }

        public void Save()
        {
            string fileDir = AppSettings.ConfigPath;
            string fileName = MContext.MapPath(fileDir + "/tagdesgin.config");
            Save(fileName);
        }
    }
}
