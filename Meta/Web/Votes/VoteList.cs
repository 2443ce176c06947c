/*
 * Admin list of votes. On attach it checks read permission, finds the grid, pager and buttons in
 * the skin, wires their events and binds one page of votes filtered by the state query string.
 * Allow and Deny change the state of every checked row and save it, and Delete removes the checked
 * rows; each then rebinds. The grid columns are rebuilt in code on every bind. A client script
 * built from the row checkbox ids lets the header checkbox toggle them all.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using Meta.Web.UI;
using Meta.Web.Configuration;

namespace Meta.Web.Votes
{
    public class VoteList : BaseTemplateControl  
    {
        private GridView gridView;
        private Pagination toPage;
        /// <summary>
        /// Collects the client ids of the row checkboxes while rows bind; GridDataBind turns them
        /// into the select-all script.
        /// </summary>
        private CheckedScript selects;
        
        private Button btDelete;
        private Button btAllow;
        private Button btDeny;
        public VoteList()
        {
            base.FileUrl = "skins/modules/VoteList.ascx";
        }
        protected override void AttachChildControls()
        {           
            Meta.Passport.Permissions.AccessCheck(Vote.PermissionID, PermissionAccess.Read);

            gridView =this.FindControl("gridView") as GridView;
            toPage = this.FindControl("toPage") as Pagination;
            btDelete = this.FindControl("delete") as Button;
            btAllow = this.FindControl("allow") as Button;
            btDeny = this.FindControl("deny") as Button;

            // The page size must be set before GridDataBind reads it for the query.
            toPage.PageSize = GeneralConfig.GetIntFromSettings("pagesize");

            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound); 
            btDelete.Click+=new EventHandler(btDelete_Click);
            btAllow.Click+=new EventHandler(btAllow_Click);
            btDeny.Click+=new EventHandler(btDeny_Click);

            // The browser asks for confirmation; when confirm returns false, the delete postback
            // is not sent.
            btDelete.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
            selects = new CheckedScript();
            // This name must match the function the header checkbox calls in
            // gridView_RowDataBound, which is ClientID followed by _checked.
            selects.FunctionName = this.ClientID + "_checked";

            // selects must exist before this call, because binding the rows adds their checkbox
            // ids to it.
            GridDataBind();

            Meta.Web.Common.SiteMap.AddNode(ResourceManager.GetString("title_managevotes"));
        }
        #region Approve, deny and delete
        private void btDeny_Click(object sender, EventArgs e)
        {
            // Changing the state needs Admin permission, which is stricter than the Read check
            // made when the control attaches.
            Meta.Passport.Permissions.AccessCheck(Vote.PermissionID, PermissionAccess.Admin);
            // Rows and DataKeys share an index, so DataKeys[i] holds the voteid of row i, as set
            // by DataKeyNames in InitGridView.
            for (int i = 0; i < this.gridView.Rows.Count; i++)
            {
                GridViewRow row = this.gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    int voteId = int.Parse(this.gridView.DataKeys[i].Value.ToString());
                    // The full vote is loaded so that only State changes when the record is saved.
                    Vote vote = VoteAccess.GetVote(voteId);                    
                    vote.State = (int)ApproveState.Deny;
                    VoteAccess.Access(vote, ObjectAction.Update);
                }
            }   
            // Rebinding shows the new states; Access has already cleared the cached pages, so the
            // data is fetched again.
            this.GridDataBind();
        }


        /// <summary>
        /// Same steps as btDeny_Click, but it sets ApproveState.Allow.
        /// </summary>
        private void btAllow_Click(object sender, EventArgs e)
        {
            Meta.Passport.Permissions.AccessCheck(Vote.PermissionID, PermissionAccess.Admin);
            for (int i = 0; i < this.gridView.Rows.Count; i++)
            {
                GridViewRow row = this.gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    int voteId = int.Parse(this.gridView.DataKeys[i].Value.ToString());
                    
                    Vote vote = VoteAccess.GetVote(voteId);
                    vote.State = (int)ApproveState.Allow;
                    VoteAccess.Access(vote, ObjectAction.Update);
                }
            }   
            this.GridDataBind();
        }

        private void btDelete_Click(object sender, EventArgs e)
        {
            // Deleting needs Delete permission rather than Admin.
            Meta.Passport.Permissions.AccessCheck(Vote.PermissionID, PermissionAccess.Delete);
            for (int i = 0; i < this.gridView.Rows.Count; i++)
            {
                GridViewRow row = this.gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    int voteId = int.Parse(this.gridView.DataKeys[i].Value.ToString());
                    // Only the id is needed to delete; Access also uses it to drop the vote's
                    // cache entry.
                    Vote vote = new Vote();
                    vote.VoteId = voteId; 
                    VoteAccess.Access(vote, ObjectAction.Delete);
                }
            }   
            this.GridDataBind();
        }
        #endregion
        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // Cell 6 is the state column, counted in InitGridView order: checkbox, title,
                // begin, end, total, created, state. Adding or removing a column shifts this
                // index.
                string temp = e.Row.Cells[6].Text;
                // The value -1 is shown as it is. Other values become a resource key such as
                // state_Allow when the number maps to the Allow member.
                if (temp != "-1")
                {
                    ApproveState state;
                    // If the text is not a number, int.Parse throws and the empty catch leaves the
                    // raw text in the cell.
                    try
                    {
                        state = (ApproveState)int.Parse(temp);
                        e.Row.Cells[6].Text = MContext.GetString("state_" + state.ToString( ));
                    }
                    catch
                    {                        
                    }
                }
                CheckBox check = e.Row.Cells[0].FindControl("check") as CheckBox;
                if (check != null)
                {
                    // Registers this row's checkbox so the select-all script can toggle it.
                    this.selects.AddControlId(check.ClientID );
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header )
            {
                CheckBox check = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (check != null)
                {
                    // Clicking the header box calls the generated script with its checked state.
                    check.Attributes.Add("onclick", ClientID + "_checked(this.checked)");
                }
            }
        }
        /// <summary>
        /// InitGridView runs first so the columns and DataKeyNames exist before binding. The
        /// pager's index and size pick the page, and TotalData receives the total count the pager
        /// needs.
        /// </summary>
        protected void GridDataBind()
        {
            this.InitGridView();
            int state = MContext.Current.GetIntFromQueryString("state");
            ObjectSet os =VoteAccess.GetVotes(state,  toPage.PageIndex, toPage.PageSize);
            toPage.TotalData = os.TotalCount;
            gridView.DataSource = os.List;
            gridView.DataBind();
            // The script is built after DataBind, because the checkbox ids are collected only
            // while rows bind.
            string s = selects.Script();
            // The block is registered once per page under the type's full name. A later rebind in
            // the same request, such as after a button click, does not replace the script
            // registered first.
            if ( ! this.Page.ClientScript . IsClientScriptBlockRegistered(
                this.GetType().FullName ))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(
                    this.GetType(), this.GetType().FullName, s);
            }
        }
        protected void InitGridView()
        {
            this.gridView.AutoGenerateColumns = false;
            // Clearing the columns first keeps repeated calls from adding duplicate columns.
            this.gridView.Columns.Clear();
            // The voteid key is what the button handlers read back through DataKeys.
            this.gridView.DataKeyNames = new string[] { "voteid" };
        
            TemplateField tf = new TemplateField();
            tf.ItemTemplate = new SimpleTemplate(
                typeof(CheckBox), "check");
            tf.HeaderTemplate = new SimpleTemplate(
                typeof(CheckBox), "check_all");
            tf.ItemStyle.Width = 30;
            this.gridView.Columns.Add(tf);            

            HyperLinkField hf = new HyperLinkField();
            // The voteid fills any {0} in the showvote url used as the format string; no query
            // part is added here.
            hf.DataNavigateUrlFields = new string[] { "voteid" };
            string url = Meta.Urls.GetUrl("showvote");
            hf.DataNavigateUrlFormatString = url;
            hf.Target = "_blank";

            hf.DataTextField = "title";
            hf.HeaderText = MContext.GetString("cpt_title");
            this.gridView.Columns.Add(hf);

            BoundField bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_begindate");
            bf.DataField = "begindate";
            bf.ItemStyle.Width = Unit.Pixel(120);
            this.gridView.Columns.Add(bf);
            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_enddate");
            bf.DataField = "enddate";
            bf.ItemStyle.Width = Unit.Pixel(120);
            this.gridView.Columns.Add(bf);
            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_totalvote");
            bf.DataField = "totalvote";
            bf.ItemStyle.Width = Unit.Pixel(60);
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.gridView.Columns.Add(bf);
            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_creationdate");
            bf.DataField = "createdate";
            bf.ItemStyle.Width = Unit.Pixel(120);
            this.gridView.Columns.Add(bf);
            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_state");
            bf.DataField = "state";
            bf.ItemStyle.Width = Unit.Pixel(60);
            this.gridView.Columns.Add(bf);
            
            hf = new HyperLinkField();
            hf.DataNavigateUrlFields = new string[] { "voteid" };
            hf.Text = MContext.GetString("cmd_edit");
            // For example, voteid 7 gives the voteeditor url followed by ?voteid=7, which
            // VoteEditor reads back.
            hf.DataNavigateUrlFormatString = Meta.Urls.GetUrl("voteeditor") + "?voteid={0}";
            hf.ItemStyle.Width = 60;
            gridView.Columns.Add(hf);
        }
    }
}
