/*
 * Describes one external login entry as a serializable model. Its five string properties map to
 * XML attributes of the same names under XmlSerializer. Name, Command, Url and CommandUrl start as
 * empty strings, so a missing attribute leaves them empty rather than null.
 */
using System;
using System.Xml.Serialization;

namespace Meta.UC
{
    /// <summary>
    /// 外部登录模型类
    /// </summary>
    [Serializable()]  
    public class External
    {
        private string command = "";
        private string commandUrl = "";
        private string name = "";
        private string url = "";
        /// <summary>
        /// This field has no initializer, so ImageUrl stays null until it is set or deserialized
        /// from an ImageUrl attribute.
        /// </summary>
        private string imageUrl;

        /// <summary>
        /// 外部登录名称
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            set { name = value; }
            get { return name; }
        }

        /// <summary>
        /// 命令
        /// </summary>
        [XmlAttribute("Command")]
        public string Command
        {
            set { command = value; }
            get { return command; }
        }

        /// <summary>
        /// URL(外部登录站点URL)
        /// </summary>
        [XmlAttribute("Url")]
        public string Url
        {
            set { url = value; }
            get { return url; }
        }

        /// <summary>
        /// CommandUrl
        /// </summary>
        [XmlAttribute("CommandUrl")]
        public string CommandUrl
        {
            set { commandUrl = value; }
            get { return commandUrl; }
        }

        /// <summary>
        /// 外部登录站点图片ImageUrl
        /// </summary>
        [XmlAttribute("ImageUrl")]
        public string ImageUrl
        {
            set { imageUrl = value; }
            get { return imageUrl; }
        }
    }
}
