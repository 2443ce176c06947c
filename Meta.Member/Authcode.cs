/*
 * Captcha input box whose check is delegated to AuthcodeHandler.IsMatch.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents.Tags;

namespace Meta.Member
{
    /// <summary>
    /// 验证码输入框: 输入框后显示验证码图片 (ac.ashx), IsMatch 核对输入与 Session 中的验证码
    /// </summary>
    public class Authcode : TextBox
    {
        public bool IsMatch()
        {
            return AuthcodeHandler.IsMatch(this.Text);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            // The onclick swaps any query string for a random one, so each click fetches a new
            // image instead of a cached one.
            writer.Write("<img src=\"" + ResolveUrl("~/ac.ashx") + "\" alt=\"\" onclick=\"this.src=this.src.split('?')[0]+'?'+Math.random()\" />");
        }
    }
}
