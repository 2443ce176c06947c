/*
 * Renders the content-management menu as an unordered list of links. It starts with a shortcut
 * that calls a script in the frame named mainFrame, then links to content administration, approved
 * contents, specials, comments and page building. Every link after the shortcut opens in the frame
 * named by Target, except the content link when no content types are configured.
 */
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Meta.Web;
using Meta;
using FendeVo.Configuration;
using Meta.Web.Common;
using Meta.Web.Configuration;

namespace FendeVo.Publishing
{    /// <summary>
     /// This user control shows the left menu for channel management.
     /// 内容管理主菜单控件
     /// </summary>
    public class FToolBar : WebControl
    {
        // Properties
        protected override System.Web.UI.HtmlTextWriterTag TagKey
        {
            get
            {
                // Overriding TagKey makes the control's outer element a ul, so the li items
                // written below sit inside it.
                return HtmlTextWriterTag.Ul;
            }
        }

        public string Target
        {
            get
            {
                // Stored in view state so it survives postbacks; an unset value reads as an empty
                // string.
                object saved = this.ViewState["Target"];
                if (saved != null)
                {
                    return (string)saved;
                }
                return "";
            }
            set
            {
                this.ViewState["Target"] = value;
            }
        }

        // Methods
        protected override void RenderContents(HtmlTextWriter writer)
        {
            // Each item is written as raw li tags around a HyperLink that is rendered straight to
            // the writer, not added to the control tree.
            writer.Write("<li>");
            HyperLink link = new HyperLink();
            link.Text = MContext.GetString("shortcut");
            // This link runs script in the parent window's mainFrame frame and is given no target.
            link.NavigateUrl = "javascript:window.parent.frames['mainFrame'].showmenu();";
            link.RenderControl(writer);
            writer.Write("</li>");

            writer.Write("<li>");
            link = new HyperLink();
            link.Text = MContext.GetString("admincontents");
            ContentTypeCollection types = ContentConfiguration.GetConfig.Items;
            // The content link points at the first configured content type, so the URL ends in ?t=
            // followed by types[0].ID; with no types it renders with neither URL nor target.
            if (types.Count > 0)
            {
                link.NavigateUrl = Urls.GetUrl("admincontents") + "?t=" + types[0].ID;
                link.Target = this.Target;
            }
            link.RenderControl(writer);
            writer.Write("</li>");


            writer.Write("<li>");
            link = new HyperLink();
            link.Text = MContext.GetString("approvedcontents");
            link.NavigateUrl = Urls.GetUrl("approvedcontents");
            link.Target = this.Target;
            link.RenderControl(writer);
            writer.Write("</li>");

            writer.Write("<li>");
            link = new HyperLink();
            link.Text = MContext.GetString("adminspecials");
            link.NavigateUrl = Urls.GetUrl("speciallist");
            link.Target = this.Target;
            link.RenderControl(writer);
            writer.Write("</li>");

            writer.Write("<li>");
            link = new HyperLink();
            link.Text = MContext.GetString("admincomments");
            link.NavigateUrl = Urls.GetUrl("managecomments");
            link.Target = this.Target;
            link.RenderControl(writer);
            writer.Write("</li>");

            writer.Write("<li>");
            link = new HyperLink();
            link.Text = MContext.GetString("pageupdate");
            link.NavigateUrl = Urls.GetUrl("build");
            link.Target = this.Target;
            link.RenderControl(writer);
            writer.Write("</li>");
        }
    }
}
