/*
 * Binds the current user's private messages to a MetaDataList, choosing the list from the
 * query-string value t and showing at most the first 100 items. A Literal whose ID is given by
 * ToatlControl, looked up among the parent's controls, receives the total count capped at 100.
 * OnInit stores a location label in the session under "___location".
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.UC.Controls
{
	public class MessageList : MetaDataList
	{
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.Page.Session["___location"] = "私信";
        }

        /// <summary>
        /// This holds the ID of a Literal in the parent's naming container. The default empty value
        /// turns the count display off.
        /// </summary>
        public string ToatlControl
        {
            get
            {
                object obj = this.ViewState["ToatlControl"];
                if(obj != null)
                {
                    return (string)obj;
                }
                return "";
            }
            set
            {
                this.ViewState["ToatlControl"] = value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            User user = MContext.Current.User;
            int type = MContext.Current.GetIntFromQueryString("t");
            ObjectSet objSet = null;

            // For t, the values 0 and 1 both call GetMessages and differ only in its second
            // argument, 2 lists sent messages, and any other value leaves objSet null.
            if (type == 0)
            {
                objSet = MessageAccess.GetMessages(user.UserId, 0, 1, 100);
            }
            else if (type == 1)
            {
                objSet = MessageAccess.GetMessages(user.UserId, -1, 1, 100);
            }
            else if (type == 2)
            {
                objSet = MessageAccess.GetSendMessages(user.UserId, 1, 100);
            }

            // With no matching t nothing is bound and the count Literal is left untouched.
            if (objSet == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(this.ToatlControl))
            {
                Literal litToatl = this.Parent.FindControl(this.ToatlControl) as Literal;
                if (litToatl != null)
                {
                    // The cap matches the page size of 100: a total of 250 shows "100" and a total
                    // of 37 shows "37".
                    litToatl.Text = objSet.TotalCount > 100 ? "100" : objSet.TotalCount.ToString();
                }
            }
            // The cast requires that objSet.List is a List<object>.
            this.DataSource = (List<object>)objSet.List;
            this.DataBind();
        }

	}
}
