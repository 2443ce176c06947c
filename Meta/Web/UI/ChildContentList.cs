/*
 * Renders an admin list of a channel's child contents in a GridView loaded from the
 * childcontentlist.ascx template, with edit, child and delete actions on each row.
 * AttachChildControls does all setup: it checks access, reads the channel id from the cid query
 * value, wires the grid and button events, loads the children into the childs field, binds the
 * grid and builds the breadcrumb. The childs field is shared state: every bind displays it, and it
 * also decides whether the create button is enabled. The grid's columns are rebuilt on every bind,
 * and the row handler depends on their order.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using Meta.Contents;
using Meta.Passport;
using Meta.Data;
using Meta.Controls;
using System.Collections.Specialized;

namespace Meta.Web.UI
{
    /// <summary>
    /// 栏目子内容列表,继承于BaseTemplateControl,使用模板childcontentlist.ascx
    /// </summary>
    public class ChildContentList : BaseTemplateControl
    {
        
        private GridView gridView;
        private Button btUp;
        private Button btCreate;
        /// <summary>
        /// Channel id taken from the cid query value; the breadcrumb and both button handlers treat
        /// values below zero as no channel.
        /// </summary>
        int channelId = 0;
        List<ChildContent> childs;
        public ChildContentList()
        {
            this.FileUrl = UIUtils.ResolveControlUrl("childcontentlist.ascx");
        }

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(9001, 1);
            
            gridView = this.FindControl("gridView") as GridView;
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);
            channelId = MContext.GetIntFromQueryString("cid");
            btUp = this.FindControl("btUp") as Button;
            btUp.Click += new EventHandler(btUp_Click);
            btCreate = this.FindControl("btCreate") as Button;
            btCreate.Click += new EventHandler(btCreate_Click);
            // The create button is enabled only while the channel has no child content: an empty
            // list enables it, and any entry disables it.
            childs = Channels.GetChildContents(channelId);
            btCreate.Enabled = childs.Count == 0;
            GridDataBind();

            // 添加节点到sitemap
            SiteMap.AddNode(GetLang("Channel", " manage"), Urls.GetUrl("channellist"));
            // Walks from the current channel up through ParentId until a parent of -1, collecting
            // each level's name and list URL; for example, channel 7 under channel 3, where 3 is
            // top-level, collects 7 and then 3.
            if (channelId > -1)
            {
                NameValueCollection coll = new NameValueCollection();
                int tempId = channelId;
                while (tempId > -1)
                {
                    var channel = Channels.GetChannel(tempId);
                    coll.Add(channel.ChannelName, Urls.GetUrl("channellist") + "?pid=" + tempId);
                    tempId = channel.ParentId;
                }
                // Adds the entries in reverse so the breadcrumb reads from the topmost channel
                // down, which gives 3 and then 7 in the example above.
                for (int i = coll.Count - 1; i > -1; i--)
                {
                    SiteMap.AddNode(coll.Keys[i], coll[i]);
                }
            }
            SiteMap.AddNode(GetLang("Channel", " content"));
        }
        /// <summary>
        /// Opens the child editor, passing cid only when a channel id is present.
        /// </summary>
        void btCreate_Click(object sender, EventArgs e)
        {
            string url = Urls.GetUrl("childeditor");
            if (channelId > -1)
            {
                url += "?cid=" + channelId;
            }
            Context.Response.Redirect(url);

        }
        /// <summary>
        /// Returns to the channel list at the level of this channel's parent; a top-level channel
        /// (ParentId -1) leads to the unfiltered list, and nothing happens if there is no id or the
        /// channel is not found.
        /// </summary>
        void btUp_Click(object sender, EventArgs e)
        {
            if (channelId > -1)
            {
                Channel c = Channels.GetChannel(channelId);
                if (c != null)
                {
                    string url = Urls.GetUrl("channellist");
                    if (c.ParentId > -1)
                    {
                        url += "?pId=" + c.ParentId;
                    }
                    Context.Response.Redirect(url);
                }
            }
        }

        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // A ButtonField row sends its row index as the command argument, so the index is
            // mapped to the row's id through DataKeys, which InitGridView keys on id.
            int index = int.Parse(e.CommandArgument.ToString());
            int id = int.Parse(gridView.DataKeys[index].Value.ToString());
            // After a delete, the list is reloaded so the grid and the create button reflect the
            // remaining children; the grid is rebound after every command.
            if (e.CommandName == "del")
            {
                ChildContent cc = Channels.GetChildContent(id, false);
                Channels.ChildContentAccess(cc, ActionType.Delete);
                childs = Channels.GetChildContents(channelId);
                btCreate.Enabled = childs.Count == 0;
            }
            GridDataBind();
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                ChildContent dataItem = e.Row.DataItem as ChildContent;
                // Cells follow InitGridView's column order: 2 is the content type, 5 the child
                // link and 6 the delete button. The numeric type is replaced by its plugin name,
                // or by the Undefined text when no plugin matches.
                string ct = e.Row.Cells[2].Text;
                int ctval = TypeParse.ToInt(ct);
                PluginItem pi = ContentConfig.GetConfig().Get(ctval);
                e.Row.Cells[2].Text = pi == null ? GetLang("Undefined") : pi.Name;
                LinkButton lb = e.Row.Cells[6].Controls[0] as LinkButton;
                // A row whose item has children gets a disabled delete button and a disabled child
                // link; any other row asks for confirmation before its delete postback.
                if (dataItem.HasChild)
                {
                    lb.Enabled = false;
                    (e.Row.Cells[5].Controls[0] as HyperLink).Enabled = false;
                }
                else
                {
                    lb.Attributes.Add("onclick", "return confirm('" + GetLang("Are you sure you want to delete", " channel") + "? ');");
                }
            }
        }


        /// <summary>
        /// Columns are rebuilt before every bind, so the grid always has the seven columns that the
        /// row handler indexes into.
        /// </summary>
        protected void GridDataBind()
        {
            InitGridView();
            gridView.DataSource = childs;
            gridView.DataBind();
        }

        /// <summary>
        /// 初始化GridView数据行和相应列
        /// </summary>
        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            // Clearing first stops repeated binds from stacking duplicate columns.
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "id" };
            // 创建ID列
            BoundField bf = new BoundField();
            bf.HeaderText = "ID";
            bf.DataField = "ID";
            bf.ItemStyle.Width = 30;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);
            bf = new BoundField();
            bf.HeaderText = GetLang("Name");
            bf.DataField = "name";
            bf.ItemStyle.Width = 80;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = GetLang("Type");
            bf.DataField = "contenttype";
            bf.ItemStyle.Width = 80;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = GetLang("Description");
            bf.DataField = "Description";
            gridView.Columns.Add(bf);

            // 创建【编辑】列
            HyperLinkField hypLkF = new HyperLinkField();
            hypLkF.Text = GetLang("edit");
            hypLkF.ItemStyle.Width = 30; hypLkF.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            hypLkF.DataNavigateUrlFields = new string[] { "id" };
            // The edit link passes the item id; the child link below passes the item id as pid and
            // its channel id as cid, and both open the child editor.
            hypLkF.DataNavigateUrlFormatString = Urls.GetUrl("childeditor") + "?id={0}";
            gridView.Columns.Add(hypLkF);

            hypLkF = new HyperLinkField();
            hypLkF.Text = GetLang("child");
            hypLkF.ItemStyle.Width = 30; hypLkF.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            hypLkF.DataNavigateUrlFields = new string[] { "id", "channelid" };
            hypLkF.DataNavigateUrlFormatString = Urls.GetUrl("childeditor") + "?pid={0}&cid={1}";
            gridView.Columns.Add(hypLkF);

            // 创建【删除】列
            ButtonField btnLkF = new ButtonField();
            btnLkF.ButtonType = ButtonType.Link;
            btnLkF.CommandName = "del";
            btnLkF.Text = GetLang("Delete");
            btnLkF.ItemStyle.Width = 30;
            btnLkF.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(btnLkF);
        }
    }
}
