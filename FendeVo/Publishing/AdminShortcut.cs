/*
 * Lists the current user's ShortcutMenu entries from Individuation.GetUserMenus in an editable
 * grid, after a login check. The grid's columns and rows are rebuilt on every request, postbacks
 * included, and every handler rebinds after its change so the grid shows the stored menus.
 * Handlers map a grid row to a menu through DataKeys, which hold the "id" field. They load the
 * menu with Individuation.Get and write it back through Individuation.ShortcutMenuCUD with Create,
 * Update or Delete. The sort-order button saves the typed order of every row in one pass, and the
 * create button adds an entry from two text boxes.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using System.Web.UI.HtmlControls;
using SiteMap = Meta.Web.Common.SiteMap;
using ShortcutMenu = Meta.Contents.ShortcutMenu;

namespace FendeVo.Publishing
{
    public class AdminShortcut : BaseTemplateControl
    {
        GridView gridView;
        Button btCreate;
        TextBox txtKey;
        TextBox txtUrl;
        Button btSortorder;
        public AdminShortcut() {
            this.FileUrl = "skins/adminshortcut.ascx";
        }

        protected override void AttachChildControls()
        {
            Permissions.CheckLogin();
            gridView = this.FindControl("gridView") as GridView;

            btCreate = this.FindControl("btCreate") as Button;

            txtKey = this.FindControl("txtKey") as TextBox;
            txtUrl = this.FindControl("txtUrl") as TextBox;
            btSortorder = this.FindControl("btSortorder") as Button;
            // btSortorder is used without a null check, so the skin must provide it, while
            // btCreate is wired only if present.
            btSortorder.Click += new EventHandler(btSortorder_Click);
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);
            gridView.RowEditing += new GridViewEditEventHandler(gridView_RowEditing);
            gridView.RowCancelingEdit += new GridViewCancelEditEventHandler(gridView_RowCancelingEdit);
            gridView.RowUpdating += new GridViewUpdateEventHandler(gridView_RowUpdating);
            if (btCreate != null)
            {
                btCreate.Click += new EventHandler(btCreate_Click);
            }

            // Binds unconditionally, unlike a first-request-only bind, so the grid is rebuilt
            // before the row and button events of a postback are handled.
            GridDataBind();
            SiteMap.AddNode(ResourceManager.GetString("shortcut")) ;
        }


        void btSortorder_Click(object sender, EventArgs e)
        {
            //更新排序号 

            for (int i = 0; i < gridView.Rows.Count; i++)
            {

                GridViewRow row = gridView.Rows[i];
                TextBox lb = row.Cells[0].FindControl("sortorder") as TextBox;

                if (lb != null)
                {
                    // Utils.ToInt falls back to 0, so a missing key gives id 0, and sort text such
                    // as "abc" is stored as order 0.
                    int id = Utils.ToInt(gridView.DataKeys[i].Value, 0);
                    ShortcutMenu sm = Individuation.Get(id);
                    // Rows whose menu can no longer be loaded are skipped without error.
                    if (sm != null)
                    {
                        sm.SortOrder = Utils.ToInt(lb.Text, 0);
                        Individuation.ShortcutMenuCUD(sm, ObjectAction.Update);

                    }
                }


            }
            GridDataBind();

        }

        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // e.RowIndex selects the data key, which is the menu id; if no menu is found for it,
            // nothing is deleted, but the grid still rebinds.
            int id = int.Parse(gridView.DataKeys[e.RowIndex].Value.ToString());
            ShortcutMenu sm = Individuation.Get(id);
            if (sm != null) {
                Individuation.ShortcutMenuCUD(sm, ObjectAction.Delete);
            
            }
            GridDataBind();
        
        }

        /// <summary>
        /// Everything inside the try, including a null menu or an edit cell that is not a TextBox,
        /// sends its exception to Messages.RedirectErrorPage.
        /// </summary>
        void gridView_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            try
            {
                int id = int.Parse(gridView.DataKeys[e.RowIndex].Value.ToString());
                ShortcutMenu sm = Individuation.Get(id);



                // In edit mode each BoundField renders a TextBox as the first control of its cell:
                // cell 1 is the Caption and cell 2 is the url.
                string cpt = ((TextBox)gridView.Rows[e.RowIndex].Cells[1].Controls[0]).Text;

                sm.Caption = cpt;

                cpt = ((TextBox)gridView.Rows[e.RowIndex].Cells[2].Controls[0]).Text;

                sm.Url = cpt ;


                Individuation.ShortcutMenuCUD(sm, ObjectAction.Update);
            }
            catch (Exception ex)
            {
 
                   Messages.RedirectErrorPage(ex)   ;
            }

            // Setting EditIndex to -1 leaves edit mode before the rebind, on both the success and
            // the error path.
            gridView.EditIndex = -1;
            GridDataBind();
        }

        void gridView_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            gridView.EditIndex = -1;
            GridDataBind();                             
        }

        void gridView_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // The clicked row enters edit mode only after the rebind that follows, which then
            // renders its bound cells as text boxes.
            gridView.EditIndex = e.NewEditIndex;
                       
            GridDataBind();
        }
        void btCreate_Click(object sender, EventArgs e)
        {
            ShortcutMenu sm = new ShortcutMenu();
            sm.Caption = txtKey.Text ;
            sm.Url = txtUrl.Text;
            // The new entry belongs to the signed-in user, so it appears in that user's
            // GetUserMenus list.
            sm.UserId = MContext.Current.User.UserId ;
            Individuation.ShortcutMenuCUD(sm, ObjectAction.Create);
            // The inputs are cleared so that a later click does not create the same entry again.
            txtKey.Text = "";
            txtUrl.Text = "";
           
            GridDataBind();
        }
        
        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
           
         }
        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                // The sort-order text box comes from the TemplateField in column 0 and is filled
                // from the bound menu, or "0" when the row's data item is not a ShortcutMenu.
                TextBox sortOrder = e.Row.FindControl("sortOrder") as TextBox;

                if (sortOrder != null) {
                    sortOrder.Width = 30;
                    ShortcutMenu u = e.Row.DataItem as ShortcutMenu;
                    if (u != null)
                    {
                        sortOrder.Text = u.SortOrder.ToString();

                    }
                    else {
                        sortOrder.Text = "0";
                    }
                }
                // Column 3 is the CommandField, and Controls[2] is its third child control. The
                // text check makes sure the confirm is attached only when that control is the
                // delete link, so other links in that position are left alone.
                LinkButton lb = e.Row.Cells[3].Controls[2] as LinkButton;

                  if (lb != null && lb.Text == MContext.GetString("cmd_delete"))
                  {
                      lb.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");                    

                  }
                 TextBox txt;
                // RowState is a set of flags, since an edited row can also be Alternate, so the
                // Edit bit is tested with a mask instead of an equality check.
                if ((e.Row.RowState & DataControlRowState.Edit) != 0)
                {

                    // In an edited row, cell 2 holds the url text box, which is widened to 300 so
                    // long URLs fit.
                    txt = e.Row.Cells[2].Controls[0] as TextBox;
                    txt.Width = 300;


                }
            }
            
        }
        protected void GridDataBind()
        {

            InitGridView();


            gridView.DataSource = Individuation.GetUserMenus();
            
           
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            // Columns are cleared because this method runs on every bind; without the clear each
            // request would add duplicate columns.
            gridView.Columns.Clear();
            // The "id" key is what every handler uses to turn a row index into a menu id.
            gridView.DataKeyNames = new string[] { "id" };

            TemplateField tf1 = new TemplateField();
            // The template is built from the TextBox type and the id "sortorder", and
            // btSortorder_Click looks up its instances by that id.
            tf1.ItemTemplate = new SimpleTemplate(typeof(TextBox), "sortorder");
            tf1.ItemStyle.Width = 30;
            tf1.HeaderText = MContext.GetString("cpt_sortorder");
            gridView.Columns.Add(tf1);

            BoundField bf = new BoundField();
            bf.HtmlEncode = false;
            bf.DataField = "Caption";
            bf.HeaderText = MContext.GetString("cpt_name");
            bf.ItemStyle.Width = 160;
        
            gridView.Columns.Add(bf);
            
            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_url");
            bf.DataField = "url" ;
            gridView.Columns.Add(bf);


          
            CommandField hf = new CommandField();
            hf.ItemStyle.Width = 60;
            hf.ButtonType = ButtonType.Link;
        
            hf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            hf.CancelText = MContext.GetString("cmd_cancel");
            hf.DeleteText = MContext.GetString("cmd_delete");
            hf.EditText = MContext.GetString("cmd_edit");
            hf.UpdateText = MContext.GetString("cmd_ok");
            // Gives the command links their own validation group, so validators in other groups on
            // the page do not block edit, update, cancel or delete.
            hf.ValidationGroup = "none";
                          

            hf.ShowCancelButton = true;
            hf.ShowDeleteButton = true;
            hf.ShowEditButton = true;
             gridView.Columns.Add(hf);

        }
    }
}
