/*
 * Ranks the users that Users.GetUsers returns for a group by a statistic, and returns the top
 * count UserStatistical objects, highest first. Sort orders the users ascending with a selection
 * sort. Each comparison gets statistics through Get, which caches one UserStatistical per user id
 * in the has table for the life of the instance. The sort key is a recommendation total when
 * sortorder converts to a number of 0 or more, and otherwise a UserStatistical property matched by
 * name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;
using Meta.Portal;
using Meta.Portal.Channels;
using Meta.Portal.Tags;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web;
using Meta;

namespace FendeVo.Template
{
    public class UserList : DataList
    {
        public UserList(string expression) : base(expression) { }
        public UserList(string att, string par) : base(att, par) { }


        protected override object GetProvider()
        {
            int groupid = Attributes.GetInt("groupid");
            int count = Attributes.GetInt("count");
            string ctype = Attributes["contentType"];
            int channelid = Attributes.GetInt("channelid");
            // A negative count becomes 10. A count of 0 still returns one user, because the check
            // runs after the first add.
            if (count < 0)
            {
                count = 10;
            }
            int totalCount = 0;
            List<User> list = Users.GetUsers(groupid, 1000, 1, ref totalCount);
            string sortorder = Attributes["sortorder"];

            try
            {
                this.Sort(list, sortorder, ctype, channelid);
                List<UserStatistical> temp = new List<UserStatistical>();
                int next = 0;
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    temp.Add(Get(list[i].UserId, ctype, channelid));
                    next++;
                    if (next >= count)
                    {
                        break;
                    }
                }
                return temp;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        UserStatistical Get(int userId, string ctype, int channelid)
        {
            // The cache is keyed by user id only, so later calls with another content type or
            // channel reuse the first values; a missing key reads as null from the Hashtable.
            UserStatistical us = has[userId] as UserStatistical;
            if (us == null)
            {
                us = UserStatistical.ToCount(userId, ctype, channelid);
                has.Add(userId, us);
            }
            return us;
        }
        public void Sort(List<User> list, string sort, string ctype, int channelid)
        {
            // Sorts ascending in place, and ties keep the earlier user. Example: totals 4, 1, 3
            // make the first pass pick index 1 and swap, giving 1, 4, 3.
            for (int i = 0; i < list.Count - 1; i++)
            {
                this.min = i;
                for (int j = i + 1; j < list.Count; j++)
                {
                    UserStatistical a = Get(list[j].UserId, ctype, channelid);
                    UserStatistical b = Get(list[min].UserId, ctype, channelid);
                    int acount = 0, bcount = 0;

                    int r = Utils.ToInt(sort);
                    if (r > -1)
                    {
                        acount = a.TotalOfRecommendation(r);
                        bcount = b.TotalOfRecommendation(r);
                    }
                    else
                    {
                        PropertyInfo pa = GetPropertyInfo(sort);
                        acount = (int)pa.GetValue(a, null);
                        bcount = (int)pa.GetValue(b, null);
                    }

                    if (acount < bcount)
                    {
                        this.min = j;
                    }
                }
                User temp = list[min];
                list[min] = list[i];
                list[i] = temp;
            }
        }

        /// <summary>
        /// Matches case-insensitively against UserStatistical's public properties and returns null
        /// when none matches, so reading the property with GetValue then throws.
        /// </summary>
        PropertyInfo GetPropertyInfo(string name)
        {
            PropertyInfo[] pis = typeof(UserStatistical).GetProperties();
            foreach (PropertyInfo pi in pis)
            {
                if (pi.Name.ToLower() == name.ToLower())
                {
                    return pi;
                }
            }
            return null;
        }

        Hashtable has = new Hashtable();
        //字内部字段
        int min;
    }
}
