/*
 * Lists the child channels of the parentId query value in an editable grid and turns its buttons
 * into navigation, sort-order saves and deletes. AttachChildControls checks view permission, wires
 * the grid and button handlers, binds the grid and builds a breadcrumb trail. Handlers that change
 * data check management permission and then call GridDataBind again, so the grid shows the new
 * state. GridDataBind rebuilds every column through InitGridView before each bind, and
 * RowDataBound and the sort handler rely on that fixed column order.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;
using Meta.Portal.Channels;
using Meta.Web;
using Meta;
using System.Collections.Specialized;
using Meta.Web.Controls;
using Meta.Controls;

namespace FendeVo.Publishing
{
    public class ChannelList : Web.Controls.BaseTemplateControl
    {
        GridView gridView;
        Button btUp;
        Button btCreate;
        Button btSortorder;
        /// <summary>
        /// Read from the query string on each request; -1 or below counts as no parent here: Up is
        /// disabled, no breadcrumb trail is built and the create and permission links carry no
        /// parentid.
        /// </summary>
        int parentId;

        public ChannelList()
        {
            this.FileUrl = "skins/channellist.ascx";
        }

        protected override void AttachChildControls()
        {
            // Viewing needs only View access; the sort and delete handlers check Management
            // themselves.
            Validator.Check(Meta.Web.Security.PermissionAccess.View, ConsolePermissions.ChannelAdmin);

            gridView = base.FindControl("gridView") as GridView;
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);

            parentId = MContext.Current.GetIntFromQueryString("parentId");
            btUp = base.FindControl("btUp") as Button;
            btUp.Enabled = parentId > -1;
            btUp.Click += new EventHandler(btUp_Click);
            btSortorder = base.FindControl("btSortorder") as Button;
            btSortorder.Click += new EventHandler(btSortorder_Click);
            btCreate = base.FindControl("btCreate") as Button;
            btCreate.Click += new EventHandler(btCreate_Click);
            // Binds on every request, postbacks included; handlers that change data bind again
            // afterwards.
            GridDataBind();

            Meta.Web.Common.SiteMap.AddNode(Meta.Web.ResourceManager.GetString("title_managechannels"), Web.Configuration.Urls.GetUrl("channellist"));

            // Walks up from parentId through each channel's ParentId until -1 or a channel that
            // cannot be found. Example: parentId 7 with parent 3, whose ParentId is -1, collects 7
            // then 3.
            if (parentId > -1)
            {
                NameValueCollection parents = new NameValueCollection();
                int id = parentId;
                while (id > -1)
                {
                    Channel c = ChannelManager.GetChannel(id);
                    if (c == null) break;
                    parents.Add(c.ChannelName, Web.Configuration.Urls.GetUrl("channellist") + "?parentid=" + id);
                    id = c.ParentId;
                }
                // Added in reverse of collection order so the trail runs from the top level down;
                // the example above adds 3, then 7.
                for (int i = parents.Count - 1; i > -1; i--)
                {
                    Meta.Web.Common.SiteMap.AddNode(parents.Keys[i]
                        , parents[i]);
                }
            }
        }

        private void btSortorder_Click(object sender, EventArgs e)
        {
            Validator.Check(Meta.Web.Security.PermissionAccess.Management, ConsolePermissions.ChannelAdmin);
            // Row i lines up with DataKeys[i] because both come from the same bind.
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                TextBox sortorder = row.Cells[0].FindControl("sortorder") as TextBox;
                if (sortorder != null)
                {
                    // A sort-order box with non-numeric text is saved as 0 through the ToInt
                    // fallback.
                    int id = Web.Utils.ToInt(gridView.DataKeys[i].Value, 0);
                    ChannelManager.ChanageSortOrder(id, Web.Utils.ToInt(sortorder.Text, 0));
                }
            }
            GridDataBind();
        }

        void btCreate_Click(object sender, EventArgs e)
        {
            string gotoUrl = Web.Configuration.Urls.GetUrl("channeleditor");
            // Without a parent, the editor opens with no parentid query value.
            if (parentId > -1) gotoUrl = gotoUrl + "?parentid=" + parentId;
            this.Context.Response.Redirect(gotoUrl);
        }

        void btUp_Click(object sender, EventArgs e)
        {
            // Goes up one level: with parentId 7 whose channel has ParentId 3, it redirects to the
            // list with parentId=3; a parent at the top level gives the plain list URL. Nothing
            // happens when the channel is not found.
            if (parentId > -1)
            {
                Channel thisChannel = ChannelManager.GetChannel(parentId);
                if (thisChannel != null)
                {
                    string gotoUrl = Web.Configuration.Urls.GetUrl("channellist");
                    if (thisChannel.ParentId > -1)
                    {
                        gotoUrl = gotoUrl + "?parentId=" + thisChannel.ParentId;
                    }
                    this.Context.Response.Redirect(gotoUrl);
                }
            }
        }

        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // For ButtonField commands the argument is the row index. The "delete" command also
            // arrives here, matches no branch, and is then handled by the grid as RowDeleting.
            int gridViewXIndex = int.Parse(e.CommandArgument.ToString());
            int channelId = int.Parse(gridView.DataKeys[gridViewXIndex].Value.ToString());
            if (e.CommandName == "_manage")
            {
                this.Context.Response.Redirect(Meta.Web.Configuration.Urls.GetUrl("channellist") + "?parentid=" + channelId);
            }
            else if (e.CommandName == "href")
            {
                string url = "";
                Channel c = ChannelManager.GetChannel(channelId);
                // NavigateUrl is a format string with {0} as the channel id, e.g.
                // "list.aspx?c={0}" with id 5 gives "list.aspx?c=5".
                if (!string.IsNullOrEmpty(c.NavigateUrl))
                {
                    url = string.Format(c.NavigateUrl, channelId);
                }
                else
                {
                    url = ChannelManager.ChannelPath(c) + "/" + c.ChannelPage;
                }
                url = ResolveUrl(url);
                // The URL is JavaScript-string-encoded so it can sit inside the single-quoted
                // window.open argument; the script is written to the response ahead of the page
                // markup.
                this.Page.Response.Write("<script type='text/javascript'>window.open('" + System.Web.HttpUtility.JavaScriptStringEncode(url) + "')</script>");
            }
            else if (e.CommandName == "edit")
            {
                this.Context.Response.Redirect(Meta.Web.Configuration.Urls.GetUrl("channeleditor") + "?channelid=" + channelId);
            }
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // The box is the sort-order template in column 0, created by InitGridView.
                TextBox sortorder = e.Row.FindControl("sortOrder") as TextBox;
                if (sortorder != null)
                {
                    sortorder.Width = 30;
                    // Cells[1] is the ID column, so its text is the channel id; a missing channel
                    // shows 0.
                    Channel c = ChannelManager.GetChannel(Web.Utils.ToInt(e.Row.Cells[1].Text));
                    if (c != null) sortorder.Text = c.SortOrder.ToString();
                    else sortorder.Text = "0";
                }
                // Cells[4] is the content type column; a numeric type id is replaced by the
                // content type's localized name.
                string ctname = e.Row.Cells[4].Text;
                try
                {
                    int type = int.Parse(ctname);
                    Configuration.ContentType ct = Configuration.ContentConfiguration.Current.Get(type);
                    ctname = ct.GetCultureName;
                }
                catch
                {
                    // Any failure, whether the text is not a number or the lookup fails, shows the
                    // "unknown" string instead.
                    ctname = Web.MContext.GetString("unknown");
                }
                e.Row.Cells[4].Text = ctname;
                // Cells[8] is the delete column; if the user cancels the confirm box, the onclick
                // returns false and no postback happens.
                LinkButton bt = e.Row.Cells[8].Controls[0] as LinkButton;
                bt.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
            }
        }

        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            Validator.Check(Meta.Web.Security.PermissionAccess.Management, ConsolePermissions.ChannelAdmin);
            try
            {
                int id = int.Parse(gridView.DataKeys[e.RowIndex].Value.ToString());
                // The channel tree is reset only after a successful delete; any exception skips it
                // and goes to the error page.
                ChannelManager.ChannelOperate(ChannelManager.GetChannel(id), Meta.Portal.Operate.Delete);
                ChannelTree.ResetTree();
            }
            catch (Exception ex)
            {
                Meta.Web.Messages.RedirectErrorPage(ex);
            }
            GridDataBind();
        }

        #region DataBind

        protected void GridDataBind()
        {
            InitGridView();
            gridView.DataSource = ChannelManager.GetChannels(parentId);
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            // Columns are cleared before they are added, so repeated binds on the same request
            // don't duplicate them. DataKeyNames makes DataKeys hold each row's ChannelId.
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "ChannelId" };
            TemplateField tr = new TemplateField();
            // Column 0: per-row sort-order text box named "sortorder".
            tr.ItemTemplate = new Web.Controls.SimpleTemplate(typeof(TextBox), "sortorder");
            tr.ItemStyle.Width = 30;
            tr.HeaderText = Web.MContext.GetString("cpt_sortorder");
            gridView.Columns.Add(tr);

            // Column 1: channel id, read back as text by RowDataBound.
            BoundField c = new BoundField();
            c.HeaderText = MContext.GetString("cpt_id");
            c.DataField = "ChannelID";
            c.ItemStyle.Width = 30;
            c.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(c);

            // Column 2: channel name link raising "href", which opens the channel's public page.
            ButtonField rbh = new ButtonField();
            rbh.ButtonType = ButtonType.Link;
            rbh.CommandName = "href";
            rbh.HeaderText = Web.MContext.GetString("cpt_name");
            rbh.DataTextField = "ChannelName";
            rbh.ItemStyle.Width = 80;
            gridView.Columns.Add(rbh);

            c = new BoundField();
            c.HeaderText = MContext.GetString("cpt_code");
            c.DataField = "ChannelCode";
            c.ItemStyle.Width = 120;
            gridView.Columns.Add(c);

            // Column 4: raw content type id, replaced by a name in RowDataBound.
            c = new BoundField();
            c.HeaderText = MContext.GetString("cpt_contenttype");
            c.DataField = "contenttype";
            c.ItemStyle.Width = 80;
            c.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(c);

            c = new BoundField();
            c.HeaderText = MContext.GetString("cpt_description");
            c.DataField = "Description";
            gridView.Columns.Add(c);

            ButtonField bf = new ButtonField();
            bf.ButtonType = ButtonType.Link;
            // Columns 6 to 8 raise "_manage", "edit" and "delete"; the first two are matched in
            // gridView_RowCommand.
            bf.CommandName = "_manage";
            bf.Text = MContext.GetString("cmd_gotochilds");
            bf.ItemStyle.Width = 50;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);

            bf = new ButtonField();
            bf.ButtonType = ButtonType.Link;
            bf.CommandName = "edit";
            bf.Text = MContext.GetString("cmd_edit");
            bf.ItemStyle.Width = 50;
            bf.ImageUrl = Web.Utils.ResolveSinkUrl("images/edit.gif");
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);

            bf = new ButtonField();
            bf.ButtonType = ButtonType.Link;
            bf.CommandName = "delete";
            bf.Text = MContext.GetString("cmd_delete");
            bf.ItemStyle.Width = 50;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);

            HyperLinkField rc = new HyperLinkField();
            rc.Text = Web.MContext.GetString("cmd_gotoparam");
            rc.DataNavigateUrlFields = new string[] { "ChannelId" };
            // The configured URL is a format string that receives the row's ChannelId as {0}.
            rc.DataNavigateUrlFormatString = Web.Configuration.Urls.GetUrl("channelparams");
            rc.ItemStyle.Width = 50;
            rc.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(rc);

            rc = new HyperLinkField();
            rc.Text = MContext.GetString("cpt_permission");
            rc.DataNavigateUrlFields = new string[] { "channelid" };
            string tmp = Web.Configuration.Urls.GetUrl("channelpermissions");
            // The parent id is appended with '&', after the configured URL's own query part.
            if (parentId > -1) tmp = tmp + "&parentid=" + parentId;
            rc.DataNavigateUrlFormatString = tmp;
            rc.ItemStyle.Width = 60;
            rc.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(rc);

            rc = new HyperLinkField();
            rc.Text = Web.MContext.GetString("attributes");
            rc.DataNavigateUrlFields = new string[] { "channelid" };
            rc.DataNavigateUrlFormatString = Web.Configuration.Urls.GetUrl("attributes");
            rc.ItemStyle.Width = 60;
            rc.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(rc);
        }
        #endregion
    }
}
