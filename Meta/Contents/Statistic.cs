/*
 * Holds the site-wide counters shown on the dashboard and renders them as one localized HTML
 * summary line. Instance returns the snapshot loaded from ContentDataProvider, cached and reloaded
 * once it is more than five minutes old. The online counts are recounted from UsersTracking on
 * every access. GetStatistic builds a cached list of IStatistic sources: this snapshot, a
 * ContentStatistic, and each enabled plugin whose type implements IStatistic. On every request it
 * puts a fresh Instance into slot 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Meta.Tasking;

namespace Meta.Contents
{
    /// <summary>
    /// 统计数据类，包含当前系统的基本数据统计
    /// </summary>
    public class Statistic:IStatistic
    {
        #region core

        private int totalUsers;
        public int TotalUsers
        {
            get { return totalUsers; }
            set { totalUsers = value; }
        }

        private int totalOnlines;
        public int TotalOnlines
        {
            get { return totalOnlines; }
            set { totalOnlines = value; }
        }

        private int totalContents;
        public int TotalContents
        {
            get { return totalContents; }
            set { totalContents = value; }
        }

        int todayOnlines;
        public int TodayOnlines
        {
            get { return todayOnlines; }
            set { todayOnlines = value; }
        }

        int todyContents;
        public int TodyContents
        {
            get { return todyContents; }
            set { todyContents = value; }
        }

        string newUsername;
        public string NewUsername
        {
            get { return newUsername; }
            set { newUsername = value; }
        }

        int onlines;
        public int Onlines
        {
            get { return onlines; }
            set { onlines = value; }
        }

        int registed;
        public int Registed
        {
            get { return registed; }
            set { registed = value; }
        }

        int anonymity;
        public int Anonymity
        {
            get { return anonymity; }
            set { anonymity = value; }
        }

        /// <summary>
        /// Set once when the object is created and read-only afterwards; LoadStatisticData uses it
        /// to judge the snapshot's age.
        /// </summary>
        DateTime createDate = DateTime.Now;
        public DateTime CreateDate
        {
            get { return createDate; }
        }

        /// <summary>
        /// NewUsername is the only value HTML-encoded here; the other values are integers or
        /// resource strings.
        /// </summary>
        public string HtmlText()
        {
            var url = Urls.ResolveUrl(Urls.GetUrl("onlines"));
            // With ShowTab enabled, the link becomes a script call that opens the online-user page
            // in a tab of the top frame.
            if (SiteConfig.GetConfig().ShowTab)
                url = "javascript:top.createtab(\"在线用户\",\"" + url + "\")";
            return ResourceLoader.GetString("Users") + ":" + TotalUsers + "&nbsp;&nbsp;" + ResourceLoader.GetString("New User") + ":" + HttpUtility.HtmlEncode(NewUsername) + "&nbsp;&nbsp;" + ResourceLoader.GetString("Visit") + ":" + TotalOnlines + " - " + ResourceLoader.GetString("Today")+":" + TodayOnlines + "&nbsp;&nbsp;" + ResourceLoader.GetString("Contents") + ":" + TotalContents + " - " + ResourceLoader.GetString("Today")+":" + TodyContents + "&nbsp;&nbsp;<a href='" + url + "'>" + ResourceLoader.GetString(new string[] { "Online", "User" })+"</a> - " +  Onlines +ResourceLoader.GetString("Online")+ " - " + Registed + ResourceLoader.GetString("Login") + "," + Anonymity + ResourceLoader.GetString("Anonymous");
        }

        public string Title()
        {
            return ResourceLoader.GetString("Site");
        }
        #endregion

        /// <summary>
        /// 获取数据类实例
        /// </summary>
        public static Statistic Instance
        {
            // Each read goes through the cache and recounts online users, so successive reads may
            // return different snapshot objects.
            get 
            {
                return Statistic.LoadStatisticData();
            }
        }

        private static Statistic LoadStatisticData()
        {
            var cnk = "MCACHE_SITE_STATISTIC";
            Statistic st = MCache.Get(cnk) as Statistic;
            // Reloads when nothing is cached or when the cached snapshot was created more than
            // five minutes ago.
            if (st == null || st.CreateDate.AddMinutes(5)<DateTime.Now)
            {
                st = ContentDataProvider.Instance().LoadStatisticData();
                MCache.Insert(cnk, st, 300);
            }

            //以下为需要快速加载的数据
            var olns = Meta.Passport.UsersTracking.UsersOnline();
            st.Onlines = olns.Count;
            st.Registed = 0;
            // The online table is locked through its SyncRoot while the loop walks its keys.
            lock (olns.SyncRoot)
            {
                foreach (var key in olns.Keys)
                {
                    var on = olns[key] as Meta.Passport.UserOnline;
                    if (on != null && on.Registed) st.Registed++;
                }
            }
            // With 12 users online and 4 of them registered, Anonymity is 8.
            st.Anonymity = st.Onlines - st.Registed;

            return st;
        }

        public static List<IStatistic> GetStatistic()
        {
            var cnk = "MCACHE_CMS_STATISTIC";
            List<IStatistic> sts = MCache.Get(cnk) as List<IStatistic>;
            if (sts == null)
            {
                sts = new List<IStatistic>();
                // Holds the Statistic object at index 0, which is replaced with the current Instance
                // each time the list is requested.
                sts.Add(Instance);
                sts.Add(new ContentStatistic());

                try
                {
                    var items = PluginConfig.GetConfig().Items;
                    foreach (var item in items)
                    {
                        if (item.Enabled)
                        {
                            try
                            {
                                // Comparing with typeof(IStatistic) confirms the same interface
                                // type, not just one with the same full name.
                                var ti = item.Type.GetInterface(typeof(IStatistic).FullName);
                                if (ti == typeof(IStatistic))
                                {
                                    var st = item.CreateInstance() as IStatistic;
                                    sts.Add(st);
                                }
                            }
                            catch { }
                        }
                    }
                }
                catch { }

                // Inserted without an expiry argument; slot 1 holds the ContentStatistic added
                // above.
                MCache.Insert(cnk, sts);
            }
            sts[0] = Instance;
            return sts;
        }
    }
}
