/*
 * Renders one unordered list built from the menu commands of every content type that has a menu,
 * and places it into the container's content control. The Literal is created only when the first
 * such type appears, so with no menus the container renders its own Text unchanged; otherwise Text
 * is cleared before rendering.
 */
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Controls;
using Meta.Controls;
using FendeVo.Configuration;
using Meta.Web.Configuration;
using Meta.UC;
using Meta.Portal;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace FendeVo.Publishing
{
    /// <summary>
    /// “内容”选项卡下的菜单
    /// </summary>
    public class ContentMenu : Meta.Web.Controls.Container
    {
        protected override void Render(HtmlTextWriter writer)
        {
            ContentConfiguration config = ContentConfiguration.GetConfig;

            Literal lits = null;
            foreach (ContentType ct in config.Items)
            {
                if (ct != null)
                {
                    if (ct.HasMenu)
                    {
                        if (lits == null)
                        {
                            lits = new Literal();
                            lits.Text = "<ul>";
                        }

                        foreach (CommandItem ci in ct.ContentMenu)
                        {
                            // Each command URL goes through ResolveUrl, so application-relative
                            // paths become client paths.
                            lits.Text += "<li><a href='" + ResolveUrl(ci.Url) + "'>" + ci.GetCultureText + "</a></li>";
                        }
                    }
                }
            }

            if (lits != null)
            {
                lits.Text += "</ul>";
                FindControl(ContentControl).Controls.Add(lits);
                this.Text = "";
            }

            base.Render(writer);
        }
    }
}
