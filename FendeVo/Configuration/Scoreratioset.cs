/*
 * Holds the score-ratio table from scoreratioset.config under the configuration path. On a cache
 * miss, GetConfig deserializes the file's Scoreratioset node and caches the result with a
 * dependency on that file. GetScoreratio finds an entry by group id and score type, and Save
 * writes the whole set back as XML.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

using Meta.Web;
using Meta;
using Meta.Web.Configuration;

namespace FendeVo.Configuration
{
    [Serializable]
    [XmlRoot("Scoreratioset")]
    public class Scoreratioset
    {
        [XmlArray("Items")]
        public List<Scoreratio> Items
        {
            get { return items; }
            set { items = value; }
        }

        public static Scoreratioset GetConfig
        {
            get
            {
                string path = MContext.Current.MapPath(AppSettings.ConfigPath + "scoreratioset.config");
                string cacheKey = "__Scoreratioset";
                // A cached copy is returned as it is; the file is read and parsed only when the
                // cache holds none.
                Scoreratioset groupset = MCache.Get(cacheKey) as Scoreratioset;
                if (groupset == null)
                {
                    XmlSerializer formatter = new XmlSerializer(typeof(Scoreratioset));
                    System.Web.Caching.CacheDependency file = new System.Web.Caching.CacheDependency(path);

                    System.Xml.XmlDocument Doc = new System.Xml.XmlDocument();
                    Doc.Load(path);
                    System.Xml.XmlNode Node = Doc.SelectSingleNode("Scoreratioset");
                    System.Xml.XmlNodeReader Reader = new System.Xml.XmlNodeReader(Node);
                    groupset = formatter.Deserialize(Reader) as Scoreratioset;
                    MCache.Max(cacheKey, groupset, file);
                }
                return groupset;
            }
        }

        public Scoreratio GetScoreratio(int gid, int type)
        {
            // Returns the first entry matching both values, or null when none does: gid 3 with
            // type 2 matches only an item whose GroupId is 3 and ScoreType is 2.
            foreach (Scoreratio o in this.Items)
            {
                if (o.GroupId == gid && o.ScoreType == type)
                {
                    return o;
                }
            }
            return null;
        }

        private List<Scoreratio> items = new List<Scoreratio>();
        public void Save()
        {
            string dir = AppSettings.ConfigPath;
            string physicalPath = MContext.Current.MapPath(dir + "/scoreratioset.config");
            this.Save(physicalPath);
        }

        /// <summary>
        /// Serializes the entire set and replaces the target file's contents.
        /// </summary>
        public void Save(string fileName)
        {
            XmlSerializer formatter = new XmlSerializer(typeof(Scoreratioset));
            System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(fileName);
            formatter.Serialize(writer, this);
            writer.Close();
        }
    }
}
