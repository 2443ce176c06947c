/*
 * Renders a list of contents as an RSS 2.0 document into an in-memory string. The public
 * constructor routes through a private one that owns a StringWriter, writes the XML declaration to
 * it directly, and picks or builds the channel. The XML body is written lazily by Write on the
 * first GetXml or ToString, and later calls return the same text. Subclasses can replace the style
 * sheet line, the channel body or each item through the virtual methods.
 */
using System.Web;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using Meta.Data;
using Meta;

namespace Meta.Contents
{
    /// <summary>
    /// Rss
    /// </summary>
    public class RssWriter : XmlTextWriter
    {
        /// <summary>
        /// 样式
        /// </summary>
        public string StyleSheet
        {
            get { return _styleSheet; }
            set { _styleSheet = value; }
        }
        /// <summary>
        /// Defaults to the resolved "rss" URL. Setting it to null or empty before the first GetXml
        /// suppresses the style sheet line.
        /// </summary>
        string _styleSheet = Urls.ResolveUrl( Urls.GetUrl("rss"));

        protected const string styleElement = "<?xml-stylesheet type=\"text/xsl\" href=\"{0}\" media=\"screen\"?>";
        StringWriter sw;
        Channel channel;
        /// <summary>
        /// 内容列表
        /// </summary>
        protected List<Content> contents;
        /// <summary>
        /// Guards Write so that repeated GetXml calls do not append a second document.
        /// </summary>
        bool isWrited = false;
        /// <summary>
        /// 写入样式
        /// </summary>
        /// <param name="path"></param>
        protected virtual void WriteStyleSheet(string path)
        {
            // The request scheme and host are put in front of the path, so this only works while
            // an HTTP request is current.
            WriteRaw(string.Format(styleElement, HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority+ path));
        }
        private RssWriter(List<Content> cons, Channel c, StringWriter sw) : base(sw)
        {
            // Without a channel, one is built from the site title, the site description and the
            // host path as NavigateUrl, so its link is derived through UrlStyle and FormatUrl.
            if (c == null)
            {
                channel = new Channel();
                SiteConfig config = SiteConfig.GetConfig();
                channel.ChannelName = config.SiteTitle;
                channel.NavigateUrl = MContext.HostPath;
                channel.Description = config.Description;
            }
            else
            {
                channel = c;
            }
            contents = cons;
            this.sw = sw;
            // The declaration goes straight into the StringWriter, ahead of the style sheet
            // instruction and anything else the XmlTextWriter writes.
            sw.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
        }

        /// <summary>
        /// Rss构造函数
        /// </summary>
        /// <param name="cons"></param>
        /// <param name="c"></param>
        public RssWriter(List<Content> cons, Channel c)
            : this(cons, c, new StringWriter())
        {
        }

        /// <summary>
        /// 返回Rss
        /// </summary>
        /// <returns></returns>
        public string GetXml()
        {
            if (!isWrited)
            {
                Write();
                isWrited = true;
            }
            return sw.ToString();
        }
        /// <summary>
        /// 返回Rss
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return GetXml();
        }

        /// <summary>
        /// 写条目
        /// </summary>
        /// <param name="c"></param>
        protected virtual void WriteItem(Content c)
        {
            WriteElementString("title", c.Subject);
            WriteElementString("link", c.PageUrl);
            // Dates are converted to UTC and formatted with the "r" pattern, which gives the RFC
            // 1123 form used by RSS.
            WriteElementString("pubDate", c.Dateline.ToUniversalTime().ToString("r"));
            WriteElementString("description", c.Description);
        }

        /// <summary>
        /// 输出rss
        /// </summary>
        /// <returns></returns>
        protected virtual void Write()
        {
            if (!string.IsNullOrEmpty(StyleSheet))
            {
                WriteStyleSheet(StyleSheet);
            }
            WriteStartElement("rss");
            WriteAttributeString("version", "2.0");
            WriteAttributeString("xmlns:dc", "http://purl.org/dc/elements/1.1/");
            WriteAttributeString("xmlns:slash", "http://purl.org/rss/1.0/modules/slash/");
            WriteAttributeString("xmlns:wfw", "http://wellformedweb.org/CommentAPI/");
            WriteStartElement("channel");
            WriteElementString("title", channel.ChannelName);
            WriteElementString("link", channel.Url);
            WriteElementString("description", channel.Description);
            foreach (Content c in contents)
            {
                WriteStartElement("item");
                WriteItem(c);
                WriteEndElement();
            }
            // The two closing calls end channel first and then rss.
            WriteEndElement();
            WriteEndElement();
        }
    }
}
