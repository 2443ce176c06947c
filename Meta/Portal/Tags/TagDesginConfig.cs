/*
 * Loads the tag design list from tagdesgin.config with XmlSerializer, caches it with a dependency
 * on the file, and can write it back. Current loads the file, selects the TagDesginConfig root and
 * deserializes from that node. The indexer finds an item by name without regard to case.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Web;
using System.Web.Caching;

namespace Meta.Portal.Tags
{
    [XmlRoot("TagDesginConfig")]
    [Serializable]
    public class TagDesginConfig
    {
        private TagDesgin[] items;

        [XmlArray("Items")]
        public TagDesgin[] Items
        {
            get { return items; }
            set { items = value; }
        }

        public static TagDesginConfig GetConfig
        {
            // Alias of Current.
            get { return Current; }
        }

        public static TagDesginConfig Current
        {
            get
            {
                string tagconfigfile = HttpContext.Current.Server.MapPath(Meta.AppSettings.ConfigPath + "tagdesgin.config");
                string key = "___TagDesginConfig";
                TagDesginConfig tagdesginconfig = Meta.MCache.Get(key) as TagDesginConfig;

                if (tagdesginconfig == null)
                {
                    XmlSerializer xmlserializer = new XmlSerializer(typeof(TagDesginConfig));
                    // The file dependency evicts the cached object when tagdesgin.config changes,
                    // so the next access reparses it.
                    CacheDependency cachedependency = new CacheDependency(tagconfigfile);

                    XmlDocument xmldocument = new XmlDocument();
                    // With a null resolver, Load does not fetch external DTDs or entities.
                    xmldocument.XmlResolver = null;
                    // Load throws when the file is missing, and nothing is cached in that case.
                    xmldocument.Load(tagconfigfile);

                    XmlNode node = xmldocument.SelectSingleNode("TagDesginConfig");

                    XmlNodeReader xmlnodereader = new XmlNodeReader(node);

                    tagdesginconfig = xmlserializer.Deserialize(xmlnodereader) as TagDesginConfig;
                    Meta.MCache.Max(key, tagdesginconfig, cachedependency);
                }
                return tagdesginconfig;
            }
        }

        public TagDesgin this[string name]
        {
            get
            {
                // Linear search where the first match wins, comparing ToLower forms, so "List"
                // finds an item named "list".
                foreach (TagDesgin tc in items)
                {
                    if (tc.Name.ToLower() == name.ToLower())
                        return tc;
                }
                return null;
            }
        }

        public void Save(string fileName)
        {
            XmlSerializer xmlserializer = new XmlSerializer(typeof(TagDesginConfig));
            // Overwrites the target file. When that file is tagdesgin.config, the cache dependency
            // drops the cached copy.
            XmlWriter xmlwriter = XmlWriter.Create(fileName);
            xmlserializer.Serialize(xmlwriter, this);
            xmlwriter.Close();
        }

        public void Save()
        {
            string configPath = Meta.AppSettings.ConfigPath;
            string tagconfigfile = HttpContext.Current.Server.MapPath(configPath + "/tagdesgin.config");
            this.Save(tagconfigfile);
        }
    }
}
