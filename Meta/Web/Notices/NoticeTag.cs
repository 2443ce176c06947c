/*
 * Gives the notice tag the first state-1 notice as its data. It returns a blank notice with empty
 * subject and body when there is none, and null when the lookup throws.
 */
using System.Collections.Generic;
using Meta.Portal.Tags;
using Meta.Portal;
using Meta.Web.Common;

namespace Meta.Web.Notices
{
    /// <summary>
    ///  Notice
    /// </summary>
    public class NoticeTag : DataView
    {
        /// <summary>
        /// 实例化Notice标签
        /// </summary>
        public NoticeTag(string expression)
            : base(expression)
        {
        }
        /// <summary>
        /// 实例化Notice标签
        /// </summary>
        public NoticeTag(string att, string par)
            : base(att, par)
        {
        }
        protected override object GetProvider()
        {
            try
            {
                // Page 1 of size 1 through the three-argument overload, which does not limit
                // results to effective notices.
                ObjectSet set = NoticeAccess.GetNotices(1, 1, 1);
                if (set.List.Count > 0)
                {
                    return set.List[0];
                }
                else
                    return new Notice() { Body = "", Subject = "" };
            }
            catch { }
            return null;
        }
    }
}
