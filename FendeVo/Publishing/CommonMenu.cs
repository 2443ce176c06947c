/*
 * A table that builds a two-row admin shortcut menu while it pre-renders. The first row is a
 * channel row with links to the channel list, specials, comments and build pages, and the second
 * is a member row with a user-management link. The labels come from MContext resource strings, and
 * the URLs come from Urls.GetUrl by page name.
 */
using System;
using System.Data;
using System.Text;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Common;

namespace FendeVo.Publishing
{
    public class CommonMenu:Table
    {

        /// <summary>
        /// The rows are created here after the base handler runs, whenever the control reaches
        /// pre-render.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            TableRow tr = new TableRow();
            TableCell tc = new TableCell();
            // The first cell of each row is a label column 60 units wide.
            tc.Width = 60;
            Literal lt = new Literal();
            lt.Text = MContext.GetString("management_channel");
            tc.Controls.Add(lt);
            tr.Cells.Add(tc);

            tc = new TableCell();

            HyperLink link = new HyperLink();
            link.Text = MContext.GetString("channel_manage");
            link.NavigateUrl = Urls.GetUrl("channellist");
            // The links are added to the same cell with nothing between them.
            tc.Controls.Add(link);

            //专题管理
            link = new HyperLink();
            link.Text = MContext.GetString("channel_special");
            link.NavigateUrl = Urls.GetUrl("speciallist");
            tc.Controls.Add(link);

            //评论管理
            link = new HyperLink();
            link.Text = MContext.GetString("channel_comment");
            link.NavigateUrl = Urls.GetUrl("managecomments");
            tc.Controls.Add(link);


            //静态生成
            link = new HyperLink();
            link.Text = MContext.GetString("channel_build");
            link.NavigateUrl = Urls.GetUrl("build");
            tc.Controls.Add(link);

            tr.Cells.Add(tc);

            Controls.Add(tr);

            //会员
            tr = new TableRow();
            tc = new TableCell();
            lt = new Literal();
            lt.Text = MContext.GetString("management_member");

            tc.Width = 60;
            tc.Controls.Add(lt);
            tr.Cells.Add(tc);

            tc = new TableCell();
            //管理
            link = new HyperLink();
            link.Text = MContext.GetString("member_manage");
            // A state=-1 query parameter is appended to the user-management URL.
            link.NavigateUrl = Urls.GetUrl("manageusers")+"?state=-1";
            tc.Controls.Add(link);

            tr.Cells.Add(tc);

            Controls.Add(tr);
        }
    }
}
