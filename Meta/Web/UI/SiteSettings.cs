/*
 * Edits the site configuration. OnInit chooses the template from the f query value, CreateObject
 * checks View permission and returns the current SiteConfig, and Update writes it to
 * general.config.
 */
using System;

using Meta.Contents;
using Meta.Controls;
using Meta.Passport;

/// <summary>
/// 站点参数
/// </summary>
namespace Meta.Web.UI
{
    public class SiteSettings : ObjectEditorControl
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            string file = this.Page.Request.QueryString["f"];
            // Falls back to siteinfo when f is missing or IsInControlFolder rejects it.
            if (string.IsNullOrEmpty(file) || !IsInControlFolder(file))
            {
                file = "siteinfo";
            }
            FileUrl = UIUtils.ResolveControlUrl(file + ".ascx");
        }

        /// <summary>
        /// Rejects colons and a leading /, \ or ~, then any path segment longer than one character
        /// that holds only dots and spaces. For example, "../x" and "a/ ../b" fail, while "." and
        /// empty segments pass.
        /// </summary>
        private static bool IsInControlFolder(string file)
        {
            if (file.IndexOf(':') >= 0 || file.StartsWith("/") || file.StartsWith("\\") || file.StartsWith("~"))
            {
                return false;
            }
            foreach (string part in file.Split('/', '\\'))
            {
                if (part.Trim().Trim('.').Length == 0 && part.Length > 1)
                {
                    return false;
                }
            }
            return true;
        }

        protected override object CreateObject()
        {
            Permissions.AccessCheck((int)Codes.GlobalSetting, (int)Accesstypes.View);
            Personals.Set(GetLang("Site", " config"), this.Page.Request.Path);
            
            SiteMap.AddNode(GetLang("Site", " config"));

            return SiteConfig.GetConfig();
        }

        protected override void Update(object data)
        {
            SiteConfig config = data as SiteConfig;

            ConfigManager.SaveConfig("general.config", config);
            DivDialog.ShowDialog("设置成功!", 100);
        }
    }
}
