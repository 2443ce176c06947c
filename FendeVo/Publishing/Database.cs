/*
 * Gives a console page for backing up the site database to a typed path, or restoring it from one.
 * The path is mapped to a physical path before the data provider is called, and each action ends
 * by redirecting to a fixed success message page.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Publishing
{
    /// <summary>
    /// System databases manage module.
    /// </summary>
    public class Database : BaseTemplateControl
    {
        // Fields
        private Button backup;
        private Button restore;
        private TextBox path;

        // Methods
        public Database()
        {
            base.FileUrl = "skins/data.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check(PermissionAccess.Admin, ConsolePermissions.SystemConsole);
            backup = this.FindControl("backup") as Button;
            restore = this.FindControl("restore") as Button;
            path = this.FindControl("path") as TextBox;
            // The configured backup path is filled in only on the first load, so a path the user
            // edits survives the postback.
            if (!base.Page.IsPostBack)
            {
                path.Text = SiteConfig.GetConfig().DataBackupPath;
            }
            backup.Click += new EventHandler(backup_Click);
            restore.Click += new EventHandler(restore_Click);
            SiteMap.AddNode("数据库管理");
        }

        private void restore_Click(object sender, EventArgs e)
        {
            // The text box path is mapped through MContext before the data provider restores from
            // it.
            CMSDataProvider.Instance().Restore(MContext.Current.MapPath(path.Text));
            Messages.RedirectMessagePage("恢复成功", "数据库恢复成功!");
        }

        private void backup_Click(object sender, EventArgs e)
        {
            CMSDataProvider.Instance().Backup(MContext.Current.MapPath(path.Text));
            Messages.RedirectMessagePage("备份成功", "数据库备份成功!");
        }
    }
}
