/*
 * Administers site users in a paged grid filtered by group, search text and account state, and
 * applies batch actions to checked rows. AttachChildControls runs the access check and locates the
 * template controls. It then reads gid, s and w from the query string, wires the handlers, binds
 * the grid and builds the state tabs. Approve, deny and delete are postback handlers that walk the
 * grid rows and rebind afterwards. Group transfer runs instead through an ASP.NET callback, in
 * which the client popback function sends "groupId|checked" to RaiseCallbackEvent. Search and
 * group changes redirect with new query strings rather than rebinding in place.
 */
using Meta.Contents;
using Meta.Controls;
using Meta.Data;
using Meta.Passport;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;


namespace Meta.Web.UI
{
	/// <summary>
	/// 用户列表管理控件。
	/// </summary>
	public class UserList : BaseTemplateControl, System.Web.UI.ICallbackEventHandler
	{
		#region "HtmlComponents"
		/// <summary>
		/// 网站用户列表。
		/// </summary>
		private GridView gridView;
		/// <summary>
		/// 生成带有模式对话框的指示分页控件。
		/// </summary>
		private Pagination toPage;
		private CheckedScript selects;
		private Button btDelete;
		private Button btAllow;
		private Button btDeny;
		private Button btTransfer;
		private Button btSearch;
		private UserGroupDropDownList groups;
		private TextBox txtuser;
        private Panel searchPanel;
		#endregion

		#region"fields and properties"
		/// <summary>
		/// Starts at -1 and is replaced either by a positive gid from the query string or by the
		/// dropdown's selection.
		/// </summary>
		private int groupId = -1;
		/// <summary>
		/// Account state filter taken from the "s" query value, defaulting to 1; it chooses both
		/// the data query and the active tab.
		/// </summary>
		private int state;
		#endregion

		public UserList()
		{
			FileUrl = UIUtils.ResolveControlUrl("UserList.ascx");
		}

		#region
		/// <summary>

