/*
 * Provides the right-click menu for a grid of comments: approve, reject or delete the clicked
 * comment, or move between levels of replies. Each row carries the comment Id, and the posted flag
 * (1 to 5) selects the action in RaisePostBack. The query value "pid" sets the parent whose
 * replies are shown, and any nonempty "gid" hides the menu. Actions that change data call
 * OnDataChanged so the host can rebind.
 */
using System;
using System.Web.UI;
using Meta.Contents;
using Meta.Data;

namespace Meta.Web.UI
{
  public class CommentListMenu : GridViewContextMenu
  {
    /// <summary>
    /// Id of the comment whose replies are listed, taken from "pid"; zero means the top level and
    /// hides the back item.
    /// </summary>
    int parentId;
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      Guid gid = MContext.GetGuidFromQueryString("gid");
      // When the menu is hidden this way, parentId stays at zero.
      if (gid != Guid.Empty)
      {
        this.Visible = false;
        return;
      }
      parentId = MContext.GetIntFromQueryString("pid");
    }

    /// <summary>
    /// Each row carries one argument, the comment Id, which RaisePostBack reads back as args[0].
    /// </summary>
    protected override string[] ItemArguments(object dataItem)
    {
      Comment comment = dataItem as Comment;
      return new string[]{comment.Id.ToString()};
    }

    protected override void RaisePostBack(int flag, string[] args)
    {
      int id = TypeParse.ToInt(args[0]);
      Comment comment = null;
      string url;
      switch (flag)
      {
        default:
          return;
        // Flags 1 and 2 differ only in the State they store (1 or 2) before saving the comment as
        // an update.
        case 1:
          //通过审核
          comment = Comments.GetComment(id);
          comment.State = 1;
          Comments.Access(comment, ActionType.Update);
          OnDataChanged();
          return;
        case 2:
          //审核拒绝
          comment = Comments.GetComment(id);
          comment.State = 2;
          Comments.Access(comment, ActionType.Update);
          OnDataChanged();
          return;
        case 3:
          //删除
          comment = Comments.GetComment(id);
          Comments.Access(comment, ActionType.Delete);
          OnDataChanged();
          return;
        // Goes up one level: it loads the current parent and redirects to that parent's own
        // parent, or to the bare path when the parent is top level. For example, viewing pid=7
        // whose ParentId is 3 redirects to the path with pid=3.
        case 4:
          url = Page.Request.Path;
          comment = Comments.GetComment(parentId);
          if (comment.ParentId > 0)
          {
            url += "?pid=" + comment.ParentId;
          }
          MContext.Redirect(url);
          return;
        case 5:
          // Opens the clicked comment's replies by making its Id the new pid.
          MContext.Redirect(Page.Request.Path + "?pid=" +id);
          return;
      }
    }

    /// <summary>
    /// 添加右键菜单项
    /// </summary>
    /// <param name="writer"></param>
    protected override void RenderContents(HtmlTextWriter writer)
    {
      base.RenderContents(writer);
      writer.Write("<div>");
      if (parentId > 0 )//如果有父栏目，则增加返回
      {
        // The flags given to menu items here must match the cases in RaisePostBack.
        CreateMenuItem("返回", 4).RenderControl(writer);
      }
      CreateMenuItem("回复", 5).RenderControl(writer);

      writer.Write("</div>");
      writer.Write("<hr/>");
      writer.Write("<div>");
      CreateMenuItem("审核通过", 1).RenderControl(writer);
      CreateMenuItem("审核拒绝", 2).RenderControl(writer);
      CreateMenuItem("删除", 3).RenderControl(writer);
      writer.Write("</div>");
    }
  }
}
