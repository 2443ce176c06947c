/*
 * Supplies a search text box's suggestion list: GetDataSource looks up users matching the typed
 * text and returns a table mapping user id to user name.
 */
using System.Collections;
using System.Collections.Generic;
using Meta.Passport;
using Meta.Data;

namespace Meta.Web.UI
{
    public class UserSearchTextBox : Meta.Controls.BaseTextListBox
    {
        protected override Hashtable GetDataSource(string arg)
        {
            Hashtable ht = new Hashtable();
            // A null result yields an empty table, so the returned table is never null.
            ObjectSet os = Users.GetUsers(-1, 1, arg, 1000,1);
            if (os != null)
            { 
                foreach (User user in os.List)
                {
                    ht.Add(user.UserId, user.UserName);
                }
            }
            return ht;
        }

        /// <summary>
        /// Defaults to -1 when nothing has been stored in view state.
        /// </summary>
        public int GroupId
        {
            get
            {
                object o = ViewState["GroupId"];
                if (o != null)
                {
                    return (int)o;
                }
                return -1;
            }
            set
            {
                ViewState["GroupId"] = value;
            }
        }
    }
}
