/*
 * Admin page listing notices in a grid with paging and bulk delete, allow and deny.
 * AttachChildControls checks admin permission, finds the template's controls, wires the handlers
 * and binds the grid. GridDataBind rebuilds the columns, fetches the page for the state in the
 * query string and registers the select-all script. Each bulk handler walks the grid rows, reads
 * the notice id of every checked row from DataKeys, applies the change through NoticeAccess, then
 * rebinds so the grid shows the new data.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI.WebControls;
using Meta.Portal;
using Meta.Web.Configuration;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using SiteMap = Meta.Web.Common.SiteMap;
using Meta.Web.UI;

namespace Meta.Web.Notices
{
    /// <summary>
    /// NoticeList 的摘要说明
    /// </summary>
    public class NoticeList : BaseTemplateControl 
    {
        GridView gridView;
        Pagination toPage;
        /// <summary>
        /// Collects the client ids of the row checkboxes during row binding and emits the script
        /// that checks or clears them all.
        /// </summary>
        CheckedScript selects;
        Button btDelete;
        Button btAllow;
        Button btDeny;
        public NoticeList()
        {
          FileUrl = "skins/modules/NoticeList.ascx";
        }

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(Notice.PermissionID, PermissionAccess.Admin);

            gridView = this.FindControl("gridView") as GridView;
            toPage = this.FindControl("toPage") as Meta.Controls.Pagination;
            btDelete = this.FindControl("delete") as Button;
            btAllow = this.FindControl("allow") as Button;
            btDeny = this.FindControl("deny") as Button;

            // Page size comes from the pagesize general setting; toPage also supplies the page
            // index used by GridDataBind.
            toPage.PageSize = Web.Configuration.GeneralConfig.GetIntFromSettings("pagesize"); ;
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);

            btDelete.Click += new EventHandler(btDelete_Click);
            btAllow.Click += new EventHandler(btAllow_Click);
            btDeny.Click += new EventHandler(btDeny_Click);
            // Delete asks the browser for confirmation first; a false answer from the dialog
            // cancels the postback.
            btDelete.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");

            selects = new CheckedScript();
            // This name must match the call wired into the header checkbox in
            // gridView_RowDataBound; both are built from ClientID plus _checked.
            selects.FunctionName = this.ClientID + "_checked";

            GridDataBind();

            SiteMap.AddNode(ResourceManager.GetString("title_managenotices"));
        }

        void btDeny_Click(object sender, EventArgs e)
        {
            // Permission is checked again at click time, not only when the page was built.
            Permissions.AccessCheck(Notice.PermissionID, PermissionAccess.Admin);
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                // Only rows with a checked box in the first column are changed; a row without that
                // checkbox is skipped.
                CheckBox selected = row.Cells[0].FindControl("check") as CheckBox;
                if (selected != null && selected.Checked)
                {
                    // DataKeys[i] holds the noticeid column because InitGridView sets
                    // DataKeyNames, and it lines up with Rows[i].
                    int noticeid = int.Parse(gridView.DataKeys[i].Value.ToString());
                    // A bare Notice carrying only the id is enough, since PropertyOperate uses
                    // just its id to clear the cached copy and passes the property name and value
                    // to the provider.
                    Notice p = new Notice();
                    p.NoticeId = noticeid;
                    NoticeAccess.PropertyOperate(p, "State", ApproveState.Deny);
                }
            }
            // Rebinding refreshes the list after the changes, which have already cleared the
            // notice cache.
            GridDataBind();
        }

        void btAllow_Click(object sender, EventArgs e)
        {
            Permissions.AccessCheck(Notice.PermissionID, PermissionAccess.Admin);
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox selected = row.Cells[0].FindControl("check") as CheckBox;
                if (selected != null && selected.Checked)
                {
                    int noticeid = int.Parse(gridView.DataKeys[i].Value.ToString());
                    Notice p = new Notice();
                    p.NoticeId = noticeid;
                    NoticeAccess.PropertyOperate(p, "State", ApproveState.Allow);
                }
            }
            GridDataBind();
        }

        void btDelete_Click(object sender, EventArgs e)
        {
            Permissions.AccessCheck(Notice.PermissionID, PermissionAccess.Delete);
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox selected = row.Cells[0].FindControl("check") as CheckBox;
                if (selected != null && selected.Checked)
                {
                    int noticeid = int.Parse(gridView.DataKeys[i].Value.ToString());
                    Notice p = new Notice();
                    p.NoticeId = noticeid;
                    // Deletion goes through Access with ObjectAction.Delete, which clears the
                    // cache like the state changes do, and requires Delete permission instead of
                    // Admin.
                    NoticeAccess.Access(p, ObjectAction.Delete);
                }
            }
            GridDataBind();
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // Index 7 is the state column, the eighth one added in InitGridView; raw text T is
                // replaced by the resource string state_T, so adding or moving columns means
                // changing this index.
                string state = e.Row.Cells[7].Text;
                e.Row.Cells[7].Text = MContext.GetString("state_" + state);

                CheckBox selected = e.Row.Cells[0].FindControl("check") as CheckBox;
                if (selected != null)
                    selects.AddControlId(selected.ClientID);
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox selected = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (selected != null)
                {
                    // Clicking the header checkbox calls the generated function with its own
                    // checked state.
                    selected.Attributes.Add("onclick", this.ClientID + "_checked(this.checked)");
                }
            }
        }

        #region 私有函数
        protected void GridDataBind()
        {
            InitGridView();

            // The state filter comes straight from the query string, and this overload passes
            // onlyeffective as false.
            int state = MContext.Current.GetIntFromQueryString("state");
            ObjectSet objectSet = NoticeAccess.GetNotices(state, toPage.PageIndex, toPage.PageSize);

            // TotalCount, not the number of rows on this page, drives the pager.
            toPage.TotalData = objectSet.TotalCount;
            gridView.DataSource = objectSet.List;
            gridView.DataBind();

            string s = selects.Script();
            // The script is registered under the control type's full name, so within one request
            // only the first call registers it.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName))
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName, s);
            }
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            // Columns are cleared first because GridDataBind runs on every bind; without this each
            // rebind would append another full set.
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "noticeid" };

            TemplateField tf = new TemplateField();
            // The ids check and check_all are the ones the click handlers and row binding look up
            // in cell 0.
            tf.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            tf.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            tf.ItemStyle.Width = 30;
            gridView.Columns.Add(tf);


            HyperLinkField hf = new HyperLinkField();
            hf.DataNavigateUrlFields = new string[] { "noticeid" };
            // Each subject links to the editor page with the notice id in the query string.
            hf.DataNavigateUrlFormatString = Meta.Urls.GetUrl("noticeeditor") + "?noticeid={0}";
            hf.ItemStyle.Width = 160;
            hf.DataTextField = "Subject";
            hf.HeaderText = MContext.GetString("cpt_Subject");
            gridView.Columns.Add(hf);


            BoundField bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_begindate");
            bf.DataField = "begindate";
            bf.ItemStyle.Width = 120;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_enddate");
            bf.DataField = "enddate";
            bf.ItemStyle.Width = 120;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_totalview");
            bf.DataField = "totalview";
            bf.ItemStyle.Width = 30;
            bf.ItemStyle.HorizontalAlign =HorizontalAlign.Center;
            gridView.Columns.Add(bf);


            hf = new HyperLinkField();
            hf.DataNavigateUrlFields = new string[] { "userid" };
            hf.DataNavigateUrlFormatString = Meta.Urls.GetUrl("userinfo") + "?userid={0}";
            hf.ItemStyle.Width = 100;
            hf.DataTextField = "username";
            hf.HeaderText = MContext.GetString("cpt_username");
            gridView.Columns.Add(hf);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_creationdate");
            bf.DataField = "createdate";
            bf.ItemStyle.Width = 120;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_state");
            bf.DataField = "state";
            bf.ItemStyle.Width = 60;
            gridView.Columns.Add(bf);
        }
        #endregion
    }
}
