/*
 * Builds an HTML notice of pending work for the plugin application. For each message group the
 * current user passes the permission check for, it adds a link with the group code and the count
 * of open messages, then adds a count of link requests. It returns true when msg holds any text,
 * including text that was passed in.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Meta.Contents;
using Meta.Web.UI;
using Meta.Data;
using System.Web;
using Meta.Passport;
using Meta.Controls;

namespace Meta.Plugin
{
    /// <summary>
    /// 系统处理模块
    /// </summary>
    public class Global : IApproves
    {
        /// <summary>
        /// 获取未审的或有问题的
        /// </summary>
        [ApplicationName("plugin", "未审的或有问题的", 12)]
        [ApplicationOption("plugin_getApproves", "显示未处理信息")]
        [Obsolete]
        public bool GetApproves(ref string msg)
        {
            //提示留言
            List<EnumItem> groups = Dictionarys.GetDDEnums("msggroup");
            EnumType type = Dictionarys.GetDDType("msggroup");
            foreach (EnumItem item in groups)
            {
                // Permission ids for message groups are the dictionary type id plus 20000. Only
                // groups that pass this check are counted.
                if (Permissions.Validate(type.ID + 20000, item.Id))
                {
                    int count = MessageAccess.GetMessages(item.Id, -1, 0, 1, 1).TotalCount;
                    if (count > 0)
                    {
                        string url = Urls.ResolveUrl(Urls.FormatUrl("msg", item.Id));
                        if (SiteConfig.GetConfig().ShowTab)
                        {
                            // With tabs enabled, the link opens the message page in a new tab
                            // through the top frame's createtab function.
                            url = "javascript:top.createtab(\"在线留言\",\"" + url + "\")";
                        }
                        msg += "<a href='" + url + "'>(" + ResourceLoader.GetString("Message") + ")" + item.Code + count + ResourceLoader.GetString("Unsettled") + "</a>";
                    }
                }
            }

            //提示连接
            ObjectSet set = LinkAccess.GetLinks(-2);
            if (set.HasData)
            {
                msg += "<a>链接申请" + set.List.Count + ResourceLoader.GetString("Unsettled") + "</a>";
            }
            return msg.Length > 0;
        }

    }
}
