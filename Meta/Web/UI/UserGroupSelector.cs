/*
 * Popup page where an admin picks a user group; OK returns the choice to the parent window.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Meta.Controls;
using System.Web.UI;
using Meta.Platform;

namespace Meta.Web.UI
{
  /// <summary>
  /// 选择用户组
  /// </summary>
  public class UserGroupSelector : FormPage
  {
    protected UserGroupDropDownList groups;
    protected Button ok;

    protected override void OnLoad(EventArgs e)
    {
      // The admin check runs before base loading.
      Validator.AdminCheck();
      base.OnLoad(e);
      groups = this.FindControl("groups") as UserGroupDropDownList;
      ok.Click += ok_Click;
    }

    void ok_Click(object sender, EventArgs e)
    {
      // Calls the parent's popback with the query value "c" and the chosen group, both escaped as
      // JavaScript strings.
      this.Page.Response.Write("<script>window.parent.popback('"+HttpUtility.JavaScriptStringEncode(MContext.GetQueryString("c"))+"','"+HttpUtility.JavaScriptStringEncode(groups.SelectedValue)+"');</script>");
    }
  }
}
