/*
 * Renders its pairs as hidden input elements and inserts them into page text ahead of a marker.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;

namespace Meta.Portal
{
    public class ViewState : NameValueCollection
    {
        public virtual void Write(ref string text, string sign)
        {
            Regex r = new Regex(sign, RegexOptions.IgnoreCase);
            // Every case-insensitive match of sign is replaced by the inputs followed by sign as
            // given, so "</FORM>" with sign "</form>" comes out lowercased.
            text = r.Replace(text, this.ToString() + sign);
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("\n");
            foreach (string key in this.Keys)
            {
                // Keys become element ids unchanged, while values are HTML-encoded.
                sb.Append(string.Format("<input id=\"{0}\" type=\"hidden\" value=\"{1}\" />", key, System.Net.WebUtility.HtmlEncode(this[key])));
                sb.Append("\n");
            }

            return sb.ToString();
        }
    }
}
