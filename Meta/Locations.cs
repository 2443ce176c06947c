/*
 * Resolves bracketed placeholders in URLs from the locations config section. Get looks up one
 * name, and Fomat swaps each [name] token for its configured value, keeping unknown tokens as
 * written.
 */
using System.Text.RegularExpressions;

namespace Meta
{
    /// <summary>
    /// 路径占位符: [adminpath] 等取 meta.config locations 节中的同名设定
    /// </summary>
    public static class Locations
    {
        /// <summary>
        /// Only letters and underscores count inside the brackets, so [admin_path] matches but
        /// [path2] is left as text.
        /// </summary>
        private static readonly Regex placeholder = new Regex(@"\[(?<name>[a-zA-Z_]+)\]");

        public static string Get(string name)
        {
            NameValueCollectionConfig section = MetaConfig.GetSection("locations");
            return section == null ? null : section.Get(name);
        }

        /// <summary>
        /// 替换地址中已设定的占位符, 未设定的保持原样
        /// </summary>
        public static string Fomat(string url)
        {
            // Null, empty and bracket-free URLs are returned without running the regex.
            if (string.IsNullOrEmpty(url) || url.IndexOf('[') < 0) return url;
            return placeholder.Replace(url, delegate(Match m)
            {
                string value = Get(m.Groups["name"].Value);
                return value ?? m.Value;
            });
        }
    }
}
