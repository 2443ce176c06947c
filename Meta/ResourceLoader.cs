/*
 * Turns interface keys into display text: each key is its own default text, and meta.resx under
 * the config path may supply a translation. GetString and Replace both go through Lookup, which
 * expands $-joined keys, maps approval-state names to a numeric key, and falls back to the key
 * itself when there is no request or no entry. Texts loads the resx once into a static dictionary
 * that every later lookup reuses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Xml;

namespace Meta
{
    /// <summary>
    /// 界面文字资源. 键即默认(英文)文字; {configPath}meta.resx 中有该键时取其译文.
    /// 不是文字的键(如 approvestate.draft, noselected)在该文件中; "$Create$User" 是以 $ 连接的键
    /// </summary>
    public static class ResourceLoader
    {
        /// <summary>
        /// 取各键的文字并依次连接
        /// </summary>
        public static string GetString(params string[] keys)
        {
            // GetString("Model/Member", "Sms.Tip"): 资源文件与其中的键; 各资源都在 meta.resx
            if (keys.Length == 2 && keys[0].Contains("/")) return Lookup(keys[1]);
            // Other calls join the texts with no separator, so keys "a" and "b" give text(a) +
            // text(b); with no keys at all the result is the empty string.
            string text = "";
            foreach (string key in keys) text += Lookup(key);
            return text;
        }

        private static string Lookup(string key)
        {
            if (string.IsNullOrEmpty(key)) return key;
            // The key is split on $ after the leading one, each part is trimmed and looked up on
            // its own, and the results are joined by spaces, so "$Create$User" becomes
            // text(Create) + " " + text(User). This runs before the request check, so the
            // expansion also happens outside a request.
            if (key.StartsWith("$")) return string.Join(" ", Array.ConvertAll(key.Substring(1).Split('$'), k => Lookup(k.Trim())));
            // Outside a web request the resx is never read, and the key comes back unchanged.
            if (HttpContext.Current == null) return key;
            // 审核状态按值取文字, 同义名称(如 RetApproving)与 approvestate.allow 是同一键
            Meta.Data.ApproveState state;
            // Substring(13) drops the 13-character "approvestate." prefix. Any name the enum
            // accepts, ignoring case, is replaced by its number, so every name with the same value
            // resolves to one entry.
            if (key.StartsWith("approvestate.", StringComparison.OrdinalIgnoreCase) && Enum.TryParse(key.Substring(13), true, out state))
                key = "approvestate." + (int)state;
            string value;
            // The trimmed key is tried as written and then lower-cased. A key that started with a
            // space keeps one leading space in front of its translation.
            if (Texts().TryGetValue(key.Trim(), out value) || Texts().TryGetValue(key.Trim().ToLowerInvariant(), out value))
                return key.StartsWith(" ") ? " " + value : value;
            return key;
        }

        /// <summary>
        /// Assigned only by Texts and never cleared, so changes to meta.resx are not seen while the
        /// process runs.
        /// </summary>
        private static Dictionary<string, string> texts;

        /// <summary>
        /// meta.resx 的 data 项(名称与文字), 读一次
        /// </summary>
        private static Dictionary<string, string> Texts()
        {
            if (texts == null)
            {
                // Entries are collected in a local dictionary and published only when complete. A
                // missing file publishes an empty dictionary, and the file is not looked for
                // again.
                Dictionary<string, string> read = new Dictionary<string, string>();
                string file = MContext.MapPath(AppSettings.ConfigPath + "meta.resx");
                if (File.Exists(file))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(file);
                    foreach (XmlElement data in doc.SelectNodes("/root/data"))
                        read[data.GetAttribute("name")] = data["value"].InnerText;
                }
                texts = read;
            }
            return texts;
        }

        /// <summary>
        /// 把配置中的名称(菜单、实体名等)换成资源文字
        /// </summary>
        public static string Replace(string text)
        {
            return Lookup(text);
        }

        public static string Replace(string text, object args)
        {
            return Lookup(text);
        }

        /// <summary>
        /// 程序集内嵌资源的 WebResource.axd 地址
        /// </summary>
        public static string GetWebResourceUrl(Type type, string resourceName)
        {
            // Uses the current handler's ClientScript when it is a Page. Otherwise it uses a new
            // Page, so a URL can be built outside a page request.
            Page page = HttpContext.Current == null ? null : HttpContext.Current.Handler as Page;
            if (page == null) page = new Page();
            return page.ClientScript.GetWebResourceUrl(type, resourceName);
        }
    }
}
