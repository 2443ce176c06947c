/*
 * Lists the fields of one extension, chosen by the id query value, in a GridView, and lets an
 * administrator switch extension, add a field or delete fields. On every request
 * AttachChildControls checks View permission, wires the controls, builds the columns and binds the
 * data. The models dropdown posts back and redirects with the new id. A delete removes the field
 * and then rebinds the grid. The delete column must stay sixth, because RowDataBound looks for its
 * button in cell 5.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Meta.Controls;
using Meta.Data;
using Meta.Passport;

/// <summary>
/// 伸展管理界面
/// </summary>
namespace Meta.Web.UI
{
    public class ContentExtends : BaseTemplateControl
    {
        GridView gridView;
        MetaHyperLink manage;
        HyperLink create;
        DDropDownList models;

        /// <summary>
        /// Extension id from the query. A negative value disables the create link; otherwise it
        /// preselects the models dropdown and selects which fields the grid shows.
        /// </summary>
        int extId;

        public ContentExtends()
        {
            this.FileUrl = UIUtils.ResolveControlUrl("contentextends.ascx");
        }

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck((int)Codes.ExtendAdmin, (int)Accesstypes.View);

            extId = MContext.GetIntFromQueryString("id");
            gridView = this.FindControl("gridView") as GridView;
            create = this.FindControl("create") as HyperLink;
            manage = this.FindControl("manage") as MetaHyperLink;
            models = this.FindControl("models") as DDropDownList;

            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);

            // The manage link runs a script that opens the property enum dialog at 500 by 300
            // instead of navigating.
            manage.NavigateUrl = "javascript:" + DivDialog.GetDialogScript(
                  ResolveUrl(Urls.FormatUrl("enumdialog", "property")), 500, 300);
            // The create link passes the current extension as eid to the field page.
            create.NavigateUrl = Urls.GetUrl("field") + "?eid=" + extId;

            if (extId < 0)
            {
                create.Enabled = false;
            }
            else
            {
                models.SelectedValue = extId.ToString();
            }

            models.AutoPostBack = true;
            models.SelectedIndexChanged += new System.EventHandler(models_SelectedIndexChanged);

            InitGridView();
            GridDataBind();

            SiteMap.AddNode(GetLang("expand"));
        }

        void models_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Redirecting with the selected id reloads the page, so extId is read afresh from the
            // query.
            this.Page.Response.Redirect(this.Page.Request.Path + "?id=" + models.SelectedValue);
        }
        
       void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                // Cell 5 is the sixth column, the delete ButtonField added last in InitGridView.
                // The confirm prompt is not attached to the row being edited.
                LinkButton delete = e.Row.Cells[5].Controls[0] as LinkButton;
                if (delete != null && e.Row.DataItemIndex != gridView.EditIndex)
                {
                    delete.Attributes.Add("onclick", "return confirm('"
                     + GetLang("Are you sure you want to delete", " expand") + "？');");
                }
            }
        }

        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                // The key comes from the ExtendId column set in DataKeyNames. A parse or delete
                // failure goes to the error page.
                int eid = int.Parse(gridView.DataKeys[e.RowIndex].Value.ToString());

                ExtendField field = new ExtendField();
                field.ExtendId = eid;

                DataExtend.CreateOrUpdateField(field, ActionType.Delete);
            }
            catch(Exception ex)
            {
                PageHelper.RedirectErrorPage(ex);
            }
            // Rebinding after the delete refreshes the grid from storage for the same extId.
            GridDataBind();
        }

        protected void GridDataBind()
        {
            gridView.DataSource = DataExtend.GetFields(extId);
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            // Columns are built in code in a fixed order: name, field name, input type,
            // parameters, a setting link whose ?id={0} is filled from ExtendId, and then delete.
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "ExtendId" };

            BoundField col1 = new BoundField();
            col1.DataField = "Extendname";
            col1.HeaderText = GetLang("Name");
            col1.ItemStyle.Width = 100;

            gridView.Columns.Add(col1);

            col1 = new BoundField();
            col1.DataField = "FieldName";
            col1.HeaderText = "属性";
            col1.ItemStyle.Width = 100;

            gridView.Columns.Add(col1);

            col1 = new BoundField();
            col1.DataField = "InputType";
            col1.HeaderText = GetLang("Input", " type");

            gridView.Columns.Add(col1);

            col1 = new BoundField();
            col1.DataField = "Inputparam";
            col1.HeaderText = GetLang("Params");

            gridView.Columns.Add(col1);

            HyperLinkField setting = new HyperLinkField();
            setting.Text = GetLang("Setting");
            setting.ItemStyle.Width = 30;
            setting.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            setting.DataNavigateUrlFields = new string[] { "ExtendId" };
            setting.DataNavigateUrlFormatString = Urls.GetUrl("field") + "?id={0}";

            gridView.Columns.Add(setting);

            ButtonField delete = new ButtonField();
            delete.ButtonType = ButtonType.Link;
            delete.CommandName = "Delete"; // Mono's GridView raises RowDeleting for this name only in this case
            delete.Text = GetLang("Delete");
            delete.ItemStyle.Width = 30;
            delete.ItemStyle.HorizontalAlign = HorizontalAlign.Center;

            gridView.Columns.Add(delete);
        }
    }
}
