/*
 * Admin page that sets a new password for the user given by the "uid" query value, or for the
 * current user when "uid" is absent. Afterwards it closes the popup it sits in by calling
 * hidePopWin on the parent window.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Data;
using Meta.Passport;

namespace Meta.Web.UI
{
  public class AdminPassword : System.Web.UI.Page
  {
    protected TextBox txtNew;
    protected TextBox txtNewr;
    protected Button ok;
    protected Literal info;
    User changeUser;

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      Validator.AdminCheck();
      Int32 uid = MContext.GetIntFromQueryString("uid", Users.CurrentUser.UserId);
      changeUser = Users.GetUser(uid);
      if (changeUser == null)
      {
        info.Text = ResourceLoader.GetString("data not exist");
        return;
      }
      info.Text = changeUser.UserName;
      // The click handler is attached only after the user was found, so changeUser is never null
      // inside btOk_Click.
      ok.Click += btOk_Click;
    }

    void btOk_Click(object sender, EventArgs e)
    {
      Users.ChangePassword(changeUser.UserName, txtNew.Text);
      Page.Response.Write("<script>window.parent.hidePopWin();</script>");
    }
  }
}
