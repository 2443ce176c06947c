/*
 * Admin page for one guestbook entry, chosen by the id query value. It checks read permission,
 * loads the entry, writes its fields into the template's labels and puts the stored reply into a
 * text box. Either reply button stores the edited reply through GuestbookAccess.Access and
 * redirects to the manage list. Either cancel button only redirects there.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.UI;

namespace Meta.Web.Guestbook
{
	public class GuestbookAdmin:Meta.Controls.BaseTemplateControl
	{
		public GuestbookAdmin()
		{
			FileUrl = "skins/modules/GuestbookAdmin.ascx";
		}
		
		/// <summary>
		/// Loaded in AttachChildControls and read by the reply handler, so that handler relies on
		/// AttachChildControls having run earlier in the same request.
		/// </summary>
		private Guestbook book;
		
		protected override void AttachChildControls()
		{

            // The page needs read permission; saving a reply checks add permission on its own.
            Permissions.AccessCheck(Guestbook.PermissionID, PermissionAccess.Read);
			
			Label name = this.FindControl("name") as Label;
			Label username = this.FindControl("username") as Label;
			Label date = this.FindControl("date") as Label;
			Label sex = this.FindControl("sex") as Label;
			Label contact = this.FindControl("Contact") as Label;
			Label email = this.FindControl("Email") as Label;
			Label ipaddr = this.FindControl("ipaddress") as Label;
			Label gtype = this.FindControl("GuestbookType") as Label;
			Label display = this.FindControl("Display") as Label;
			Label subject = this.FindControl("Subject") as Label;
			Literal content = this.FindControl("Content") as Literal;
			txtReply = this.FindControl("Reply") as TextBox;
			Button btclose = this.FindControl("cancel") as Button;
            Button btclose2 = this.FindControl("cancel2") as Button;
            Button btReply2 = this.FindControl("Reply2") as Button;
            Button btReply1 = this.FindControl("Reply1") as Button;
            
			      
			int id = MContext.Current.GetIntFromQueryString("id");			
			book = GuestbookAccess.GetGuestbook(id);
            if (book == null)
            {
                Messages.RedirectErrorPage(new MetaException(ExceptionType.Data_NotFound));
            }

            // An entry whose user cannot be found is shown as written by the anonymous user.
            User user = Users.GetUser(book.UserId);
            if (user == null) user = Users.GetAnonymousUser();


                username.Text = HttpUtility.HtmlEncode(user.NickName);
                date.Text = book.CreateDate.ToString();
                name.Text = HttpUtility.HtmlEncode(book.Name);
                // Sex is a bool: true shows the cpt_man resource string and false shows cpt_woman.
                sex.Text = book.Sex ? MContext.GetString("cpt_man") : MContext.GetString("cpt_woman");			
                contact.Text = HttpUtility.HtmlEncode(book.Contact);
                email.Text = HttpUtility.HtmlEncode(book.Email);
                ipaddr.Text = HttpUtility.HtmlEncode(book.IPAddress);
                EnumItem em = Enumerations.GetEnumItem(book.GuestbookType);
                // A type with no enumeration item shows as empty text.
                gtype.Text = em == null ? "" : em.Text;
                display.Text = book.Display ? MContext.GetString("true") : MContext.GetString("false");
                subject.Text = HttpUtility.HtmlEncode(book.Subject);
                // The content goes into a Literal, so it is encoded here and any markup in it
                // shows as text.
                content.Text = HttpUtility.HtmlEncode(book.Content);
                txtReply.Text = book.Reply;
			
			// Both pairs of buttons share one handler each, so top and bottom copies in the
			// template behave the same.
			btclose.Click += new EventHandler(btCancel_Click);
            btclose2.Click += new EventHandler(btCancel_Click);
			btReply1.Click +=new EventHandler(btReply1_Click);
            btReply2.Click += new EventHandler(btReply1_Click);

            Meta.Web.Common.SiteMap.AddNode(ResourceManager.GetString("title_manageguestbook"), Meta.Urls.GetUrl("manageguestbook"));
			Meta.Web.Common.SiteMap.AddNode(ResourceManager.GetString("title_guestbookadmin"));
		}

		
		private void btReply1_Click(object sender,EventArgs e)
		{
			// The reply is copied into the loaded entry before the update, so the full entry is
			// written back with only this field changed.
			book.Reply = txtReply.Text;
            Permissions.AccessCheck(Guestbook.PermissionID, PermissionAccess.Add);
            // Access also clears the cached lists, so the manage list shown after the redirect
            // includes the new reply.
            GuestbookAccess.Access(book, ObjectAction.Update);
            Context.Response.Redirect(Meta.Urls.GetUrl("manageGuestbook"));
		}

		
		
		private void btCancel_Click(object sender,EventArgs e)
		{
            Context.Response.Redirect(Meta.Urls.GetUrl("manageGuestbook"));
		}

		private TextBox txtReply ;
	}
}
