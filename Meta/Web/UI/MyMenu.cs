/*
 * Renders the current user's shortcut menus as a list of links. For a visitor who is not a
 * logged-in admin user, it renders nothing.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Passport;

namespace Meta.Web.UI
{
    public class MyMenu : Literal
    {
        protected override void Render(HtmlTextWriter writer)
        {
            if (!Validator.IsLoginAdminUser())
            {
                return;
            }

            List<ShortcutMenu> smenus = Personals.GetUserMenus();
            writer.Write("<ul>");

            foreach (ShortcutMenu menu in smenus)
            {
                // Each URL is first resolved relative to this control. Both the URL and the
                // caption are then HTML-encoded before they are written.
                writer.Write("<li><a href='" + HttpUtility.HtmlEncode(ResolveUrl(menu.Url)) + "'>" + HttpUtility.HtmlEncode(menu.Caption) + "</a></li>");
            }

            writer.Write("</ul>");
        }
    }
}
