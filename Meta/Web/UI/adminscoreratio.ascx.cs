/*
 * Lists, adds and deletes the score ratio entries stored in the Scoreratioset config.
 * AttachChildControls checks the view permission, finds the template's child controls, wires the
 * grid and button events, and binds the grid on first load. Creating or deleting an entry loads
 * the config, changes its Items list, saves it with ConfigManager.SaveConfig, then rebinds the
 * grid. This way the grid always shows the saved list. Each row is keyed by GroupId and ScoreType
 * together.
 */
using Meta.Controls;
using Meta.Passport;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using Meta.Contents;

namespace Meta.Web.UI
{
	public class AdminScoreratio : BaseTemplateControl
	{
        private GridView gridView;

        private Button btCreate;
        private TextBox txtID;
        private TextBox txtValue;

        private DropDownList idtype;

        public AdminScoreratio()
		{
            FileUrl = UIUtils.ResolveControlUrl("adminscoreratio.ascx");
		}
        
        protected override void AttachChildControls()
        {
            // The view permission check runs before any child control is looked up or bound.
            Permissions.AccessCheck(9002, Meta.Passport.Action.View);

            gridView = FindControl("gridView") as GridView;
            btCreate = this.FindControl("create") as Button;
            idtype = FindControl("idtype") as DropDownList;
            txtID = this.FindControl("txtID") as TextBox;
            txtValue = this.FindControl("txtValue") as TextBox;

            // Handlers are attached on every request, postbacks included, because ASP.NET does not
            // keep event wiring between requests.
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);

            if(btCreate!=null){
                btCreate.Click +=new EventHandler(btCreate_Click);
            }

            // On a postback the grid is not bound here; the create and row-command handlers rebind
            // it after changing the config.
            if (!Page.IsPostBack)
            {
                GridDataBind();
            }

            SiteMap.AddNode(GetLang("score", "setting"), Urls.GetUrl("adminscore"));
            SiteMap.AddNode(GetLang("score", "rate"));
        }

        /// <summary>
        /// Removal happens in gridView_RowCommand. This handler exists because GridView raises
        /// RowDeleting for the "delete" command name and throws if nothing handles it.
        /// </summary>
        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
           
        }

        void btCreate_Click(object sender, EventArgs e)
        {

            Scoreratioset ss = Scoreratioset.GetConfig();

            Scoreratio sr = new Scoreratio();
            sr.GroupId = TypeParse.ToInt(txtID.Text);
            sr.ScoreType = TypeParse.ToInt(idtype.SelectedValue);
            sr.Reta = Td(txtValue.Text);

            // The new entry is appended with no check for an existing entry that has the same
            // GroupId and ScoreType.
            ss.Items.Add(sr);

            ConfigManager.SaveConfig(ss);

            txtValue.Text = "";
            txtID.Text = "";

            GridDataBind();
        }

        /// <summary>
        /// Any parse failure returns 0, including null, empty, badly formatted or overflowing text.
        /// For example, "1.5" gives 1.5m and "abc" gives 0. Parsing uses the current culture.
        /// </summary>
        private decimal Td(string v)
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
            // A ButtonField's CommandArgument is the row index. Value is the first data key
            // (GroupId) and Values[1] the second (ScoreType), in the order set in InitGridView.
            int index = int.Parse(e.CommandArgument.ToString());
            int GroupId = TypeParse.ToInt(gridView.DataKeys[index].Value.ToString());
            int ScoreType = TypeParse.ToInt(gridView.DataKeys[index].Values[1].ToString());


            switch (e.CommandName)
            {
                case "delete":
                   
                    Scoreratioset set = Scoreratioset.GetConfig();
                    Scoreratio s=set.GetScoreratio(GroupId, ScoreType);
                    // If no matching entry is found, for example because it was already removed,
                    // nothing is saved.
                    if (s != null)
                    {
                        set.Items.Remove(s);

                        ConfigManager.SaveConfig(set);
                    }

                    break;
            }

            GridDataBind();
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                // Cells[3] is the delete ButtonField, the fourth column added by InitGridView.
                // Reordering the columns breaks this lookup.
                LinkButton delButton = e.Row.Cells[3].Controls[0] as LinkButton;
                if (delButton != null)
                {
                    // If the user cancels, confirm returns false, which stops the postback.
                    delButton.Attributes.Add("onclick", "return confirm('" + GetLang("are you sure you want to delete") + "?');");
                }
            }
        }

        protected void GridDataBind()
        {
            InitGridView();

            gridView.DataSource = Scoreratioset.GetConfig().Items;
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            // Columns are cleared because InitGridView runs on every bind and would otherwise add
            // duplicate columns.
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "GroupId","ScoreType" };

            BoundField dataField = new BoundField();
            dataField.HtmlEncode = false;
            dataField.DataField = "ScoreType";

             dataField.HeaderText = GetLang("type");
            dataField.ItemStyle.Width = 160;
            gridView.Columns.Add(dataField);

            dataField = new BoundField();
            dataField.HtmlEncode = false;
            dataField.DataField = "GroupId";

            dataField.HeaderText =GetLang("group")+"ID";
            dataField.ItemStyle.Width = 160;
            gridView.Columns.Add(dataField);


            dataField = new BoundField();
            dataField.HeaderText = GetLang("value");
            dataField.DataField = "Reta";
            gridView.Columns.Add(dataField);

            ButtonField buttonField = new ButtonField();
            buttonField.Text = GetLang("delete");
            buttonField.CommandName = "delete";
            buttonField.ButtonType = ButtonType.Link;
            buttonField.ItemStyle.Width = 30;
            buttonField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(buttonField);
        }
    }
}
