/*
 * Editor for a member profile. The constructor decides whose profile is edited: the current user,
 * or for an administrator the user named by the uid query value. It also picks the entity and its
 * .ascx editor from the member configuration by user type. CreateObject loads the member or a
 * blank one and sets the return URL. Update applies review state and timestamp, then saves with
 * Update or Append.
 */
using System;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Passport;
using Meta.Web.UI;
using Meta.Data;

namespace Meta.Member.Controls
{
    /// <summary>
    /// 会员资料编辑器
    /// </summary>
    public class ProfileEditor : ObjectEditorControl
    {
        #region Method

        public ProfileEditor()
        {
            // Non-admins always edit their own profile; uid is honored only when Admin.Validate
            // passes and the value is positive.
            int uid = Users.CurrentUser.UserId;
            user = Users.CurrentUser;
            admin = Admin.Validate();
            if (admin)
            {
                int aid = MContext.GetIntFromQueryString("uid");

                if (aid > 0)
                {
                    uid = aid;
                    user = Meta.Passport.Users.GetUser(uid);
                }
            }
           
            // The user type picks both the entity used for new members and the editor file:
            // Control "basic" loads ~/member/controls/basic.ascx.
            e = MCConfig.GetConfig().GetEntity(user.UserType) as Meta.Data.Entity;

            FileUrl = this.ResolveUrl("~/member/controls/" + e.Control + ".ascx");
        }

        protected override object CreateObject()
        {
            // The referrer is stored on first load only, so it survives postbacks as the fallback
            // return URL.
            if (!Page.IsPostBack && Page.Request.UrlReferrer != null)
            {
                this.ViewState["returl"] = Page.Request.UrlReferrer.AbsoluteUri; 
            }

            editMode = true;

            Member member = null;

            int uid = user.UserId;

            member = ProfileAccess.GetMember(uid);

            // With no stored profile, a new member is created, and editMode false makes Update
            // append it.
            if (member == null)
            {
                editMode = false;

                member = e.CreateInstance() as Meta.Member.Member;

                member.UserId = uid;
            }

            // The ret query uses ^ in place of &. A value that fails IsLocalUrl after that
            // substitution is dropped, and the referrer saved in ViewState is used instead.
            RedirectUrl = MContext.GetQueryString("ret");

            if (!string.IsNullOrEmpty(RedirectUrl) && !IsLocalUrl(RedirectUrl.Replace("^", "&")))
                RedirectUrl = null;

            if (string.IsNullOrEmpty(RedirectUrl))
            {
                object ru = this.ViewState["returl"];
                
                if (ru != null)
                    RedirectUrl = ru.ToString();
            }
            else
                RedirectUrl = RedirectUrl.Replace("^", "&");

            Literal approvestate = this.FindControl("approvestate") as Literal;

            if (approvestate != null)
            {
                approvestate.Text = ResourceLoader.GetString("approvestate." + member.State);
            }

            Meta.Web.UI.SiteMap.AddNode("会员中心");

            return member;
        }

        protected override void Update(object data)
        {
            Member member = data as Member;

            UserType ug = MCConfig.GetConfig().Get(user.UserType);

            // Non-admin edits to a user type with Review set go back to the waiting state; admin
            // edits keep the current state.
            if (!admin && ug.Review)
                member.State = ApproveState.Wait;

            member.LastDate = DateTime.Now;

            ProfileAccess.Access(member, editMode ? ActionType.Update : ActionType.Append);

            PageHelper.ShowDialog("设置成功！", this.Page);
        }

        private bool IsLocalUrl(string url)
        {
            Uri u;
            // Absolute URLs pass only with http or https and the request's host, compared
            // case-insensitively. Other input is trimmed, then rejected if it starts with //, /\
            // or \, or contains a tab, CR or LF.
            if (!url.StartsWith("/") && Uri.TryCreate(url, UriKind.Absolute, out u))
                return (u.Scheme == Uri.UriSchemeHttp || u.Scheme == Uri.UriSchemeHttps)
                    && string.Equals(u.Host, Page.Request.Url.Host, StringComparison.OrdinalIgnoreCase);
            url = url.Trim();
            return !url.StartsWith("//") && !url.StartsWith("/\\") && !url.StartsWith("\\")
                && url.IndexOfAny(new char[] { '\t', '\r', '\n' }) < 0;
        }


        Meta.Data.Entity e;
        Meta.Passport.User user;
        bool admin;
        bool editMode;

        #endregion
    }
}
