/*
 * Lets a signed-in user pick a theme and a language. After Permissions.CheckLogin, the drop-downs
 * are preset from the user's saved values on the first load only, so a postback keeps the newly
 * chosen values. The OK handler saves both values as user properties.
 */
using System;
using System.Web.UI.WebControls;

using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Controls;
using Meta.Controls;

namespace Meta.UC.Controls
{
    public class Theme : Meta.Controls.BaseTemplateControl
    {
        private Button btOK;
        Meta.Web.CurrentContext context;
        private Meta.Passport.User changeUser;
        public Theme()
        {
            this.FileUrl = "skins/ucenter/Theme.ascx";
        }

        protected override void AttachChildControls()
        {
            Page.Session["___location"] = "主题设置";
            Permissions.CheckLogin();
            context = MContext.Current;
            // Kept in a field so the click handler saves to the same user object.
            changeUser = context.User;
            DropDownList theme = FindControl("theme") as DropDownList;
            DropDownList language = FindControl("language") as DropDownList;
            if (!Page.IsPostBack)
            {
                theme.SelectedValue = changeUser.Theme;
                language.SelectedValue = changeUser.Language;
            }

            btOK = (Button)FindControl("ok");
            btOK.Click += new EventHandler(btOK_Click);
        }

        void btOK_Click(object sender, EventArgs e)
        {

            // The drop-downs are looked up again here because only the button is kept in a field.
            DropDownList theme = FindControl("theme") as DropDownList;
            DropDownList language = FindControl("language") as DropDownList;

            Users.ChangeProperty(changeUser, "Theme", theme.SelectedValue);
            Users.ChangeProperty(changeUser, "Language", language.SelectedValue);
        }
    }
}
