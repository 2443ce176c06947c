/*
 * Describes a named group of UserApp items for members, serializable to XML with Title, Coding,
 * Enabled and UserGroup as attributes and the items as an "Items" array. It holds data only: each
 * property reads and writes its backing field with no checks, so Items stays null until a
 * serializer or caller sets it.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Meta.Member
{
    /// <summary>
    /// 会员节点组
    /// </summary>
    [Serializable]
    public class AppGroup
    {
        [XmlArray("Items")]
        public List<UserApp> Items
        {
            get { return items; }
            set { items = value; }
        }

        [XmlAttribute("Title")]
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        [XmlAttribute("Coding")]
        public string Coding
        {
            get { return coding; }
            set { coding = value; }
        }

        [XmlAttribute("Enabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        [XmlAttribute("UserGroup")]
        public string UserGroup
        {
            set { ugtype = value; }
            get
            {
                
                return ugtype;
            }
        }

        List<UserApp> items;
        string title;
        string coding;
        bool enabled;
        string ugtype;
    }
}
