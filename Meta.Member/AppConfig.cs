/*
 * Maps the "userapps" XML root from "userapp.config" into a theme, menu items and navigation
 * items, loaded through ConfigManager. Get finds a menu item by name ignoring case. GetGroup scans
 * every item's Apps for a matching Coding, and GetApp then searches inside that group for an exact
 * Name. MyMenus and InAppGroupIds filter by comma-separated user group ids stored on items and
 * groups, where an empty list lets every group through.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta;
using Meta.Contents;
using Meta.Passport;

namespace Meta.Member
{
    [Serializable()]
    [XmlRoot("userapps")]
    public class AppConfig:IConfig
    {
        /// <summary>
        /// Admins are matched against this id instead of their own group id, so an item is shown to
        /// an admin only if its UserGroup list contains this value or is empty.
        /// </summary>
        public static string AdminGroupId = "9999";

        private string theme = "default";
        [XmlAttribute("Theme")]
        public string Theme
        {
            get { return theme; }
            set { theme = value; }
        }


        private List<MenuItem> items = new List<MenuItem>();
        [XmlArray("Items")]
        public List<MenuItem> Items
        {
            get { return items; }
            set { items = value; }
        }

        private List<MenuItem> navs = new List<MenuItem>();
        [XmlArray("Navigates")]
        public List<MenuItem> Navigates
        {
            get { return navs; }
            set { navs = value; }
        }

        /// <summary>
        /// Both sides are lowered before comparing, so "News" finds "news". The first match wins,
        /// and the method returns null when nothing matches.
        /// </summary>
        public MenuItem Get(string name)
        {
            foreach (MenuItem item in Items)
            {
                if (item.Name.ToLower() == name.ToLower())
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the list on each read from the current config and the current user. Disabled
        /// items are always dropped. For example, an item with UserGroup "3,9999" is skipped for a
        /// non-admin in group 5 but shown to any admin.
        /// </summary>
        public static List<MenuItem> MyMenus
        {
            get
            {
                List<MenuItem> result = new List<MenuItem>();
                AppConfig c = AppConfig.GetConfig();
                UserGroup ug = UserGroups.GetGroup(Users.CurrentUser.GroupId);
                string myugid = ug.GroupId.ToString();
                if (Meta.Passport.Authentication.IsAdmin)
                {
                    myugid = AppConfig.AdminGroupId;
                }

                foreach (MenuItem mItem in c.Items)
                {
                    if (!mItem.Enabled)
                    {
                        continue;
                    }
                    // An empty UserGroup means the item has no group restriction.
                    if (!string.IsNullOrEmpty(mItem.UserGroup))
                    {
                        if (!StringHelper.InArray(myugid, mItem.UserGroup.Split(','), true))
                        {
                            continue;
                        }
                    }
                    result.Add(mItem);
                }
                return result;
            }
        }


        public static AppConfig GetConfig()
        {
            return ConfigManager.GetConfig("userapp.config", typeof(AppConfig)) as AppConfig;
        }
        /// <summary>
        /// Matches Coding exactly, with case counting. It returns the first group found across all
        /// items in list order, or null.
        /// </summary>
        public AppGroup GetGroup(string code)
        {
            foreach (MenuItem item in Items)
            {
                foreach (AppGroup g in item.Apps)
                {
                    if (g.Coding == code)
                    {
                        return g;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Narrows to the group with this Coding first. Null comes back when either the group or an
        /// app with exactly this Name is missing.
        /// </summary>
        public UserApp GetApp(string code,string name)
        {
            AppGroup g=GetGroup(code);
            if(g==null)
                return null;
            foreach (UserApp item in g.Items)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 判断某一应用组是否被允许某一用户组使用
        /// </summary>
        /// <param name="appGroupName"></param>
        /// <param name="userGroupId"></param>
        /// <returns></returns>
        public static bool InAppGroupIds(string appGroupName, int userGroupId)
        {

            AppConfig config = AppConfig.GetConfig();
            // The name is passed to GetGroup, so it is matched against a group's Coding.
            AppGroup group = config.GetGroup(appGroupName);
            // Every user group is allowed when the group lists none. Otherwise the id, as text,
            // must appear in the comma-split list.
            if (string.IsNullOrEmpty(group.UserGroup))
                return true;
            return StringHelper.InArray(userGroupId.ToString(), group.UserGroup.Split(','), true);


        }

  
        public string GetConfigfile()
        {
            return "userapp.config";
        }
    }
}
