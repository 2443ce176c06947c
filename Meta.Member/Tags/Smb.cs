/*
 * Template tag for a member's space. GetProvider picks the member by the uid attribute, else takes
 * the template's current data when it is an Enterprise, and records that member's id in template
 * view state. Postbacks carry the id through the {userid} placeholder. CreateInstance reloads the
 * member from the request and, for get=totalview, records the visit in a browsing-history cookie.
 */
using System;
using System.Web;
using Meta.Generating.Tags;
using Meta.Passport;
using Meta.Data;
using Meta.Generating;

namespace Meta.Member.Tags
{
    /// <summary>
    /// 个人空间
    /// </summary>
    public class Smb : DataView
    {

        public Smb() : base("") { }
        public Smb(string expression) : base(expression) { }
        public Smb(string att, string par) : base(att, par) { }
        protected override Object GetProvider()
        {
            int uid = TypeParse.ToInt(this.Attributes["uid"]);
            Member member = null;
            if (uid > -1)
                member = ProfileAccess.GetMember(uid);
            if (member == null)
                member = this.Template.CurrentData as Enterprise;
            if (member != null)
            {
                this.Template.ViewState["uid"] = member.UserId.ToString();
            }
            return member;
        }
        protected override string PostBackUrl()
        {
            return base.PostBackUrl() + "?uid={userid}";
        }

        public const string BROWSING_HISTORY_KEY = "browsing_history_users";
        protected override object CreateInstance(HttpRequest request,out string result)
        {
            result = "";
            int userId = TypeParse.ToInt(request["uid"]);
            Member user = ProfileAccess.GetMember(userId);
            string cmd = request["get"].ToLower();
            result ="";
            if(cmd=="totalview")
            {
                 HttpCookie cookie = HttpContext.Current.Request.Cookies[BROWSING_HISTORY_KEY];

                if (cookie == null)
                {
                    // A first visit starts the cookie with just this user id, valid for 30 days.
                    cookie = new HttpCookie(BROWSING_HISTORY_KEY);
                    cookie.Expires = DateTime.Now.AddDays(30);
                    cookie.Value = user.UserId.ToString();
                }
                else
                {
                    string value = cookie.Value == null ? "" : cookie.Value;
                    string[] hids = value.Split(',');

                // An id already in the list leaves the order unchanged, and only the expiry is
                // renewed.
                if (!StringHelper.InArray(user.UserId.ToString(), hids, true))
                    {
                        // With 20 or more ids, the last one is dropped before prepending. Example:
                        // "5,3" visited by 7 becomes "7,5,3", and a full list of 20 stays at 20.
                        if (hids.Length > 19)
                        {
                            value = value.Substring(0, value.LastIndexOf(','));
                        }
                        value = user.UserId + "," + value;
                    }
                    cookie.Value = value;
                    cookie.Expires = DateTime.Now.AddDays(30);
                }
                HttpContext.Current.Response.AppendCookie(cookie);

            }
            // result is always empty; the member itself is the returned instance.
            return user;
        }
    }
}
