/*
 * Admin control for the codes of one activity, chosen by the t and id query values. It checks
 * access to the activity, then shows a paged grid of its codes with actions to create more codes,
 * notify every code on the page, or notify a single row. Each action rebinds the grid so the
 * change shows at once. InitGridView and gridView_RowDataBound share fixed column positions that
 * must stay in step.
 */
using System;
using System.Collections.Generic;  
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Contents;
using Meta.Data;
using Meta.Passport;
using Meta.Generating; 

namespace Meta.Web.UI
{
    public class VouchList : BaseTemplateControl
    {

        private GridView gridView;
        private Pagination topage;
        private Button create;
        private HyperLink back;
        private Button send;
        private IVouch vouch;
        public VouchList()
        {
            FileUrl = UIUtils.ResolveControlUrl("vouchList.ascx");
        }

        protected override void AttachChildControls()
        {
            string type = MContext.GetQueryString("t");
            int id = MContext.GetIntFromQueryString("id");
            // The activity is loaded generically by type code and id, and anything that is not an
            // IVouch counts as missing.
            vouch = DataHelper.Get(type, id) as IVouch;
            if (vouch == null)
            {
                PageHelper.RedirectErrorPage("活动不存在。");
            }
            vouch.AccessCheck();
            create = this.FindControl("create") as Button;
            send = this.FindControl("send") as Button;
            back = this.FindControl("back") as HyperLink; 
            
            // Set only on the first request, so the back link keeps the page the user came from
            // rather than this page after a postback.
            if (!Page.IsPostBack && Page.Request.UrlReferrer != null)            
            {
                back.NavigateUrl = Page.Request.UrlReferrer.AbsoluteUri;
            } 
            gridView = this.FindControl("gridView") as GridView;
            topage = this.FindControl("topage") as Pagination;
            // The pager's page size comes from the site configuration, and GridDataBind reads the
            // current page index from the pager.
            topage.PageSize = SiteConfig.GetConfig().PageSize;
            create.Click += new EventHandler(create_Click);
            send.Click += new EventHandler(send_Click);
            this.gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            this.gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);
            this.GridDataBind();
            SiteMap.AddNode("验证码");
        }

        /// <summary>
        /// For a ButtonField the command argument is the clicked row's index on the current page,
        /// which is used to read the code's id from DataKeys.
        /// </summary>
        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            int index = int.Parse(e.CommandArgument.ToString());
            int outid = int.Parse(gridView.DataKeys[index].Value.ToString());
            VouchCode vc = DataHelper.Get(VouchCode.EntityCode, outid) as VouchCode;
            vouch.SendEmsg(vc);
            GridDataBind();
        }

        /// <summary>
        /// Notifies only the codes shown on the current page, not every code of the activity.
        /// </summary>
        void send_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                int id = TypeParse.ToInt(gridView.DataKeys[i].Value);
                VouchCode vc = DataHelper.Get(VouchCode.EntityCode, id) as VouchCode;
                vouch.SendEmsg(vc);
            }
            GridDataBind();
        }

        void create_Click(object sender, EventArgs e)
        {
            vouch.CreateVouch();
            GridDataBind();
        }

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Cell positions follow InitGridView: 0 subject, 1 member, 4 notify link, 5 expiry.
            // Moving a column there must be matched here.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                VouchCode cp = e.Row.DataItem as VouchCode;
                // Appends the owner and order ids to the subject, e.g. Spring sale[12][3005].
                e.Row.Cells[0].Text += "[" + cp.OwnerId.ToString() + "][" + cp.OrderId + "]"; 
                User user = Users.GetUser(cp.UserId);
                if (user != null)
                {
                    e.Row.Cells[1].Text = user.UserName;
                }

                //通知链接按钮
                LinkButton lb = e.Row.Cells[4].Controls[0] as LinkButton;
                // Bold marks codes already notified.
                if (cp.Sended)
                {
                    lb.Font.Bold = true;
                }
                // An expired code shows a fixed text in place of its date.
                if (DateTime.Now>cp.Exptime)
                {
                    e.Row.Cells[5].Text = "已过期";
                }
            }
        }


        protected void GridDataBind()
        {
            InitGridView();
            // Fetches only the current pager page; the total count lets the pager work out how
            // many pages exist.
            ObjectSet list = VouchCode.GetList(vouch.VouchId, -1, -1, topage.PageIndex, topage.PageSize);
            this.topage.TotalData = list.TotalCount;
            this.gridView.DataSource = list.List;
            this.gridView.DataBind();
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            // The id key maps row indexes to code ids for both notify handlers.
            this.gridView.DataKeyNames = new string[] { "id" };

            BoundField bf;
            ButtonField bt;
            HyperLinkField hf;

            bf = new BoundField();
            bf.HeaderText = "活动名称";
            bf.DataField = "subject";
            this.gridView.Columns.Add(bf);

            // Has no DataField, because the member name is filled in from the user id during row
            // binding.
            bf = new BoundField();
            bf.HeaderText = "会员";
            bf.ItemStyle.Width = 60;
            this.gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = "序列号";
            bf.DataField = "skey";
            bf.ItemStyle.Width = 80;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = "密码";
            bf.DataField = "password";
            bf.ItemStyle.Width = 120;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.gridView.Columns.Add(bf);

            // The notify link raises RowCommand with the row index; it must stay in cell 4, where
            // row binding looks for its LinkButton.
            bt = new ButtonField();
            bt.ButtonType = ButtonType.Link;
            bt.CommandName = "msg";
            bt.Text = "通知";
            bt.ItemStyle.Width = 30;
            bt.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.gridView.Columns.Add(bt);

            bf = new BoundField();
            bf.HeaderText = "有效期";
            bf.DataField = "exptime";
            bf.ItemStyle.Width = 120;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            bf.HtmlEncode = true;
            this.gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = "使用";
            bf.DataField = "usedtime";
            bf.ItemStyle.Width = 160;
            bf.HtmlEncode = true;
            this.gridView.Columns.Add(bf);

            hf = new HyperLinkField();
            hf.DataNavigateUrlFields = new string[] { "id" };
            // Builds the edit URL for a code with its id appended as the id parameter, e.g. id=15
            // for the code whose id is 15.
            hf.DataNavigateUrlFormatString = Urls.FormatUrl("editor", VouchCode.EntityCode) + "&id={0}";
            hf.Text = "修改";
            hf.ItemStyle.Width = 30;
            hf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.gridView.Columns.Add(hf);
        }
    }
}
