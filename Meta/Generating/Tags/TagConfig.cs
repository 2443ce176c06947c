/*
 * Keeps the tag library registrations from tags.config in a Hashtable keyed by tag prefix. The
 * table is cached and rebuilt from the file on a cache miss. Register and Remove edit the XML file
 * directly, then drop the cache entry so the next read reloads the file.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Xml;
using System.Reflection;
using System.Web;
using Meta;
using System.Web.Caching;

namespace Meta.Generating.Tags
{
    public class TagConfig
    {
        /// <summary>
        /// The cache key shared by the loader, Refresh, Register and Remove.
        /// </summary>
        static string key = "____tagproviders";

        static Hashtable tagProviders
        {
            get
            {
                // Each access checks the cache first, so the file is parsed only after the entry
                // is missing or has been removed.
                Hashtable o = MCache.Get(key) as Hashtable;
                if (o == null)
                {
                    string fileName = MContext.MapPath(AppSettings.ConfigPath + "tags.config");
                    //Cache watch 

                    System.Web.Caching.CacheDependency fileDependency = new System.Web.Caching.CacheDependency(fileName);
                    o = new Hashtable();

                    XmlDocument doc = new XmlDocument();
                    // With no resolver, the XML loader does not fetch external DTDs or entities
                    // that the file refers to.
                    doc.XmlResolver = null;
                    doc.Load(fileName);
                    foreach (XmlNode node in doc.SelectSingleNode("root").ChildNodes)
                    {
                        // Comment nodes under root are skipped; every other child node becomes a
                        // TagRegister.
                        if (node.NodeType != XmlNodeType.Comment)
                        {
                            TagRegister tp = new TagRegister(node);
                            // For a repeated prefix the first entry in the file wins, and later
                            // ones are ignored.
                            if (o[tp.TagPrefix] == null) o.Add(tp.TagPrefix, tp);
                        }
                    }
                    // The file dependency is stored with the entry, so a change to tags.config can
                    // evict it.
                    MCache.Max(key, o , fileDependency);
                }
                return o;
            }
        }

        public static Hashtable GetConfig
        {
            get
            {
               return tagProviders; 
            }
        }



        /// <summary>
        /// Get
        /// </summary>
        public static TagRegister Get(string name)
        {
            // An unknown name returns null, because the Hashtable indexer gives null for a missing
            // key. Lookup is case-sensitive.
            if (tagProviders == null) return null;
            return (TagRegister)tagProviders[name];
        }

        public static void Refresh()
        {
            MCache.Remove(key);
        }

        /// <summary>
        /// Register
        /// </summary>
        public static void Register(TagRegister tag)
        {
            
            try
            {
                string fileName = MContext.MapPath(AppSettings.ConfigPath + "tags.config");
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(fileName); 
                XmlNode root = doc.SelectSingleNode("root");
                // A new Register element is appended without checking for duplicates. If the
                // prefix is already in the file, the earlier entry still wins when the file is
                // reloaded.
                XmlNode node = doc.CreateNode(XmlNodeType.Element, "Register", doc.NamespaceURI);
                XmlAttribute att = doc.CreateAttribute("Assembly");
                att.Value = tag.Assembly;
                node.Attributes.Append(att);
                att = doc.CreateAttribute("Namespace");
                att.Value = tag.NameSpace;
                node.Attributes.Append(att);
                att = doc.CreateAttribute("TagPrefix");
                att.Value = tag.TagPrefix;
                node.Attributes.Append(att);
                root.AppendChild(node);
                doc.Save(fileName);
                // Dropping the cache makes the next Get or GetConfig reload the saved file.
                MCache.Remove(key);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Remove
        /// </summary>
        public static void Remove(string tagPrefix)
        {
            string fileName = MContext.MapPath(AppSettings.ConfigPath + "tags.config");
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(fileName);
            XmlNode root = doc.SelectSingleNode("root");
            // Only the first matching non-comment node is removed. The loop breaks right after
            // RemoveChild because the child list changes under the enumeration.
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Comment && node.Attributes["TagPrefix"].Value == tagPrefix)
                {
                    root.RemoveChild(node);
                    break;
                }
            }
            // The file is saved and the cache cleared even when no node matched.
            doc.Save(fileName);
            MCache.Remove(key);
        }
    }
}
