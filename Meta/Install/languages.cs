/*
 * Serves localized installer text through one shared instance. On first use it reads the install
 * folder's languages file and flattens the child element named after the current culture into a
 * table with lowercase keys. Get looks text up in that table.
 */
using System;
using System.Web;
using System.Xml;
using System.Collections;
using Meta;

namespace Meta.Install
{
    public class Languages
    {

        /// <summary>
        /// The constructor is private, so Instance is the only way to reach this object.
        /// </summary>
        private static Languages lang = new Languages();

        private string cultrue = "en-US";
        private Hashtable cultrueCfg;
        private XmlNodeList nds;

        /// <summary>
        /// 获取当前实例。
        /// </summary>
        /// <returns>当前实例。</returns>
        public static Languages Instance()
        {
            return lang;
        }

        /// <summary>
        /// 获取或设置当前语言名称。
        /// </summary>
        public string Cultrue
        {
            get
            {
                return cultrue;
            }
            set
            {
                // The section is reloaded only on a real name change or on first use, so setting
                // the same name again costs nothing.
                if (value != cultrue || cultrueCfg == null)
                {
                    cultrue = value;
                    cultrueCfg = GetSection(cultrue);
                }
            }
        }

        /// <summary>
        /// 获取键值。
        /// </summary>
        /// <param name="key">当前语言配置中的键。</param>
        /// <returns>返回对应的键值。</returns>
        public string Get(string key)
        {
            if (cultrueCfg == null)
            {
                cultrueCfg = GetSection(cultrue);
            }

            // Keys are lowercased both when stored and when looked up, so "Next" and "next" find
            // the same entry.
            object o = cultrueCfg[key.ToLower()];

            if (o != null)
            {
                return o.ToString();
            }

            // An unknown key returns the key itself, so untranslated text shows its key instead of
            // null.
            return key;
        }

        private Languages()
        {

        }


        private XmlNodeList Nodes()
        {
            if (nds == null)
            {
                string path = MContext.MapPath("~/install/languages.config");
                XmlDocument xdoc = new XmlDocument();
                try
                {
                    xdoc.Load(path);
                    nds = xdoc.SelectSingleNode("languages").ChildNodes;
                }
                catch
                {
                    // nds stays null here, so the next call tries to load the file again.
                    return xdoc.ChildNodes;
                }
            }
            return nds;
        }

        private XmlNode GetXmlNode(string section)
        {
            foreach (XmlNode node in Nodes())
            {
                string name = node.Name;
                if (name.ToLower() == section.ToLower())
                {
                    return node;
                }
            }
            return null;
        }

        private Hashtable GetSection(string section)
        {
            XmlNode node = GetXmlNode(section);
            Hashtable htcfg = new Hashtable();
            if (node != null)
            {
                foreach (XmlNode n in node.ChildNodes)
                {
                    // Each non-comment child needs key and value attributes, and Hashtable.Add
                    // throws on a key that repeats after lowercasing.
                    if (n.NodeType != XmlNodeType.Comment)
                        htcfg.Add(n.Attributes["key"].Value.ToLower(), n.Attributes["value"].Value);
                }
            }
            return htcfg;
        }

    }
}
