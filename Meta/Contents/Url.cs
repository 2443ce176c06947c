/*
 * One sitemap entry, serialized as XML attributes: loc, lastmod, changefreq and priority. All four
 * are plain strings. Changefreq defaults to "daily" and priority to "0.5" unless set.
 */
using System;
using System.Xml.Serialization;

namespace Meta.Contents
{
    /// <summary>
    /// Sitemap链接
    /// </summary>
    [Serializable]
    public class Url
    {
        string loc;
        string lastmod;
        /// <summary>
        /// These defaults apply to every new entry until they are overwritten.
        /// </summary>
        string changefreq = "daily";
        string priority = "0.5";

        [XmlAttribute("loc")]
        public string Loc
        {
            get { return loc; }
            set { loc = value; }
        }
        [XmlAttribute("lastmod")]
        public string Lastmod
        {
            get { return lastmod; }
            set { lastmod = value; }
        }
        [XmlAttribute("changefreq")]
        public string Changefreq
        {
            get { return changefreq; }
            set { changefreq = value; }
        }
        [XmlAttribute("priority")]
        public string Priority
        {
            get { return priority; }
            set { priority = value; }
        }
    }
}
