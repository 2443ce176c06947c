/*
 * Shows and saves the site watermark settings kept in SiteConfig. AttachChildControls checks
 * permission, finds the skin controls and fills them from the SiteConfig instance. The OK handler
 * copies the form values back into that same instance and saves the general configuration.
 */
using System;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;

namespace FendeVo.Publishing
{
    public class WatermarkSetting : BaseTemplateControl
    {

        Button btOk;
        RadioButtonList wstu;
        RadioButtonList wpos;
        TextBox wimage;
        TextBox wtext;
        TextBox wfont;
        TextBox wsize;
        TextBox wtran;
        Watermarks set;
        SiteConfig sett;

        public WatermarkSetting()
        {
            this.FileUrl = "skins/Watermark.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check(PermissionAccess.Administer, ConsolePermissions.SystemConsole);

            btOk = this.FindControl("btOk") as Button;
            wstu = this.FindControl("wstu") as RadioButtonList;
            wpos = this.FindControl("wpos") as RadioButtonList;
            wimage = this.FindControl("wimage") as TextBox;
            wtext = this.FindControl("wtext") as TextBox;
            wfont = this.FindControl("wfont") as TextBox; 
            wsize = this.FindControl("wsize") as TextBox;
            wsize = this.FindControl("wsize") as TextBox;
            wtran = this.FindControl("wtran") as TextBox;
            sett = SiteConfig.Instance();
            btOk.Click += new EventHandler(btOk_Click);
                set = new Watermarks();

                wstu.SelectedValue = sett.WatermarkType.ToString();
                // WatermarkStatus is 1-based and the radio index is 0-based, so status 3 selects
                // index 2; btOk_Click adds 1 back.
                wpos.SelectedIndex = sett.WatermarkStatus - 1;
                wimage.Text = sett.WatermarkPic;
                wtext.Text = sett.WatermarkText;
                wfont.Text = sett.WatermarkFontName;
                wsize.Text = sett.WatermarkFontSize.ToString();
                wtran.Text = sett.WatermarkTransparency.ToString();

                SiteMap.AddNode(ResourceManager.GetString("title_" + PageHeader.CurrentPageTitle));
        }

        void btOk_Click(object sender, EventArgs e)
        {
            // The settings are written into the same object that filled the form.
            sett.WatermarkType = int.Parse(wstu.SelectedValue);
            sett.WatermarkStatus = wpos.SelectedIndex + 1;
            sett.WatermarkPic = wimage.Text;
            sett.WatermarkText = wtext.Text;
            sett.WatermarkFontName = wfont.Text;
            sett.WatermarkTransparency = Utils.ToInt(wtran.Text, 5);
            try
            {
                // A font size that does not parse falls back to 8; for example "12" gives 12 and
                // "" gives 8.
                sett.WatermarkFontSize = int.Parse(wsize.Text);                   
              
            }
            catch
            {
                sett.WatermarkFontSize = 8;
            }
            // Saving happens after every field is assigned, so the stored configuration receives
            // the whole form at once.
            Meta.Web.Configuration.ConfigManager.SaveGeneralConfig();            
        }
    }
}
