/*
 * Keeps a process-wide table of regex patterns and replacement texts, filled by Add and applied by
 * Write.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace Meta.Portal
{
    public class CopyrightInfo
    {
        static NameValueCollection data;
        public static void Add(string r, string text)
        {
            if (data == null)
            {
                data = new NameValueCollection();
            }

            // Patterns are stored lowercased; adding the same one twice makes the lookup return
            // both texts joined by a comma.
            data.Add(r.ToLower(), text);
        }
        internal static void Write(ref string text)
        {
            if (data == null)
            {
                return;
            }
            foreach (string key in data.Keys)
            {
                // Patterns are applied case-insensitively, in insertion order.
                Regex r = new Regex(key, RegexOptions.IgnoreCase);
                text = r.Replace(text, data[key]);
            }
        }
    }
}