		/// 初始化控件
		/// </summary>
		protected override void AttachChildControls()
		{
			// The permission check runs before any control lookup or data access.
			Meta.Passport.Permissions.AccessCheck(9004,1);

			gridView       = FindControl("gridView") as GridView;
			toPage         = FindControl("toPage") as Pagination;
			btDeny         = FindControl("deny") as Button;
			btAllow        = FindControl("allow") as Button;
			btDelete       = FindControl("delete") as Button;
			btTransfer     = FindControl("transfer") as Button;
			txtuser        = FindControl("txtuser") as TextBox;
			groups         = FindControl("groups") as UserGroupDropDownList;
            searchPanel = FindControl("searchPanel") as Panel;
            btSearch = FindControl("search") as Button;

			// Must be set before GridDataBind, which passes PageSize and PageIndex to the user
			// query.
			toPage.PageSize = SiteConfig.GetConfig().PageSize;
			#region "call and batch groups"

            gridView.RowDataBound += gridView_RowDataBound;
            groupId = MContext.GetIntFromQueryString("gid");
            state = MContext.GetIntFromQueryString("s", 1);

            // A positive gid pushes its value into the dropdown; otherwise the dropdown's current
            // selection becomes the filter, so the two always agree.
            if (groupId > 0)
                groups.SelectedId = groupId;
            else
                groupId = groups.SelectedId;

            groups.SelectedIndexChanged += groups_SelectedIndexChanged;
            txtuser.Text = MContext.GetQueryString("w");
            if (btAllow != null)
                btAllow.Click += new EventHandler(btAllow_Click);

            if (btDeny != null)
                btDeny.Click += new EventHandler(btDeny_Click);
			// The transfer button gets no Click handler. It only opens the group-picker popup, and
			// the move itself is done by the callback path in RaiseCallbackEvent.
			DivDialog.RegistPopupScript(btTransfer,ResolveUrl(Urls.FormatUrl("ugroups",0)),400,200);
			
			btSearch.Click += new EventHandler(btSearch_Click);
			// Delete shows a client confirmation first; btDel_Click does the work when the
			// postback arrives.
			DivDialog.RegistPostBackConfirm(btDelete,GetLang("are you sure you want to delete"," users")+"?");
			btDelete.Click += new EventHandler(btDel_Click);
			// selects must exist before GridDataBind, because RowDataBound adds each row
			// checkbox's client ID to it. Its function name ClientID + "_checked" is what the
			// header checkbox calls.
			selects = new CheckedScript();
			selects.FunctionName = ClientID + "_checked";
			GridDataBind();
			SiteMap.AddNode(GetLang("Users"," manage"));

			// The group name is added to the site map only on the normal-state tab, since the
			// other tabs list users from all groups.
			if(state==(int)UserState.Normal)
			{
				var g = UserGroups.GetGroup(groupId);
				if(g!=null) SiteMap.AddNode(g.GroupName);
			}
			string url = ResolveUrl(Urls.GetUrl("userlist")+"?s={0}");
			int[] statues = new int[]{(int)UserState.Normal,(int)UserState.NotApproved,(int)UserState.Deny};
			string[] names = new string[]{GetLang("Users"," manage"),GetLang("Users"," approve"),GetLang("Deny"," users")};
			Literal tab = FindControl("tabs") as Literal;
			// One li is built for each of the three states. The current state is rendered without
			// a link; the first tab also carries a v_more span. Each other state links to the list
			// URL with its own s value.
			for (int i = 0; i < 3;i++ )
			{
				tab.Text += "<li ";
				if(statues[i]==state)
				{
					tab.Text += "class='active'><a>" + names[i] +(i==0?"<span id='v_more'></span>":"")+"</a>";
				}
				else
				{
					tab.Text += "><a href='" + string.Format(url, statues[i]) + "'>" + names[i] + "</a></li>";
				}
			}
            
			
			// The not-approved tab and the denied tab hide the search panel, and the denied tab
			// also hides the deny button. Any other state hides the allow button.
			if (state == (int)UserState.NotApproved)
			{
				SiteMap.AddNode(GetLang("Users", " approve"));
                searchPanel.Visible = false;
			}
			else if (state == (int)UserState.Deny)
			{
				SiteMap.AddNode(GetLang("Deny", " users"));
                searchPanel.Visible = false;
			    btDeny.Visible = false;
			}
			else
			{
				btAllow.Visible = false;
			}
            
            #endregion

			Personals.Set(GetLang("Users", " manage"),Page.Request.Path);
		}
        #endregion

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Registered once per page under the type name plus ".popback". popback appends "|"
            // and the result of getchecked() to the chosen value and calls back to this control.
            // postret shows any non-empty result and then reloads the page.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(this.GetType().FullName + ".popback"))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<script type='text/javascript'>");
                sb.AppendLine("function popback(e,v){ ");
                sb.AppendLine("v +='|'+getchecked();");
                sb.AppendLine(Page.ClientScript.GetCallbackEventReference(this, "v", "postret", null));
                sb.AppendLine("}");
                sb.AppendLine("function postret(e){ ");
                sb.AppendLine("if (e!='') alert(e); window.location.href=window.location.href;}  ");
                sb.AppendLine("</script>");
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.GetType().FullName + ".popback", sb.ToString());
            }
        }
		#region high_level serarch

		void btSearch_Click(object sender,EventArgs e)
		{
			// Only gid and w are carried over; s is dropped, so after a search the state falls
			// back to its default of 1.
			Page.Response.Redirect(Page.Request.Path+ "?gid=" + groups.SelectedValue + "&w=" + txtuser.Text);
		}
        #endregion

        #region "active event"

		/// <summary>
		/// Row i and DataKeys[i] refer to the same user, so the key lookup follows the row order.
		/// Checked users get state 2, and the grid is rebound so the list reflects the change.
		/// </summary>
		private void btDeny_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < gridView.Rows.Count; i++)
			{
				GridViewRow row = gridView.Rows[i];
				var check = row.Cells[0].FindControl("check") as CheckBox;
				if (check != null && check.Checked)
				{
					var uid = int.Parse(gridView.DataKeys[i].Value.ToString());
					var user = Users.GetUser(uid);
					Users.ChangeProperty(user, "state", 2);
				}
			}
			GridDataBind();
		}

		/// <summary>
		/// Same row walk as deny, but sets state 1.
		/// </summary>
		private void btAllow_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < gridView.Rows.Count; i++)
			{
				GridViewRow row = gridView.Rows[i];
				var check = row.Cells[0].FindControl("check") as CheckBox;
				if (check != null && check.Checked)
				{
					var uid = int.Parse(gridView.DataKeys[i].Value.ToString());
					var user = Users.GetUser(uid);
					Users.ChangeProperty(user, "state", 1);
				}
			}
			GridDataBind();
		}

		void groups_SelectedIndexChanged(object sender,EventArgs e)
		{
			// Redirecting resets the search text and state, since only gid is passed on.
			Page.Response.Redirect(Page.Request.Path + "?gid=" + groups.SelectedValue);
		}
		/// <summary>
		/// 删除数据元。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btDel_Click(object sender,EventArgs e)
		{
			// Deletes each checked row's user by its data key and then rebinds; unchecked rows and
			// rows without a checkbox are skipped.
			for(int i = 0;i<gridView.Rows.Count;i++)
			{
				GridViewRow row = gridView.Rows[i];
				var check = row.Cells[0].FindControl("check") as CheckBox;
				if(check!=null && check.Checked)
				{
					var uid = int.Parse(gridView.DataKeys[i].Value.ToString());
					Users.DeleteUser(uid);
				}
			}
			GridDataBind();
		}
        #endregion

        #region event attach
        //数据绑定处理
        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Cell indexes follow the order of InitGridView: 0 checkbox, 1 user name, 2 nickname,
            // 3 group, 4 register date, 5 register IP, 6 password link, 7 roles link, then an
            // optional profile link.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                var user = e.Row.DataItem as User;
                e.Row.Cells[1].ToolTip = GetLang("last", " login") + ":" + user.LastLoginDate + "\n" + GetLang("login") + "IP:" + user.LastloginIP;
                // Online users get their name link coloured green; Controls[0] is the link created
                // by the HyperLinkField in cell 1.
                if (Users.IsOnline(user.UserName)) ((WebControl)e.Row.Cells[1].Controls[0]).Style.Add("color", "#008000");
                e.Row.Cells[1].Style.Add("cursor","hand");
                var grp = UserGroups.GetGroup(user.GroupId);
                // The raw group id bound into cell 3 is replaced with the group name, or a
                // localized "unknown" if the group is gone.
                e.Row.Cells[3].Text = grp!=null? grp.GroupName : GetLang("unknown");
                var hl = e.Row.Cells[6].Controls[0] as HyperLink;
                hl.NavigateUrl = "javascript:" + DivDialog.GetDialogScript(ResolveUrl(Urls.FormatUrl("adminpassword",user.UserId)), 400, 200);
                hl = e.Row.Cells[7].Controls[0] as HyperLink;
                hl.NavigateUrl = "javascript:" + DivDialog.GetDialogScript(ResolveUrl(Urls.FormatUrl("userroles",user.UserId,0)), 400, 300);
                var ck = e.Row.Cells[0].FindControl("check") as CheckBox;
                // Collecting every row checkbox ID here is what lets the generated client scripts
                // select all rows and report the checked ones.
                if (ck != null) selects.AddControlId(ck.ClientID);
            }
            else if(e.Row.RowType == DataControlRowType.Header)
            {
                // The header checkbox toggles every collected row checkbox through the ClientID +
                // "_checked" function.
                var check = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (check != null)
                {
                    check.Attributes.Add("onclick", ClientID + "_checked(this.checked)");
                }
            }
        }

        protected void GridDataBind()
        {
            InitGridView();
            ObjectSet datas =null;
            // The not-approved and denied views list all groups (-1) and ignore the search text.
            // The normal view filters by groupId and the w query value.
            if (state == (int)UserState.NotApproved || state == (int)UserState.Deny)
            {
                datas = Users.GetUsers(-1, state,toPage.PageSize, toPage.PageIndex);
            }
            else
            {
                datas = Users.GetUsers(groupId, (int)UserState.Normal, MContext.GetQueryString("w"), toPage.PageSize, toPage.PageIndex);
            }
			toPage.TotalData = datas.TotalCount;
			gridView.DataSource = datas.List;
			gridView.DataBind();
			string l_script = selects.Script();
			// The scripts are emitted only on the first bind in a request, so a rebind after a
			// click handler leaves the first registered scripts in place.
			if (!Page.ClientScript.IsClientScriptBlockRegistered(this.GetType().FullName))
			{
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.GetType().FullName, l_script);
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "getchecked", selects.GetCheckedScript("getchecked"));
			}
		}
        /// <summary>
		/// 初始化列表模板。
		/// </summary>
		protected void InitGridView()
		{
			gridView.AutoGenerateColumns = false;
            // Columns are cleared because GridDataBind may run more than once per request;
            // "userId" as the data key is what the handlers read through DataKeys.
            gridView.Columns.Clear();
			gridView.DataKeyNames = new string[]{"userId"};
            //multi-select column
			var check = new TemplateField();
			check.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
			check.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
			check.ItemStyle.Width = new Unit(30);
			gridView.Columns.Add(check); 

			var col = new HyperLinkField();
			col.DataTextField = "userName";col.HeaderText = GetLang("username");
			col.ItemStyle.Width = new Unit(100);
			gridView.Columns.Add(col);

			var col1 = new BoundField();
			col1.HeaderText = GetLang("nickname");col1.DataField = "nickname";col1.ItemStyle.Width = new Unit(100);
			gridView.Columns.Add(col1);

			col1 = new BoundField();
			col1.HeaderText = GetLang("user", " group");col1.DataField = "groupid"; 
			gridView.Columns.Add(col1);

			col1 = new BoundField();
			col1.HeaderText = GetLang("register", " date");col1.DataField = "creationdate";col1.ItemStyle.Width = new Unit(120);
			gridView.Columns.Add(col1);

			col1 = new BoundField();
			col1.HeaderText = GetLang("register", " IP");col1.DataField = "creationIP";col1.ItemStyle.Width = new Unit(120);
			gridView.Columns.Add(col1);

			col = new HyperLinkField();
			col.DataNavigateUrlFields = new string[]{"userid"};col.Text = GetLang("alter", " password");
			col.ItemStyle.Width = new Unit(60);col.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			gridView.Columns.Add(col); //change password

			col = new HyperLinkField();
			col.Text = GetLang("user", " roles");
			col.ItemStyle.Width = new Unit(60);col.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			gridView.Columns.Add(col);//change role

			var group = UserGroups.GetGroup(groupId);
			// The profile column appears only when the selected group exists and its type is not
			// Three, and the link is built from the user id.
			if(group!=null && group.GroupType != UserGroupType.Three)
			{
				col = new HyperLinkField();
				col.Text = "会员资料";
				col.ItemStyle.Width = new Unit(60);
				col.DataNavigateUrlFields = new string[]{"userid"};
				col.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
				col.DataNavigateUrlFormatString = Urls.GetUrl("profile");
				gridView.Columns.Add(col);
			}
		}
		#endregion

		#region Callback
		/// <summary>
		/// 转让组。
		/// </summary>
		private void ToTransfer(int gId,string ids)
		{
			// Without the higher permission, a caller cannot move users into an Admin-type group
			// and silently skips any user who is currently in one.
			bool m = Permissions.Validate(9004,2);
			if(!m)
			{
				var grp = UserGroups.GetGroup(gId);
				if(grp.GroupType==UserGroupType.Admin)
				{
					PageHelper.ShowMessageBox(Page,"没有权限操作管理员组！");
					return;
				}
			}
			// Each entry is treated as a row index into DataKeys, not a user id. For example,
			// "0,2," moves the users in rows 0 and 2, and the trailing empty entry is ignored.
			string[] rs =ids.Split(',');
			foreach(string r in rs)
			{
				if(!string.IsNullOrEmpty(r))
				{
					int index = TypeParse.ToInt(r);
					if(index>-1)
					{
						int id = TypeParse.ToInt(gridView.DataKeys[index].Value.ToString());
						var user = Users.GetUser(id);
						if(!m)
						{
							var grp = UserGroups.GetGroup(user.GroupId);
							if(grp!=null && grp.GroupType==UserGroupType.Admin) continue;
						}
						Users.ChangeProperty(user,"groupid",gId);
						// Existing roles are removed before the target group's roles are added, so
						// the user ends up with the roles tied to the new group.
						Roles.RemoveUsersFromRoles(new int[]{user.UserId},null);
						Roles.AddUsersToRoles(new int[]{user.UserId},RolesInUserGroup.RolesForUserGroup(gId));
					}
				}
			}
		}
		#endregion

		public string GetCallbackResult()
		{
			// Always empty, so postret shows nothing and just reloads the page.
			return "";
		}

		public void RaiseCallbackEvent(string eventArgument)
		{
			// Expects "groupId|indices", e.g. "5|0,2,". A group id that is not positive, or input
			// with no "|", does nothing.
			if(string.IsNullOrEmpty(eventArgument)) return;
			string[] ps = eventArgument.Split('|');
			int gid = TypeParse.ToInt(ps[0]);
			if(gid>0 && ps.Length>1)
			{
				ToTransfer(gid,ps[1]);
			}
		}
	}
}
