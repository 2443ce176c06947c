/*
 * Edits a member profile through ObjectEditorControl. CreateObject chooses which profile to load,
 * records a session location label and sets up the avatar preview; Update saves through
 * ProfileAccess. A user edits their own profile unless Validator.Validate() allows opening another
 * user's profile by userid.
 */
using System.Web;

using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.UC.Controls
{
    public class ProfileEditor : ObjectEditorControl
    {
        public ProfileEditor()
        {
            this.FileUrl = "skins/ucenter/profileeditor.ascx";
        }

        protected override object CreateObject()
        {
            this.Page.Session["___location"] = "个人设置";

            Meta.Web.CurrentContext context = MContext.Current;
            int userid = context.GetIntFromQueryString("userid");
            // A userid of -1, or another user's id when Validator.Validate() fails, falls back to
            // the current user. For example, ?userid=42 from user 7 without that right loads
            // profile 7.
            if (userid == -1 || (userid != MContext.Current.User.UserId && !Validator.Validate()))
                userid = MContext.Current.User.UserId;

            Profile profile = ProfileAccess.GetProfile(userid);
            if (profile == null)
                Messages.RedirectErrorPage(new MetaException(ExceptionType.Data_NotFound).Message);

            ModalDialog view = FindControl("btView") as ModalDialog;
            MetaFileUpload upload = FindControl("avatarFile") as MetaFileUpload;
            // The preview is wired only when both controls exist in the skin. If there is no
            // avatar file, the preview button is hidden.
            if (view != null && upload != null)
            {
                if (!string.IsNullOrEmpty(profile.AvatarFile))
                {
                    // The image path is the upload folder plus the file name. It is wrapped first
                    // in the image preview page and then in the modal page's src parameter.
                    view.FormURL = "~/utility/modalpage.aspx?src=" + this.ResolveUrl("~/utility/imagepreview.aspx?src=" + this.ResolveUrl(upload.FilePath + profile.AvatarFile));
                }
                else
                {
                    view.Visible = false;
                }
            }
            return profile;
        }


        protected override void Update(object data)
        {
            ProfileAccess.AccessOperate((Profile)DataSource, ObjectAction.Update);
        }
    }
}
