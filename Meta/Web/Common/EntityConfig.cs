/*
 * Holds the Entity entries read from ~/configs/entity.config and finds one by code. On a cache
 * miss, GetConfig deserializes the file's "Entitys" root and caches the result with a dependency
 * on that file. FindNode matches codes without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Meta.Web.Common
{
    [Serializable]
    [XmlRoot("Entitys")]
    public class EntityConfig
    {
        private List<Entity> items;

        [XmlArray("Items")]
        public List<Entity> Items
        {
            get { return items; }
            set { items = value; }
        }

        public static EntityConfig GetConfig
        {
            get
            {
                string path = System.Web.HttpContext.Current.Server.MapPath("~/configs/entity.config");
                string cachename = "___EntityConfig";
                EntityConfig result = MCache.Get(cachename) as EntityConfig;
                if (result == null)
                {
                    System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(EntityConfig));
                    System.Web.Caching.CacheDependency dependency = new System.Web.Caching.CacheDependency(path);
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    // With no resolver set, loading does not fetch external DTDs or entities.
                    doc.XmlResolver = null;
                    doc.Load(path);
                    System.Xml.XmlNode node = doc.SelectSingleNode("Entitys");
                    System.Xml.XmlNodeReader reader = new System.Xml.XmlNodeReader(node);
                    result = xs.Deserialize(reader) as EntityConfig;
                    MCache.Max(cachename, result, dependency);
                }
                return result;
            }
        }

        public Entity FindNode(string code)
        {
            // The argument is lower-cased once here and each item's Code is lower-cased when
            // compared, so "News" finds an entry coded "news"; when nothing matches, the result is
            // null.
            return FindNode(code.ToLower(), Items);
        }

        private Entity FindNode(string code, List<Entity> list)
        {
            foreach (Entity item in list)
            {
                if (item.Code.ToLower() == code)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
