/*
 * Maps an IPv4 address to a location name by a linear search of the ranges in ipdata.txt. Ranges
 * parses the file once into [start, end, location] triples and caches them against the file.
 * GetIPLocation converts the address and both bounds of each range to 32-bit numbers and returns
 * the location of the first range that contains the address. If no range matches, it returns an
 * empty string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web.Caching;

namespace Meta.Passport
{
    /// <summary>
    /// IP地址所在地: 查 {configPath}ipdata.txt 中的地址段, 每行 "起始IP 结束IP 所在地", # 开头为注释
    /// </summary>
    public static class IPScaner
    {
        public static string GetIPLocation(string ip)
        {
            long n = ToNumber(ip);
            // Null, unparsable and IPv6 input all map to -1 and produce an empty string.
            if (n < 0) return "";
            foreach (string[] r in Ranges())
            {
                // A bound that fails to parse becomes -1, so a bad start bound acts as 0 and a bad
                // end bound excludes every address.
                if (ToNumber(r[0]) <= n && n <= ToNumber(r[1]))
                    return r[2];
            }
            return "";
        }

        private static List<string[]> Ranges()
        {
            List<string[]> ranges = MCache.Get("MCACHE_IPDATA") as List<string[]>;
            if (ranges == null)
            {
                ranges = new List<string[]>();
                string file = MContext.MapPath(AppSettings.ConfigPath + "ipdata.txt");
                // When the file is missing, an empty list is returned without being cached, so the
                // file is checked again on every call.
                if (!File.Exists(file)) return ranges;
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] r = line.Trim().Split(new char[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                    if (r.Length == 3 && !r[0].StartsWith("#"))
                        ranges.Add(r);
                }
                MCache.Max("MCACHE_IPDATA", ranges, new CacheDependency(file));
            }
            return ranges;
        }

        private static long ToNumber(string ip)
        {
            IPAddress a;
            if (ip == null || !IPAddress.TryParse(ip.Trim(), out a) || a.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                return -1;
            byte[] b = a.GetAddressBytes();
            return ((long)b[0] << 24) | ((long)b[1] << 16) | ((long)b[2] << 8) | b[3];
        }
    }
}
