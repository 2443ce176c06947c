/*
 * Lists, adds and deletes the key/value parameters of one channel, chosen by channelId in the
 * query string. AttachChildControls looks up the form controls, wires the button and grid events
 * on every request, and builds and binds the grid only on the first load. Each event handler then
 * rebinds the grid from ChannelManager after its change. The delete handling depends on the column
 * order laid out in SetGridView, and deleted rows are found through the paramid data key set
 * there.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Meta.Portal;
using Meta.Portal.Channels;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Publishing
{
    /// <summary>
    /// Channel parameters manage module
    /// 栏目参数设置
    /// </summary>
    public class ChannelParams : BaseTemplateControl
    {
        #region UI Fields

        private GridView gridView;
        private Button btOk;
        private TextBox paramSrc;
        private TextBox paramValue;
        /// <summary>
        /// Read from the query string on each request; every handler uses it to load, add and
        /// navigate back.
        /// </summary>
        private int channelId;
        private Button btBack;

        #endregion

        #region Form actions and UI settings

        public ChannelParams()
        {
            this.FileUrl = "skins/params.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check(PermissionAccess.View, ConsolePermissions.ChannelAdmin);

            channelId = MContext.Current.GetIntFromQueryString("channelId");
            paramSrc = FindControl("paramSrc") as TextBox;
            paramValue = FindControl("paramValue") as TextBox;
            btOk = FindControl("btOk") as Button;
            btOk.Click += new EventHandler(btOk_Click);

            btBack = FindControl("btBack") as Button;
            btBack.Click += new EventHandler(btBack_Click);


            gridView = FindControl("gridView") as GridView;
            gridView.RowDeleting += new GridViewDeleteEventHandler(grid_RowDeleting);
            gridView.RowDataBound += new GridViewRowEventHandler(grid_RowDataBound);


            // Columns and data are set up only on the first load; on postbacks the handlers rebind
            // after they change data.
            if (!Page.IsPostBack)
            {
                SetGridView();
                GridDataBind();
            }

            SiteMap.AddNode(ResourceManager.GetString("title_managechannels"), Urls.GetUrl("channellist"));

            // The trail walks up from the channel's parent and is read backwards, so the root
            // ancestor comes first. A channel that isn't found, or has parent -1, skips this step.
            Channel ch = ChannelManager.GetChannel(channelId);
            if (ch != null && ch.ParentId > -1)
            {
                System.Collections.Specialized.NameValueCollection parents = new System.Collections.Specialized.NameValueCollection();

                int pid = ch.ParentId;
                while (pid > -1)
                {
                    Channel ParentChannel = ChannelManager.GetChannel(pid);
                    parents.Add(ParentChannel.ChannelName, Urls.GetUrl("channellist") + "?parentid=" + pid);
                    pid = ParentChannel.ParentId;
                }

                for (int i = parents.Count - 1; i > -1; i--)
                {
                    SiteMap.AddNode(parents.Keys[i], parents[i]);
                }
            }

            // The final node's caption is the resource named title_ followed by the current page
            // title.
            SiteMap.AddNode(ResourceManager.GetString("title_" + PageHeader.CurrentPageTitle)
                            );
        }

        private void btBack_Click(object sender, EventArgs e)
        {
            string returnUrl = Urls.GetUrl("channellist");
            Channel channel = ChannelManager.GetChannel(channelId);
            // As in the channel editor, only a parent id above 0 filters the channel list the user
            // returns to.
            if (channel != null && channel.ParentId > 0)
            {
                returnUrl += "?parentid=" + channel.ParentId;
            }
            MContext.Current.Redirect(returnUrl);
        }

        /// <summary>
        /// Adding needs Administer rights, stricter than the View check for showing the page; the
        /// new parameter is bound to this page's channel, and the grid rebinds so it shows at once.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            Validator.Check(PermissionAccess.Administer, ConsolePermissions.ChannelAdmin);
            ChannelParameter p = new ChannelParameter();

            p.ParamCode = paramSrc.Text;
            p.ParamValue = paramValue.Text;
            p.ChannelId = channelId;

            ChannelManager.ParameterOperate(p, Operate.Create);

            GridDataBind();
        }

        private void grid_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                // Cells[2] is the delete ButtonField, the third column added in SetGridView; the
                // confirm prompt is attached only when its link text is the delete caption.
                LinkButton delBtn = e.Row.Cells[2].Controls[0] as LinkButton;

                if (delBtn.Text == MContext.GetString("cmd_delete"))
                {
                    delBtn.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
                }
            }
        }

        private void grid_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                Validator.Check(PermissionAccess.Administer, ConsolePermissions.ChannelAdmin);
                // The row index maps to its paramid through DataKeys; any failure in the check,
                // parse, lookup or delete sends the user to the error page.
                int id = int.Parse(gridView.DataKeys[e.RowIndex].Value.ToString());
                ChannelManager.ParameterOperate(ChannelManager.GetParameter(id), Operate.Delete);
            }
            catch (Exception ex)
            {
                Messages.RedirectErrorPage(ex);
            }

            GridDataBind();
        }

        protected void GridDataBind()
        {
            gridView.DataSource = ChannelManager.GetParams(channelId);
            gridView.DataBind();
        }

        /// <summary>
        /// The ButtonField's command name delete makes GridView raise RowDeleting for its links,
        /// and paramid as the data key lets that handler find the row's record.
        /// </summary>
        protected void SetGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "paramid" };

            BoundField fd = new BoundField();
            fd.HeaderText = MContext.GetString("cpt_code");
            fd.DataField = "paramcode";
            gridView.Columns.Add(fd);

            fd = new BoundField();
            fd.HeaderText = MContext.GetString("cpt_param");
            fd.DataField = "paramvalue";
            gridView.Columns.Add(fd);

            ButtonField btnFd = new ButtonField();
            btnFd.ButtonType = ButtonType.Link;
            btnFd.CommandName = "delete";
            btnFd.Text = MContext.GetString("cmd_delete");
            btnFd.ItemStyle.Width = 50;
            btnFd.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(btnFd);
        }

        #endregion
    }
}
