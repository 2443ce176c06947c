/*
 * Table control that offers the platform update matching the v query value. OnPreRender asks the
 * app server for that patch and renders its version, its description and an update link. When the
 * patch code parses to 0, it renders a single up-to-date row instead. The link starts a polled
 * callback sequence like InstallControl's: download and update run on background threads through
 * PatchInstaller, and a successful update stores the patch code as patchnum in appsettings.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Threading;
using Meta;

namespace Meta.Platform.Controls
{
    public class UpdateControl : Table, ICallbackEventHandler
    {
        #region 其他函数
        private PatchInstaller up;

        private Meta.Platform.ComponentModel.Patch GetSoft
        {
            get
            {
                // Every read makes a new request to the app server, so each callback step fetches
                // the patch again.
                return  AppServer.GetUpdatePatch(MContext.GetQueryString("v"));
            }
        }
        
        #endregion

        #region OnPreRender
        /// <summary>
        /// flag is the step sent to RaiseCallbackEvent. 0 starts the download and becomes 1 while
        /// polling every 100 ms; DownloadCompleted sends 2; CopyFileCompleted sends 3, then 4;
        /// UpdateCompleted resets flag to 0 and closes the popup. Other replies are shown in the
        /// updateinfo cell.
        /// </summary>
        static string script = @"
<script type ='text/javascript'> 
var flag=0;
var intervalId;
function update(){
    intervalId =  window.setInterval('___update()',100);
}
 function ___update(){     
       [DoCallback]; 
       if( flag == 0) flag=1;else if (flag==3) flag=4;
 }
function get_update(args,context){
  if (args=='DownloadCompleted'){
      window.clearInterval(intervalId); 
      document.getElementById('updateinfo').innerHTML='复制文件...';   
      flag = 2;
     ___update();     
  }else if (args=='CopyFileCompleted'){   
       flag = 3;
       intervalId =  window.setInterval('___update()',100);   
  }else if (args=='UpdateCompleted'){   
       window.clearInterval(intervalId); 
       document.getElementById('updateinfo').innerHTML='更新成功 ';    
       flag = 0;
       top.hidePopWin(null);   
  }else{
       document.getElementById('updateinfo').innerHTML=args;        
  }
}
</script>";
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string _key = "___update";

            if (!Page.ClientScript.IsClientScriptBlockRegistered(_key))
            {
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), _key, script.Replace("[DoCallback]", Page.ClientScript.GetCallbackEventReference(this,"flag", "get_update", null)));
            }

           
            Meta.Platform.ComponentModel.Patch soft = GetSoft;

            // A code that parses to 0 means the server reported no newer patch.
            if (TypeParse.ToInt(soft.Code) != 0)
            {
                //版本
                TableRow tr = new TableRow();
                TableCell tc = new TableCell();
                TableHeaderCell thc = new TableHeaderCell();
                thc.Text = "版本";
                tc.Text = soft.Code + "：" + soft.Version;
                tr.Cells.Add(thc);
                tr.Cells.Add(tc);
                this.Controls.Add(tr);
                //更新说明
                tr = new TableRow();
                tc = new TableCell();
                tc.Attributes.Add("id", "des");
                thc = new TableHeaderCell();
                thc.Text = "说明";
                tc.Text ="<div style='overflow:auto; '>"+ soft.Description+"</div>";
                tr.Cells.Add(thc);
                tr.Cells.Add(tc);
                this.Controls.Add(tr);
                // 更新按钮
                tr = new TableRow();
                tc = new TableCell();
                thc = new TableHeaderCell();
                thc.Text = "状态";
                // The script writes its status into this cell by the id updateinfo, so the id must
                // stay.
                tc.Attributes.Add("id", "updateinfo");
                tc.Text = "<div style='text-align:center'><a href='javascript:update()'/>立即更新</a></div>";
                tr.Cells.Add(thc);
                tr.Cells.Add(tc);
                this.Controls.Add(tr);
                               
            }
            else
            {
                TableRow tr = new TableRow();
                TableCell tc = new TableCell();
                TableHeaderCell thc = new TableHeaderCell();
                thc.Text = "状态";
                tc.Text = "已经是最新版本";
                tr.Cells.Add(thc);
                tr.Cells.Add(tc);
                this.Controls.Add(tr);
            }
        }
        /// <summary>
        /// Static, so one progress value is shared by every instance and request in the
        /// application.
        /// </summary>
        private static string progress = PatchInstaller.UpdateCompleted;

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
            // Unlike in InstallControl, step 0 always starts a download thread without checking
            // for a download URL.
            if (eventArgument == "0")
            {
                progress = "准备下载...";
                up = new PatchInstaller(GetSoft);
                up.UpdateProgressChanged += new UpdateProgressChangedEventHandler(up_UpdateProgressChanged);
                Thread UpdateThread = new Thread(new ThreadStart(up.Download));
                UpdateThread.Start();
            }
            else if (eventArgument == "2")
            {              
                // Copying runs on the request thread, and the reply is already set to
                // CopyFileCompleted.
                progress =PatchInstaller.CopyFileCompleted;
                up = new PatchInstaller(GetSoft);
                up.CopyFiles();             
            }
            else if (eventArgument == "3")
            {
                progress = "检查脚本...";
                // The patch is fetched once here and captured, so the code saved after the update
                // is the one that was installed.
                Meta.Platform.ComponentModel.Patch soft = GetSoft;
                PatchInstaller installer = new PatchInstaller(soft);
                up = installer;
                up.UpdateProgressChanged += new UpdateProgressChangedEventHandler(up_UpdateProgressChanged);
                Thread UpdateThread = new Thread(new ThreadStart(delegate
                {
                    try
                    {
                        installer.Update();
                        // patchnum is written only if Update returns without throwing.
                        MetaConfig.SetValue("appsettings", "patchnum", soft.Code);
                    }
                    catch
                    {
                        //更新失败已由 PatchInstaller 记入日志
                    }
                }));
                UpdateThread.Start();
            }
            else if (eventArgument == "4")
            {
                // Step 4 sets the reply to UpdateCompleted, which the client takes as the end of
                // the sequence.
                progress = PatchInstaller.UpdateCompleted;
            }
        }

        #endregion
        #endregion
    }
}
