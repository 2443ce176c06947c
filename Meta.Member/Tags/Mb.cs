/*
 * Shows one member's profile through a view that loads on the client. SetAttributes registers a
 * showuser function to run on page load. The function name is suffixed with the tag ID so that
 * several views can share a page. CreateObject returns the member with its username and nickname
 * added.
 */
using System;

using Meta.Generating;
using Meta.Generating.Tags;

using Meta.Passport;


namespace Meta.Member.Tags
{
    public class Mb : DynamicDataView
    {
        string format;

        public Mb() { }

        public Mb(string expression) : base(expression) { }

        public Mb(string att, string par)
            : base(att, par)
        {
            format = par;
        }

        protected override void SetAttributes()
        {
            format = Contexts.Replace(format, Template);

            PostData.Add("format", format);
     

            this.Template.Script.RegisterBodyOnLoad("showuser" + ID, "showuser" + ID + "()");
        }


        protected override Generating.Script CreateFunction()
        {
            return new Script("showuser" + ID, new string[0]);
        }

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            int UserID = TypeParse.ToInt(query.Get("u"));
            User user = null;
            // A u value above 0 picks that user; otherwise the current user is shown.
            if (UserID > 0)
            {
                user = Users.GetUser(UserID);
            }
            else
                user = Users.CurrentUser;

            // A null or anonymous user produces no data, only the error message.
            if (user != null && !user.IsAnonymousUser)
            {
                Member m = ProfileAccess.GetMember(user.UserId);
                m["username"] = user.UserName;
                m["nickname"] = user.NickName;
                return m;
            }
            else
                errMsg = "用户不存在！";

            return null;
        }
    }
}
