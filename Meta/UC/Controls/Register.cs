/*
 * Registration form control that loads its markup from a skin file, binds the named child controls
 * and does all checks and account creation inside one custom validator's server validation
 * handler. Admin, kept in view state, switches between self-registration and an administrator
 * creating an account. In admin mode the allowregister block and the captcha are skipped, the
 * group comes from a drop-down, and the administrator is sent to the user list instead of being
 * signed in as the new user. A successful creation then adds a profile, the group's roles, the
 * approval state and passport registrations, in that order.
 */
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Common;
using System.Web;

namespace Meta.UC.Controls
{
    public class Register : BaseTemplateControl
    {
        TextBox txtID;
        TextBox txtPass;
        TextBox txtVPass;
        TextBox txtEmail;
        TextBox txtPassa;
        TextBox txtVali;
        TextBox txtNick;
        TextBox question;
        TextBox answer;
        EnumerationDropDownList list;
        ValidateCode validateCode;
        Button btReg;

        EnumerationDropDownList groups;
        CustomValidator regValidator;

        /// <summary>
        /// Settings key whose value is turned into the enumeration item id used as the group for
        /// self-registered users.
        /// </summary>
        public readonly string defaultUserGroupKey = "DefaultRegisteUserGroup";
        public Register()
        {
            FileUrl = "skins/ucenter/register.ascx";
        }
        public bool Admin
        
        {
            // Stored in view state so it survives postbacks; an unset entry reads as false.
            get {
                object o=ViewState["admin"];
                return o!=null&&(bool)o;
            }
            set { ViewState["admin"]=value; }
        }
        /// <summary>
        /// Binds the skin's controls by id. usernameExpression, passwordExpression, list, question
        /// and regValidator are used without a null check, so the skin must contain controls with
        /// those ids.
        /// </summary>
        protected override void AttachChildControls()
        {
            // When registration is closed in settings, a visitor who is not an admin is sent to
            // the site root before any control is bound.
            if (!GeneralConfig.GetBoolFromSettings("allowregister") && !Admin)
            {
                MContext.Current.Redirect("/");
            }
            txtID = FindControl("txtID") as TextBox;
            txtPass = FindControl("txtPass") as TextBox;
            txtVPass = FindControl("txtVPass") as TextBox;
            txtEmail = FindControl("txtEmail") as TextBox;
            txtPassa = FindControl("txtPassa") as TextBox;
            txtVali = FindControl("txtVali") as TextBox;
            txtNick = FindControl("txtNick") as TextBox;
            regValidator = FindControl("regValidator") as CustomValidator;
            validateCode = FindControl("validateCode") as ValidateCode;
            btReg = FindControl("btReg") as Button;

            RegularExpressionValidator usernameExpression = FindControl("UsernameExpression") as RegularExpressionValidator;
            RegularExpressionValidator passwordExpression = FindControl("PasswordExpression") as RegularExpressionValidator;
            // A configured pattern replaces the skin's pattern only when it is set; an empty
            // setting keeps whatever the skin declares.
            string userpattern = GeneralConfig.GetValue("UsernameExpression");
            string passwordpattern = GeneralConfig.GetValue("PasswordExpression");
            if (!string.IsNullOrEmpty(userpattern)) {
                usernameExpression.ValidationExpression = userpattern;
            }
            if (!string.IsNullOrEmpty(passwordpattern)) {
                passwordExpression.ValidationExpression = passwordpattern;
            }

            answer = FindControl("answer") as TextBox;
            question = FindControl("question") as TextBox;
            list = FindControl("list") as  EnumerationDropDownList;
            groups = FindControl("groups") as EnumerationDropDownList;
            // Client script copies the chosen preset question's text into the question box, or
            // clears the box when the option value is -1, so the server reads the question from
            // question.Text.
            list.Attributes.Add("onchange", "if ( value=='-1') document.getElementById('" + question.ClientID +
                "').value=''; else document.getElementById('" + question.ClientID +
                "').value=this.options[this.selectedIndex].text;");

            // All registration work runs in this handler, so it happens when the page validates on
            // postback.
            regValidator.ServerValidate += new ServerValidateEventHandler(regValidator_ServerValidate);
            Meta.Web.Common.SiteMap.AddNode(MContext.GetString("title_create"));
        }

