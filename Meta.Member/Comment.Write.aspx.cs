/*
 * Lets the current user write a reply to one of two things: a board message chosen by query "id",
 * or a comment on a shop chosen by query "cid". OnLoad picks the mode, loads the target into a
 * field and checks that the user may reply. It then wires the OK button to the matching click
 * handler. If the check fails, it disables the button and returns before any handler is wired.
 * Each handler saves the reply and writes a script that calls the parent window's
 * hidePopWin(false).
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Meta;
using Meta.Contents;
using Meta.Controls;
using Meta.Data;
using Meta.Passport;

namespace Meta.Member
{
	public class BoardReply : FormPage
	{
		private Board b;
		private Comment c;
		private Shop shop;
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// An id above zero selects the board-reply path; zero or less falls through to the
			// comment path.
			int rid = MContext.GetIntFromQueryString("id");
			if (rid > 0)
			{
				b = BoardAccess.GetBoard(rid);
				if (b == null || b.OwnerId != Users.CurrentUser.UserId)
				{
					btOk.Enabled = false;
					return;
				}

				litBody.Text = HttpUtility.HtmlEncode(b.Body);
				btOk.Click += new EventHandler(btOk_Click);
				// The box is filled only on the first request, so the text the user posts is not
				// overwritten before btOk_Click reads it.
				if (!Page.IsPostBack) txtBody.Text = b.Reply;
			}
			else
			{
				var cid = MContext.GetIntFromQueryString("cid");
				this.c = Comments.GetComment(cid);
				if (c != null)
				{
					
					this.shop = Accessor.GetContent("shop",this.c.ContentId) as Shop;
					// The check passes if the current user owns the shop or holds an Authorize
					// entry for this shop's Id.
					if (this.shop == null || ((this.shop.UserId != Users.CurrentUser.UserId)&&!Authorize.Validate("shop",shop.Id))){
						btOk.Enabled = false;
						return;
					}
					litBody.Text = c.Body;
					btOk.Click += new EventHandler(btOk2_Click);
				}
			}
		}

		void btOk2_Click(object sender, EventArgs e)
		{
			Comment comt = new Comment();
			// The new comment points to the replied comment through ParentId, but its subject and
			// content link are taken from the shop.
			comt.ParentId = this.c.Id;
			comt.Subject = this.shop.Subject;
			comt.ContentId = this.shop.ContentId;
			comt.ContentType = this.shop.ContentType; 
			comt.Content = this.txtBody.Text;
			comt.Dateline = DateTime.Now;
			comt.UserId = Users.CurrentUser.UserId;
			comt.UserName = Users.CurrentUser.UserName;
			comt.UserIP = MContext.GetUserIP();
			Comments.Access(comt, ActionType.Add);
			Response.Write("<script>iframe:parent.hidePopWin(false);</script>");
		}

		void btOk_Click(object sender, EventArgs e)
		{
			b.Reply = txtBody.Text;
			BoardAccess.Access(b, ActionType.Check);
			Response.Write("<script>iframe:parent.hidePopWin(false);</script>");
		}

		protected System.Web.UI.WebControls.Literal litBody;

		protected System.Web.UI.WebControls.TextBox txtBody;

		protected System.Web.UI.WebControls.Button btOk;
	}
}
