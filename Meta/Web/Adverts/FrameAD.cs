/*
 * Portal tag that puts a group's current advert into an iframe sized to the advert, pointing at
 * /utility/Advertise.aspx with the advert's id. The group is resolved as in AD, from groupid or
 * else groupname.
 */
using System.Web.UI;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.UI;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using Meta.Portal.Tags;

namespace Meta.Web.Adverts
{
    public class FrameAD  : Tag
    {
        public FrameAD(string expression) : base(expression) { }
        public FrameAD(string att , string par) : base (att ,par) { }

        public override string ToHtmlText()
        {
            int groupID = Attributes.GetInt("groupid");
            string groupName = Attributes["groupname"];
            if (groupID == -1)
            {
                EnumItem item = Enumerations.GetEnumItem(groupName);
                if (item != null)
                {
                    groupID = item.Id;
                }
            }

            Advert advert = AdvertAccess.GetCurrentAdvert(groupID);
            // GetCurrentAdvert only returns approved adverts, so no further state check is made
            // here. When there is none, the tag renders nothing.
            if (advert == null) return "";

            string template = "<iframe src='/utility/Advertise.aspx?id={0}', width='{1}' height='{2}' scrolling='no' frameborder='0' marginheight='0' marginwidth='0'></iframe>";

            return string.Format(template, advert.AdvertId, advert.Width, advert.Height);
        }
    }
}
