using System;
using System.Web;
using System.Web.UI;

namespace Meta
{
    /// <summary>
    /// 界面文字资源. 键即默认(英文)文字; 网站 App_GlobalResources/meta.resx 中有该键时取其译文.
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
            string text = "";
            foreach (string key in keys) text += Lookup(key);
            return text;
        }

        private static string Lookup(string key)
        {
            if (string.IsNullOrEmpty(key)) return key;
            if (key.StartsWith("$")) return string.Join(" ", Array.ConvertAll(key.Substring(1).Split('$'), k => Lookup(k.Trim())));
            if (HttpContext.Current == null) return key;
            // 审核状态按值取文字, 同义名称(如 RetApproving)与 approvestate.allow 是同一键
            Meta.Data.ApproveState state;
            if (key.StartsWith("approvestate.", StringComparison.OrdinalIgnoreCase) && Enum.TryParse(key.Substring(13), true, out state))
                key = "approvestate." + (int)state;
            try
            {
                string value = HttpContext.GetGlobalResourceObject("meta", key.Trim()) as string
                    ?? HttpContext.GetGlobalResourceObject("meta", key.Trim().ToLowerInvariant()) as string;
                if (value != null) return key.StartsWith(" ") ? " " + value : value;
            }
            catch (Exception)
            {
            }
            return key;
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
            Page page = HttpContext.Current == null ? null : HttpContext.Current.Handler as Page;
            if (page == null) page = new Page();
            return page.ClientScript.GetWebResourceUrl(type, resourceName);
        }
    }
}
