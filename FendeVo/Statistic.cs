/*
 * Gathers the site's operating figures for display. Current returns a cached snapshot of stored
 * counts from the data provider, reloaded once it is older than five minutes, and on every call
 * refreshes the online, logged-in and guest counts from the live user tracking table. GetStatistic
 * builds the list of IStatistic providers once per cache lifetime: site config, this class,
 * content statistics, and any exported IStatistic types in the assemblies of enabled content types
 * and modules. Each call returns a copy with the Statistic entry replaced by a fresh Current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;
using System.Reflection;
using Meta.Portal.Channels;
using FendeVo.Configuration;
using IStatistic = Meta.Contents.IStatistic;

namespace FendeVo
{
    /// <summary>
    /// 网站的运营统计数据.
    /// </summary>
    public class Statistic : IStatistic
    {
        private int totalUsers;
        private int totalOnlines;
        private int todayOnlines;
        private int totalContents;
        private int todyContents;
        private string newUsername;
        private int onlines;
        private int registed;
        private int anonymity;

        /// <summary>
        /// 总会员数.
        /// </summary>
        public int TotalUsers
        {
            get { return totalUsers; }
            set { totalUsers = value; }
        }
        /// <summary>
        /// 总访问人数.
        /// </summary>
        public int TotalOnlines
        {
            get { return totalOnlines; }
            set { totalOnlines = value; }
        }
        /// <summary>
        /// 总信息条数.
        /// </summary>
        public int TotalContents
        {
            get { return totalContents; }
            set { totalContents = value; }
        }
        /// <summary>
        /// 今日访问人数.
        /// </summary>
        public int TodayOnlines
        {
            get { return todayOnlines; }
            set { todayOnlines = value; }
        }
        /// <summary>
        /// 今日新信息条数.
        /// </summary>
        public int TodyContents
        {
            get { return todyContents; }
            set { todyContents = value; }
        }
        /// <summary>
        /// 最新注册会员.
        /// </summary>
        public string NewUsername
        {
            get { return newUsername; }
            set { newUsername = value; }
        }
        /// <summary>
        /// 在线会员.
        /// </summary>
        public int Onlines
        {
            get { return onlines; }
            set { onlines = value; }
        }
        /// <summary>
        /// 登录会员..
        /// </summary>
        public int Registed
        {
            get { return registed; }
            set { registed = value; }
        }
        /// <summary>
        /// 匿名会员.
        /// </summary>
        public int Anonymity
        {
            get { return anonymity; }
            set { anonymity = value; }
        }
        /// <summary>
        /// 统计时间.
        /// </summary>
        public DateTime CreateDate
        {
            get { return createDate; }
        }

        public string HtmlText()
        {
            // Renders one HTML line with the counters separated by non-breaking spaces and a link
            // to the resolved "onlines" URL that opens in a new window.
            return "会员:" + this.TotalUsers + "&nbsp;&nbsp;新会员:" + this.NewUsername + "&nbsp;&nbsp;访问:" + this.TotalOnlines + "&nbsp;&nbsp;今日访问:" + this.TodayOnlines + "&nbsp;&nbsp;内容:" + this.TotalContents + "&nbsp;&nbsp;今日内容:" + this.TodyContents + "&nbsp;&nbsp;<a href='" + Utils.ResolveUrl(Urls.GetUrl("onlines")) + "' target='_blank'>在线会员</a> - " + this.Onlines + "人在线 - " + this.Registed + "登录," + this.Anonymity + "游客";
        }

        public string Title()
        {
            return "站点";
        }

        /// <summary>
        /// Set when the object is created; LoadStatisticData uses it to decide when the snapshot is
        /// stale.
        /// </summary>
        private DateTime createDate = DateTime.Now;

        public static Statistic Current
        {
            get {   return LoadStatisticData();  }
        }

        private static Statistic LoadStatisticData()
        {
            string key = "fendevo_Statistic";
            Statistic s = MCache.Get(key) as Statistic;
            // Reloads when the cache holds no snapshot or the snapshot is more than five minutes
            // old. For example, one created at 10:00 is reused until 10:05 and replaced on the
            // first call after that.
            if (s == null || s.CreateDate.AddMinutes(5) < DateTime.Now)
            {
                s = CMSDataProvider.Instance().LoadStatisticData();
                MCache.Insert(key, s, 300);
            }
            // These three counts are recomputed on every call and written into the cached object
            // itself, so every holder of that object sees the latest values. For example, 12
            // tracked sessions with 5 marked Registed give Onlines 12, Registed 5 and Anonymity 7.
            Hashtable table = UsersTracking.UsersOnline();
            s.Onlines = table.Count;
            s.Registed = 0;
            // Entries that are not Track objects still count in Onlines but never in Registed, so
            // they end up in Anonymity.
            foreach (object o in table.Keys)
            {
                Track item = table[o] as Track;
                if (item != null && item.Registed)
                {
                    s.Registed++;
                }
            }
            s.Anonymity = s.Onlines - s.Registed;
            return s;
        }

        public static List<IStatistic> GetStatistic()
        {
            string key = "__cms_statistic";
            List<IStatistic> items = MCache.Get(key) as List<IStatistic>;
            if (items == null)
            {
                items = new List<IStatistic>();
                items.Add(SiteConfig.GetConfig());
                items.Add(Statistic.Current);
                items.Add(new ContentStatistic());
                ContentTypeCollection coll = ContentConfiguration.GetConfig.Items;
                foreach (ContentType type in coll)
                {
                    if (type.Enable)
                    {
                        // Each enabled content type's assembly is loaded from the bin folder by
                        // name, so Assembly "Shop" means ~/bin/Shop.dll. Every exported type
                        // implementing IStatistic is created through its parameterless constructor
                        // and added.
                        Assembly assembly = Assembly.LoadFrom(MContext.Current.MapPath("~/bin/" + type.Assembly + ".dll"));
                        if (assembly != null)
                        {
                            Type[] types = assembly.GetExportedTypes();
                            foreach (Type typeItem in types)
                            {
                                Type t = typeItem.GetInterface(typeof(IStatistic).FullName);
                                // GetInterface searches by name, so the comparison with
                                // typeof(IStatistic) keeps only types that implement this exact
                                // interface, not a same-named one from another assembly.
                                if (t == typeof(IStatistic))
                                {
                                    IStatistic statistic = typeItem.Assembly.CreateInstance(typeItem.FullName) as IStatistic;
                                    items.Add(statistic);
                                }
                            }
                        }
                    }
                }

                ModuleCollection modules = ModuleConfiguration.Current.Items;
                foreach (FendeVo.Configuration.Module item in modules)
                {
                    // Disabled modules and modules without an Assembly are skipped.
                    if (item.Enable && !string.IsNullOrEmpty(item.Assembly))
                    {
                        Assembly assembly = Assembly.LoadFrom(MContext.Current.MapPath("~/bin/" + item.Assembly + ".dll"));
                        if (assembly != null)
                        {
                            Type[] types = assembly.GetExportedTypes();
                            foreach (Type typeItem in types)
                            {
                                Type t = typeItem.GetInterface(typeof(IStatistic).FullName);
                                if (t == typeof(IStatistic))
                                {
                                    IStatistic statistic = typeItem.Assembly.CreateInstance(typeItem.FullName) as IStatistic;
                                    items.Add(statistic);
                                }
                            }
                        }
                    }
                }
                MCache.Insert(key, items);
            }
            // A copy is returned so callers cannot change the cached list. Every Statistic in it
            // is swapped for Current, so its online figures are live rather than those from when
            // the list was built.
            List<IStatistic> result = new List<IStatistic>(items);
            for (int i = 0; i < result.Count; i++)
            {
                if (result[i] is Statistic)
                {
                    result[i] = Statistic.Current;
                }
            }
            return result;
        }
    }
}
