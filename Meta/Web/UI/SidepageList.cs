/*
 * Admin grid of all sidepages, with setting, content-edit and delete links on each row.
 * AttachChildControls checks permission and wires the grid and menu events. On postback it also
 * binds, so DataKeys exist before RowDeleting runs; first loads bind in OnPreRender instead.
 * GridDataBind rebuilds every column through InitGridView and then binds Channels.GetSidepages,
 * which keeps the cell positions that gridView_RowDataBound uses fixed. Deleting removes the
 * page's generated contents first, then the page itself, and then rebinds.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Passport;
using Meta.Platform;
using Meta.Contents;
using Meta.Data;

namespace Meta.Web.UI
{
  public class SidepageList : BaseTemplateControl
  {
    GridView gridView;

    public SidepageList()
    {
      this.FileUrl = UIUtils.ResolveControlUrl("sidepageList.ascx");
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      // On first load the grid is bound here, late in the life cycle, rather than in
      // AttachChildControls.
      if (!Page.IsPostBack) GridDataBind();
    }
    protected override void AttachChildControls()
    {
      Permissions.AccessCheck(9001, 3);
      gridView = this.FindControl("gridView") as GridView;
      gridView.RowDeleting += gridView_RowDeleting;
      gridView.RowDataBound += gridView_RowDataBound;
      //当创建一个新类型的栏目时，列表刷新
      SideListMenu menu = this.FindControl("conmenu") as SideListMenu;
      if (menu != null)
      {
        menu.DataChanged += this.cmenu_DataChanged;
      }
      // Binding early on postback puts the rebuilt columns and DataKeys in place before
      // RowDeleting fires.
      if (Page.IsPostBack) GridDataBind();
      SiteMap.AddNode(this.GetLang("Manage", " singlepage"));
      Personals.Set(this.GetLang("Manage", " singlepage"), Page.Request.Url.PathAndQuery);
    }
    private void cmenu_DataChanged(object sender, EventArgs e)
    {
      GridDataBind();
    }

    private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
    {
      if (e.Row.RowType == DataControlRowType.DataRow)
      {
        //列表鼠标效果
        e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
        e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
        // Cell 5 is the delete ButtonField, the last column added in InitGridView, so reordering
        // columns there breaks this cast.
        LinkButton btn = e.Row.Cells[5].Controls[0] as LinkButton;
        DivDialog.RegistPostBackConfirm(btn, this.GetLang("Are you sure you want to delete", " singlepage") + "?");
        /* 如果不是外部链接，则检测内容 */
        Sidepage sidepage = e.Row.DataItem as Sidepage;
        // Cell 4 is the Edit link column; a ContentType of -1 disables it for this row.
        if (sidepage.ContentType == -1)
        {
          (e.Row.Cells[4].Controls[0] as HyperLink).Enabled = false;
        }
        else
        {
          sidepage.GetContent();
        }
      }
    }

    private void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
      try
      {
        // DataKeys holds the pageId of each row, so the row index maps to the page id.
        int id = int.Parse(gridView.DataKeys[e.RowIndex].Value.ToString());
        Sidepage page = Channels.GetSidepage(id);
        // 删除单页生成的内容, 如同删除栏目时删除其内容
        if (page.ContentTypeCode.Length > 0)
          Accessor.SetContents(page.ContentTypeCode, page.ChannelId, 0);
        Channels.SidepageAltering(page, ActionType.Delete);
      }
      catch (Exception ex)
      {
        // A failed parse, lookup or delete is shown in a dialog, and the grid is still rebound
        // below.
        DivDialog.ShowDialog(ex.Message, "");
      }
      GridDataBind();
    }

    protected void GridDataBind()
    {
      InitGridView();
      gridView.DataSource = Channels.GetSidepages();
      gridView.DataBind();
    }

    protected void InitGridView()
    {
      gridView.AutoGenerateColumns = false;
      gridView.Columns.Clear();
      // pageId is the key that gridView_RowDeleting reads back through DataKeys.
      gridView.DataKeyNames = new string[] { "pageId" };
      BoundField bound = new BoundField() { HeaderText = "ID", DataField = "pageId" };
      bound.ItemStyle.Width = new Unit("30");
      bound.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
      gridView.Columns.Add(bound);
      bound = new BoundField() { HeaderText = this.GetLang("Name"), DataField = "Name" };
      bound.ItemStyle.Width = new Unit("120");
      gridView.Columns.Add(bound);

      bound = new BoundField() { HeaderText = this.GetLang("Description"), DataField = "Description" };
      gridView.Columns.Add(bound);

      HyperLinkField column = new HyperLinkField() { Text = this.GetLang("Setting") };
      column.DataNavigateUrlFields = new string[] { "pageId" };
      column.DataNavigateUrlFormatString = Urls.GetUrl("sidepageeditor") + "?sid={0}";
      column.ItemStyle.Width = new Unit("30");
      column.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
      gridView.Columns.Add(column);

      column = new HyperLinkField() { Text = this.GetLang("Edit") };
      column.DataNavigateUrlFields = new string[] { "channelId", "contentid" };
      // Only field {1}, the content id, is used in the format; channelId fills {0} but does not
      // appear in the URL.
      column.DataNavigateUrlFormatString = Urls.GetUrl("contentedit") + "&gid={1}";
      column.ItemStyle.Width = new Unit("30");
      column.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
      gridView.Columns.Add(column);

      // A ButtonField with CommandName "Delete" makes the GridView raise RowDeleting when clicked.
      ButtonField del = new ButtonField() { ButtonType = ButtonType.Link, CommandName = "Delete", Text = this.GetLang("Delete") };
      del.ItemStyle.Width = new Unit("30");
      del.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
      gridView.Columns.Add(del);
    }
  }
}
