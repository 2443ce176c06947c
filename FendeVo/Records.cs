/*
 * Keeps a short history of recently used keywords, authors and sources in one browser cookie. The
 * cookie has one sub-value per record type, each holding a URL-encoded comma list. SetRecord puts
 * new entries at the front and keeps at most ten. GetRecords turns the list back into Record
 * objects and skips blanks.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Meta.Web;
using Meta;
using RecordType = Meta.Web.UI.RecordType;

namespace FendeVo
{

    /// <summary>
    /// 记录类型.
    /// </summary>
    public class Records
    {
        /// <summary>
        /// Reading and writing share this cookie name; each RecordType name is a sub-key inside it.
        /// </summary>
        private static string key = "____meta_records";

        /// <summary>
        /// Gets the records.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static List<Record> GetRecords(RecordType type)
        {
            List<Record> list = new List<Record>();
            Meta.Web.CurrentContext context = MContext.Current;
            HttpCookie cookie = context.Context.Request.Cookies[key];
            // Without the cookie the result is an empty list, not null.
            if (cookie == null) return list;
            
            string tmp = context.Context.Server.UrlDecode(cookie.Values[type.ToString()]);
            if (tmp == null)
                tmp = "";

            string[] words = tmp.Split(',');
            Record rs;
            foreach (string word in words)
            {
                if (!string.IsNullOrEmpty(word) )
                {
                    rs = new Record();
                    rs.KeyWord = word;
                    list.Add(rs);
                }
            }
            return list;
        }

        /// <summary>
        /// Sets the record.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="records">The records.</param>
        public static void SetRecord(RecordType type, string[] records)
        {
            Meta.Web.CurrentContext context = MContext.Current;
            HttpCookie cookie = context.Context.Request.Cookies[key];
            if (cookie == null)
            {
                cookie = new HttpCookie(key);
                // The new cookie is added to the request collection, so GetRecords later in the
                // same request finds it.
                context.Context.Request.Cookies.Add(cookie);
            }
            string tmp = context.Context.Server.UrlDecode(cookie.Values[type.ToString()]);
            if (tmp == null)
                tmp = "";

            // Each record is pushed onto the front. With existing "x" and records {"a","b"}, the
            // text becomes "b,a,x", so later array entries end up first.
            foreach (string record in records)
            {
                if (!string.IsNullOrEmpty(record))
                {
                    if (tmp.Length > 0)
                        tmp = "," + tmp;
                    tmp = record + tmp;
                }
            }

            // Only the first ten comma entries are kept, so twelve entries drop the two oldest at
            // the end. Duplicates are not removed, so a word can appear more than once.
            string[] tmps = tmp.Split(',');
            if (tmps.Length > 10)
            {
                string[] tms = new string[10];
                for (int i = 0; i < 10; i++)
                {
                    tms[i] = tmps[i];
                }
                cookie.Values[type.ToString()] = context.Context.Server.UrlEncode(string.Join(",", tms));
            }
            else
            {
                cookie.Values[type.ToString()] = context.Context.Server.UrlEncode(tmp);
            }
            context.Context.Response.SetCookie(cookie);
        }

        /// <summary>
        /// Sets the record.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="record">The record.</param>
        public static void SetRecord(RecordType type, string record)
        {
            // A null or empty record is ignored.
            if (!string.IsNullOrEmpty(record))
            {
                SetRecord(type, new string[] { record });
            }
        }
    }
}
