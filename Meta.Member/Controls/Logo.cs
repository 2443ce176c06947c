/*
 * Image that falls back to member/logo.gif under the configured template path when no ImageUrl is
 * set by pre-render, so any URL assigned earlier in the page life cycle wins.
 */
using System;
using System.Web.UI.WebControls;

namespace Meta.Member.Controls
{
    /// <summary>
    /// 标识
    /// </summary>
    public class Logo : Image
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (string.IsNullOrEmpty(this.ImageUrl)) {
                this.ImageUrl = Generating.GeneratConfig.GetConfig().TemplatePath+ "member/logo.gif";
            }
        }
    }
}
