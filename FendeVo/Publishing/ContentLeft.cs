/*
 * Left-hand navigation that shows one panel from its skin, chosen by the main menu's current page.
 * The choice compares that page with the localized captions for member, system, module and
 * template management; anything else shows the channel panel. In template mode it also titles the
 * template container with the selected theme's name.
 */
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace FendeVo.Publishing
{
    public class ContentLeft : Web.Controls.BaseTemplateControl
    {
        public ContentLeft()
        {
            this.FileUrl = "skins/contentleft.ascx";
        }

        /// <summary>
        /// Left empty, along with RenderEndTag, so the control adds no wrapping element around the
        /// skin's markup.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }

        protected override void AttachChildControls()
        {
            // The main menu is looked up in the parent, so this control must sit next to a control
            // with ID "mainMenu".
            MainMenu mainMenu = Parent.FindControl("mainMenu") as MainMenu;
            Panel user = FindControl("c_user") as Panel;
            Panel system = FindControl("c_system") as Panel;
            Panel channel = FindControl("c_channel") as Panel;
            Panel module = FindControl("c_module") as Panel;
            Panel template = FindControl("c_temp") as Panel;
            // The comparison uses localized strings, so it matches only when the menu's
            // CurrentPage holds the same resource text.
            if (mainMenu.CurrentPage == Get("management_member"))
            {
                user.Visible = true;
            }
            else if (mainMenu.CurrentPage == Get("management_system"))
            {
                system.Visible = true;
            }
            else if (mainMenu.CurrentPage == Get("management_module"))
            {
                module.Visible = true;
            }
            else if (mainMenu.CurrentPage == Get("management_template"))
            {
                template.Visible = true;
                Web.Controls.Container t = FindControl("_template") as Web.Controls.Container;
                if (t != null)
                {
                    int id = Web.MContext.Current.GetIntFromQueryString("theme");
                    // A theme query value of -1 falls back to the configured default template
                    // theme.
                    if (id == -1) id = Web.Configuration.GeneralConfig.GetIntFromSettings("templatetheme");
                    Web.Common.EnumItem item = Web.Common.Enumerations.GetEnumItem(id);
                    if (item != null)
                    {
                        t.Text = Web.MContext.GetString("management_template") + "-" + item.Text;
                    }
                }
            }
            else channel.Visible = true;
        }

        private string Get(string name)
        {
            return Web.MContext.GetString(name);
        }
    }
}
