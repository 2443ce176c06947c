/*
 * Admin page that lists the configured passport entries in a grid and lets the user add, enable,
 * disable and delete them, as well as switch the passport feature on or off. AttachChildControls
 * checks system console Admin access, loads the PassportConfiguration used by every handler and
 * binds the grid before any postback event runs. Each handler changes that configuration object in
 * place, calls Save, and then rebinds the grid where the list changed.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;

using Meta.UC;

namespace FendeVo.Publishing
{
	/// <summary>
	/// ManagePassport
	/// </summary>
	public class ManagePassport :BaseTemplateControl
	{
		private TextBox txtModule;
		private TextBox txtType;
		private TextBox txtName;
		private Button   btCreate;
		private Button state;

		private GridView gridView;
		/// <summary>
		/// Loaded once per request in AttachChildControls; handlers change it in place and persist
		/// it with Save.
		/// </summary>
		private PassportConfiguration passport;
		public ManagePassport()
		{
			FileUrl="skins/managepassport.ascx";
		}
		#region 重载方法
		protected override void AttachChildControls()
		{
			Validator.Check(PermissionAccess.Admin,ConsolePermissions.SystemConsole);

			txtModule = FindControl("txtmodule") as TextBox;
			btCreate = FindControl("btCreate") as Button;
			txtType = FindControl("txtType") as TextBox;
			txtName = FindControl("txtName") as TextBox;
			state = FindControl("state") as Button;

			passport = PassportConfiguration.GetConfig;

			// The button shows the action it would take, so an enabled feature shows the forbid
			// text.
			if(passport.Enable)
			{
				state.Text = MContext.GetString("cpt_forbid");
			}
			else
			{
				state.Text = MContext.GetString("cpt_using");
			}
			state.Click += new System.EventHandler(state_Click);

			btCreate.Click += new System.EventHandler(btCreate_Click);
			gridView = FindControl("gridView") as GridView;
			gridView.RowDeleting +=new GridViewDeleteEventHandler(gridView_RowDeleting);
			gridView.RowDataBound +=new GridViewRowEventHandler(gridView_RowDataBound);
			gridView.RowCommand +=new GridViewCommandEventHandler(gridView_RowCommand);
			this.GridDataBind();

			SiteMap.AddNode(MContext.GetString("title_" + PageHeader.CurrentPageTitle));
		}
		#endregion
		private void state_Click(object sender,EventArgs e)
		{
			if(passport.Enable)
			{
				passport.Enable = false;
				state.Text = MContext.GetString("cpt_using");
			}
			else
			{
				passport.Enable = true;
				state.Text = MContext.GetString("cpt_forbid");
			}
			passport.Save();
		}
		private void btCreate_Click(object sender,EventArgs e)
		{
			Passport item = new Passport();
			string assem = txtModule.Text;
			// Only names ending in .dll, in any case, are accepted, and those four characters are
			// cut off; for example, Sample.Auth.DLL is stored as Sample.Auth. The name and type
			// fields are not checked.
			if(!assem.ToLower().EndsWith(".dll"))
			{
				Messages.RedirectErrorPage("---模块文件错误!");
				return;
			}
			item.Name = txtName.Text;
			item.Assembly = assem.Substring(0,assem.Length - 4);
			item.Type = txtType.Text;

			passport.Items.Add(item);
			passport.Save();
			txtName.Text = "";
			txtModule.Text = "";
			txtType.Text = "";
			// The grid was already bound in AttachChildControls, so it has to be bound again to
			// show the new entry.
			this.GridDataBind();
		}
		private void gridView_RowCommand(object sender,GridViewCommandEventArgs e)
		{
			// For a ButtonField, CommandArgument holds the row index, and DataKeys gives that
			// row's name, as set in InitGridView. A delete click also arrives here first; it only
			// rebinds, and gridView_RowDeleting does the removal.
			int rowIndex = int.Parse(e.CommandArgument.ToString());
			string value = this.gridView.DataKeys[rowIndex].Value.ToString();
			if(e.CommandName == "enable")
			{
				Passport item = passport.Get(value);
				if(item == null)
				{
					return;
				}
				if(item.Enable )
				{
					item.Enable = false;
				}
				else
				{
					item.Enable = true;
				}
				passport.Save();
			}
			this.GridDataBind();
		}
		private void gridView_RowDataBound(object sender,GridViewRowEventArgs e)
		{
			if(e.Row.RowType == DataControlRowType.DataRow)
			{
				//鼠标移入
				e.Row.Attributes.Add("onmouseover","this.className='grid_row_mouseover'");
				//鼠标失去
				e.Row.Attributes.Add("onmouseout","this.className='grid_row'");
				//配置列
				string enable = e.Row.Cells[3].Text;
				// Cell positions follow the column order built in InitGridView: 3 holds the state,
				// 4 the toggle link, 5 the edit link and 6 the delete link. The state cell shows
				// the current state, and the toggle link shows the opposite action.
				LinkButton button = e.Row.Cells[4].Controls[0] as LinkButton;
				if(enable.ToLower() == "false")
				{
					e.Row.Cells[3].Text = MContext.GetString("cpt_forbid");
					button.Text = MContext.GetString("cpt_using");
				}
				else
				{
					e.Row.Cells[3].Text = MContext.GetString("cpt_using");
					button.Text = MContext.GetString("cpt_forbid");
				}

				HyperLink config = e.Row.Cells[5].Controls[0] as HyperLink;
				// This replaces the URL from the field's format string with one built from the
				// URL-encoded name in the first cell.
				config.NavigateUrl = Urls.FormatUrl("passportcig",Page.Server.UrlEncode(e.Row.Cells[0].Text));
				button = e.Row.Cells[6].Controls[0] as LinkButton;
				// Compares against the same localized delete text set in InitGridView, so the
				// confirmation is attached only to the delete link.
				if(button.Text == MContext.GetString("cmd_delete"))
				{
					button.Attributes.Add("onclick","return confirm('"+ MContext.GetString("msg_delselects") +"');");
				}
			}
		}
		private void gridView_RowDeleting(object sender,GridViewDeleteEventArgs e)
		{
			try
			{
				string name = this.gridView.DataKeys[e.RowIndex].Value.ToString();
				// Removes the first entry whose name matches the row key, saves, and leaves the
				// loop at once. Any exception is passed to Messages.RedirectErrorPage.
				foreach(Passport item in passport.Items)
				{
					if(item.Name == name)
					{
						passport.Items.Remove(item);
						passport.Save();
						break;
					}
				}
			}
			catch(Exception ex)
			{
				Messages.RedirectErrorPage(ex);
			}
			this.GridDataBind();

		}

		/// <summary>
		/// 填充控件列表
		/// </summary>
		protected void GridDataBind()
		{
			//加载列
			InitGridView();
			gridView.DataSource = this.passport.Items;
			gridView.DataBind();
		}

		/// <summary>
		/// 加载列
		/// </summary>
		protected void InitGridView()
		{
			// Columns are cleared and rebuilt on every bind, so repeated binds in one request do
			// not pile up duplicate columns.
			gridView.AutoGenerateColumns = false;
			gridView.Columns.Clear();

			gridView.DataKeyNames = new string[]{"name"};

			BoundField bfield = new BoundField();
			bfield.HeaderText = MContext.GetString("cpt_name");
			bfield.DataField = "name";
			bfield.ItemStyle.Width = 180;
			gridView.Columns.Add(bfield);

			bfield = new BoundField();
			bfield.HeaderText = MContext.GetString("module");
			bfield.DataField = "Assembly";
			bfield.ItemStyle.Width = 120;
			gridView.Columns.Add(bfield);

			bfield = new BoundField();
			bfield.HeaderText = MContext.GetString("cpt_type");
			bfield.DataField = "type";
			gridView.Columns.Add(bfield);

			bfield = new BoundField();
			bfield.HeaderText = MContext.GetString("cpt_state");
			bfield.DataField = "enable";
			bfield.ItemStyle.Width = 50;
			gridView.Columns.Add(bfield);

			// This field has no text of its own; gridView_RowDataBound fills in the enable or
			// forbid action for each row.
			ButtonField bt = new ButtonField();
			bt.ButtonType = ButtonType.Link;
			bt.CommandName = "enable";
			bt.ItemStyle.Width = 30;
			bt.ItemStyle.HorizontalAlign = HorizontalAlign.Center;

			gridView.Columns.Add(bt);

			HyperLinkField hf = new HyperLinkField();
			hf.DataNavigateUrlFields = new string[]{"name"};
			// The entry name is put into the passportcig URL as the format argument;
			// gridView_RowDataBound later replaces that URL with an encoded one.
			hf.DataNavigateUrlFormatString =  Urls.GetUrl("passportcig");
			hf.Text = MContext.GetString("cmd_edit");
			hf.ItemStyle.Width = 30;
			hf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			gridView.Columns.Add(hf);

			//删除列
			bt = new ButtonField();
			bt.ButtonType = ButtonType.Link;
			// The delete command name makes the GridView raise RowDeleting for this link.
			bt.CommandName = "delete";
			bt.Text = MContext.GetString("cmd_delete");
			bt.ItemStyle.Width = 30;
			bt.ItemStyle.HorizontalAlign = HorizontalAlign.Center;

			gridView.Columns.Add(bt);
		}

	}
}
