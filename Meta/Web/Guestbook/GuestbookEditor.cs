/*
 * Editor control that either loads an existing guestbook entry to edit or makes a new one.
 * CreateObject chooses the mode and Update saves the entry, then shows a message page whose script
 * sends the parent window elsewhere.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.UI;
using Meta.Web.Configuration;
using Meta;

namespace Meta.Web.Guestbook
{
	public class GuestbookEditor:Meta.Controls.ObjectEditorControl
	{
		/// <summary>
		/// Set in CreateObject and read in Update; it is not persisted, so Update relies on
		/// CreateObject having run in the same request.
		/// </summary>
		private bool editMode;

		protected override object CreateObject()
		{			
			editMode = false;
			Guestbook book = null;
			int id = MContext.Current.GetIntFromQueryString("id");
            // Any id of 0 or more means edit; -1 or below makes a new entry stamped with the
            // caller's IP address and user id.
            if (id > -1)
            {
                editMode = true;
                book = GuestbookAccess.GetGuestbook(id);
                if (book == null)
                {
                    Messages.RedirectErrorPage(new MetaException(ExceptionType.Data_NotFound));
                }
            }
            else
            {
                book = new Guestbook();
                book.IPAddress = MContext.Current.IPAddress;
                book.UserId = MContext.Current.User.UserId;
            }

            return book;
		}

		
		protected override void Update(object data)
		{
			// Create or update is picked from the mode found in CreateObject.
			GuestbookAccess.Access((Guestbook)DataSource,
				editMode ? ObjectAction.Update : ObjectAction.Create );
            string url = "~/u/myguests.aspx";
            // Signed-in users go back to their own guestbook list page and anonymous visitors to
            // the site root.
            if (!MContext.Current.IsAuthenticated)
            {
                url = "~/";
            }

            // The script sets the parent window's location, so after submitting, the whole
            // enclosing page navigates rather than just this control's frame.
            Messages.RedirectMessagePage("提交成功", "感谢您的参与,管理员审核后,回复并显示您提交的信息", 
                "javascript:window.parent.location.href=\"" + ResolveUrl(url) + "\";");
		}
	}

}
