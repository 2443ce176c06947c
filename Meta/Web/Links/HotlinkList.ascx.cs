/*
 * Lists one group's links in a paged grid, with a select box on each row and buttons to delete or
 * create links. AttachChildControls checks Read permission, finds the template's controls, wires
 * their events and binds the grid. GridDataBind rebuilds the columns, loads the page for the group
 * in the "g" query value and registers the select-all script. gridView_RowDataBound fills the
 * selects builder while DataBind runs, so the script is read only after binding.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using SiteMap = Meta.Web.Common.SiteMap;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Configuration;
using Meta;
using Meta.Web.UI;

namespace Meta.Web.Links
{
    public class HotlinkList : BaseTemplateControl
    {

        GridView gridView;
        Pagination toPage;

        /// <summary>
        /// Collects the client id of each row's check box as rows bind; its Script output defines
        /// the function that the header check box calls.
        /// </summary>
        CheckedScript selects;
        Button btCreate;
        Button btDel;
        EnumerationDropDownList groupId;

        /// <summary>
        /// Initializes a new instance of the <see cref="HotlinkList"/> class.
        /// </summary>
        public HotlinkList()
        {
            FileUrl = "skins/modules/hotlinklist.ascx";
        }

        /// <summary>
        /// Attaches the child controls.
        /// </summary>
        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(Hotlink.PermissionID, PermissionAccess.Read);

            gridView = this.FindControl("gridView") as GridView;
            toPage = this.FindControl("toPage") as Pagination;

            btCreate = this.FindControl("create") as Button;
            btDel = this.FindControl("delete") as Button;
            groupId = this.FindControl("groupId") as EnumerationDropDownList;

            // The page size comes from general settings, not from the template.
            toPage.PageSize = GeneralConfig.GetIntFromSettings("pagesize");
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);

            if (btCreate != null)
            {
                btCreate.Click += new EventHandler(btCreate_Click);
            }

            if (btDel != null)
            {
                btDel.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
                btDel.Click += new EventHandler(btDel_Click);
            }

            // Created before GridDataBind runs because gridView_RowDataBound adds to it during
            // binding. Its function name, ClientID plus "_checked", must match the header handler
            // built in gridView_RowDataBound.
            selects = new CheckedScript();
            selects.FunctionName = this.ClientID + "_checked";

            // The dropdown shows the group in the "g" query value, which is the same value
            // GridDataBind uses to load links.
            groupId.SelectedValue = MContext.Current.GetIntFromQueryString("g").ToString();
            groupId.AutoPostBack = true;
            groupId.SelectedIndexChanged += new EventHandler(groupId_SelectedIndexChanged);

            GridDataBind();

            SiteMap.AddNode(ResourceManager.GetString("title_managelinks"));
        }

        void groupId_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected group goes into the query string, so value 4 gives "<path>?g=4" and the
            // next request binds that group.
            this.Page.Response.Redirect(this.Page.Request.Path + "?g=" + groupId.SelectedValue);
        }

        void btDel_Click(object sender, EventArgs e)
        {
            Permissions.AccessCheck(Hotlink.PermissionID, PermissionAccess.Delete);

            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;

                if (check != null && check.Checked)
                {
                    // DataKeys[i] lines up with Rows[i], and its value is the row's Id because
                    // InitGridView sets DataKeyNames to "Id".
                    int id = int.Parse(gridView.DataKeys[i].Value.ToString());
                    // Only Id is set on the object that is passed with Delete.
                    Hotlink hotlink = new Hotlink();
                    hotlink.Id = id;
                    HotlinkAccess.Access(hotlink, ObjectAction.Delete);
                }
            }

            // Rebinds so the deleted rows drop out of the grid.
            GridDataBind();
        }

        void btCreate_Click(object sender, EventArgs e)
        {
            Permissions.AccessCheck(Hotlink.PermissionID, PermissionAccess.Add);
            this.Context.Response.Redirect(Urls.GetUrl("linkEditor"));
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                // Cell 3 is the state column, the last one InitGridView adds. Its text, such as
                // "Allow", becomes the resource key "state_Allow".
                string state = e.Row.Cells[3].Text;
                e.Row.Cells[3].Text = MContext.GetString("state_" + state);

                CheckBox check = e.Row.Cells[0].FindControl("check") as CheckBox;

                if (check != null)
                {
                    selects.AddControlId(check.ClientID);
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox chk = e.Row.Cells[0].FindControl("check_all") as CheckBox;

                if (chk != null)
                {
                    // Calls the function that selects.Script() defines and passes it the header
                    // box's checked value.
                    chk.Attributes.Add("onclick", this.ClientID + "_checked(this.checked)");
                }
            }
        }

        /// <summary>
        /// Grids the data bind.
        /// </summary>
        protected void GridDataBind()
        {
            InitGridView();

            int groupid = MContext.Current.GetIntFromQueryString("g");

            ObjectSet set = HotlinkAccess.GetHotlinks(groupid, toPage.PageIndex, toPage.PageSize);
            toPage.TotalData = set.TotalCount;

            gridView.DataSource = (List<object>)set.List;
            gridView.DataBind();

            string js = selects.Script();

            // The block is registered only once per page under the type's full name, so a second
            // bind, as after a delete, adds no second block.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(this.GetType().FullName))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.GetType().FullName, js);
            }
        }

        /// <summary>
        /// Inits the grid view.
        /// </summary>
        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            // Cleared because GridDataBind can run twice in one request. The columns are added in
            // a fixed order: 0 check box, 1 name, 2 url, 3 state. gridView_RowDataBound and
            // btDel_Click find cells by these indexes.
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "Id" };

            TemplateField tf = null;
            HyperLinkField hlf = null;

            // 选择框
            tf = new TemplateField();
            tf.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            tf.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            tf.ItemStyle.Width = 30;
            gridView.Columns.Add(tf);

            // 名称
            hlf = new HyperLinkField();
            hlf.DataNavigateUrlFields = new string[] { "Id" };
            // For Id 7 the link is the "linkEditor" URL followed by "?Id=7", which HotlinkEditor
            // reads as its id.
            hlf.DataNavigateUrlFormatString = Urls.GetUrl("linkEditor") + "?Id={0}";
            hlf.DataTextField = "Name";
            hlf.HeaderText = MContext.GetString("cpt_name");
            hlf.ItemStyle.Width = 100;
            gridView.Columns.Add(hlf);

            // url
            hlf = new HyperLinkField();
            // "url" and "state" bind to Url and State because ASP.NET data binding matches
            // property names without regard to case. The format "{0}" makes the link go to the
            // stored URL itself.
            hlf.DataNavigateUrlFields = new string[] { "url" };
            hlf.DataNavigateUrlFormatString = "{0}";
            hlf.DataTextField = "url";
            hlf.HeaderText = MContext.GetString("cpt_Url");
            gridView.Columns.Add(hlf);

            BoundField bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_state");
            bf.DataField = "state";
            bf.ItemStyle.Width = 60;

            gridView.Columns.Add(bf);
        }
    }
}
