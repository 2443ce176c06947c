using System;
using System.Web.UI.WebControls;

using Meta.Web;
using Meta.Web.Security;
using Meta.Web.Controls;

namespace Meta.UC.Controls
{
    public class Theme : Meta.Web.Controls.BaseTemplateControl
    {
        private Button btOK;
        MContext context;
        private Meta.Web.Security.User changeUser;
        public Theme()
        {
            this.FileUrl = "skins/ucenter/Theme.ascx";
        }

        protected override void AttachChildControls()
        {
            Page.Session["___location"] = "主题设置";
            Permissions.CheckLogin();
            context = MContext.Current;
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

            DropDownList theme = FindControl("theme") as DropDownList;
            DropDownList language = FindControl("language") as DropDownList;

            Users.ChangeProperty(changeUser.UserName, "Theme", theme.SelectedValue);
            Users.ChangeProperty(changeUser.UserName, "Language", language.SelectedValue);
        }
    }
}
