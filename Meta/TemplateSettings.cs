/*
 * Maps template.config to a list of named templates, each with an Enabled flag, a subject and a
 * body, serialized under an XML root element named root. GetConfig loads the list through
 * ConfigManager, and Get looks one template up by name through the indexer.
 */
using System;
using System.Collections.Generic;

namespace Meta
{ 
    using System.Xml.Serialization;


    [Serializable]
    [XmlRoot("root")]
    public class TemplateSettings : List<TemplateItem>, IConfig
    {
        public static TemplateSettings GetConfig()
        {
            return ConfigManager.GetConfig("template.config", typeof(TemplateSettings)) as TemplateSettings;
        }

        public TemplateItem this[string name]
        {
            get
            {
                // Linear scan where the first match wins, comparing both sides after lower-casing.
                // An unknown name gives null, while an item with no Name or a null name argument
                // throws.
                foreach (TemplateItem item in this)
                {
                    if (item.Name.ToLower() == name.ToLower())
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        public static TemplateItem Get(string name)
        {
            return GetConfig()[name];
        }

        #region IConfig 成员

        /// <summary>
        /// Must return the same file name that GetConfig passes to ConfigManager.
        /// </summary>
        public string GetConfigfile()
        {
            return "template.config";
        }

        #endregion
    }

    [Serializable]
    public class TemplateItem
    {
        private string name;
        private bool enabled;
        private string subject;
        private string body; 

        /// <summary>
        /// Name and Enabled are serialized as XML attributes, while Subject and Body are child
        /// elements.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [XmlAttribute("Enabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        [XmlElement("Subject")]
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        [XmlElement("Body")]
        public string Body
        {
            get { return body; }
            set { body = value; }
        }
    }
}
