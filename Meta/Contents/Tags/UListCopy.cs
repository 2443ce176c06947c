/*
 * Produces statistics for up to count users of a group, highest ranked first. All fetched users
 * are selection-sorted ascending by a statistic, then read from the end of the list. Statistics
 * for each user are built once and cached in a field that stays filled across calls on the same
 * tag. The sort and the result reuse those same entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Meta.Passport;

namespace Meta.Contents.Tags
{
    public class UList : Meta.Generating.Tags.DataList
    {
        int min;
        /// <summary>
        /// Cache from user id to UserStatistical, filled by Get; the key is the id alone, so the
        /// type and channel of later calls do not change a cached entry.
        /// </summary>
        Hashtable has = new Hashtable();

        public UList(string expression)
            : base(expression)
        { }

        public UList(string att, string par)
            : base(att, par)
        {
        }

        protected override object GetProvider()
        {
            int gid = this.Attributes.GetInt("gid");
            int count = this.Attributes.GetInt("count");
            if (count < 0) count = 10;
            string ctype = this.Attributes["type"];
            int channelId = this.Attributes.GetInt("cid");

            //获取用户列表
            List<object> list = Meta.Passport.Users.GetUsers(gid, 1, 1000, 1).List;
            string sort = this.Attributes["so"];
            try
            {
                Sort(list, sort, ctype, channelId);
                List<UserStatistical> result = new List<UserStatistical>();
                // Walks backward from the largest value; with values 1,2,4,7,9 and count 3 the
                // users with 9, 7 and 4 are returned.
                for (int i = 0, j = list.Count - 1; j >= 0; j--)
                {
                    result.Add(Get(((User)list[j]).UserId, ctype, channelId));
                    i++;
                    if (i >= count) break;
                }
                return result;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        UserStatistical Get(int userId, string ctype, int channelid)
        {
            UserStatistical us = has[userId] as UserStatistical;
            if (us == null)
            {
                us = UserStatistical.ToCount(userId, ctype, channelid);
                has.Add(userId, us);
            }
            return us;
        }

        public void Sort(List<object> list, string sort, string ctype, int channelid)
        {
            for (int i = 0; i < list.Count - 1; i++)
            {
                min = i;
                for (int j = i + 1; j < list.Count; j++)
                {
                    UserStatistical c = Get(((User)list[j]).UserId, ctype, channelid);
                    UserStatistical m = Get(((User)list[min]).UserId, ctype, channelid);
                    int cn = 0;
                    int mn = 0;

                    // A sort key converting to a non-negative number selects a recommendation
                    // total; otherwise it names a UserStatistical property, matched
                    // case-insensitively, whose value must be an int.
                    int x = Utils.ToInt(sort);
                    if (x > -1)
                    {
                        cn = c.TotalOfRecommendation(x);
                        mn = m.TotalOfRecommendation(x);
                    }
                    else
                    {
                        PropertyInfo property = GetPropertyInfo(sort);


                        cn = (int)property.GetValue(c, null);
                        mn = (int)property.GetValue(m, null);
                    }


                    // Keeps the index of the smallest value, so each pass swaps the minimum of the
                    // rest into position i.
                    if (cn < mn)
                        min = j;
                }
                User c1 = list[min] as User;
                list[min] = list[i];
                list[i] = c1;
            }

        }

        PropertyInfo GetPropertyInfo(string name)
        {
            PropertyInfo[] propertys = typeof(UserStatistical).GetProperties();
            foreach (PropertyInfo p in propertys)
            {
                if (p.Name.ToLower() == name.ToLower()) return p;
            }
            return null;
        }
    }
}
