/*
 * Supplies a member profile and its page template for content generation. Instance parses the
 * argument and keeps the member and the page number in fields. Template reads those fields, so
 * Instance must be called first.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Passport;
using System.Web.UI;

namespace Meta.Member
{
    public class GeneratMember : IGeneratContent
    {
        private Meta.Member.Member mb;
        private int i;
        #region IGeneratContent 成员

        public object Instance(string args)
        {
            // The argument is a user id, optionally followed by x and a page number. "12x1" gives
            // user 12, page 1; "12" gives page 0.
            string[] arr = args.Split('x');
            User user = Users.GetUser(TypeParse.ToInt(arr[0]));

            i = arr.Length > 1 ? TypeParse.ToInt(arr[1]) : 0;

            Meta.Member.Member Member = ProfileAccess.GetMember(user.UserId);
            mb = Member;
            return Member;
        }

        public string Template
        {
            get
            {

                if (mb == null)
                    return "";
                MCConfig cfg = MCConfig.GetConfig();
                UserType type = cfg.Get(mb.RegistUser.UserType);

                if (type.Pages.Count == 0)
                    return "";

                // A page number out of range falls back to the first page.
                if (i >= type.Pages.Count)
                    i = 0;

                return type.Pages[i].Template;
            }
        }

        #endregion
    }
}
