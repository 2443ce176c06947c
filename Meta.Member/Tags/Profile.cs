/*
 * Data view tag that supplies a Member profile for the user named by the u parameter of the
 * referring page's query string, or for the current user when none is given. The profile gains
 * username, nickname and email from the user account so templates can show them beside profile
 * fields. For anonymous or missing users it returns null and puts a not-found message in errMsg.
 */
using System.Web;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Data;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Passport;

namespace Meta.Member.Tags
{
    public class Profile : DynamicDataView
    {

        public Profile() { }
        public Profile(string expression)
            : base(expression)
        {
        }
        private string format;
        public Profile(string att, string par)
            : base(att, par)
        {
            format = par;
        }

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            string q= query.CurrentRequest.UrlReferrer.Query;
            
            int id = -1;
            if (q.Length > 0)
            {
                // The leading question mark is dropped before parsing; for example ?u=12&x=1
                // becomes u=12&x=1 and gives id 12.
                q = q.Substring(1);
                UrlParams up = new UrlParams(q);
                id = TypeParse.ToInt(up["u"]);
            }
            User user = null;
            // Only positive ids are looked up; 0 or less falls back to the current user.
            if (id > 0)
            {
                user = Users.GetUser(id);
            }
            else
            {
                user = Users.CurrentUser;
            }
            if (user != null && !user.IsAnonymousUser)
            {
                Member prof = ProfileAccess.GetMember(user.UserId);
                prof["username"] = user.UserName;
                prof["nickname"] = user.NickName;
                prof["email"] = user.Email;
                return prof;
            }
            else
            {
                errMsg = "用户不存在！";

            }
            
            return null;
        }
        
    }
}
