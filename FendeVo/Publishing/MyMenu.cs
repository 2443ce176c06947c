/*
 * Renders the current user's shortcut menus as an unordered list of links, resolving each URL
 * against the application path. The Literal's own Text is not rendered.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace FendeVo.Publishing
{
    public class MyMenu : Literal
    {
        protected override void Render(HtmlTextWriter writer)
        {
            List<ShortcutMenu> list = Individuation.GetUserMenus();
            writer.Write("<ul>");
            foreach (ShortcutMenu m in list)
            {
                writer.Write("<li><a href='" + ResolveUrl(m.Url) + "'>" + m.Caption + "</a></li>");
            }
            writer.Write("</ul>");
        }
    }
}
