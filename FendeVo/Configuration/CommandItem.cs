/*
 * Configuration entry for a command link, read from XML attributes, whose Url and display text are
 * adjusted when they are read.
 */
using System;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Common;
using System.Xml;
using System.Xml.Serialization;

namespace FendeVo.Configuration
{
    /// <summary>
    /// 动作项
    /// </summary>
    [Serializable]
    public class CommandItem
    {
        private string text = "";
        /// <summary>
        /// 显示文本
        /// </summary>
        [XmlAttribute("Name")]
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        private string url = "";
        /// <summary>
        /// 链接Url
        /// </summary>
        [XmlAttribute("Url")]
        public string Url
        {
            get
            {
                if (string.IsNullOrEmpty(url))
                    return "";
                // A stored "^" is returned as "&", so an attribute value of
                // "edit.aspx?id=1^mode=2" yields "edit.aspx?id=1&mode=2".
                return url.Replace("^", "&");
            }
            set { url = value; }
        }

        /// <summary>
        /// 取得语言文化的文本
        /// </summary>
        public string GetCultureText
        {
            get
            {
                // A leading "$" marks a resource key: "$menu.edit" is looked up as "menu.edit"
                // through MContext.GetString, and any other text is returned as is; the length
                // check keeps empty text from being indexed.
                if (text.Length > 0 && text[0] == '$')
                {
                    return MContext.GetString(text.Substring(1));
                }
                return text;
            }
        }
    }
}
