/*
 * Edits one payment interface entry in the payment configuration. Query value 'n' names the entry:
 * empty means a new entry, and a name that is not found starts a new entry with that name.
 * AttachChildControls fills the form from the entry and wires the buttons; ok saves the form back
 * into the configuration and returns to the payment list, cancel returns without saving.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Controls;
using Meta.Data;
using Meta.Contents;
using Meta.Passport;

namespace Meta.Web.UI
{
	public class PayEditor : BaseTemplateControl
	{
		#region 覆盖模板控件开始

        private Button ok;
        private Button cancel;
		private TextBox name; 
		private TextBox type; 
		private TextBox imageurl; 
		private TextBox comment;  
        /// <summary>
        /// Optional in the template; every use checks it for null.
        /// </summary>
        private TextBox callapi;
        /// <summary>
        /// Entry name from the query string, read again by ok_Click to find the entry to update.
        /// </summary>
        private string nodename;

        public PayEditor()
        {
            this.FileUrl = UIUtils.ResolveControlUrl("payeditor.ascx");
        }
        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(9002, 2);

            this.ok = this.FindControl("ok") as Button;
            this.cancel = this.FindControl("cancel") as Button;
            this.name = this.FindControl("name") as TextBox;
            this.type = this.FindControl("type") as TextBox;
            this.imageurl = this.FindControl("imageurl") as TextBox;
            this.callapi = this.FindControl("callapi") as TextBox;
            this.comment = this.FindControl("comment") as TextBox;

            this.nodename = this.Page.Request["n"];
            Payment p = null;
            if (string.IsNullOrEmpty(nodename))
            {
                p = new Payment();
            }
            else
            {
                p = PaymentConfig.GetConfig()[nodename];
                if (p == null)
                {
                    p = new Payment();
                    p.Name = nodename;
                }
            }
            this.name.Text = p.Name;
            this.type.Text = p.Type;
            this.imageurl.Text = p.ImageUrl;
            this.comment.Text = p.Comment;
            if (this.callapi != null)
            {
                this.callapi.Text = p.CallApi;
            }

            this.ok.Click += new EventHandler(this.ok_Click);
            this.cancel.Click += new EventHandler(this.cancel_Click);

            SiteMap.AddNode("支付接口管理", Urls.GetUrl("adminpay"));
            SiteMap.AddNode("接口设置");
        }

      
        private void cancel_Click(object sender, EventArgs e)
        {
            this.Page.Response.Redirect(Urls.GetUrl("adminpay"));
        }
        /// <summary>
        /// Reloads the configuration and resolves the entry again from nodename. Only a blank name
        /// gets a fresh id from CreateId; a name not found in the configuration yields a new entry
        /// without one. New entries are appended, then the whole configuration is saved before the
        /// redirect.
        /// </summary>
        private void ok_Click(object sender, EventArgs e)
        {
            PaymentConfig conf = PaymentConfig.GetConfig();
            bool isAdd = false;

            Payment pv = null;
            if (string.IsNullOrEmpty(nodename))
            {
                pv = new Payment();
                pv.ID = conf.CreateId();

                isAdd = true;
            }
            else
            {
                pv = conf[nodename];
                if (pv == null)
                {
                    pv = new Payment();
                    isAdd = true;
                }
            }
            pv.Type = this.type.Text;
            pv.ImageUrl = this.imageurl.Text;
            pv.Name = this.name.Text;
            pv.Comment = this.comment.Text;
            if (this.callapi != null)
            {
                pv.CallApi = this.callapi.Text;
            }

            if (isAdd)
            {
                conf.Items.Add(pv);
            }

            ConfigManager.SaveConfig(conf);

            this.Page.Response.Redirect(Urls.GetUrl("adminpay"));
        }

		#endregion 覆盖模板控件结束
	}
}
