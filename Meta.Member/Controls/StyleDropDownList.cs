/*
 * Offers one item per folder under the application's styles directory and preselects the
 * configured theme, on the first load only.
 */
using System;
using System.Web.UI.WebControls;
using System.IO;

namespace Meta.Member.Controls
{
    /// <summary>
    /// 会员中心样式
    /// </summary>
    public class StyleDropDownList:DropDownList
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!this.Page.IsPostBack)
            {
                DirectoryInfo dip = new DirectoryInfo(MContext.MapPath(App.Path+"styles"));
                foreach (DirectoryInfo d in dip.GetDirectories())
                {
                    this.Items.Add(new ListItem(d.Name));
                }
                // The configured theme should be one of these folder names, because setting
                // SelectedValue to a value missing from a filled list throws.
                this.SelectedValue = AppConfig.GetConfig().Theme;
                
            }
        }
    }
}
