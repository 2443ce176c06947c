using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Web.Configuration;
using Meta;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Portal.Tags;
using Meta.Web.UI;

namespace Meta.Web.Links
{
    /// <summary>
    /// 链接组
    /// </summary>
    public class GroupLinks : MultiList
    {
        public GroupLinks(string expression)
            : base(expression)
        {
        }

        public GroupLinks(string att, string par)
            : base(att, par)
        {
        }

        /// <summary>
        /// Gets the provider.
        /// </summary>
        protected override object[] GetProvider()
        {
            // Returns one entry per group in the "sys_linkgroup" enumeration, in enumeration
            // order. If there are no groups, the result is an empty array.
            List<EnumItem> enums = Enumerations.GetEnums("sys_linkgroup");

            object[] result = new object[enums.Count];

            // A missing or non-positive pageindex or pagesize attribute is raised to 1. With no
            // pagesize set, each group shows a single link.
            int pageIndex = Attributes.GetInt("pageindex");
            if (pageIndex < 1)
                pageIndex = 1;

            int pageSize = Attributes.GetInt("pagesize");
            if (pageSize < 1)
                pageSize = 1;

            for (int i = 0; i < enums.Count; i++)
            {
                // Each entry is a pair: [0] is the group's enum item and [1] is that group's page
                // of approved links, as the Link tag lists them.
                object[] o = new object[2];
                o[0] = enums[i];

                ObjectSet links = HotlinkAccess.GetHotlinks(enums[i].Id, ApproveState.Allow, pageIndex, pageSize);
                o[1] = (List<object>)links.List;
                result[i] = o;
            }

            return result;
        }
    }

}
