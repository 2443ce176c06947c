/*
 * Lets an administrator manage the passport configuration from a templated control. A toggle
 * button switches the whole configuration on or off, a form adds named entries, and a grid lists
 * the entries with per-row enable, settings and delete actions. AttachChildControls looks up the
 * template controls, wires every handler on each request and rebuilds the grid before the postback
 * events run. Every change edits the PassportConfig object loaded in AttachChildControls and is
 * persisted at once through ConfigManager.SaveConfig, after which the grid is rebound from that
 * same object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Controls;
using Meta.Data;
using Meta.Contents;
using Meta.Passport;

namespace Meta.Web.UI
{
	public class AdminPassport : BaseTemplateControl
	{
        #region 覆盖模板控件开始
        private TextBox txtModule;
        private TextBox txtName;
        private Button btCreate;
        private Button state;
        private GridView gridView;

        /// <summary>
        /// Loaded on every request in AttachChildControls; all handlers read, change and save back
        /// this one instance.
        /// </summary>
        private PassportConfig passport;
		
		public AdminPassport()
		{
            this.FileUrl = UIUtils.ResolveControlUrl("AdminPassport.ascx"); 
		}
        protected override void AttachChildControls()
        {
            // The access check runs before any control lookup or configuration load.
            Permissions.AccessCheck(9002, 2);

            this.txtModule = this.FindControl("txtmodule") as TextBox;
            this.btCreate = this.FindControl("btCreate") as Button;
            this.txtName = this.FindControl("txtName") as TextBox;
            this.state = this.FindControl("state") as Button;

            this.passport = PassportConfig.GetConfig();

            // The toggle caption is set only on the first request; on postbacks the click handler
            // sets it after flipping the flag.
            if (!Page.IsPostBack)
            {
                if (this.passport.Enable)
                {
                    state.Text = GetLang("stop");
                }
                else
                {
                    state.Text = GetLang("start");
                }
            }
            // Handlers are attached on every request because the control tree is rebuilt each
            // time.
            state.Click += new EventHandler(state_Click);
            btCreate.Click += new EventHandler(btCreate_Click);
            
            this.gridView = this.FindControl("gridView") as GridView;
            this.gridView.RowDeleting += new GridViewDeleteEventHandler(this.gridView_RowDeleting);
            this.gridView.RowDataBound += new GridViewRowEventHandler(this.gridView_RowDataBound);
            this.gridView.RowCommand += new GridViewCommandEventHandler(this.gridView_RowCommand);

            // Binding here rebuilds the columns and rows, so DataKeys holds the current entry
            // names when the row events run.
            this.GridDataBind();

            SiteMap.AddNode(GetLang("passport", " manage"));
        }
            
        /// <summary>
        /// Flips the configuration-wide Enable flag, shows the action now available on the button
        /// (enabled shows 'stop'), and saves.
        /// </summary>
        void state_Click(object sender, EventArgs e)
        {
            if (passport.Enable)
            {
                passport.Enable = false;
                state.Text = GetLang("start");
            }
            else
            {
                passport.Enable = true;
                state.Text = GetLang("stop");
            }
            ConfigManager.SaveConfig(this.passport);
        }
        /// <summary>
        /// Appends a new entry from the two text boxes without checking the name; rows are keyed by
        /// name, so with duplicates the delete handler removes the first entry with that name.
        /// </summary>
        void btCreate_Click(object sender, EventArgs e)
        {
            Meta.Contents.Passport pass = new Meta.Contents.Passport();
            pass.Name = this.txtName.Text;
            pass.Assembly = this.txtModule.Text;
            passport.Items.Add(pass);
            ConfigManager.SaveConfig(this.passport);
            this.txtName.Text = "";
            this.txtModule.Text = "";
            this.GridDataBind();
        }
		
		#region DataBind/Command

		/// <summary>
		/// For a ButtonField the CommandArgument is the row index, which DataKeys maps to the entry
		/// name. Only the 'enable' command toggles that entry's flag and saves; other commands,
		/// including Delete, which GridView raises here before RowDeleting, only cause a rebind.
		/// </summary>
		private void gridView_RowCommand(Object sender, GridViewCommandEventArgs e)
		{
			int rowIndex = int.Parse(e.CommandArgument.ToString());
			string keyId = gridView.DataKeys[rowIndex].Value.ToString();
			if (e.CommandName == "enable")
			{				
				// An unknown name leaves the configuration unchanged and skips the rebind.
				Meta.Contents.Passport pass = passport.Get(keyId);
				if (pass == null)
				{
					return;
				}
				if (pass.Enable)
				{
					pass.Enable = false;
				}
				else
				{
					pass.Enable = true;
				}
                ConfigManager.SaveConfig(this.passport);
			}
			this.GridDataBind();
		}
        /// <summary>
        /// Cell indexes follow the column order from InitGridView: 0 name, 1 Assembly, 2 enable, 3
        /// enable button, 4 setting link, 5 delete button.
        /// </summary>
        private void gridView_RowDataBound(Object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
				e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

				// The bound status is the boolean rendered as text, e.g. 'False'; it is replaced
				// by a localized label and the button gets the opposite action, so a disabled
				// entry shows 'stop' with a 'start' link.
				string enable = e.Row.Cells[2].Text;
				LinkButton lb = e.Row.Cells[3].Controls[0] as LinkButton;
				if (enable.ToLower() == "false")
				{
					e.Row.Cells[2].Text = this.GetLang("stop");
					lb.Text= this.GetLang("start"); 
				}
				else
				{
					e.Row.Cells[2].Text = this.GetLang("start");
					lb.Text = this.GetLang("stop"); ; 
				}

				// The confirm prompt is attached only when the link carries the localized delete
				// text.
				lb = e.Row.Cells[5].Controls[0] as LinkButton;
				if (lb.Text == this.GetLang("delete"))
				{
					lb.Attributes.Add("onclick", "return confirm('" + this.GetLang("are you sure you want to delete") + "?');");
				}
			}
		}
        private void gridView_RowDeleting(Object sender, GridViewDeleteEventArgs e)
		{
            try
            {
                // Rows are keyed by Name, so the first entry with a matching name is the one
                // removed.
                string keyId = gridView.DataKeys[e.RowIndex].Value.ToString();
                foreach(Meta.Contents.Passport p in passport.Items)
                {
                    if (p.Name == keyId)
                    {
                        passport.Items.Remove(p);
                        ConfigManager.SaveConfig(this.passport);
                        // Leaving the loop right after Remove keeps enumeration from continuing
                        // over the collection it just changed.
                        break; 
                    }
                }
                        
        
            }
            catch (Exception ex)
            {
                PageHelper.RedirectErrorPage(ex);
            }
            this.GridDataBind();
		}
        /// <summary>
        /// Columns are recreated before each bind, so repeated calls do not stack duplicate
        /// columns.
        /// </summary>
        protected void GridDataBind()
        {
            this.InitGridView();
            this.gridView.DataSource = passport.Items;
            this.gridView.DataBind();
        }
		protected void InitGridView()
		{
			this.gridView.AutoGenerateColumns = false;
			this.gridView.Columns.Clear();

			// Name is the row key read by RowCommand and RowDeleting.
			this.gridView.DataKeyNames = new string[]{"name"};

			BoundField dropar = new BoundField();
			dropar.HeaderText = GetLang("name");
			dropar.DataField = "name";
            dropar.ItemStyle.Width = 180;
			this.gridView.Columns.Add(dropar);

			dropar = new BoundField();
			dropar.HeaderText = GetLang("type");
			dropar.DataField = "Assembly";
			this.gridView.Columns.Add(dropar);

            dropar = new BoundField();
            dropar.HeaderText = GetLang("status");
            dropar.DataField = "enable";
            dropar.ItemStyle.Width = 50;
            this.gridView.Columns.Add(dropar);

            // No caption is set here; RowDataBound fills it per row with start or stop.
            ButtonField btn = new ButtonField();
            btn.ButtonType = ButtonType.Link;
            btn.CommandName = "enable";
            btn.ItemStyle.Width = 30;
            btn.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.gridView.Columns.Add(btn);

			// Each row's urlname value is substituted into the format string to link to the config
			// editor.
			HyperLinkField hpf = new HyperLinkField();
			hpf.DataNavigateUrlFields = new string[] {"urlname" };
			hpf.DataNavigateUrlFormatString = Urls.GetUrl("configeditor")+"&t=pass&ret=adminpassport";
			hpf.Text = GetLang("setting");
            hpf.ItemStyle.Width = 30;
            hpf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			this.gridView.Columns.Add(hpf);

            btn = new ButtonField();
            btn.ButtonType = ButtonType.Link;
            btn.CommandName = "Delete";
            btn.Text = GetLang("delete");
            btn.ItemStyle.Width = 30;
            btn.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.gridView.Columns.Add(btn);
		}
		#endregion
		
	
	
		#endregion 覆盖模板控件结束
	}
}
