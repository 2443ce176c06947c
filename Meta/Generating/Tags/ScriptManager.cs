/*
 * Collects page scripts under lower-cased keys, keeping only the first script registered for each
 * key. It emits them as text: every registered script in insertion order, then one inline block
 * whose window.onload function runs all on-load snippets in order. Write splices that text into a
 * page string before a marker.
 */
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;

namespace Meta.Generating.Tags
{
    /// <summary>
    /// 页面脚本: 按键登记(同键只取第一次), 写到页面末尾; 页面载入时执行的脚本合为一段
    /// </summary>
    public class ScriptManager
    {
        private NameValueCollection scripts = new NameValueCollection();
        private NameValueCollection onload = new NameValueCollection();

        public void RegisterScript(string key, string script)
        {
            // Keys are lower-cased, so registrations differing only in case collide. The test is
            // on an empty value, not on whether the key is present.
            if (string.IsNullOrEmpty(scripts[key.ToLower()]))
            {
                scripts.Add(key.ToLower(), script);
            }
        }

        /// <summary>
        /// 回调脚本 ___Callback 所在的 meta.js
        /// </summary>
        public void RegisterAjaxScriptInclude()
        {
            // The resource name matches the assembly-level WebResource declaration for meta.js.
            RegisterScript("meta.js", "<script type='text/javascript' src='"
                + ResourceLoader.GetWebResourceUrl(typeof(ScriptManager), "Meta.Generating.Utils.meta.js") + "'></script>");
        }

        public void RegisterBodyOnLoad(string key, string script)
        {
            if (string.IsNullOrEmpty(onload[key.ToLower()]))
            {
                onload.Add(key.ToLower(), script);
            }
        }

        /// <summary>
        /// 写在 sign(正则, 不分大小写)之前; 文本中没有 sign 时写在末尾
        /// </summary>
        public virtual void Write(ref string text, string sign)
        {
            // sign is used as a regex pattern. Every match is replaced by the scripts followed by
            // sign itself, so the marker is written back in sign's own casing. The replacement
            // string is subject to Regex substitution syntax.
            Regex re = new Regex(sign, RegexOptions.IgnoreCase);
            if (re.IsMatch(text))
                text = re.Replace(text, this.ToString() + sign);
            else
                text = text + this.ToString();
        }

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            foreach (string key in scripts.Keys)
            {
                s.Append("\n");
                s.Append(scripts[key]);
            }
            if (onload.Count > 0)
            {
                // Assigning window.onload replaces any handler set earlier on the page; each
                // snippet gets a trailing semicolon.
                s.Append("\n<script type='text/javascript'>\nwindow.onload=function(){\n");
                foreach (string key in onload.Keys)
                {
                    s.Append(onload[key]).Append(";\n");
                }
                s.Append("};\n</script>");
            }
            return s.ToString();
        }
    }
}
