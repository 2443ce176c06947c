/*
 * Gathers script and stylesheet tags for a generated page and splices them into its head. Entries
 * are keyed by their lowercased source, so adding the same URL twice keeps a single tag. Write
 * then places every entry before the closing head tag, or at the very top when the page has none.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;

namespace Meta.Generating
{
    public class HtmlHead
    {
        private Template tp;
        NameValueCollection data = new NameValueCollection();

        public HtmlHead(Template t)
        {
            tp = t;
            // Setting the template's meta.js attribute opts out. Otherwise the embedded meta.js
            // resource is always registered, prefixed with the host path when absolute paths are
            // configured.
            if (!tp.Attributes.GetBool("meta.js"))
            {
                GeneratConfig sp = GeneratConfig.GetConfig();
                string hostpath = sp.AbsolutePath ? sp.Hostpath : "";
                AddScript(hostpath + ResourceLoader.GetWebResourceUrl(this.GetType(), "Meta.Generating.Utils.meta.js"));
            }
        }

        public void Add(string key, string value)
        {
            data[key.ToLower()] = value;
        }

        public void AddStyle(string src)
        {
            this.Add(src, "<link rel=\"stylesheet\" href=\"" + src + "\" type=\"text/css\" />");
        }
        public void AddScript(string src)
        {
            this.Add(src, "<script type=\"text/javascript\" src=\"" + src + "\"></script>");
        }

        public virtual void Write(ref string text)
        {
            text = text.Trim();
            Regex reg = new Regex("</head>", RegexOptions.IgnoreCase);
            if (reg.IsMatch(text))
            {
                // Regex.Replace inserts the entries before every case-insensitive </head> match,
                // not just the first.
                text = reg.Replace(text, this.ToString() + "\r\n</head>");
            }
            else
            {
                text = this.ToString() + "\r\n" + text;
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string key in data.Keys)
            {
                sb.AppendLine(data[key]);
            }
            return sb.ToString();
        }
    }
}
