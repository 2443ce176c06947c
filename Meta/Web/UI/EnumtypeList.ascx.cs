/*
 * Shows the enumeration types from Dictionarys.GetDDTypes in a GridView, with links to manage and
 * edit each one and a delete link that asks for confirmation. AttachChildControls checks access,
 * wires the grid's events and the optional menu's DataChanged event, and registers the page label;
 * the first bind waits until OnPreRender on the initial request. Every rebind goes through
 * GridDataBind, which rebuilds the columns before binding, so the cell index used in
 * gridView_RowDataBound depends on the order set in InitGridView. A delete removes the type
 * through DataHelper, clears the type cache entry and rebinds.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Meta.Controls;
using Meta.Passport;
using Meta.Contents;
using Meta.Data;

namespace Meta.Web.UI
{
    public class EnumtypeList : BaseTemplateControl
    {
        private GridView gridView;

        public EnumtypeList()
        {
            FileUrl = UIUtils.ResolveControlUrl("enumtypelist.ascx");
        }

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(9002, 3);

            gridView = FindControl("gridView") as GridView;
            // The menu is optional; when it is present, a change it reports rebinds the grid
            // through conmenu_DataChanged.
            EnumTypeListMenu etlm = FindControl("conmenu") as EnumTypeListMenu;
            if (etlm != null)
            {
                etlm.DataChanged += new EventHandler(conmenu_DataChanged);
            }

            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);
            // Kept attached though empty: the ButtonField named delete makes GridView raise
            // RowDeleting, which throws when it is unhandled and no data source control is set.
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);

            SiteMap.AddNode(GetLang("Data", " manage"));
            Personals.Set(GetLang("Data", " manage"), this.Page.Request.Path);
        }
        void conmenu_DataChanged(object sender, EventArgs e)
        {
            GridDataBind();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // First-request binding happens here, after the child controls have been attached,
            // rather than in AttachChildControls.
            if (!Page.IsPostBack)
            {
                GridDataBind();
            }
        }

        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
        }
        private void btCreate_Click(object sender, EventArgs e)
        {
            Context.Response.Redirect(Urls.GetUrl("enumtypeeditor"));
        }
        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // CommandArgument is the clicked row's index; the key is that row's Code.
            int n = int.Parse(e.CommandArgument.ToString());
            string code = gridView.DataKeys[n].Value.ToString();
            switch (e.CommandName)
            {
                case "delete":
                    // Looks the type up by its code and hands it to DataHelper for deletion.
                    EnumType et = Dictionarys.GetDDType(code);
                    DataHelper.Execute(et, ActionType.Delete);
                    break;
            }

            // Runs for every command, not only delete: the cache entry keyed by cache- plus
            // EnumType's full type name is dropped before the grid is rebound.
            MCache.Remove("cache-" + typeof(EnumType).FullName);
            GridDataBind();
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // Cells[5] is the sixth column, the delete ButtonField added last in InitGridView
                // (Code, Name, Description, Manage, Set, Delete), and Controls[0] is its
                // LinkButton; reordering those columns means changing this index.
                LinkButton lb = e.Row.Cells[5].Controls[0] as LinkButton;
                if (lb != null)
                {
                    // Returning the confirm result cancels the postback when the user declines.
                    lb.Attributes.Add("onclick", "return confirm('" + GetLang("are you sure you want to delete") + "');");
                }
            }
        }

        /// <summary>
        /// GridView数据绑定
        /// </summary>
        protected void GridDataBind()
        {
            InitGridView();
            gridView.DataSource = Dictionarys.GetDDTypes();
            gridView.DataBind();
        }

        /// <summary>
        /// 初始化GridView
        /// </summary>
        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            // Code is the data key that gridView_RowCommand reads back.
            gridView.DataKeyNames = new string[] { "Code" };
            HyperLinkField hlf = new HyperLinkField();
            hlf.DataNavigateUrlFields = new string[] { "Code" };
            hlf.HeaderText = GetLang("Code");
            hlf.DataNavigateUrlFormatString = Urls.GetUrl("enumlist");
            hlf.DataTextField = "Code";
            hlf.ItemStyle.Width = 160;
            gridView.Columns.Add(hlf);

            BoundField bf = new BoundField();
            // Names are rendered with HTML encoding.
            bf.HtmlEncode = true;
            bf.DataField = "name";
            bf.HeaderText = GetLang("Name");
            bf.ItemStyle.Width = 160;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = GetLang("Description");
            bf.DataField = "Description";
            gridView.Columns.Add(bf);
           

            hlf = new HyperLinkField();
            hlf.DataNavigateUrlFields = new string[] { "Code" };
            hlf.DataNavigateUrlFormatString = Urls.GetUrl("enumlist");
            hlf.Text = GetLang("Manage");
            hlf.ItemStyle.Width = 30;
            hlf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(hlf);

            hlf = new HyperLinkField();
            hlf.DataNavigateUrlFields = new string[] { "Code" };
            // The Set link passes the row's Code as the code query value.
            hlf.DataNavigateUrlFormatString = Urls.GetUrl("typeeditor")+"?code={0}";
            hlf.Text =GetLang("Set");
            hlf.ItemStyle.Width = 30;
            hlf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(hlf);

            ButtonField buf = new ButtonField();
            buf.Text = GetLang("Delete");
            buf.CommandName = "delete";
            buf.ButtonType = ButtonType.Link;
            buf.ItemStyle.Width = 30;
            buf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(buf);
        }
    }
}
