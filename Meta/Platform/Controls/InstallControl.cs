/*
 * Web control for installing applications from the remote catalogue or from an uploaded zip.
 * AttachChildControls renders the catalogue for the category in the c query value and marks codes
 * already in the local AppSoft table as installed. A client script drives installation by polling
 * the server through ASP.NET callbacks, sending a step digit plus an optional app code.
 * RaiseCallbackEvent runs download, file copy and update through PatchInstaller, with download and
 * update on background threads that report into a static progress string. After Update succeeds,
 * the code is recorded with AppSoft.Install.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Xml.Serialization;
using Meta;
using Meta.Data;
using Meta.Controls;
using Meta.Platform.ComponentModel; 
namespace Meta.Platform.Controls
{
    public class InstallControl : BaseTemplateControl, ICallbackEventHandler
    {
        private Panel applist;
        private FileUpload upload;
        private TextBox txtPath;
        private HiddenField txtfile;
        private Button install;
        private HyperLink aTitle;
        /// <summary>
        /// Local AppSoft rows, loaded on first use by InApps and reused for the rest of this
        /// instance.
        /// </summary>
        private List<object> apps;
        private PatchInstaller up;
        
        /// <summary>
        /// Set during a callback when the client sends an app code; it stays null after the install
        /// button postback.
        /// </summary>
        private Patch patch;

        public InstallControl()
        {
            string path = Locations.Fomat(MetaConfig.GetSection("appsettings").Get("controlpath"));
            if (!path.EndsWith("/")) path += "/";
            // The template is app.ascx inside the configured control folder; a missing trailing
            // slash is added first.
            this.FileUrl = path + "app.ascx";
        }

        private Patch GetPatch
        {
            get
            {
                // With no catalogue entry, a Patch carrying only the code from the hidden field is
                // used; this is how a manually supplied zip gets installed.
                if (patch != null) return patch;
                Patch soft = new Patch();
                soft.Code = txtfile.Value;
                return soft;
            }
        }


        protected override void AttachChildControls()
        {
             this.aTitle = this.FindControl("aTitle") as HyperLink;
            this.applist = this.FindControl("applist") as Panel;
            this.upload = this.FindControl("upload") as FileUpload;
            this.txtPath = this.FindControl("txtPath") as TextBox;
            this.txtfile = this.FindControl("txtfile") as HiddenField;
            this.install = this.FindControl("install") as Button;
            install.Click += new EventHandler(install_Click);          
            int clsId = MContext.GetIntFromQueryString("c");
            AppClass cls=AppServer.GetAppClass(clsId);
            // An unknown category, or a failed category fetch, leaves the list empty.
            if (cls != null)
            {
                aTitle.Text = cls.Name;
                List<Patch> apps = AppServer.GetApps();
               
                Literal ltl = new Literal();
                ltl.Text += " <table cellpadding='0' cellspacing='0'  class='grid'>";
                foreach (Patch app in apps)
                {
                    // Apps are matched to the category by name, not by id.
                    if (app.AppClass == cls.Name)
                    {
                        ltl.Text += "<tr><td style='width:50px'><img src='t.ashx?src="+app.ImageUrl+"&w=48&h=48&s=3'/></td>";                        
                        ltl.Text += "<td valign='top'><span style='font-weight:bold;font-size:14px'>" + app.AppName + " " + app.Version +"</span>";                        
                        ltl.Text += "<br/>"+app.Description+"</td>";
                        ltl.Text += "<td style='width:60px'>" + app.Size + "M</td>";
                        ltl.Text += "<td style='width:60px'>"+app.Access+"</td>";
                        ltl.Text += "<td style='width:120px'>" + app.Author + "</td>";
                        if (InApps(app.Code))
                        {
                            ltl.Text += "<td style='width:80px;text-align:center'><input style='width:60px' type='button' disabled='disabled'value='已安装'/></td>";
                        }
                        else
                        {
                            // The button sets the client variable path to the app code, so the
                            // callbacks that follow carry that code after the step digit.
                            ltl.Text += "<td style='width:80px;text-align:center'><input style='width:60px' type='button'onclick=\"path='" + app.Code + "';update();this.disabled='disabled';return false;\" value='安装'/></td>";
                        }
                        ltl.Text += "</tr>";
                    }
                }
                ltl.Text += "</table>";
                applist.Controls.Add(ltl);
            }

        }

        private bool InApps(string code)
        {
            if (apps == null) apps = AppSoft.GetApps();
            foreach (AppSoft app in apps)
            {
                // Codes are compared ignoring case.
                if (app.Code.ToLower() == code.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        private void install_Click(object sender, EventArgs e)
        {           
            string path = AppDomain.CurrentDomain.BaseDirectory + "update/";
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            if (upload.HasFile)
            {
                if (Path.GetExtension(upload.FileName).ToLower() == ".zip")
                {
                    txtfile.Value = Path.GetFileNameWithoutExtension(upload.FileName);
                    // The zip is saved in the update folder under its own file name, and its name
                    // without extension becomes the code; for example, blog.zip gives blog.
                    upload.SaveAs(path + Path.GetFileName(upload.FileName));
                    up = new PatchInstaller(GetPatch);
                    up.UnCompress();
                    
                    txtPath.Text = txtfile.Value;
                }
                else
                {
                    PageHelper.RedirectErrorPage("文件类型不正确！");
                }
            }
            else
            {
                // With no upload, the text box names a zip already in the update folder.
                if (string.IsNullOrEmpty(txtPath.Text)) return;
                string zipfile = path + txtPath.Text + ".zip";
                if (!File.Exists(zipfile))
                {
                    PageHelper.RedirectErrorPage("文件未找到！");
                }
                txtfile.Value = txtPath.Text;
                up = new PatchInstaller(GetPatch);
                up.UnCompress();
            }
           // After unpacking, the client starts the callback sequence with an empty path, so
           // GetPatch falls back to the hidden field's code.
           string js="<script type='text/javascript'>path='';update();</script>";
           Page.ClientScript.RegisterStartupScript(GetType(), "update", js);
        }

        /// <summary>
        /// In this client state machine, index holds the step sent to RaiseCallbackEvent. Step 0
        /// starts the download, and the client moves to 1 and polls every 500 ms. DownloadCompleted
        /// sends step 2; CopyFileCompleted sends 3, polls every 100 ms, then moves to 4;
        /// UpdateCompleted ends the sequence. Any other reply is shown as a message. Replies are
        /// matched against these literal names, so PatchInstaller's status constants must carry
        /// them.
        /// </summary>
        static string script = @"
<script type ='text/javascript'> 
var index='0'; 
var path;
var iId;
function update(){
    msgBox.showMsg(160,22,'准备安装');
    iId =  window.setInterval('_update()',500);
}
function _update(){ 
     var flag=index+path;    
     [DoCallback]; 
     if( index == '0') index='1';else if (index=='3') index='4';
 }
function get_update(args,context){
  if (args=='DownloadCompleted'){  
     window.clearInterval(iId); 
     msgBox.setMsg('复制文件');   
     index = '2';
     _update();     
  }else if (args=='CopyFileCompleted'){   
     index = '3';
     iId =  window.setInterval('_update()',100);   
  }else if (args=='UpdateCompleted'){ 
     window.clearInterval(iId); 
     msgBox.setMsg('更新成功'); 
     msgBox.close();
     top.showmodal('提示','安装成功，可能需要设置管理权限！',400,140);  
  }else{
     msgBox.setMsg(args);     
  }
} 
</script>";
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string _key = "___install";

            if (!Page.ClientScript.IsClientScriptBlockRegistered(_key))
            {
                // The callback reference reads the variable flag, so the [DoCallback] placeholder
                // must stay inside _update after flag is declared.
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), _key, script.Replace("[DoCallback]", Page.ClientScript.GetCallbackEventReference(this, "flag", "get_update", null)));
            }

        }

        /// <summary>
        /// Static, so one progress value is shared by every instance and request in the
        /// application. The worker threads write it through up_UpdateProgressChanged.
        /// </summary>
        static string progress = PatchInstaller.UpdateCompleted;

        void up_UpdateProgressChanged(int progressPercentage, string message)
        {
            progress = message;
        }

        #region ICallbackEventHandler 成员

        public string GetCallbackResult()
        {
            return progress;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            string step = eventArgument[0].ToString();
            // The first character is the step and the rest is the app code; for example, 0blog
            // means step 0 for code blog, and a lone 3 carries no code.
            string code = eventArgument.Length > 1 ? eventArgument.Substring(1) : "";
            // If the catalogue has no such code, patch becomes null and GetPatch falls back to the
            // hidden field.
            if( code != "") patch = AppServer.GetPatch(code);
            Patch soft=GetPatch;       

            // Step 1, which the client sends while polling during the download, matches no branch
            // and only returns the current progress.
            if (step == "0")
            {
                
                if (!string.IsNullOrEmpty(soft.DownUrl))
                {
                    progress = "准备下载...";
                    up = new PatchInstaller(soft);
                    up.UpdateProgressChanged += new UpdateProgressChangedEventHandler(up_UpdateProgressChanged);
                    Thread UpdateThread = new Thread(new ThreadStart(up.Download));
                    UpdateThread.Start();
                }
                else
                {
                    // A patch with no download URL, as for a local zip, reports the download as
                    // done at once, so the client moves on to copying.
                    progress = PatchInstaller.DownloadCompleted;                   
                }
            }
            else if (step == "2")
            {
                progress = PatchInstaller.CopyFileCompleted;
                up = new PatchInstaller(soft);               
                // Copying runs on the request thread, and the reply is already set to
                // CopyFileCompleted.
                up.CopyFiles();
            }
            else if (step == "3")
            {
                progress = "检查脚本...";
                up = new PatchInstaller(soft);
                up.UpdateProgressChanged += new UpdateProgressChangedEventHandler(up_UpdateProgressChanged);
                Thread UpdateThread = new Thread(new ThreadStart(delegate
                {
                    try
                    {
                        up.Update();
                        // The app is recorded as installed only after Update returns without
                        // throwing.
                        AppSoft.Install(soft.Code);
                    }
                    catch
                    {
                        //更新失败已由 PatchInstaller 记入日志
                    }
                }));
                UpdateThread.Start();
            }
            else if (step == "4")
            {
                // Step 4 sets the reply to UpdateCompleted, which the client takes as the end of
                // the sequence.
                progress = PatchInstaller.UpdateCompleted;
            }
        }

        #endregion
    }
}
