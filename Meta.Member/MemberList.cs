/*
 * Admin page that lists member profiles in a GridView whose columns are built in code, and filters
 * them by keyword, approval state and user type taken from the query string. OnLoad checks admin
 * rights, wires the button and grid handlers, and binds on every request. The bulk buttons walk
 * the rows, read each checked row's user id from DataKeys at the same index, act on that member,
 * and rebind. Row commands either clear a member's recommendations or log in as that member. A
 * CheckedScript gathers checkbox client ids during binding so the header checkbox can toggle them
 * all.
 */
using System;
using System.Data;
using System.Collections.Specialized;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Net.Mail;
using System.Collections.Generic;

using Meta;
using Meta.Data;
using Meta.Web.UI;
using Meta.Passport;
using Meta.Contents;
using Meta.Controls;

namespace Meta.Member
{
    public class MemberList : System.Web.UI.Page
    {
        /// <summary>
        /// Session key under which the list page URL is saved just before an admin logs in as a
        /// member.
        /// </summary>
        public static string SrcAdminPage = "admin_src";
        protected Meta.Member.Controls.UserTypeList usertype;
        protected GridView gridView;
        protected Meta.Controls.Pagination toPage;
        protected Button search;
        protected Web.UI.RecommendsCheckBoxList reIndex;
        protected Button brec;
        protected Button allow;
        protected Button deny;
        protected Button build;
        protected TextBox word;
        protected RadioButtonList states;
        /// <summary>
        /// Created anew on each load. RowDataBound fills it with checkbox ids, and GridDataBind
        /// emits its script after binding.
        /// </summary>
        Web.UI.CheckedScript selects;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Admin.Validate(this.Page);

            selects = new CheckedScript();
            // This name must match the onclick call that RowDataBound puts on the header
            // "check_all" box.
            selects.FunctionName = ClientID + "_checked";

            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);

