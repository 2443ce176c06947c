/*
 * A row context menu for side pages: ItemArguments packs each row's page id, content type and
 * content id, and RaisePostBack reads them back by position when a menu item posts back. The flag
 * picks the action: open the side page settings, edit its content, or delete it. RenderContents
 * writes the three postback items plus a plain link for creating a new page.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;

namespace Meta.Web.UI
{
    /// <summary>
    /// 列表菜单
    /// </summary>
    public class SideListMenu : GridViewContextMenu
    {
        /// <summary>
        /// Item arguments are page id, content type and content id, read by position in
        /// RaisePostBack.
        /// </summary>
        protected override string[] ItemArguments(object dataItem)
        {
            Sidepage page = dataItem as Sidepage;
            return new string[] { page.PageId.ToString(), page.ContentType.ToString(),page.ContentId.ToString() };
        }

        /// <summary>
        /// The flag is the number given to CreateMenuItem in RenderContents, and args are the
        /// strings ItemArguments built for the clicked row.
        /// </summary>
        protected override void RaisePostBack(int flag, string[] args)
        {
            int pageId = TypeParse.ToInt(args[0]);
            switch (flag)
            {
                case 1:
                    MContext.Redirect(Urls.GetUrl("sidepageeditor") + "?sid="+pageId.ToString());
                    break;
                case 2:
                    // A content type of -1 or below means none is set, so there is nothing to
                    // edit.
                    int t = TypeParse.ToInt(args[1]);
                    if (t > -1)
                    {
                        // The editor URL is built from the side page's channel, and the content id
                        // from args[2] is passed as gid.
                        MContext.Redirect(Urls.FormatUrl("contentedit", Channels.GetSidepage(pageId).ChannelId) + "&gid=" + args[2]);
                    }
                    else
                    {
                        DivDialog.ShowDialog(this.Page, "未设置内容类型!");
                    }
                    break;
                case 3:
                    // OnDataChanged is called only after the delete call returns.
                    Channels.SidepageAltering(Channels.GetSidepage(pageId), Meta.Data.ActionType.Delete);
                    this.OnDataChanged();
                    break;
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);
            writer.Write("<div>");
            writer.Write("<a href='sidepage.aspx'>新建</a>");
            // These flags (1, 2, 3) must match the cases in RaisePostBack; the "新建" link does not
            // post back.
            this.CreateMenuItem("设置", 1).RenderControl(writer);
            this.CreateMenuItem("编辑内容", 2).RenderControl(writer);
            this.CreateMenuItem("删除", 3).RenderControl(writer);
            writer.Write("</div>");
        }
    }
}
