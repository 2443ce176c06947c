/*
 * Admin list of adverts filtered by group, with paging, row checkboxes and bulk delete.
 * AttachChildControls checks the Read permission, finds the template controls, wires their events
 * and binds the grid. GridDataBind rebuilds the columns, loads the page of adverts for the
 * selected group and registers the select-all script. Row binding feeds each checkbox's client id
 * into a CheckedScript and turns the raw group id and state into display text. Deleting checks the
 * Delete permission, removes each checked advert and binds again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using SiteMap = Meta.Web.Common.SiteMap;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.UI;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.Web.Adverts
{
    public class AdvertList : BaseTemplateControl
    {
        private GridView gridView;
        private Pagination toPage;
        private CheckedScript selects;
        private Button btCreate;
        private Button btDel;
        private EnumerationDropDownList groupid;

        public AdvertList()
        {
            FileUrl = "skins/modules/advertlist.ascx";
        }

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(Advert.PermissionID, PermissionAccess.Read);

            // gridView, toPage and groupid are used without null checks, so the template must
            // contain them. The create and delete buttons are optional.
            gridView = FindControl("gridView") as GridView;
            toPage = FindControl("toPage") as Pagination;
            btCreate = FindControl("create") as Button;
            btDel = FindControl("delete") as Button;
            groupid = FindControl("groupid") as EnumerationDropDownList;

            groupid.SelectedIndexChanged +=new EventHandler(groupid_SelectedIndexChanged);
            toPage.PageSize = GeneralConfig.GetIntFromSettings("pagesize");
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            if (btCreate != null) btCreate.Click += new EventHandler(btCreate_Click);

            if (btDel != null)
            {
                // The browser asks for confirmation and skips the postback if the user cancels.
                btDel.Attributes.Add("onclick", "return confirm('" + ResourceManager.GetString("msg_delselects") + "');");
                btDel.Click += new EventHandler(btDel_Click);
            }

            // Must exist before GridDataBind, because RowDataBound adds each row's checkbox to it
            // and the script is generated after binding.
            selects = new CheckedScript();
            selects.FunctionName = ClientID + "_checked";

            GridDataBind();

            SiteMap.AddNode(ResourceManager.GetString("title_manageads"));
        }

        private void groupid_SelectedIndexChanged(object sender, EventArgs e)
        {
            GridDataBind();
        }

        private void btDel_Click(object sender, EventArgs e)
        {
            Permissions.AccessCheck(Advert.PermissionID, PermissionAccess.Delete);
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox select = row.Cells[0].FindControl("check") as CheckBox;
                if (select != null && select.Checked)
                {
                    // DataKeys lines up with Rows by index and holds AdvertId, as set by
                    // DataKeyNames in InitGridView.
                    int advertId = int.Parse(gridView.DataKeys[i].Value.ToString());
                    // Only the id is set; Access fetches the name itself for cache eviction.
                    Advert ad = new Advert();
                    ad.AdvertId = advertId;
                    AdvertAccess.Access(ad, ObjectAction.Delete);
                }
            }
            GridDataBind();
        }

        private void btCreate_Click(object sender, EventArgs e)
        {
            Context.Response.Redirect(Urls.GetUrl("AdvertEditor"));
        }

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                // Cell indices follow the column order of InitGridView: 0 checkbox, 1 id, 2 name
                // link, 3 group, 4 description, 5 state. The state text becomes a resource key, so
                // "Allow" is looked up as "state_Allow".
                string state = e.Row.Cells[5].Text;
                e.Row.Cells[5].Text = ResourceManager.GetString("state_" + state);

                CheckBox select = e.Row.Cells[0].FindControl("check") as CheckBox;
                if (select != null)
                {
                    selects.AddControlId(select.ClientID);
                }

                // -1 (no group) is shown via the resource named "-1"; any other id is turned into
                // its enumeration text.
                int typeid = Utils.ToInt(e.Row.Cells[3].Text);
                if (typeid == -1)
                {
                    e.Row.Cells[3].Text = ResourceManager.GetString("-1");
                }
                else
                {
                    e.Row.Cells[3].Text = Enumerations.IDToText(typeid);
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox checkAll = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (checkAll != null)
                {
                    // Calls the function named in selects.FunctionName with the header box's
                    // checked state.
                    checkAll.Attributes.Add("onclick", ClientID + "_checked(this.checked)");
                }
            }

        }

        protected void GridDataBind()
        {
            InitGridView();
            // The page index and size come from the pager, so the cache key in GetAdverts changes
            // with both.
            int groupId = groupid.SelectedId;
            ObjectSet adSet = AdvertAccess.GetAdverts(groupId , toPage.PageIndex, toPage.PageSize);
            toPage.TotalData = adSet.TotalCount;
            gridView.DataSource = adSet.List;
            gridView.DataBind();

            string script = selects.Script();
            // The block is keyed by the control's type name, so only the first call in a request
            // registers it. Later rebinds, such as the one after a delete, leave that block in
            // place.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName))
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName, script);
            }
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            // Columns are cleared and rebuilt on every bind, so repeated binds do not stack
            // columns.
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "AdvertId" };
            TemplateField selectCol = new TemplateField();
            selectCol.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            selectCol.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            selectCol.ItemStyle.Width = 30;
            gridView.Columns.Add(selectCol);

            BoundField boundCol = new BoundField();
            boundCol.HeaderText = ResourceManager.GetString("cpt_id");
            boundCol.DataField = "AdvertId";
            boundCol.ItemStyle.Width = 30;
            boundCol.ItemStyle.HorizontalAlign = HorizontalAlign.Center;

            gridView.Columns.Add(boundCol);

            HyperLinkField linkCol = new HyperLinkField();
            linkCol.DataNavigateUrlFields = new string[] { "AdvertId" };
            // Each name links to the editor with ?advertId=, the query value that AdvertEditor
            // reads.
            linkCol.DataNavigateUrlFormatString = Urls.GetUrl("AdvertEditor") + "?advertId={0}";
            linkCol.DataTextField = "Name";
            linkCol.HeaderText = ResourceManager.GetString("cpt_name");
            linkCol.ItemStyle.Width = 100;
            gridView.Columns.Add(linkCol);

            boundCol = new BoundField();
            boundCol.HeaderText = ResourceManager.GetString("cpt_group");
            boundCol.DataField = "GroupID";
            boundCol.ItemStyle.Width = 100;
            gridView.Columns.Add(boundCol);

            boundCol = new BoundField();
            boundCol.HeaderText = ResourceManager.GetString("cpt_description");
            boundCol.DataField = "Description";

            gridView.Columns.Add(boundCol);

            boundCol = new BoundField();
            boundCol.HeaderText = ResourceManager.GetString("cpt_state");
            boundCol.DataField = "state";
            boundCol.ItemStyle.Width = 50;
            gridView.Columns.Add(boundCol);
        }
    }
}
