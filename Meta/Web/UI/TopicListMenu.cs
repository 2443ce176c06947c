/*
 * Context menu for grid rows of Special items. Each row passes its SpecialId and the current
 * parent id (the "pid" query value) as arguments. RaisePostBack receives the clicked item's flag
 * with those arguments and either redirects or deletes. A back item appears only under a positive
 * parent. The last group shows a manage-categories item at top level and a manage-content item
 * otherwise.
 */
using System;
using Meta.Contents;
using Special = Meta.Contents.Special;
using Meta.Data;
using System.Web;

namespace Meta.Web.UI
{
    public class TopicListMenu : GridViewContextMenu
    {
        /// <summary>
        /// This is read in OnLoad, and both ItemArguments and RenderContents depend on it.
        /// </summary>
        private int parentId;

        protected override void OnLoad(global::System.EventArgs e)
        {
            base.OnLoad(e);
            parentId = MContext.GetIntFromQueryString("pid");
        }

        protected override string[] ItemArguments(object dataItem)
        {
            Special special = dataItem as Special;
            // args[0] is the special's id and args[1] is the parent id, the order in which
            // RaisePostBack reads them.
            return new string[]{special.SpecialId.ToString(),parentId.ToString() };
        }

        protected override void RaisePostBack(int flag, string[] args)
        {
            int id = TypeParse.ToInt(args[0]);
            int pid = TypeParse.ToInt(args[1]);
            // The flag values match the second argument passed to CreateMenuItem in
            // RenderContents.
            switch (flag)
            {
                case 0:
                    MContext.Redirect(Urls.GetUrl("speciallist"));
                    break;
                case 1:
                    // The new special goes under the current parent. For example, pid 5 gives
                    // "?pid=5".
                    MContext.Redirect(Urls.GetUrl("specialeditor") + "?pid=" + pid);
                    break;
                case 2:
                    MContext.Redirect(Urls.GetUrl("specialeditor") + "?sid=" + id);
                    break;
                case 3:
                    // After the deletion, OnDataChanged lets the list refresh.
                    Specials.SpecialAltering(Specials.GetSpecial(id), ActionType.Delete);
                    OnDataChanged();
                    break;
                case 4:
                    // Reopens this page with the clicked special as the parent, which lists its
                    // children.
                    MContext.Redirect(this.Page.Request.Path + "?pid=" + id);
                    break;
                case 5:
                    MContext.Redirect(Urls.FormatUrl("specialindexs", id));
                    break;   
            }
        }

        protected override void RenderContents(global::System.Web.UI.HtmlTextWriter writer)
        {
            base.RenderContents(writer);
            writer.Write("<div>");
            if (parentId > 0)
            {
                CreateMenuItem("返回列表", 0).RenderControl(writer);               
                writer.Write("</div>");
                writer.Write("<hr/>");
                writer.Write("<div>");
            }
            CreateMenuItem("新建", 1).RenderControl(writer);
            CreateMenuItem("编辑", 2).RenderControl(writer);
            CreateMenuItem("删除", 3).RenderControl(writer);

            writer.Write("</div>");
 
            writer.Write("<hr/>");
            writer.Write("<div>");
            // With pid 0 there is no back item, and the flag 5 item is shown because 0 is not
            // below zero.
            if (parentId < 0)
            {
                CreateMenuItem("管理分类", 4).RenderControl(writer);
            }
            else
            {
                CreateMenuItem("管理内容", 5).RenderControl(writer);
            }
            writer.Write("</div>");        
        }
    }
}
