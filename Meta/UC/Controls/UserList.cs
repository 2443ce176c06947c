/*
 * Administrator list of users in a GridView whose columns are built in code on every bind, with
 * paging, a user-group filter and bulk actions on checked rows. AttachChildControls calls
 * Validator.Check, wires the buttons and binds at once. Each action handler therefore changes
 * states or deletes users and then binds again to show the result. Rows are keyed by userId, and
 * the handlers read DataKeys with the same index they use for Rows. A CheckedScript gathers the
 * client ids of the row check boxes during binding, and its script is registered once per page for
 * the header's check-all box.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using SiteMap = Meta.Web.Common.SiteMap;
using Meta.Web.Controls;
using Meta.Controls;

using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Web.Configuration;
using Meta.Web.UI;

namespace Meta.UC.Controls
{
    public class UserList: Meta.Controls.BaseTemplateControl
    {
        private GridView gridView;

        private Pagination toPage;


        private CheckedScript selects;

        private Button btDelete;
        private Button btAllow;
        private Button btDeny;
        private Button btTransfer;

        private Literal litUserGroup;
        private EnumerationDropDownList listUserGroup;
        /// <summary>
        /// The group filter comes from the groupid query value rather than view state, and it seeds
        /// the drop-down's selection.
        /// </summary>
        private int groupId=-1;

        public UserList()
        {
            this.FileUrl = "skins/ucenter/UserList.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check();

            gridView = this.FindControl("gridView") as GridView;
            toPage = this.FindControl("toPage") as Pagination;
            btDeny = this.FindControl("deny") as Button;
            btAllow = this.FindControl("allow") as Button;
            btDelete = this.FindControl("delete") as Button;
            btTransfer = this.FindControl("transfer") as Button;
            listUserGroup = this.FindControl("listUserGroup") as EnumerationDropDownList;
            litUserGroup = this.FindControl("litUserGroup") as Literal;

            // Page size comes from the pagesize setting and must be set before GridDataBind, which
            // passes it to each query.
            this.toPage.PageSize = GeneralConfig.GetIntFromSettings("pagesize");
            this.gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);

            groupId = MContext.Current.GetIntFromQueryString("groupid");
            listUserGroup.SelectedId = groupId;
            litUserGroup.Text = Enumerations.GetEnumType("sys_usergroup").Name;
            // Changing the group redirects with a new groupid, so the next request binds that
            // group.
            listUserGroup.SelectedIndexChanged += new EventHandler(listUserGroup_SelectedIndexChanged);

            // The action buttons are optional in the skin, and each handler is wired only when its
            // button exists.
            if(btAllow!=null)
            {
                btAllow.Click += new EventHandler(btAllow_Click);
            }

            if (btDeny != null)
            {
                btDeny.Click += new EventHandler(btDeny_Click);
            }

            if (btTransfer != null)
            {
                btTransfer.Click += new EventHandler(btTransfer_Click);
            }

            if (btDelete != null)
            {
                // The confirm returns false on cancel, which stops the postback before btDel_Click
                // runs.
                btDelete.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
                btDelete.Click += new EventHandler(btDel_Click);
            }

            // Created before GridDataBind so that RowDataBound can add each row check box id to
            // it. The function name is built from this control's ClientID, and the header's
            // onclick calls the same name.
            this.selects = new CheckedScript();
            this.selects.FunctionName = this.ClientID + "_checked";

            GridDataBind();

            SiteMap.AddNode(MContext.GetString("title_manageusers"));
        }

        /// <summary>
        /// Collects the user ids of checked rows and redirects to the transfer page with them
        /// joined by commas; for example, ids 3 and 7 give "3,7". With nothing checked there is no
        /// redirect.
        /// </summary>
        void btTransfer_Click(object sender, EventArgs e)
        {
            List<string> dealList = new List<string>();
            for (int i = 0; i < this.gridView.Rows.Count; i++)
            {
                GridViewRow r = this.gridView.Rows[i];
                CheckBox o = r.Cells[0].FindControl("check") as CheckBox;
                if (o != null && o.Checked)
                {
                    dealList.Add(this.gridView.DataKeys[i].Value.ToString());
                }
            }
            string userlist = string.Join(",", dealList.ToArray());
            if (!string.IsNullOrEmpty(userlist))
            {
                this.Context.Response.Redirect(Urls.FormatUrl("usertransfer", userlist));
            }
        }

        /// <summary>
        /// Each checked row's id is used to look up the user name that ChangeProperty needs, and
        /// the state is set to 2. The grid is rebound after the loop so the state column shows the
        /// change.
        /// </summary>
        void btDeny_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.gridView.Rows.Count; i++)
            {
                GridViewRow r = this.gridView.Rows[i];
                CheckBox o = r.Cells[0].FindControl("check") as CheckBox;
                if (o != null && o.Checked)
                {
                    int id = int.Parse(this.gridView.DataKeys[i].Value.ToString());

                    string name = Users.GetUser(id).UserName;
                    Users.ChangeProperty(name, "state", 2);
                }
            }
            this.GridDataBind();
        }

        /// <summary>
        /// Same walk over the checked rows as btDeny_Click, but it sets state 1.
        /// </summary>
        void btAllow_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.gridView.Rows.Count; i++)
            {
                GridViewRow r = this.gridView.Rows[i];
                CheckBox o = r.Cells[0].FindControl("check") as CheckBox;
                if (o != null && o.Checked)
                {
                    int id = int.Parse(this.gridView.DataKeys[i].Value.ToString());

                    string name = Users.GetUser(id).UserName;
                    Users.ChangeProperty(name, "state", 1);
                }
            }
            this.GridDataBind();
        }

        void listUserGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Context.Response.Redirect(
                Urls.GetUrl("manageusers") + "?groupid=" + listUserGroup.SelectedValue
                );
        }


        /// <summary>
        /// Deletes each checked user by id through ProfileAccess.DelUser, then rebinds the grid.
        /// </summary>
        void btDel_Click(object sender, EventArgs e)
        {
            string err = "";
            for (int i = 0; i < this.gridView.Rows.Count; i++)
            {
                GridViewRow r = this.gridView.Rows[i];
                CheckBox o = r.Cells[0].FindControl("check") as CheckBox;
                if (o != null && o.Checked)
                {
                    int id = int.Parse(this.gridView.DataKeys[i].Value.ToString());

                    ProfileAccess.DelUser(id);
                }
            }
            this.GridDataBind();
            if (err.Length > 0)
            {
                Messages.ShowDialog(err);
            }
        }

        /// <summary>
        /// Data cells arrive as the raw bound values and are replaced with display text here. The
        /// column order from InitGridView must therefore stay fixed: cell 0 holds the check box,
        /// cell 3 the group id and cell 6 the state.
        /// </summary>
        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                // The group id is replaced by the enumeration item's text, or by an empty cell
                // when no item matches.
                int gid=int.Parse(e.Row.Cells[3].Text);
                EnumItem g=Enumerations.GetEnumItem(gid);
                e.Row.Cells[3].Text = g==null?"":g.Text;


                // The state number is mapped to its ApproveState name and then to a resource key
                // "state_" plus that name. A number with no enum member makes GetName return null,
                // which gives the key "state_".
                int state = int.Parse(e.Row.Cells[6].Text);
                e.Row.Cells[6].Text = MContext.GetString("state_" +
                    System.Enum.GetName(typeof(ApproveState), state));

                // Each row check box's client id is recorded so that the check-all function can
                // reach it.
                CheckBox o = e.Row.Cells[0].FindControl("check") as CheckBox;
                if (o != null)
                {
                    this.selects.AddControlId(o.ClientID);
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox o = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (o != null)
                {
                    // The header box calls the function named in AttachChildControls and passes
                    // its own checked value.
                    o.Attributes.Add("onclick", this.ClientID + "_checked(this.checked)");
                }
            }
        }

        /// <summary>
        /// Picks the data source in this order: a state query value above -1 searches by state,
        /// otherwise an "sea" request value runs a free search, otherwise the users of the selected
        /// group are listed. Each path sets TotalData for the pager from the count it gets back.
        /// </summary>
        protected void GridDataBind()
        {
            InitGridView();

            int state = MContext.Current.GetIntFromQueryString("state");
            ObjectSet os;
            if (state > -1)
            {
                // The search string is pipe-separated with the state in the third slot (index 2);
                // for state 1 it is "||1|||||||||".
                SearchParams sp = new SearchParams("||" + state + "|||||||||");
                os = ProfileAccess.Search(sp, toPage.PageSize, toPage.PageIndex);
                this.toPage.TotalData = os.TotalCount;
                this.gridView.DataSource = os.List;
            }
            else
            {
                // Request["sea"] finds the key in the query string, the form, the cookies or the
                // server variables.
                string search = this.Context.Request["sea"];
                if (string.IsNullOrEmpty(search))
                {
                    int totalCount;

                    this.gridView.DataSource= Users.GetUsers(this.listUserGroup.SelectedId,this.toPage.PageSize, this.toPage.PageIndex, out totalCount);
                    
                    this.toPage.TotalData = totalCount;
                }
                else
                {
                    SearchParams sp = new SearchParams(search);
                    os = ProfileAccess.Search(sp, toPage.PageSize, toPage.PageIndex);
                    this.toPage.TotalData = os.TotalCount;
                    this.gridView.DataSource = os.List;
                }
            }

            this.gridView.DataBind();
            string script = this.selects.Script();
            // The block is keyed by the type's full name, so it is registered only on the first
            // bind of a request, even when an action handler binds again.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(this.GetType().FullName))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.GetType().FullName, script);
            }
        }

        /// <summary>
        /// Columns are cleared and rebuilt on each bind, so repeated binds do not stack duplicates.
        /// userId becomes the data key that the action handlers read from DataKeys.
        /// </summary>
        protected void InitGridView()
        {
            this.gridView.AutoGenerateColumns = false;
            this.gridView.Columns.Clear();

            this.gridView.DataKeyNames = new string[] { "userId" };



            TemplateField f = new TemplateField();
            // The ids "check" and "check_all" are the ones the handlers and RowDataBound look up
            // with FindControl.
            f.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            f.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            f.ItemStyle.Width = 30;


            this.gridView.Columns.Add(f);


            HyperLinkField hf = new HyperLinkField();

            hf.DataNavigateUrlFields = new string[] { "userId" };
            // The configured URL serves as a format string with the user id as {0}; the link
            // columns below do the same.
            hf.DataNavigateUrlFormatString = Urls.GetUrl("userinfo");
            hf.Target = "_blank";
            
            hf.DataTextField = "userName";
            hf.HeaderText = MContext.GetString("cpt_userName");
            hf.ItemStyle.Width = 100;
            this.gridView.Columns.Add(hf);

            BoundField bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_nickname");
            bf.DataField = "nickname";
            bf.ItemStyle.Width = 100;

            this.gridView.Columns.Add(bf);
            bf = new BoundField();
            // The header uses the same enumeration type name as the group filter's label.
            bf.HeaderText = Enumerations.GetEnumType("sys_usergroup").Name;
            bf.DataField = "groupid";
            bf.ItemStyle.Width = 80;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;

            this.gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_creationdate");
            bf.DataField = "creationdate";
            bf.ItemStyle.Width = 120;

            this.gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_lastlogindate");
            bf.DataField = "lastlogindate";
            bf.ItemStyle.Width = 120;
            this.gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_state");
            bf.DataField = "state";
            bf.ItemStyle.Width = 30;
            this.gridView.Columns.Add(bf);

            hf = new HyperLinkField();

            hf.DataNavigateUrlFields = new string[] { "userid" };
            hf.DataNavigateUrlFormatString = Urls.GetUrl("adminprofile");
            hf.Text = MContext.GetString("cmd_edit");
            hf.ItemStyle.Width = 30;
            hf.Target = "_blank";
            hf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.gridView.Columns.Add(hf);

            hf = new HyperLinkField();
            hf.DataNavigateUrlFields = new string[] { "userid" };
            hf.DataNavigateUrlFormatString = Urls.GetUrl("adminpassword");
            hf.Text = MContext.GetString("cmd_chanagepassword");
            hf.ItemStyle.Width = 30;
            hf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.gridView.Columns.Add(hf);

            hf = new HyperLinkField();
            hf.DataNavigateUrlFields = new string[] { "userid" };
            hf.DataNavigateUrlFormatString = Urls.GetUrl("userroles");
            hf.Text = MContext.GetString("cmd_role");
            hf.ItemStyle.Width = 30;
            hf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.gridView.Columns.Add(hf);
        }
    }
}
