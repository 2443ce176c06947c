/*
 * Admin list of enumeration types: it checks console view rights, shows every type in a grid with
 * links to its values and its editor, and deletes non-system types from a row command. The grid is
 * bound only on first load and rebuilt after each row command; view state carries the rows across
 * other postbacks. RowDataBound adds hover styles and a confirm prompt to the delete link.
 */
using System;
using System.Data;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI.WebControls;
namespace FendeVo.Publishing
{
    /// <summary>
    /// 枚举类型列表页面
    /// </summary>
    public class EnumtypeList : BaseTemplateControl
    {
        private GridView gridView;

        private Button btCreate;

        public EnumtypeList()
        {
            FileUrl = "skins/enumtypelist.ascx";
        }

        /// <summary>
        /// 绑定控件
        /// </summary>
        protected override void AttachChildControls()
        {
            Validator.Check(PermissionAccess.View, ConsolePermissions.SystemConsole);

            gridView = FindControl("gridView") as GridView;
            btCreate = FindControl("create") as Button;

            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);

            // The create button is optional in the skin; without it, no handler is attached.
            if (btCreate != null)
            {
                btCreate.Click += new EventHandler(btCreate_Click);
            }

            if (!Page.IsPostBack)
            {
                GridDataBind();
            }

            SiteMap.AddNode(ResourceManager.GetString("title_" + PageHeader.CurrentPageTitle));
        }

        /// <summary>
        /// Kept empty: a ButtonField with the command name delete also raises RowDeleting, and
        /// GridView throws when that event has no handler and no data source control. The delete
        /// itself happens in gridView_RowCommand.
        /// </summary>
        private void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {

        }

        private void btCreate_Click(object sender, EventArgs e)
        {
            this.Context.Response.Redirect(Meta.Web.Configuration.Urls.GetUrl("enumtypeEditor"));
        }

        private void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // For a ButtonField the command argument is the row index, which picks that row's data
            // key, the enum type code.
            int index = int.Parse(e.CommandArgument.ToString());
            string code = gridView.DataKeys[index].Value.ToString();
            string err = "";
            switch (e.CommandName)
            {
                case "delete":
                    EnumType item = Meta.Web.Common.Enumerations.GetEnumType(code);
                    if (item == null)
                    {
                        break;
                    }
                    // System types are never deleted; their code is formatted into the reserved
                    // message instead. A code with no matching type ends the command without a
                    // message.
                    if (!item.System)
                    {
                        Enumerations.EnumTypeAccess(item, ObjectAction.Delete);                      
                    }
                    else
                    {
                        err = string.Format(MContext.GetString("system_reserved"), code);                        
                    }
                    break;
            }

            // The grid is rebound before the dialog, so it shows the current list whatever the
            // outcome.
            GridDataBind();

            if (err.Length > 0)
            { Messages.ShowDialog(err); }
        }

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // Cell 4 is the delete ButtonField set in InitGridView; returning the confirm
                // result from onclick cancels the postback when the user declines.
                LinkButton cell5 = e.Row.Cells[4].Controls[0] as LinkButton;

                if (cell5 != null)
                {
                    cell5.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
                }
            }
        }

        protected void GridDataBind()
        {
            InitGridView();

            gridView.DataSource =  Enumerations.GetEnumTypes();
            gridView.DataBind();
        }

        /// <summary>
        /// 设置要显示在GridView里的列
        /// </summary>
        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;

            gridView.Columns.Clear();
            // code is the data key that gridView_RowCommand reads back by row index.
            gridView.DataKeyNames = new string[] { "code" };

            HyperLinkField fld = new HyperLinkField();
            fld.DataNavigateUrlFields = new string[] { "code" };
            fld.HeaderText = MContext.GetString("cpt_code");

            fld.DataNavigateUrlFormatString = Meta.Web.Configuration.Urls.GetUrl("enumlist");
            fld.DataTextField = "code";

            fld.ItemStyle.Width = 160;
            gridView.Columns.Add(fld);


            BoundField fld2 = new BoundField();
            // htmltext is rendered as markup, not encoded.
            fld2.HtmlEncode = false;
            fld2.DataField = "htmltext";
            fld2.HeaderText = MContext.GetString("cpt_name");
            fld2.ItemStyle.Width = 160;
            gridView.Columns.Add(fld2);


            fld2 = new BoundField();
            fld2.HeaderText = MContext.GetString("cpt_description");
            fld2.DataField = "Description";
            gridView.Columns.Add(fld2);

            fld = new HyperLinkField();
            fld.DataNavigateUrlFields = new string[] { "code" };
            fld.DataNavigateUrlFormatString = Meta.Web.Configuration.Urls.GetUrl("enumtypeeditor") + "?code={0}";
            fld.Text = MContext.GetString("cmd_edit");
            fld.ItemStyle.Width =30;
            fld.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(fld);           

            // gridView_RowCommand switches on its command name delete, and this must stay the
            // fifth column for the cell 4 lookup in RowDataBound.
            ButtonField fld3 = new ButtonField();
            fld3.Text = MContext.GetString("cmd_delete");
            fld3.CommandName = "delete";
            fld3.ButtonType = ButtonType.Link;     
            fld3.ItemStyle.Width = 30;
            fld3.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(fld3);
        }
    }
}
