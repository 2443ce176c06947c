/*
 * Renders the message box tab strip. The query-string value t picks which of the three tab links
 * gets the active class, and the formatted HTML is written into the tabs literal.
 */
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;

namespace Meta.UC.Controls
{
    public class Box : BaseTemplateControl
    {
        Literal tabs;
        Literal total;
        MessageList list;
        public Box()
        {
            FileUrl = "skins/ucenter/box.ascx";
        }
        protected override void AttachChildControls()
        {
            tabs = FindControl("tabs") as Literal;
            total = FindControl("total") as Literal;
            list = FindControl("list") as MessageList;

            // Example: t=1 fills placeholders 0 and 2 with empty strings and placeholder 1 with
            // class='active'. A value outside 0–2 leaves no tab active.
            int t = MContext.Current.GetIntFromQueryString("t");
            string tabsFormat = @"<li {0}><a href='box.aspx?t=0'>未读消息</a></li>
                <li {1}><a href='box.aspx?t=1'>收件箱</a></li>
                <li {2}><a href='box.aspx?t=2'>发件箱</a></li>";
            string currentTab0 = t==0?"class='active'":"";
            string currentTab1 = t==1 ? "class='active'" : "";
            string currentTab2 = t == 2 ? "class='active'" : "";

            tabs.Text = string.Format(tabsFormat,currentTab0, currentTab1, currentTab2);
        }
    }
}
