/*
 * Describes one downloadable patch or application entry as plain strings that XmlSerializer can
 * read from and write to an XML document whose root element is named "root". Each public property
 * maps to a child element named after the property, since none carries its own XML attribute. No
 * value is parsed or checked, so sizes, dates and URLs stay as the raw text of the document.
 */
using System;
using System.Xml.Serialization;

namespace Meta.Platform.ComponentModel
{
    [Serializable]
    [XmlRoot("root")]
    public class Patch
    {
        /// <summary>
        /// Code starts as "0", so it keeps that value when the XML has no Code element; every other
        /// field stays null in that case.
        /// </summary>
        private string code = "0";
        private string description;
        private string appname;
        private string version;
        private string downUrl;
        private string imageUrl;
        private string author;
        private string postdate;
        private string appclass;
        private string access;
        /// <summary>
        /// Size is kept as raw text with no unit or numeric parsing.
        /// </summary>
        private string size;

        public string Size
        {
            get { return size; }
            set { size = value; }
        }
        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string AppName
        {
            get { return appname; }
            set { appname = value; }
        }

        public string AppClass
        {
            get { return appclass; }
            set { appclass = value; }
        }
        public string Access
        {
            get { return access; }
            set { access = value; }
        }
        public string Author
        {
            get { return author; }
            set { author = value; }
        }
        public string Postdate
        {
            get { return postdate; }
            set { postdate = value; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public string DownUrl
        {
            get { return downUrl; }
            set { downUrl = value; }
        }

        public string ImageUrl
        {
            get { return imageUrl; }
            set { imageUrl = value; }
        }
    }
}
