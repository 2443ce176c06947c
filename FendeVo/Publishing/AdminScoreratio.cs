/*
 * Shows the score-ratio entries kept in the shared Scoreratioset configuration in a grid, and lets
 * an administrator add or delete entries. AttachChildControls checks the system-console administer
 * permission, finds the skin's controls and wires their events. It binds the grid only on the
 * first request. Adding and deleting both edit the Scoreratioset.GetConfig item list, save it, and
 * then rebind through GridDataBind, which rebuilds the columns on every call. Each row is keyed by
 * its GroupId and ScoreType pair, and that pair is how a delete finds its entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.UI;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Search;
using Meta.Portal;
using Meta.Portal.UI;
using FendeVo.Common;
using FendeVo.Configuration;
using ControlUtility = Meta.Web.UI.ControlUtility;

namespace FendeVo.Publishing
{
    public class AdminScoreratio : BaseTemplateControl
    {
        GridView gridView;
        Button btCreate;
        TextBox txtID;
        TextBox txtValue;
        DropDownList idtype;
        
        public AdminScoreratio()
        {
            // The skin file whose controls AttachChildControls looks up by ID.
            this.FileUrl = "skins/adminscoreratio.ascx";
        }

        protected override void AttachChildControls()
        {
            // The permission check runs before any control lookup or data binding.
            Validator.Check(PermissionAccess.Administer, ConsolePermissions.SystemConsole);

            gridView = this.FindControl("gridView") as GridView;
            btCreate = this.FindControl("create") as Button;
            idtype = this.FindControl("idtype") as DropDownList;
            txtID = this.FindControl("txtID") as TextBox;
            txtValue = this.FindControl("txtValue") as TextBox;

            // gridView is used without a null check, so the skin must contain a GridView with ID
            // "gridView"; only the create button is treated as optional.
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);
            if (btCreate != null)
            {
                btCreate.Click += new EventHandler(btCreate_Click);
            }

            // Binding only on the first request lets the grid's DataKeys survive postbacks through
            // viewstate, so RowCommand can read the clicked row's keys; each event handler rebinds
            // afterwards.
            if (!Page.IsPostBack)
            {
                GridDataBind();
            }

            Meta.Web.Common.SiteMap.AddNode("积分设置", Urls.GetUrl("adminscore"));
            Meta.Web.Common.SiteMap.AddNode(ResourceManager.GetString("title_adminscoreratio"));
        }

        /// <summary>
        /// Kept empty because the delete is done in RowCommand; a handler is still needed, since a
        /// "delete" command makes the GridView raise RowDeleting, and an unhandled RowDeleting
        /// throws when no data source control is attached.
        /// </summary>
        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
           
        }

        /// <summary>
        /// Appends the typed values as a new entry and saves at once, then clears the form and
        /// rebinds so the grid shows the saved list.
        /// </summary>
        void btCreate_Click(object sender, EventArgs e)
        {
            Scoreratioset sr = Scoreratioset.GetConfig;
            Scoreratio ssr = new Scoreratio();
            ssr.GroupId = Utils.ToInt(txtID.Text);
            ssr.ScoreType = Utils.ToInt(idtype.SelectedValue);
            ssr.Reta = Td(txtValue.Text);
            sr.Items.Add(ssr);
            sr.Save();
            txtValue.Text = "";
            txtID.Text = "";
            GridDataBind();
        }
        /// <summary>
        /// Parses with the current culture, and any parse failure, including empty or null text,
        /// gives 0 instead of throwing; for example "1.5" gives 1.5 and "abc" gives 0.
        /// </summary>
        decimal Td(string v)
        {
            try
            {
                return decimal.Parse(v);
            }
            catch
            {
                return 0;
            }
        }

        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // For a ButtonField the CommandArgument is the index of the clicked row, which is used
            // to read that row's data keys.
            int index = int.Parse(e.CommandArgument.ToString());
            // Value is the first key name (GroupId) and Values[1] is the second (ScoreType),
            // following the DataKeyNames order set in InitGridView.
            int gpid = Utils.ToInt( gridView.DataKeys[index].Value.ToString());
            int gtype = Utils.ToInt(gridView.DataKeys[index].Values[1].ToString());
            switch (e.CommandName)
            {
                case "delete":
                    Scoreratioset sr = Scoreratioset.GetConfig;

                    // When no entry matches the group and type pair, nothing is removed or saved.
                    Scoreratio ss = sr.GetScoreratio(gpid, gtype); 
                    
                    if (ss != null)
                    {
                        sr.Items.Remove(ss);
                        sr.Save();
                    }
                    break;
            }
            // The grid is rebound after any command, not only after a delete.
            GridDataBind();
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // Cells[3] is the fourth column, the delete ButtonField added last in
                // InitGridView, so reordering the columns breaks this lookup; its first control is
                // the rendered link.
                LinkButton btDelete = e.Row.Cells[3].Controls[0] as LinkButton;
                if (btDelete != null)
                {
                    // The browser confirm returns false when the user cancels, which stops the
                    // postback.
                    btDelete.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
                }
            }
        }

        protected void GridDataBind()
        {
            InitGridView();
            gridView.DataSource = Scoreratioset.GetConfig.Items;
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            // The order of these names decides what RowCommand reads through Value and Values[1].
            gridView.DataKeyNames = new string[] { "GroupId", "ScoreType" };

            BoundField boundField;

            boundField = new BoundField();
            boundField.HtmlEncode = false;
            boundField.DataField = "ScoreType";
            boundField.HeaderText = MContext.GetString("cpt_type");
            boundField.ItemStyle.Width = 160;
            gridView.Columns.Add(boundField);

            boundField = new BoundField();
            boundField.HtmlEncode = false;
            boundField.DataField = "GroupId";
            boundField.HeaderText = MContext.GetString("cpt_id");
            boundField.ItemStyle.Width = 160;
            gridView.Columns.Add(boundField);


            boundField = new BoundField();
            boundField.HeaderText = MContext.GetString("cpt_value");
            boundField.DataField = "Reta";
            gridView.Columns.Add(boundField);


            ButtonField buttonField = new ButtonField();
            buttonField.Text = MContext.GetString("cmd_delete");
            // RowCommand's switch matches this exact string.
            buttonField.CommandName = "delete";
            buttonField.ButtonType = ButtonType.Link;
            buttonField.ItemStyle.Width = 30;
            buttonField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(buttonField);
        }
    }
}
