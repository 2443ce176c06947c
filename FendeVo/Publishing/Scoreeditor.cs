/*
 * Edits one extended score entry in the Scoreset configuration. On each load, the query value "n"
 * chooses which score fills the form. A name with no stored entry shows a new Score carrying that
 * name. When "n" is given, the name and extend fields are locked. OK reloads the configuration and
 * finds or adds the score by the typed name. It then rejects an extend type that another score
 * already uses. Otherwise it copies the fields, converting numbers through Td, saves the whole set
 * and redirects to the adminscore page.
 */
using System;
using System.Web.UI.WebControls;
using FendeVo.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;
using Meta.Web.Mapping;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Configuration;

namespace FendeVo.Publishing
{
	public class Scoreeditor : BaseTemplateControl
	{
        private Button btOk;
        private Button btCancel;
        private DropDownList extend;
        private TextBox name;
        private TextBox unit;
        private TextBox rate;
        private TextBox initial;
        private TextBox post;
        private TextBox comment;
        private TextBox business;
		private TextBox down;
		private TextBox vote;
        private TextBox amount;
		private TextBox price;
        private TextBox count;        
		/// <summary>
		/// Assigned only in btOk_Click. It holds the configuration that is searched, checked and
		/// saved there.
		/// </summary>
		Scoreset sset;
        
		public Scoreeditor()
		{
			this.FileUrl = "skins/scoreeditor.ascx";
		}

        #region 方法
        protected override void AttachChildControls()
        {
            Validator.Check(PermissionAccess.FullAccess, ConsolePermissions.SystemConsole);

            btOk = this.FindControl("ok") as Button;
            btCancel = this.FindControl("cancel") as Button;
            extend = this.FindControl("extend") as DropDownList;
            name = this.FindControl("name") as TextBox;
            amount = this.FindControl("amount") as TextBox;
            unit = this.FindControl("unit") as TextBox;
            down = this.FindControl("down") as TextBox;
            rate = this.FindControl("rate") as TextBox;
            initial = this.FindControl("initial") as TextBox;
            post = this.FindControl("post") as TextBox;
            comment = this.FindControl("comment") as TextBox;
            business = this.FindControl("business") as TextBox;
            vote = this.FindControl("vote") as TextBox;
            price = this.FindControl("price") as TextBox;
            count = this.FindControl("count") as TextBox;

            btOk.Click += new EventHandler(btOk_Click);
            btCancel.Click += new EventHandler(btCancel_Click);

            // Without "n", the form shows a default Score, which is used for adding a new entry.
            string send_name = this.Page.Request["n"];

            Scoreset set = Scoreset.GetConfig;

            Score scoreModel = new Score();

            if (!String.IsNullOrEmpty(send_name))
            {
                // A null result means no score has this name yet, so a fresh Score with the
                // requested name is shown instead.
                scoreModel = set[send_name];
                if (scoreModel == null)
                {
                    scoreModel = new Score();
                    scoreModel.Name = send_name;
                }

                // Locking these fields keeps an existing entry's name and extend type from being
                // changed on this form.
                name.Enabled = false;
                extend.Enabled = false;
            }

            name.Text = scoreModel.Name;
            unit.Text = scoreModel.Unit;
            rate.Text = scoreModel.Rate.ToString();
            initial.Text = scoreModel.Initial.ToString();
            post.Text = scoreModel.Post.ToString();
            comment.Text = scoreModel.Comment.ToString();
            down.Text=scoreModel.Download.ToString();
            business.Text=scoreModel.Business.ToString();
            vote.Text=scoreModel.Vote.ToString();


            // The stored ExtendName is expected to match one of the extend list's values.
            extend.SelectedValue = scoreModel.ExtendName;
            amount.Text = scoreModel.Amount.ToString();
            price.Text = scoreModel.Price.ToString();
            count.Text = scoreModel.Count.ToString();

            SiteMap.AddNode("扩展积分");
        }

        /// <summary>
        /// Leaves without saving.
        /// </summary>
        void btCancel_Click(object sender, EventArgs e)
        {
            this.Page.Response.Redirect(Meta.Web.Configuration.Urls.GetUrl("adminscore"));
        }

        void btOk_Click(object sender, EventArgs e)
        {
            sset = Scoreset.GetConfig;

            // A missing name is appended to Items before the uniqueness check below runs.
            Score s = sset[name.Text];
            if (s == null)
            {
                s = new Score();
                s.Name = name.Text;
                sset.Items.Add(s);
            }

            // Names are compared case-insensitively, so the score being edited skips itself. For
            // example, if "Gold" uses extend value X and "silver" picks X, the dialog is shown and
            // nothing is saved.
            foreach (Score s1 in sset.Items)
            {
                if (s1.Name.ToLower() != s.Name.ToLower())
                {
                    if (s1.ExtendName == extend.SelectedValue)
                    {
                        Messages.ShowDialog("扩展积分类型" + extend.SelectedItem.Text + "已被使用,请重新选择!");
                        return;
                    }
                }
            }


            s.Unit = unit.Text;
            // Blank or malformed numeric text is stored as 0.
            s.Rate = Td(rate.Text);
            s.Download=Td(down.Text);
            s.Initial = Td(initial.Text);
            s.Post = Td(post.Text);
            s.Comment = Td(comment.Text);
            s.Business = Td(business.Text);
            s.Vote = Td(vote.Text);
            s.ExtendName = extend.SelectedValue;
            s.Amount = Td(amount.Text);
            s.Count = Td(count.Text);
            s.Price = Td(price.Text);
            
            // Saves the whole Scoreset, including any score appended above.
            sset.Save();

            this.Page.Response.Redirect(Meta.Web.Configuration.Urls.GetUrl("adminscore"));
        }

        /// <summary>
        /// Parses with decimal.Parse. Any exception, such as null, empty, bad format or overflow,
        /// returns 0. For example, "1.5" gives 1.5 and "abc" gives 0.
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
        #endregion
	}
}
