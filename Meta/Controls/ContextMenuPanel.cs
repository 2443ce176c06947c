/*
 * A panel holding context menus that ties each one on the client to the control it belongs to. At
 * prerender it registers the menu script resource, walks its direct children, and for every
 * visible ContextMenu with an owner id adds a contextmenu.create call to one startup script keyed
 * by this panel's ClientID.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;

namespace Meta.Controls
{
    [ToolboxBitmap(typeof(Helpicon), "Resource.Control.bmp")]
    [ToolboxData("<{0}:DropDownMenu runat=server ></{0}:DropDownMenu>")]
    public class ContextMenuPanel : Panel
    {
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.RegisterClientScriptResource(typeof(Menulayer), "Meta.Controls.Resources.menulayer.js");

            StringBuilder jsb = new StringBuilder();
            jsb.AppendLine("<script type='text/javascript'>");
            foreach (Control c in Controls)
            {
                ContextMenu menu = c as ContextMenu;
                if (menu != null && menu.Visible && !string.IsNullOrEmpty(menu.OwnerControl))
                {
                    string id = menu.OwnerControl;
                    // The owner is looked up through the panel's parent, so it must be reachable
                    // from that naming container; when not found, the raw OwnerControl id is
                    // passed to the script as it is.
                    WebControl control = Parent.FindControl(id) as WebControl;
                    if (control != null)
                    {
                        if (!string.IsNullOrEmpty(menu.ClientEvent))
                        {
                            // Returning false cancels the browser's default action for that event,
                            // e.g. "oncontextmenu" suppresses its built-in menu.
                            control.Attributes.Add(menu.ClientEvent, "return false;");
                        }
                        id = control.ClientID;
                    }
                    // Callback is written unquoted, as a script expression, while the other four
                    // values are quoted strings.
                    jsb.AppendLine(string.Format("contextmenu.create('{0}','{1}','{2}',{3},'{4}');", id, menu.ClientID, menu.ClientEvent, menu.Callback, menu.Argument));

                }
            }
            jsb.AppendLine("</script>");
            Page.ClientScript.RegisterStartupScript(GetType(), "_contextmenupanel_" + ClientID, jsb.ToString());
        }
    }
}
