/*
 * Page listing the comments on one content item owned by the current user. OnLoad loads the
 * content from the t and gid query values, sends non-owners to a message page, sizes the pager
 * from site config, wires events and binds. GridDataBind rebuilds the columns and fetches one page
 * of comments by gid. The back button returns to the ret query value when it passes relative-URL
 * checks.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using Meta.Controls;
using Meta.Contents;
using Content = Meta.Contents.Content;
using Meta.Passport;
using Meta.Data;

namespace Meta.Member
{
    public class CtComment :FormPage
    {
        protected System.Web.UI.WebControls.GridView gridView;
        protected Pagination toPage;
        protected System.Web.UI.WebControls.Button btBack;
        Guid gid;
        protected override void OnLoad(EventArgs e)
        {
            gid = MContext.GetGuidFromQueryString("gid");
            string t = MContext.GetQueryString("t");
            Content con = Accessor.GetContent(t, gid);
            // Ownership is compared by user id; anyone else gets the message page.
            if (con.UserId != Users.CurrentUser.UserId)
            {
                PageHelper.RedirectMessagePage("提示", "你访问的信不存在！");
            }
            // The page size is set before binding, so the first fetch already uses it.
            toPage.PageSize = SiteConfig.GetConfig().PageSize;
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            btBack.Click += new EventHandler(btBack_Click);
            GridDataBind();
        }

        void btBack_Click(object sender, EventArgs e)
        {
            string ret = MContext.GetQueryString("ret");
            if (!string.IsNullOrEmpty(ret))
            {
                string url = ret.Replace("^", "&").Trim();
                int end = url.IndexOfAny(new char[] { '/', '?', '#' });
                if (!url.Replace('\\', '/').StartsWith("//") && url.IndexOfAny(new char[] { '\t', '\r', '\n' }) < 0
                    && (end < 0 ? url : url.Substring(0, end)).IndexOf(':') < 0)
                {
                    Page.Response.Redirect(url);
                }
            }
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
            }
        }

        protected void GridDataBind()
        {
            InitGridView();
            // Comments are fetched by the same gid that loaded the content.
            ObjectSet os = Comments.GetComments(gid, toPage.PageIndex, toPage.PageSize);
            toPage.TotalData = os.TotalCount;
            gridView.DataSource = os.List;
            gridView.DataBind();
        }

        /// <summary>
        /// Columns are cleared and recreated on every bind, so repeated binds never duplicate them;
        /// id is the data key for each row.
        /// </summary>
        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "id" };
            BoundField field = new BoundField();
            field.HeaderText = ResourceLoader.GetString("Content");
            field.DataField = "content";
            gridView.Columns.Add(field);
            field = new BoundField();
            field.ItemStyle.Width = 100;
            field.DataField = "username";
            field.HeaderText = ResourceLoader.GetString("User");
            gridView.Columns.Add(field);

            field = new BoundField();

            field.HeaderText = "IP";
            field.DataField = "userIp";
            field.ItemStyle.Width = 80;
            gridView.Columns.Add(field);

            field = new BoundField();
            field.HeaderText = ResourceLoader.GetString("Date");
            field.DataField = "dateline";
            field.ItemStyle.Width = 120;
            gridView.Columns.Add(field);
        }
    }
}
