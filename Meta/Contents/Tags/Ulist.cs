/*
 * Ranks the users of a group by a statistic and supplies the top count entries to a data list. The
 * optional time attribute sets the start date, and the ranking uses either a numbered
 * recommendation total or a named integer property of UserStatistical. Statistics are computed
 * once per user id and cached in the hash table during both sorting and output. The list is sorted
 * ascending and then read from the end, so the highest values come first.
 */
using System; 
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Web;
using System.Web.UI;

using Meta;
using Meta.Data;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Formatting;
using Meta.Passport;
using Meta.Tasking;
using Meta.Security;


namespace Meta.Contents.Tags
{
    /// <summary>
    /// 用户统计列表
    /// </summary>
	public class Ulist : DataList
	{
        /// <summary>
        /// Index of the smallest value found so far in the current pass of Sort; it is reset at the
        /// start of every pass.
        /// </summary>
        private int min;
        public Ulist(string expression) : base(expression) { }
        public Ulist(string att, string par) : base(att, par) { }
        /// <summary>
        /// Per-instance cache of statistics keyed only by user id. It holds correct values because
        /// type, channel and start date are fixed for one GetProvider call.
        /// </summary>
        Hashtable has = new Hashtable();

        protected override object GetProvider()
        {
            int gid = Attributes.GetInt("gid");
            int count = Attributes.GetInt("count");
            string type = Attributes["type"];
            int cid = Attributes.GetInt("cid");

            string t = Attributes["time"];
            DateTime sd = DateTime.MinValue;
            switch (t)
            {
                case "y":
                    // "y" starts at January 1, "m" at the first of the month, and "w" at Monday of
                    // this week, each at midnight. For the week, Sunday (0) goes back (0+6)%7 = 6
                    // days and Wednesday (3) goes back 2. Any other value keeps MinValue.
                    sd = DateTime.Now.AddDays(1 - DateTime.Now.DayOfYear).Date;
                    break;
                case "m":
                    sd = DateTime.Now.AddDays(1 - DateTime.Now.Day).Date;
                    break;
                case "w":
                    sd = DateTime.Now.AddDays(-(((int)(DateTime.Now.DayOfWeek) + 6) % 7)).Date;
                    break;
                default:
                    break;
            }

            // A negative count defaults to 10. A count of 0 still yields one entry, because the
            // break is checked after adding.
            if (count < 0) count = 10;
            List<object> list = Users.GetUsers(gid, 1, 1000, 1).List;
            string so = Attributes["so"];
            try
            {
                Sort(list, so, type, cid, sd);

                List<UserStatistical> rlist = new List<UserStatistical>();
                int i = 0;
                // Reading from the end of the ascending list gives the largest values first.
                for (int j = list.Count - 1; j >= 0; j--)
                {
                    rlist.Add(Get(((User)list[j]).UserId, type, cid, sd));
                    i++;
                    if (i >= count) break;
                }

                return rlist;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        UserStatistical Get(int userId, string ctype, int channelid, DateTime sd)
        {
            UserStatistical us = has[userId] as UserStatistical;
            if (us == null)
            {
                us = UserStatistical.ToCount(userId, ctype, channelid, sd);
                has.Add(userId, us);
            }
            return us;
        }

        //选择排序 
        public void Sort(List<object> list, string sort, string ctype, int channelid, DateTime sd)
        {
            // Selection sort: each pass moves the lowest value to position i, so the list ends up
            // ascending.
            for (int i = 0; i < list.Count - 1; i++)
            {
                min = i;
                for (int j = i + 1; j < list.Count; j++)
                {
                    UserStatistical us1 = Get(((User)list[j]).UserId, ctype, channelid, sd);
                    UserStatistical us2 = Get(((User)list[min]).UserId, ctype, channelid, sd);
                    int t1 = 0;
                    int t2 = 0;

                    // The sort value is parsed on every comparison. A value above -1 selects the
                    // recommendation total with that number; otherwise sort is treated as a
                    // property name.
                    int ivalue = TypeParse.ToInt(sort);
                    if (ivalue > -1)
                    {
                        t1 = us1.TotalOfRecommendation(ivalue);
                        t2 = us2.TotalOfRecommendation(ivalue);
                    }
                    else
                    {
                        PropertyInfo pi = GetPropertyInfo(sort);
                        // The property must hold an int, since its value is unboxed directly.
                        t1 = (int)pi.GetValue(us1, null);
                        t2 = (int)pi.GetValue(us2, null);
                    }

                    if (t1 < t2)
                    {
                        min = j;
                    }
                }
                User u = list[min] as User;
                list[min] = list[i];
                list[i] = u;
            }
        }

        PropertyInfo GetPropertyInfo(string name)
        {
            PropertyInfo[] ps = typeof(UserStatistical).GetProperties();
            foreach (PropertyInfo p in ps)
            {
                // Names are matched case-insensitively, so "Total" and "total" find the same
                // property.
                if (p.Name.ToLower() == name.ToLower()) return p;
            }
            return null;
        }
	}
}
