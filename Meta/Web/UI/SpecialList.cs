/*
 * Admin page control that lists specials in a paged grid, either at the top level or as children
 * of the special given by the pid query string. Access is checked first. InitGridView then
 * rebuilds the columns each time GridDataBind fetches a page from Specials.GetSpecials, using the
 * Pagination control's index and size. A first request binds in OnPreRender, and a postback binds
 * during AttachChildControls, before the grid's row events run. Edit redirects to the editor,
 * Delete removes the special and rebinds, and a menu change also rebinds. The top-level and child
 * views differ in their links, site-map nodes and last grid column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Meta;
using Meta.Contents;
using Special = Meta.Contents.Special;
using Meta.Passport;
using Meta.Data;
using Meta.Generating;
using System.Data.Common;
using Meta.Controls;

namespace Meta.Web.UI
{
    public class SpecialList : BaseTemplateControl
    {
        private GridView gridView;
        private Pagination toPage;
        private Literal links;
        private int parentId;

        public SpecialList()
        {
            this.FileUrl = UIUtils.ResolveControlUrl("speciallist.ascx");
        }

        protected override void AttachChildControls()
        {
            // Runs first, before any control lookup, binding or navigation output.
            Permissions.AccessCheck(9001, 2);
            // A negative pid selects the top-level view below; any other value lists the children
            // of that special.
            parentId = MContext.GetIntFromQueryString("pid");

            gridView = FindControl("gridView") as GridView;
            links = FindControl("links") as Literal;
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);
            toPage = FindControl("toPage") as Pagination;
            // The referrer is captured only on the first load, so the "up" link points to the page
            // that led here rather than to this page after postbacks.
            if (!Page.IsPostBack && Page.Request.UrlReferrer != null)
            {
                ViewState["returl"] = Page.Request.UrlReferrer.AbsolutePath;
            }
            TopicListMenu menu = FindControl("conmenu") as TopicListMenu;
            menu.DataChanged += new EventHandler(conmenu_DataChanged);

            // Columns and rows are rebuilt before the postback's grid events are raised, so
            // RowCommand and RowDeleting can read DataKeys.
            if (Page.IsPostBack)
            {
                GridDataBind();
            }

            // 站点地图
            if (parentId < 0)
            {
                SiteMap.AddNode(GetLang("Manage", " special"));
                links.Text = "<li><a href='" + ResolveUrl(Urls.GetUrl("specialeditor")) + "'>" + GetLang("New", " special") + "</a></li>";
            }
            else
            {
                SiteMap.AddNode(GetLang("Manage", " special"), Urls.GetUrl("speciallist"));
                object o = ViewState["returl"];
                links.Text = "<li><a href='" + ResolveUrl(Urls.GetUrl("specialeditor")) + "?pid=" + parentId + "'>" + GetLang("New", " class") + "</a></li>";
                // The stored return path is attribute-encoded before going into the href; without
                // one, the link goes back to the special list.
                links.Text += "<li><a href='" + (o != null ? HttpUtility.HtmlAttributeEncode(o.ToString()) : ResolveUrl(Urls.GetUrl("speciallist"))) + "'>" + GetLang("up") + "</a></li>";
                Special special = Specials.GetSpecial(parentId);
                if (special != null)
                {
                    // 站点地图
                    SiteMap.AddNode(special.SpecialName);
                    SiteMap.AddNode(GetLang("Manage", " class"));
                }
            }

            // Records the page title together with the current path and query string.
            Personals.Set(GetLang("Manage", " special"), Page.Request.Url.PathAndQuery);

        }

        private void conmenu_DataChanged(object sender, EventArgs e)
        {
            GridDataBind();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!Page.IsPostBack)
            {
                GridDataBind();
            }
        }

        private void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // For a ButtonField, CommandArgument is the row index, and DataKeys maps it to that
            // row's specialId.
            int index = int.Parse(e.CommandArgument.ToString());
            int id = int.Parse(gridView.DataKeys[index].Value.ToString());
            // Only "edit" is handled here; the "Delete" command name makes the GridView raise
            // RowDeleting instead.
            if (e.CommandName == "edit")
            {
                string url = Urls.GetUrl("specialeditor");
                this.Context.Response.Redirect(url + "?sid=" + id);
            }
        }

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // Cell 2 is the channelid column from InitGridView. A zero or unresolved ID is
                // shown as "Top", and otherwise the HTML-encoded channel name is shown.
                string channelText = e.Row.Cells[2].Text;
                int cid = TypeParse.ToInt(channelText);
                Channel channel = null;
                if (cid > 0)
                {
                    channel = Channels.GetChannel(cid);
                }
                e.Row.Cells[2].Text = (channel != null ? HttpUtility.HtmlEncode(channel.ChannelName) : GetLang("Top"));
                // Cell 5 is the Delete ButtonField, whose first control is its LinkButton;
                // reordering columns in InitGridView would break this index.
                LinkButton del = e.Row.Cells[5].Controls[0] as LinkButton;
                DivDialog.RegistPostBackConfirm(del, GetLang("Are you sure you want to delete", " special") + "?");
            }
        }

        private void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                // Any exception, from parsing, the lookup or the delete, is shown in a dialog, and
                // the grid is rebound either way.
                int id = int.Parse(gridView.DataKeys[e.RowIndex].Value.ToString());
                Specials.SpecialAltering(Specials.GetSpecial(id), ActionType.Delete);
            }
            catch (Exception ex)
            {
                DivDialog.ShowDialog(Page, ex.Message);
            }
            this.GridDataBind();
        }

        #region 控制数据绑定

        protected void GridDataBind()
        {
            InitGridView();
            // ObjectSet supplies both the page's list and the total row count the pager needs.
            ObjectSet os = Specials.GetSpecials(parentId, toPage.PageIndex, toPage.PageSize);
            toPage.TotalData = os.TotalCount;
            gridView.DataSource = os.List;
            gridView.DataBind();

        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            // Columns are cleared each time, so repeated binds within one request do not duplicate
            // them.
            gridView.Columns.Clear();
            // RowCommand and RowDeleting read specialId through DataKeys.
            gridView.DataKeyNames = new string[] { "specialId" };
            BoundField bf = new BoundField();
            bf.HeaderText = "ID";
            bf.DataField = "specialId";
            bf.ItemStyle.Width = 30;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);
            HyperLinkField hlf = new HyperLinkField();
            hlf.HeaderText = GetLang("Name");
            hlf.DataTextField = "SpecialName";
            hlf.DataNavigateUrlFields = new string[] { "Url" };
            hlf.DataNavigateUrlFormatString = "{0}";
            hlf.Target = "_blank";
            hlf.ItemStyle.Width = 160;
            gridView.Columns.Add(hlf);
            bf = new BoundField();
            bf.HeaderText = GetLang("Channel");
            bf.DataField = "channelid";
            bf.ItemStyle.Width = 80;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);
            bf = new BoundField();
            bf.HeaderText = GetLang("Description");
            bf.DataField = "Description";
            gridView.Columns.Add(bf);
            ButtonField cf = new ButtonField();
            cf.ButtonType = ButtonType.Link;
            cf.CommandName = "edit";
            cf.Text = GetLang("Edit");
            cf.ItemStyle.Width = 30;
            cf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(cf);
            cf = new ButtonField();
            cf.ButtonType = ButtonType.Link;
            cf.CommandName = "Delete";
            cf.Text = GetLang("Delete");
            cf.ItemStyle.Width = 30;
            cf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(cf);
            // Top-level rows link back to this page with pid set to the row's ID to list its
            // children. Child rows use the specialindexs URL as the format string, so the ID
            // appears only where that URL contains {0}.
            if (parentId < 0)
            {
                hlf = new HyperLinkField();
                hlf.Text = GetLang("Class");
                hlf.DataNavigateUrlFields = new string[] { "specialId" };
                hlf.DataNavigateUrlFormatString = Page.Request.Path + "?pid={0}";
                hlf.ItemStyle.Width = 30;
                hlf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                gridView.Columns.Add(hlf);
            }
            else
            {
                hlf = new HyperLinkField();
                hlf.Text = GetLang("Contents");
                hlf.DataNavigateUrlFields = new string[] { "specialId" };
                hlf.DataNavigateUrlFormatString = Urls.GetUrl("specialindexs");
                hlf.ItemStyle.Width = 30;
                hlf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                gridView.Columns.Add(hlf);
            }
        }
        #endregion
    }
}
