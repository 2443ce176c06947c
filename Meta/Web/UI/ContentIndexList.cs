/*
 * Manages the contents indexed in one special topic, whose id comes from the sid query value. The
 * s query value selects one of two tabs. One tab lists the topic's indexes for deletion. The other
 * adds a search panel and an allow button, and a search there adds the matching contents to the
 * topic as new indexes. AttachChildControls finds the template's controls, wires the events and
 * binds the grid. Each button handler changes the index data through Specials and then calls
 * GridDataBind, which rebuilds the columns, reloads the current page of indexes and registers the
 * select-all script.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;
using Special = Meta.Contents.Special;
using Meta.Data;
using Meta.Passport;
using Meta.Controls;

namespace Meta.Web.UI
{
    public class ContentIndexList : Meta.Controls.BaseTemplateControl
    {
        /// <summary>
        /// The child controls below are looked up by id in contentindexlist.ascx during
        /// AttachChildControls, and they stay null until then.
        /// </summary>
        private System.Web.UI.WebControls.GridView gridView;
        private Meta.Controls.Pagination toPage;
        /// <summary>
        /// Collects the client ids of the row checkboxes during binding and produces the select-all
        /// script function named after this control's ClientID.
        /// </summary>
        private CheckedScript selects;
        private System.Web.UI.WebControls.Button btSearch;
        private System.Web.UI.WebControls.Button btDelete;
        private System.Web.UI.WebControls.Button btAllow;
        private System.Web.UI.WebControls.TextBox txtKey;

        private System.Web.UI.WebControls.Literal admin;
        private System.Web.UI.WebControls.Literal indexs;

        private System.Web.UI.WebControls.HyperLink edit;

        private ContentTypeSelect contenttypes;
        private Meta.Controls.DropDownCalendar begindate;
        private Meta.Controls.DropDownCalendar enddate;
        private System.Web.UI.WebControls.CheckBox getdate;

        private System.Web.UI.WebControls.Panel searchpanel;

        /// <summary>
        /// Topic id from the sid query value; only positive ids are looked up.
        /// </summary>
        private int specialId;

        /// <summary>
        /// True when the s query value is above -1. It selects the tab with the search panel and
        /// allow button, and picks the second argument passed to Specials.GetSpecialIndexs.
        /// </summary>
        private bool state;

        public ContentIndexList()
        {
            this.FileUrl = UIUtils.ResolveControlUrl("contentindexlist.ascx");
        }

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(9001, 3);

            // The tab links built below set this value: the "get" link adds s=1, and the "manage"
            // link omits it.
            this.state = MContext.GetIntFromQueryString("s") > -1;
            this.specialId = MContext.GetIntFromQueryString("sid");
            Special special = this.specialId > 0 ? Specials.GetSpecial(specialId) : null;
            // A missing topic shows a dialog and stops attaching the child controls.
            if (null == special)
            {
                DivDialog.ShowDialog(this.GetLang("data not exist"));
                return;
            }
            this.begindate = this.FindControl("begindate") as Meta.Controls.DropDownCalendar;
            this.enddate = this.FindControl("enddate") as Meta.Controls.DropDownCalendar;
            this.getdate = this.FindControl("getdate") as System.Web.UI.WebControls.CheckBox;

            this.contenttypes = this.FindControl("contenttypes") as ContentTypeSelect;
            this.gridView = this.FindControl("gridView") as GridView;
            this.toPage = this.FindControl("toPage") as Meta.Controls.Pagination;
            this.btSearch = this.FindControl("search") as Button;
            this.btDelete = this.FindControl("delete") as Button;
            this.btAllow = this.FindControl("allow") as Button;
            this.txtKey = this.FindControl("txtKey") as TextBox;
            this.admin = this.FindControl("admin") as Literal;
            this.indexs = this.FindControl("indexs") as Literal;
            this.edit = this.FindControl("edit") as HyperLink;
            this.searchpanel = this.FindControl("searchpanel") as System.Web.UI.WebControls.Panel;

            // The search fields are prefilled from the t and w query values.
            this.contenttypes.SelectedValue = MContext.GetQueryString("t");
            this.txtKey.Text = MContext.GetQueryString("w");

            this.toPage.PageSize = SiteConfig.GetConfig().PageSize;

            // Handlers are attached on every request, including postbacks, so that button clicks
            // raised later in the page cycle reach them.
            this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
            this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
            this.btAllow.Click += new System.EventHandler(this.btAllow_Click);

            this.gridView.RowDataBound += new GridViewRowEventHandler(this.gridView_RowDataBound);
            DivDialog.RegistPostBackConfirm(this.btDelete, this.GetLang("are you sure you want to delete") + "？");
            selects = new CheckedScript();
            // The name is ClientID plus "_checked", which is the function the header checkbox
            // calls in gridView_RowDataBound.
            selects.FunctionName = ClientID + "_checked";

            if (this.state)
            {
                this.indexs.Text = "<li><a href='" + this.Page.Request.Path + "?sid=" + this.specialId + "'>" + this.GetLang("Contents", " manage") + "</a></li>";
                this.admin.Text = "<li class='active'><a>" + this.GetLang("Contents", " get") + "</a></li>";
            }
            else
            {
                this.indexs.Text = "<li class='active'><a>" + this.GetLang("Contents", " manage") + "</a></li>";
                this.admin.Text = "<li><a href='" + this.Page.Request.Path + "?sid=" + this.specialId + "&s=1'>" + this.GetLang("Contents", " get") + "</a></li>";
                // On the manage tab the allow button and the search panel are hidden, so only
                // deletion is offered.
                this.btAllow.Visible = false;
                this.searchpanel.Visible = false;
            }


            this.edit.NavigateUrl = Urls.GetUrl("specialeditor") + "?sid=" + this.specialId;

            // The first bind happens here, before any click handler runs; each handler binds again
            // after it changes the data.
            this.GridDataBind();

            SiteMap.AddNode(this.GetLang("Special", " manage"), Urls.GetUrl("speciallist"));
            SiteMap.AddNode(special.SpecialName);

            if (this.state)
            {
                SiteMap.AddNode(this.GetLang("Contents", " manage"));
            }
            else
            {
                SiteMap.AddNode(this.GetLang("Contents", " get"));
            }
        }


        #region 事件支持
        private void btAllow_Click(object sender, EventArgs e)
        {
            // Rows and DataKeys share indexes because DataKeyNames is "id", so row i's key is the
            // id passed to Specials.AllowIndex. Unchecked rows and rows without a check control
            // are skipped.
            for (int i = 0; i < this.gridView.Rows.Count; i++)
            {
                GridViewRow row = this.gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    int id = TypeParse.ToInt(this.gridView.DataKeys[i].Value);
                    Specials.AllowIndex(id);
                }
            }
            this.GridDataBind();
        }
        private void btDelete_Click(object sender, EventArgs e)
        {
            // This is the same row walk as btAllow_Click, but each checked id goes to
            // Specials.RemoveIndex. The confirm registered in AttachChildControls runs in the
            // browser before the postback.
            for (int i = 0; i < this.gridView.Rows.Count; i++)
            {
                GridViewRow row = this.gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    int id = TypeParse.ToInt(this.gridView.DataKeys[i].Value);
                    Specials.RemoveIndex(id);
                }
            }
            this.GridDataBind();
        }

        private void btSearch_Click(object sender, EventArgs e)
        {
            ObjectSet set = null;
            // With getdate checked, the keyword is searched within the begindate to enddate range.
            // Otherwise txtKey is split on commas, so "a,b" becomes two terms. The content type
            // code is looked up from the selected value parsed as an int.
            if (this.getdate.Checked)
            {
                set = Accessor.GetContents(ContentConfig.GetCode(TypeParse.ToInt(contenttypes.SelectedValue)), -1, -1, this.txtKey.Text, this.begindate.Value, this.enddate.Value, 1, 100, new SortOrder());
            }
            else
            {
                set = Accessor.GetContents(ContentConfig.GetCode(TypeParse.ToInt(contenttypes.SelectedValue)), this.txtKey.Text.Split(','), 1, 100, new SortOrder());
            }
            // Every returned content is indexed into the current topic through
            // Specials.CreateIndex.
            foreach (Meta.Contents.Content content in set.List)
            {
                Specials.CreateIndex(content, this.specialId);
            }
            this.GridDataBind();

        }


        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // Each data row's checkbox id is recorded so that the select-all script can toggle
                // it.
                CheckBox check = e.Row.Cells[0].FindControl("check") as CheckBox;
                if (null != check)
                {
                    this.selects.AddControlId(check.ClientID);
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox check_all = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (null != check_all)
                {
                    // The header checkbox passes its own checked state to the generated script
                    // function.
                    check_all.Attributes.Add("onclick", this.ClientID + "_checked(this.checked)");
                }
            }
        }
        #endregion

        protected void GridDataBind()
        {
            // Columns are rebuilt on every call, so the row checkboxes and the ids in the script
            // match the data just loaded.
            this.InitGridView();
            ObjectSet set = null;
            if (this.state)
            {
                set = Specials.GetSpecialIndexs(specialId, 0, this.toPage.PageIndex, this.toPage.PageSize);
            }
            else
            {
                set = Specials.GetSpecialIndexs(specialId, 1, this.toPage.PageIndex, this.toPage.PageSize);
            }
            // TotalData gets the full count so the pager can offer every page, while the grid gets
            // only the current page's list.
            this.toPage.TotalData = set.TotalCount;
            this.gridView.DataSource = set.List;
            this.gridView.DataBind();
            string script = this.selects.Script();
            // The script block is registered once per page under the type's full name. If
            // GridDataBind runs again in the same request, the first registered script stays.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(this.GetType().FullName))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.GetType().FullName, script);
            }
            // Requesting a postback reference makes ASP.NET render its postback script and hidden
            // fields even when no other control asks for them.
            this.Page.ClientScript.GetPostBackEventReference(this, "e");//隐藏域自动触发
        }


        protected void InitGridView()
        {
            this.gridView.AutoGenerateColumns = false;
            // Clearing the columns lets InitGridView run on every bind without adding duplicate
            // columns.
            this.gridView.Columns.Clear();
            // The click handlers rely on "id" here, since they read DataKeys by row index.
            this.gridView.DataKeyNames = new string[] { "id" };

            #region 全局checkbox
            TemplateField tItem = new TemplateField();
            // Column 0 holds the row checkbox "check" and the header checkbox "check_all".
            // RowDataBound and the click handlers find them by these ids in Cells[0].
            tItem.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            tItem.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            tItem.ItemStyle.Width = 30;
            this.gridView.Columns.Add(tItem);
            #endregion

            #region 名称
            HyperLinkField link = new HyperLinkField();
            // The title links to each item's pageurl unchanged and opens it in a new window.
            link.DataNavigateUrlFields = new string[] { "pageurl" };
            link.DataNavigateUrlFormatString = "{0}";
            link.DataTextField = "Subject";
            link.HeaderText = this.GetLang("Title");
            link.Target = "_blank";
            this.gridView.Columns.Add(link);
            #endregion

            #region date
            BoundField field = new BoundField();
            field.HeaderText = this.GetLang("Date");
            field.DataField = "dateline";
            field.ItemStyle.Width = 120;
            this.gridView.Columns.Add(field);
            #endregion

            #region 摘要
            field = new BoundField();
            field.HeaderText = this.GetLang("Description");
            field.DataField = "description";
            this.gridView.Columns.Add(field);
            #endregion
        }
    }
}
