/*
 * Shows the signed-in user's favorites as a paged grid with a checkbox column, and deletes the
 * checked rows. AttachChildControls finds the skin controls, wires the row-bound and delete
 * handlers, then binds. GridDataBind rebuilds the columns through InitGridView on every bind,
 * fetches one page from FavoriteAccess and registers the select-all script. The CheckedScript
 * instance is shared state: gridView_RowDataBound adds each row checkbox's client id to it during
 * binding, so its script is complete only after DataBind.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.UI;

namespace Meta.UC.Controls
{
	public class FavoriteList : BaseTemplateControl
	{
		private GridView gridView;
		private Pagination toPage;
		/// <summary>
		/// Collects the client ids of the row checkboxes; the header checkbox calls the function
		/// named by its FunctionName.
		/// </summary>
		private CheckedScript selects;
		private Button btDel;
		public FavoriteList()
		{
			this.FileUrl = "skins/ucenter/FavoriteList.ascx";
		}

		protected override void AttachChildControls()
		{
            this.Page.Session["___location"] = "收藏";
			this.gridView = this.FindControl("gridView") as GridView;
			this.toPage = this.FindControl("toPage") as Pagination;
            this.btDel =this.FindControl("delete") as Button;
			// The page size comes from the general setting pagesize and must be set before
			// GridDataBind reads PageIndex and PageSize.
			this.toPage.PageSize = GeneralConfig.GetIntFromSettings("pagesize");
			this.gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);

            if(btDel!=null)
            {
                // The Click handler runs only when the user accepts the prompt, because returning
                // false from confirm cancels the postback.
                this.btDel.Attributes.Add("onclick", "return confirm('"+MContext.GetString("msg_delselects")+"');");
                this.btDel.Click += new EventHandler(btDel_Click);
            }

            // Created before GridDataBind because row binding calls AddControlId on it; if it were
            // created after the bind, selects would still be null during row binding.
            this.selects = new CheckedScript();
            this.selects.FunctionName = this.ClientID + "_checked";
			GridDataBind();
		}

        private void btDel_Click(object sender,EventArgs e)
        {
            // Rows and DataKeys share indexes, so DataKeys[i] holds the Id of row i; this works
            // because InitGridView sets DataKeyNames to Id. Each checked row is deleted by passing
            // a Favorite that carries only its Id.
            for(int i = 0; i < this.gridView.Rows.Count; i++)
            {
                GridViewRow row = this.gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if(check!=null && check.Checked)
                {
                     int id = int.Parse(this.gridView.DataKeys[i].Value.ToString());
                     Favorite entity = new Favorite();
                     entity.Id = id;
                     FavoriteAccess.AccessOperate(entity, ObjectAction.Delete);
                }
            }

            // Rebinds so the deleted rows disappear; AttachChildControls had already bound once in
            // this request, before the click handler ran.
            this.GridDataBind();
        }

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                CheckBox ck = e.Row.Cells[0].FindControl("check") as CheckBox;
                if(ck!=null)
                {
                    this.selects.AddControlId(ck.ClientID);
                }

            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox ck = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (ck != null)
                {
                    // Calls the function named in selects.FunctionName (ClientID + "_checked")
                    // with the header box's state, so it toggles every row checkbox registered
                    // during binding.
                    ck.Attributes.Add("onclick", this.ClientID + "_checked(this.checked)");
                }
            }
        }

		protected void GridDataBind()
		{
			InitGridView();
			ObjectSet os = FavoriteAccess.GetFavorites(MContext.Current.User.UserId, this.toPage.PageIndex, this.toPage.PageSize);
			this.toPage.TotalData = os.TotalCount;
			this.gridView.DataSource = (List<object>)os.List;
			this.gridView.DataBind();
           string script= this.selects.Script();
           // The script is registered at most once per page, keyed by the control type's full
           // name; a later bind in the same request, such as after a delete, does not register it
           // again.
           if (!this.Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName))
           {
               this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.GetType().FullName, script);
           }
		}

		protected void InitGridView()
		{
			this.gridView.AutoGenerateColumns = false;
			// Cleared first because InitGridView runs on every bind; without the clear, each
			// rebind would append another copy of the columns.
			this.gridView.Columns.Clear();
			this.gridView.DataKeyNames = new string[] { "Id" };
			{ //选择
				TemplateField field = new TemplateField();
				field.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
                field.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
				field.ItemStyle.Width = 30;
				this.gridView.Columns.Add(field);              
			}

			{ //Title
				HyperLinkField field = new HyperLinkField();
				// The link target is the row's url field, inserted unchanged through the {0}
				// format.
				field.DataNavigateUrlFields = new string[] { "url" };
				field.DataNavigateUrlFormatString = "{0}";
				field.DataTextField = "Subject";
                field.HeaderText = MContext.GetString("cpt_Subject");
				this.gridView.Columns.Add(field);
			}

			{ //Date
				BoundField field = new BoundField();
                field.HeaderText = MContext.GetString("cpt_creationdate");
                field.DataField = "createdate";
				field.ItemStyle.Width = 150;
				field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
				this.gridView.Columns.Add(field);
			}
		}
	}
}