            search.Click += new EventHandler(search_Click);
            brec.Click += new EventHandler(brec_Click);
            allow.Click += new EventHandler(allow_Click);
            deny.Click += new EventHandler(deny_Click);
            build.Click += new EventHandler(build_Click);
            // Columns and rows are rebuilt on every request, including postbacks, before any
            // button or row command handler runs.
            GridDataBind();
            Meta.Web.UI.SiteMap.AddNode("会员中心");
        }

        /// <summary>
        /// Only checked members whose State is Verified go to BuildPage. Others are skipped without
        /// notice, and an empty list is still passed when none qualify.
        /// </summary>
        void build_Click(object sender, EventArgs e)
        {
            List<object> vs = new List<object>();
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    // The DataKeys index matches the row index, and its value is the "userid" key
                    // set in InitGridView.
                    int id = int.Parse(gridView.DataKeys[i].Value.ToString());
                    Member m = ProfileAccess.GetMember(id);

                    if (m.State == ApproveState.Verified)
                    {
                        vs.Add(m);
                    }
                }
            }
            ProfileAccess.BuildPage(vs);
            GridDataBind();
        }

        /// <summary>
        /// Each checked member is loaded, set to RetrialFailed and saved one at a time, then the
        /// grid is rebound to show the new state.
        /// </summary>
        void deny_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    int id = int.Parse(gridView.DataKeys[i].Value.ToString());
                    Member m = ProfileAccess.GetMember(id);
                    m.State = ApproveState.RetrialFailed;
                    ProfileAccess.Access(m, ActionType.Update);
                }
            }
            GridDataBind();
        }

        /// <summary>
        /// Same loop as deny_Click, but it sets the state to Verified.
        /// </summary>
        void allow_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    int id = int.Parse(gridView.DataKeys[i].Value.ToString());
                    Member m = ProfileAccess.GetMember(id);
                    m.State = ApproveState.Verified;
                    ProfileAccess.Access(m, ActionType.Update);
                }
            }
            GridDataBind();
        }

        /// <summary>
        /// For a ButtonField the CommandArgument is the row index, which is turned into the user id
        /// through DataKeys.
        /// </summary>
        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            int index = int.Parse(e.CommandArgument.ToString());
            int id = int.Parse(gridView.DataKeys[index].Value.ToString());

            if (e.CommandName == "del")
            {
                Member m = ProfileAccess.GetMember(id);
                // Sets Recommends to an empty string, which makes the clear link for that row show
                // " - " and disabled on the next bind.
                m.Recommends = "";
                ProfileAccess.Access(m, ActionType.Update);
            }
            else if (e.CommandName == "agen")
            {
                // Saves the current list URL before switching identity. Response.Redirect then
                // ends the response, so the GridDataBind below is not reached for this command.
                Session[SrcAdminPage] = Request.Url.ToString();
                Meta.Passport.Authentication.AgenLogin(Meta.Passport.Users.GetUser(id));

                Response.Redirect(App.Path);
            }
            GridDataBind();
        }

        /// <summary>
        /// Passes reIndex's selected values to ProfileAccess.AppedRecommends for every checked
        /// row's user id.
        /// </summary>
        void brec_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;

                if (check != null && check.Checked)
                {
                    int id = int.Parse(gridView.DataKeys[i].Value.ToString());
                    ProfileAccess.AppedRecommends(id, reIndex.SelectedValues);
                }
            }
            GridDataBind();
        }

        /// <summary>
        /// Redirects with w, s and t in the query string instead of binding directly, because
        /// GridDataBind reads its filters only from the query string.
        /// </summary>
        void search_Click(object sender, EventArgs e)
        {
            string url = this.Page.Request.Url.AbsolutePath;
            string id = "?w=" + word.Text + "&s=" + states.SelectedValue + "&t=" + usertype.SelectedValue;
            this.Page.Response.Redirect(url + id);
        }

        /// <summary>
        /// The cell indexes follow the column order built in InitGridView: 0 checkbox, 1 account
        /// name, 2 email, 3 mobile, 4 name link, 5 region, 6 last date, 7 status, 8 clear link, 9
        /// edit, 10 login.
        /// </summary>
        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                Member m = e.Row.DataItem as Member;

                Meta.Passport.User user = Meta.Passport.Users.GetUser(m.UserId);
                e.Row.Cells[1].Text = HttpUtility.HtmlEncode(user.UserName);
                e.Row.Cells[2].Text = HttpUtility.HtmlEncode(user.Email);
                e.Row.Cells[3].Text = HttpUtility.HtmlEncode(m.Mob);
                e.Row.Cells[5].Text = HttpUtility.HtmlEncode(m["f_region"]);

                //查询推荐分类

                string arecs = "";
                // Column 8 is the "del" ButtonField, whose single control is this LinkButton. Its
                // text is set here per row because the field defines none.
                LinkButton linkCell = e.Row.Cells[8].Controls[0] as LinkButton;
                if (string.IsNullOrEmpty(m.Recommends))
                {
                    linkCell.Enabled = false;
                    linkCell.Text = " - ";
                }
                else
                {
                    // Recommends holds "|"-separated dictionary ids. With "3|7", the names of ids
                    // 3 and 7 are joined as "A B " and used as the link tooltip and in the status
                    // cell. Only ids whose parsed value is above -1 and that have a non-empty name
                    // are used.
                    string[] recs = m.Recommends.Split('|');
                    foreach (string rec in recs)
                    {
                        int c = TypeParse.ToInt(rec);
                        if (c > -1)
                        {
                            string rn = Dictionarys.IDToName(c);
                            if (!string.IsNullOrEmpty(rn))
                            {
                                arecs += rn + " ";
                            }
                        }
                    }

                    linkCell.Text = "清除";
                    linkCell.Attributes.Add("title", arecs);


                }
                // The status text is a resource looked up by "approvestate." plus the State value,
                // with any recommendation names appended after " - ".
                e.Row.Cells[7].Text = ResourceLoader.GetString("approvestate." + m.State);
                if (!string.IsNullOrEmpty(arecs))
                {
                    e.Row.Cells[7].Text += " - " + arecs;
                }



                CheckBox check = e.Row.Cells[0].FindControl("check") as CheckBox;
                if (check != null)
                {
                    selects.AddControlId(check.ClientID);
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                // Wires the header box to the script function named in OnLoad, so one click sets
                // every row checkbox.
                CheckBox checkAll = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (checkAll != null)
                {
                    checkAll.Attributes.Add("onclick", this.ClientID + "_checked(this.checked)");
                }
            }
        }
        /// <summary>
        /// Builds the columns, runs a search from the query string filters with no age limits and
        /// no extra fields, sorted by "lastdatedesc", and binds the current page. On a first
        /// request it also copies the filters back into the search controls and saves the path and
        /// query in Session "lasteplist".
        /// </summary>
        protected void GridDataBind()
        {
            InitGridView();

            string keyWord = MContext.GetQueryString("w");
            int states = MContext.GetIntFromQueryString("s");
            int usertype = MContext.GetIntFromQueryString("t");
            int startAge = -1;
            int endAge = -1;
            int pageIndex = toPage.PageIndex;
            int pageSize = toPage.PageSize;

            if (!this.Page.IsPostBack)
            {
                this.word.Text = keyWord;
                this.states.SelectedValue = states.ToString();
                this.usertype.SelectedValue = usertype.ToString();
                Session["lasteplist"] = Request.Url.PathAndQuery;
            }

            NameValueCollection others = new NameValueCollection();

            ObjectSet objectSet = ProfileAccess.Search(
                keyWord, states, usertype, others, startAge, endAge, pageIndex, pageSize, "lastdatedesc");

            // Passes the total match count, not just this page's rows, so the pager can work out
            // how many pages there are.
            toPage.TotalData = objectSet.TotalCount;
            gridView.DataSource = objectSet.List;
            gridView.DataBind();
            string script = selects.Script();
            // The key is the page type's name, so only the first GridDataBind in a request
            // registers its script. A rebind from a button handler leaves that first script in
            // place.
            if (!ClientScript.IsClientScriptBlockRegistered(this.GetType().FullName))
            {
                ClientScript.RegisterClientScriptBlock(this.GetType(), this.GetType().FullName, script);
            }
        }


        /// <summary>
        /// Clears and re-adds every column on each bind. Changing the order here shifts the cell
        /// indexes that RowDataBound writes into.
        /// </summary>
        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            // The "userid" key is what every handler reads back through DataKeys.
            gridView.DataKeyNames = new string[] { "userid" };

            TemplateField temp = new TemplateField();
            temp.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            temp.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            temp.ItemStyle.Width = 30;
            gridView.Columns.Add(temp);

            BoundField bfield = new BoundField();
            bfield.ItemStyle.Width = 100;
            bfield.HeaderText = "注册名称";
            gridView.Columns.Add(bfield);
            bfield = new BoundField();
            bfield.ItemStyle.Width = 180;
            bfield.HeaderText = "邮箱";
            gridView.Columns.Add(bfield);

            bfield = new BoundField();
            bfield.ItemStyle.Width = 120;
            bfield.HeaderText = "手机";
            gridView.Columns.Add(bfield);



            // Shows the profile's "name" field linked to its "pageurl", opening in a new window.
            HyperLinkField hypField = new HyperLinkField();
            hypField.HeaderText = ResourceLoader.GetString("name");
            hypField.DataTextField = "name";
            hypField.ItemStyle.Width = 100;
            hypField.DataNavigateUrlFormatString = "{0}";
            hypField.DataNavigateUrlFields = new string[] { "pageurl" };
            hypField.Target = "_blank";
            gridView.Columns.Add(hypField);

            bfield = new BoundField();
            bfield.HeaderText = "地区";
            gridView.Columns.Add(bfield);

            bfield = new BoundField();
            bfield.HeaderText = ResourceLoader.GetString("Alter", "date");
            bfield.ItemStyle.Width = 160;
            bfield.DataFormatString = "{0:d}";
            bfield.DataField = "LastDate";
            bfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bfield);


            bfield = new BoundField();
            bfield.HeaderText = ResourceLoader.GetString("status");
            bfield.ItemStyle.Width = 60;
            bfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bfield);


            ButtonField buttonField = new ButtonField();
            buttonField.ButtonType = ButtonType.Link;
            buttonField.CommandName = "del";
            buttonField.ItemStyle.Width = 30;
            buttonField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(buttonField);



            // Urls.GetUrl("profile") is used as the format string, with the row's userid as its
            // only argument.
            hypField = new HyperLinkField();
            hypField.ItemStyle.Width = 30;
            hypField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            hypField.Text = ResourceLoader.GetString("edit");
            hypField.DataNavigateUrlFields = new string[] { "userid" };
            hypField.DataNavigateUrlFormatString = Urls.GetUrl("profile");
            gridView.Columns.Add(hypField);

            buttonField = new ButtonField();
            buttonField.ButtonType = ButtonType.Link;
            buttonField.CommandName = "agen";
            buttonField.Text = "登录";
            buttonField.ItemStyle.Width = 30;
            buttonField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(buttonField);
        }
    }

}