        /// <summary>
        /// Checks run in this order: captcha (not for admins), user name length, password length.
        /// The first failure sets IsValid false and its message and stops. After that the account
        /// is created, and IsValid follows the creation status.
        /// </summary>
        void regValidator_ServerValidate(object source, ServerValidateEventArgs args)
        {
            if (!Admin)
            {
                // The assignment sets IsValid from the captcha match and tests it in the same
                // step.
                if (!(args.IsValid = validateCode.IsMatch()))
                {
                    regValidator.ErrorMessage = MContext.GetString("reg_valicodeinvalid");
                    return;
                }
            }
            UserCreateStatus status;
            string uid = txtID.Text;
            // The user name must be 3 to 20 characters: "ab" fails and "abc" passes.
            if (uid.Length < 3 || uid.Length > 20)
            {
                args.IsValid = false;
                regValidator.ErrorMessage = MContext.GetString("reg_usernameinvalid");
                return;
            }
            // The uid variable is reused here to hold the password.
            uid = txtPass.Text;
            if (uid.Length < Users.MinRequiredPasswordLength)
            {
                args.IsValid = false;
                // The minimum length is passed as the format argument of the localized message.
                regValidator.ErrorMessage = string.Format( MContext.GetString("reg_passwordinvalid"),Users.MinRequiredPasswordLength);
                return;
            }
            int group = -1;
            // Admins take the group from the groups drop-down when the skin has one; otherwise the
            // default-group setting decides.
            if (Admin && groups != null)
            {
                group = groups.SelectedId;
            }
            else
            {
                string groupVal = GeneralConfig.GetValue(defaultUserGroupKey);
                group = Enumerations.GetEnumItemId(groupVal);
            }
            // Creation uses the raw text box values, not the uid variable, and status carries the
            // outcome that the branches below test.
            User user = Users.CreateUser(txtID.Text, txtNick.Text, txtPass.Text, txtEmail.Text, question.Text, answer.Text, group,out status);
            Meta.Web.CurrentContext mContext = MContext.Current;
            if (args.IsValid = status == UserCreateStatus.Success)
            {
                // An empty profile for the new user id is created first, then the roles mapped to
                // the chosen group are given to the user.
                Profile profile = new Profile();
                profile.UserId = user.UserId;
                ProfileAccess.AccessOperate(profile, ObjectAction.Create);
                int[] rolesId = RolesInUserGroup.RolesForUserGroup(group);
                Roles.AddUserToRoles(user.UserId, rolesId);
                //write cookies
                if (!Admin)
                {
                    // The new user gets a non-persistent auth cookie and is placed on the current
                    // context, so the rest of this request treats them as logged in.
                    System.Web.Security.FormsAuthentication.SetAuthCookie(user.UserName, false);
                    mContext.UserName = user.UserName;
                    mContext.User = user;
                    //change state;
                    bool regApprove = GeneralConfig.GetBoolFromSettings("RegisterApprove");
                    // With RegisterApprove off, the state is set to 1 at once; with it on, the
                    // state is left as creation set it.
                    if (!regApprove)
                    {
                        Users.ChangeProperty(user.UserName, "state", 1);
                    }
                    //passport
                    string message="";
                    PassportConfiguration config = PassportConfiguration.GetConfig;
                    // Each enabled passport receives the user name and the plain password. message
                    // is passed by ref to all of them and is appended to the success page text.
                    if (config.Enable)
                    {
                        List<Passport> passport = config.Items;
                        foreach (Passport p in passport)
                        {
                            if (p.Enable)
                            {
                                IPassport assembly = p.GetAssembly;
                                if (assembly != null)
                                {
                                    assembly.Set(PassportKey.Regiest, txtID.Text, txtPass.Text, 0, ref message);
                                }
                            }
                        }
                    }
                    string r = mContext.QueryString["ret"];
                    // The redirect target is the profile editor URL; the space URL is used only
                    // when that resolves to empty.
                    r = ResolveUrl(Urls.GetUrl("profileeditor"));
                    Meta.Web.Messages.RedirectMessagePage("提示信息", "注册成功。请填继续填写详细信息！<br/>" + message, r);
                    if (string.IsNullOrEmpty(r))
                    {
                        r = ResolveUrl(Urls.GetUrl("space"));
                    }
                    Context.Response.Write("<script type ='text/javascript'>  window.location.href ='" + r + "'</script>");
                }
                else
                {
                    // Accounts made by an admin get state 1 at once, whatever RegisterApprove
                    // says.
                    Users.ChangeProperty(user.UserName, "state", 1);
                    Meta.Web.Messages.ShowDialog("注册成功！");
                    Context.Response.Redirect(ResolveUrl(Urls.GetUrl("manageusers")));
                }
                return;
            }
            else if (status == UserCreateStatus.DuplicateUserName)
            {
                regValidator.ErrorMessage = MContext.GetString("reg_duplicateusername");
                return;
            }
            else if (status == UserCreateStatus.DuplicateNickName)
            {
                regValidator.ErrorMessage = MContext.GetString("reg_duplicatenickname");
                return;
            }
            // Reached for any status other than Success and the two duplicate cases handled above.
            regValidator.ErrorMessage = MContext.GetString("reg_regdefeat");


        }
    }
}
