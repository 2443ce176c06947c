/*
 * Lets an admin view and overwrite one config file in the configured config folder, named by the
 * "file" query value with ".config" appended. AttachChildControls vets the name, fills the text
 * box on the first request and wires the OK button. btOk_Click then writes the text box back
 * through Save as UTF-8. IsRelativeName refuses rooted names, names containing a colon and any
 * ".." segment.
 */
using System;
using System.Text;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Configuration;
using Meta;
using Meta.Web;
using Meta.Web.Common;
using System.Web.UI.HtmlControls;
using System.IO;

namespace FendeVo.Publishing
{
    public class ConfigEditor : BaseTemplateControl 
    {
        TextBox txtEditor;
        string fileName;
        Button btOk ;
        public ConfigEditor()
        {
            FileUrl = "skins/ConfigEditor.ascx";
        }
        protected override void AttachChildControls()
        {
            txtEditor = this.FindControl("txtEditor") as TextBox  ;
            fileName = MContext.Current.QueryString["file"];
            // A name that fails IsRelativeName is set to null, so the page then acts as if no file
            // was given.
            if (!string.IsNullOrEmpty(fileName) && !IsRelativeName(fileName)) {
                fileName = null;
            }
            btOk = this.FindControl("ok") as Button;
            btOk.Click += new EventHandler(btOk_Click);

            if (string.IsNullOrEmpty(fileName)) {
                return;
            }
            // Loading only on the first request keeps the user's edits in the text box across
            // post-backs.
            if (!this.Page.IsPostBack)
            {
                txtEditor.Text = Web.Controls.IncludeControl.GetStringFromFile(AppSettings.ConfigPath + fileName + ".config" , "utf-8" );
            }
            
            SiteMap.AddNode(ResourceManager.GetString("title_" + PageHeader.CurrentPageTitle));
        }

        void btOk_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(fileName)) {
                return;
            }
              Save();
        }      
        public void Save()
        {
            if (!string.IsNullOrEmpty(fileName) && !IsRelativeName(fileName)) {
                return;
            }
            string fullpath = MContext.Current.MapPath(AppSettings.ConfigPath + fileName + ".config");
            // FileMode.Create truncates an existing file, so the text box content replaces the
            // whole file.
            FileStream fs = System.IO.File.Open(fullpath, FileMode.Create);
            //保存文本文件 				
            byte[] b = System.Text.Encoding.UTF8.GetBytes(txtEditor.Text);
            fs.Write(b, 0, b.Length);
            fs.Close();
 
        }

        private static bool IsRelativeName(string name)
        {
            // For example "C:\x" and "a:b" fail here, "sub/../x" fails in the loop, and "sub/site"
            // passes.
            if (Path.IsPathRooted(name) || name.IndexOf(':') >= 0) {
                return false;
            }
            foreach (string part in name.Split('/', '\\')) {
                if (part.Trim() == "..") {
                    return false;
                }
            }
            return true;
        }

    }
}
