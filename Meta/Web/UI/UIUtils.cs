/*
 * Small shared helpers. One builds user-control paths from the "controlpath" app setting, cached
 * in a static field after the first call. The other turns "a=1&b=2" text, such as the
 * ChannelGenerat callback argument, into a Hashtable.
 */
using System;

using Meta;

namespace Meta.Web.UI
{
    /// <summary>   
    /// 辅助方法   
    /// </summary>  
    public class UIUtils
    {
        static string controlPath;

        /// <summary>
        /// 用户控件地址
        /// </summary>        
        public static string ResolveControlUrl(string cfile)
        {
            // The setting is read once per application domain. After that, the cached value with
            // its trailing "/" is reused, so "controls" plus "x.ascx" gives "controls/x.ascx".
            if (controlPath == null)
            {
                controlPath = Locations.Fomat(MetaConfig.GetSection("appsettings").Get("controlpath"));
                if (!controlPath.EndsWith("/"))
                {
                    controlPath += "/";
                }
            }
            return controlPath + cfile;

        }

        /// <summary>
        /// "s=1&amp;check=0,2&amp;x" gives {s:"1", check:"0,2"}. Pieces without '=' are dropped,
        /// "a=b=c" keeps only "b", and a repeated key makes Hashtable.Add throw.
        /// </summary>
        public static System.Collections.Hashtable ToArray(string querydata)
        {
            System.Collections.Hashtable rm = new System.Collections.Hashtable();
            string[] all = querydata.Split('&');
            string[] pair;
            foreach (string item in all)
            {
                pair = item.Split('=');
                if (pair.Length > 1)
                {
                    rm.Add(pair[0], pair[1]);
                }
            }
            return rm;
        }
    }
}
