/*
 * Keeps the registry of tag prefixes read from tags.config under the configuration path. The
 * registry is built on demand into a Hashtable keyed by TagPrefix and cached with a dependency on
 * the file, so edits to the file drop it. Register and Remove edit the file directly and then
 * clear the cache, so the next lookup reloads it.
 */
using System;
using System.Xml;
using System.Web.Caching;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using System.Collections;

namespace Meta.Portal.Tags
{

    public class TagConfig
    {
        static string key = "____tagproviders";

        private static Hashtable tagProviders
        {
            get
            {
                Hashtable tags = MCache.Get(key) as Hashtable;
                if (tags == null)
                {
                    Web.CurrentContext context = MContext.Current;
                    string path = context.MapPath(AppSettings.ConfigPath + "tags.config");
                    CacheDependency fileDependency = new CacheDependency(path);

                    tags = new Hashtable();

                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.XmlResolver = null;
                    xmlDocument.Load(path);

                    // Every non-comment child of root becomes a TagRegister. When a prefix
                    // repeats, the first entry wins.
                    foreach (XmlNode node in xmlDocument.SelectSingleNode("root").ChildNodes)
                    {
                        if (node.NodeType != XmlNodeType.Comment)
                        {
                            TagRegister register = new TagRegister(node);
                            if (tags[register.TagPrefix] == null)
                            {
                                tags.Add(register.TagPrefix, register);
                            }
                        }
                    }
                    MCache.Max(key, tags, fileDependency);
                }
                return tags;
            }
        }


        public static Hashtable GetConfig
        {
            get
            {
                return tagProviders;
            }
        }

        public static TagRegister Get(string name)
        {
            if (tagProviders == null) return null;
            return (TagRegister)tagProviders[name];
        }
        public static void Refresh()
        {
            // Only drops the cached table; the next access reads the file again.
            MCache.Remove(key);
        }

        public static void Register(TagRegister tag)
        {
            try
            {
                Web.CurrentContext context = MContext.Current;
                string path = context.MapPath(AppSettings.ConfigPath + "tags.config");
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(path);
                XmlNode root = xmlDocument.SelectSingleNode("root");
                // Appends a Register element with Assembly, Namespace and TagPrefix attributes to
                // root without checking for an existing prefix. Because loading keeps the first
                // entry, a repeated prefix does not change lookups.
                XmlNode node = xmlDocument.CreateNode(XmlNodeType.Element, "Register", xmlDocument.NamespaceURI);
                XmlAttribute element = xmlDocument.CreateAttribute("Assembly");
                element.Value = tag.Assembly;
                node.Attributes.Append(element);
                element = xmlDocument.CreateAttribute("Namespace");
                element.Value = tag.NameSpace;
                node.Attributes.Append(element);
                element = xmlDocument.CreateAttribute("TagPrefix");
                element.Value = tag.TagPrefix;
                node.Attributes.Append(element);
                root.AppendChild(node);
                xmlDocument.Save(path);
                MCache.Remove(key);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void Remove(string tagPrefix)
        {
            Web.CurrentContext context = MContext.Current;
            string path = context.MapPath(AppSettings.ConfigPath + "tags.config");
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(path);
            XmlNode root = xmlDocument.SelectSingleNode("root");
            // Only the first node with a matching TagPrefix is removed. The break also stops the
            // loop before it would go on over a list that has just changed. Comments are skipped;
            // every other child of root must carry a TagPrefix attribute, or this line throws.
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Comment && node.Attributes["TagPrefix"].Value == tagPrefix)
                {
                    root.RemoveChild(node);
                    break;
                }
            }
            xmlDocument.Save(path);
            MCache.Remove(key);
        }
    }
}
