/*
 * Admin page that lists the score settings held in Scoreset.GetConfig in a grid, after a
 * permission check. AttachChildControls finds the skin's controls, wires the grid and button
 * events, and binds only on the first request. Each GridDataBind first rebuilds every column in
 * InitGridView and then binds the config's Items. The create and ratio buttons redirect to other
 * configured pages, and each row links to the score editor by name. A row's delete command removes
 * the matching Score from the shared config, saves it, and rebinds.
 */
using System;
using System.Collections.Generic;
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
using System.Web.UI.HtmlControls;
using FendeVo.Configuration;
using SiteMap = Meta.Web.Common.SiteMap;
namespace FendeVo.Publishing
{
    public class AdminScore : BaseTemplateControl
    {
        GridView gridView;
        Button btCreate;
        Button rate;
        public AdminScore()
        {
            // Skin loaded by the base control; it must contain controls with the ids "gridView",
            // "create" and "rate" looked up below.
            this.FileUrl = "skins/scoreset.ascx";

        }
        protected override void AttachChildControls()
        {
           
            // The permission check runs before any control is looked up, wired or bound.
            Validator.Check(PermissionAccess.Admin, ConsolePermissions.SystemConsole);
            // The grid is used without a null check, so the skin must contain it; the two buttons
            // are optional and only get handlers when present.
            gridView = this.FindControl("gridView") as GridView;
            btCreate = this.FindControl("create") as Button;
            rate = this.FindControl("rate") as Button;
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);

            if (btCreate != null)
            {
                btCreate.Click += new EventHandler(btCreate_Click);
            }

            if (rate != null) {
                rate.Click += new EventHandler(rate_Click);
            }

            // Only the first request binds the grid here; after a postback, the command handler
            // binds again itself once it has made its change.
            if (!this.Page.IsPostBack)
            {
                GridDataBind();                
            }


            // Adds this page's title as a node in the site map.
            SiteMap.AddNode("积分设置");
            
        }

        void rate_Click(object sender, EventArgs e)
        {
            this.Context.Response.Redirect(Web.Configuration.Urls.GetUrl("adminscoreratio"));
        }

        /// <summary>
        /// The "delete" command also makes GridView raise RowDeleting; the removal itself is done
        /// in gridView_RowCommand.
        /// </summary>
        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {

        }

        void btCreate_Click(object sender, EventArgs e)
        {
            this.Context.Response.Redirect(Web.Configuration.Urls.GetUrl("scoreeditor"));
        }

        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {

            // A ButtonField passes the clicked row's index as CommandArgument, and that index
            // selects the row's data key, which is the score name because DataKeyNames is "name".
            int rowindex = int.Parse(e.CommandArgument.ToString());
            string name = gridView.DataKeys[rowindex].Value.ToString();
 
            Scoreset s;
            switch (e.CommandName)
            {

                // Matches the CommandName given to the ButtonField in InitGridView; other command
                // names change nothing but still cause a rebind.
                case "delete":
                  s  = Scoreset.GetConfig;
                  // The name comparison ignores case, so a key "Gold" matches an item named
                  // "gold". Only the first match is removed, and the break leaves the loop right
                  // after Remove so the changed list is not enumerated further.
                  foreach (Score item in s.Items) {
                      if (item.Name.ToLower() == name.ToLower()) {
                          s.Items.Remove(item);
                          break;
                      }
                             
                  }
                  // Save runs even when no item matched, which writes the config back unchanged.
                  s.Save();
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

                // Index 10 is the delete ButtonField. The columns are name 0, Unit 1, Rate 2,
                // Initial 3, Post 4, comment 5, download 6, vote 7, Business 8, edit link 9 and
                // delete 10, so any change to the column order in InitGridView must also change
                // this index.
                LinkButton lb = e.Row.Cells[10].Controls[0] as LinkButton;
                if (lb != null)
                {
                    // If the user declines the browser confirm, the handler returns false and the
                    // click does not post back.
                    lb.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
                }

            }

        }
 
        protected void GridDataBind()
        {

            InitGridView();
            // The DataField names in InitGridView must match property names on the Score items
            // bound here.
            gridView.DataSource = Scoreset.GetConfig.Items;
                
            gridView.DataBind();
        }
        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            // Columns are cleared first because this method runs on every bind, and without the
            // clear each bind would add the columns again.
            gridView.Columns.Clear();
            // The data key "name" is what gridView_RowCommand reads to find the Score to delete.
            gridView.DataKeyNames = new string[] { "name" };
 
            BoundField bf = new BoundField();
            bf.HtmlEncode = false;
            bf.DataField = "name";
            bf.HeaderText = MContext.GetString("cpt_name");
         
            gridView.Columns.Add(bf);
              
            bf = new BoundField();
            bf.HeaderText = "单位";
            bf.DataField = "Unit";
            bf.ItemStyle.Width = 60;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = "比率";
            bf.DataField = "Rate" ;
            bf.ItemStyle.Width = 60;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = "基础积分";
            bf.DataField = "Initial";
            bf.ItemStyle.Width = 60;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = "发表";
            bf.DataField = "Post";
            bf.ItemStyle.Width = 60;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = "评论";
            bf.DataField = "comment";
            bf.ItemStyle.Width = 60;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;

            gridView.Columns.Add(bf);
            bf = new BoundField();
            bf.HeaderText = "下载";
            bf.DataField = "download";
            bf.ItemStyle.Width = 60;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;

            gridView.Columns.Add(bf);
            bf = new BoundField();
            bf.HeaderText = "投票";
            bf.DataField = "vote";
            bf.ItemStyle.Width = 60;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;

            gridView.Columns.Add(bf);
            bf = new BoundField();
            bf.HeaderText = "交易";
            bf.DataField = "Business";
            bf.ItemStyle.Width = 60;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;

            gridView.Columns.Add(bf);


            HyperLinkField hf = new HyperLinkField();
            hf.DataNavigateUrlFields = new string[] { "name" };
            // The row's name fills {0}; a score named gold links to the scoreeditor URL followed
            // by ?n=gold.
            hf.DataNavigateUrlFormatString =  Web.Configuration.Urls.GetUrl("scoreeditor") + "?n={0}";
            hf.Text = MContext.GetString("cmd_edit");
            hf.ItemStyle.Width = 30;
            hf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;

            gridView.Columns.Add(hf);

            // Renders as a link button; the click reaches gridView_RowCommand with the command
            // "delete".
            ButtonField button = new ButtonField();
            button.Text = MContext.GetString("cmd_delete");
            button.CommandName = "delete";
            button.ButtonType = ButtonType.Link;
            button.ItemStyle.Width = 30;
            button.ItemStyle.HorizontalAlign = HorizontalAlign.Center;

            gridView.Columns.Add(button);

        }
    }
}
