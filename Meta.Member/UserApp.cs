/*
 * Serializable entry describing a user application, with each property mapped to an XML attribute
 * for XmlSerializer.
 */
namespace Meta.Member
{
    using System;
    using System.Xml.Serialization;


    [Serializable]
    public class UserApp
    {
        /// <summary>
        /// The string fields start empty, so a new instance reads "" for them rather than null.
        /// </summary>
        string command = "";
        string commandUrl = "";
        string name = "";
        string url = "";
        string imageUrl = "";

        private bool enabled;
        private string ugtype;

        [XmlAttribute("Name")]
        public string Name { get { return name; } set { name = value; } }

        [XmlAttribute("Command")]
        public string Command { get { return command; } set { command = value; } }

        [XmlAttribute("Url")]
        public string Url { get { return url; } set { url = value; } }

        [XmlAttribute("CommandUrl")]
        public string CommandUrl { get { return commandUrl; } set { commandUrl = value; } }
        
        [XmlAttribute("ImageUrl")]
        public string ImageUrl { get { return imageUrl; } set { imageUrl = value; } }

        [XmlAttribute("Enabled")]
        public bool Enabled { get { return enabled; } set { enabled = value; } }
        /// <summary>
        /// UserGroup is backed by ugtype, which, unlike the other strings, starts as null.
        /// </summary>
        [XmlAttribute("UserGroup")]

        public string UserGroup { get { return ugtype; } set { ugtype = value; } }
    }
}
