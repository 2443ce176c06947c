/*
 * Builds an RSS 2.0 document for a list of contents into an in-memory string. The constructor
 * writes the XML declaration straight into the backing StringWriter. GetXml then runs Write once
 * to add an optional stylesheet instruction, the rss and channel elements and one item per
 * content, and returns the buffer. WriteItem, Write and WriteStyleSheet are virtual, so subclasses
 * can change the item fields or the layout.
 */
using System.Collections.Generic;
using Meta.Portal.Channels;
using System.Xml;
using Meta.Diagnostics;
using Meta.Web;
using Meta;
using System.IO;
using System.Xml.Serialization;
using Meta.Web.Common;

namespace FendeVo
{
    public class RssWriter:XmlTextWriter
    {
       
        /// <summary>
        /// Format for the xml-stylesheet processing instruction, where {0} becomes the full
        /// stylesheet URL.
        /// </summary>
        protected const string styleElement = "<?xml-stylesheet type=\"text/xsl\" href=\"{0}\" media=\"screen\"?>";

        public string StyleSheet
        {
            get
            {
                return _styleSheet;
            }
            set
            {
                _styleSheet = value;
            }
        }

        /// <summary>
        /// Defaults to "/rss.xsl"; null or empty leaves out the stylesheet instruction.
        /// </summary>
        string _styleSheet = "/rss.xsl";

        protected virtual void WriteStyleSheet(string path)
        {
            // The href is the request scheme and host (with a port other than the scheme's default)
            // followed directly by the path. For example, scheme "http", host "a.b" and "/rss.xsl"
            // give "http://a.b/rss.xsl".
            this.WriteRaw(string.Format(styleElement, (MContext.Current.Context.Request.Url.Scheme + "://" + MContext.Current.Context.Request.Url.Authority+ path)));
        }

        /// <summary>
        /// The same StringWriter the base writer outputs to, kept here so GetXml can read the text
        /// back.
        /// </summary>
        StringWriter sw = null;
        /// <summary>
        /// Private constructor that takes the buffer, so the public constructor can hand one new
        /// StringWriter to both the base class and this field. A null channel is replaced by one
        /// built from the site title, the host URL and the meta description.
        /// </summary>
        RssWriter(List<Content> cons, Channel c, StringWriter sw) : base(sw)
        {
            if (c == null)
            {
                channel = new Channel();
                SiteConfig config = SiteConfig.GetConfig();
                channel.ChannelName = config.SiteTitle;
                channel.NavigateUrl = MContext.Current.HostUrl;
                channel.Description = config.MetaDescription;
            }
            else
            {
                channel = c;
            }
            
            this.contents = cons;
            
            this.sw = sw;
            
            // Written directly to the buffer rather than through the XML writer, so it comes
            // before everything Write produces.
            sw.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
           
        }
        Channel channel = null;
        protected List<Content> contents = null;
        public RssWriter(List<Content> cons,Channel c)
            : this(cons,c,new StringWriter())
        {
        }
        
        /// <summary>
        /// Makes Write run only once; later GetXml calls return the same text instead of appending
        /// a second document.
        /// </summary>
        bool isWrited = false;
        
        public string GetXml()
        {
            if (!isWrited)
            {
                Write();
                isWrited = true;
            }
            return sw.ToString();
        }

        public override string ToString()
        {
            return GetXml();
        }

        protected virtual void WriteItem(Content c)
        {
            
            this.WriteElementString("title", c.Subject);
            this.WriteElementString("link", c.PageUrl);
            // Written in RFC 1123 format in UTC, the form RSS uses for pubDate.
            this.WriteElementString("pubDate", c.Dateline.ToUniversalTime().ToString("r"));
            this.WriteElementString("description", c.Description);
        }

        protected virtual void Write()
        {
            if (!string.IsNullOrEmpty(StyleSheet))
            {
                WriteStyleSheet(StyleSheet);
            }

            this.WriteStartElement("rss");
            
            this.WriteAttributeString("version", "2.0");
            // Namespace declarations are written as ordinary attributes on the rss element.
            this.WriteAttributeString("xmlns:dc","http://purl.org/dc/elements/1.1/");
            this.WriteAttributeString("xmlns:slash","http://purl.org/rss/1.0/modules/slash/");
            this.WriteAttributeString("xmlns:wfw","http://wellformedweb.org/CommentAPI/");
            this.WriteStartElement("channel");
           
           
            this.WriteElementString("title", channel.ChannelName);
            this.WriteElementString("link", channel.Url);
            this.WriteElementString("description", channel.Description);

            foreach (Content c in contents)
            {
                this.WriteStartElement("item");
                WriteItem(c);
                 this.WriteEndElement();
                
            }


            // Closes channel and then rss; each item was already closed inside the loop.
            this.WriteEndElement();
            this.WriteEndElement();

        }
    }
}
