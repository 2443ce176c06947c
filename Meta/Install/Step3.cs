/*
 * Checks the environment through client callbacks: the registered script sends 1, 2 and 3 in turn,
 * and each call runs one check in RaiseCallbackEvent and returns "1" or an error text. Check 1
 * tests the configured path, check 2 tests that several folders are writable, and check 3 tests
 * the temp folder and then moves the stored step on or back. Failures from all three are collected
 * in the static succeed flag, so the order 1, 2, 3 matters.
 */
using System;
using System.Configuration;
using System.Collections.Generic;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;

namespace Meta.Install
{
    public class Step3 : Step, ICallbackEventHandler
    {
        public override bool PreviousEnabled
        {
            get
            {
                return false;
            }
        }
         
        public override bool NextEnabled
        {
            get
            { 
                return false;
            }
        }
         
        public override void Next()
        {

        }

        public override void Previous()
        {

        }

        /// <summary>
        /// Stays "1" unless a check fails; the script treats any other value as an error line to
        /// display.
        /// </summary>
        private string result = "1";
         
        public string GetCallbackResult()
        {
            return result;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            string arg = eventArgument;
            if (arg == "1")
            {
                if (!this.SystemPathCheck())
                {
                    result = "系统文件路径不正确！";
                    succeed = false;
                    return;
                }
                result = "1";
            }
            if (arg == "2")
            {
                // Each folder is probed by writing and deleting a file; "~/" maps to an empty name
                // and so gets the general system-directory message.
                string[] folders = { "~/", "~/templets", "~/upload", AppSettings.ConfigPath };
                List<string> errorList = new List<string>();
                foreach (string folder in folders)
                {
                    if (!this.SystemFolderCheck(folder))
                    {
                        string realFolder = folder.Replace("~/", "");
                        if (realFolder == "")
                        {
                            errorList.Add("系统目录不可写。");
                        }
                        else
                        {
                            errorList.Add(realFolder + "不可写或没有放置正确。");
                        }
                    }
                }
                if (errorList.Count > 0)
                {
                    // Several failures are joined with <br/> so the script shows them as one list
                    // item.
                    result = string.Join("<br/>", errorList.ToArray());
                    succeed = false;
                    return;
                }
                result = "1";
            }
            if (arg == "3")
            {
                if (!this.SystemTempCheck())
                {
                    result = "没有对系统临时文件夹的访问权限！";
                    succeed = false;
                }

                // succeed also carries failures from checks 1 and 2; with all passing, step 3
                // becomes 4, otherwise StepNum 0 makes the next load fall back to Step1.
                if (succeed)
                {
                    InstallPage.StepNum++;
                }
                else
                {
                    InstallPage.StepNum = 0;
                }




                // Reset so the next run of checks starts clean; the flag is static and so shared
                // by every request in the application.
                succeed = true;
            }

        }

        private static bool succeed = true;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string key = "___check";
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(key))
            {
                // The [DoCallback] placeholder is replaced with the generated callback call, which
                // sends the script's flag value as the argument and hands the answer to
                // systemcheckresult.
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), key,
                                script.Replace("[DoCallback]", this.Page.ClientScript.GetCallbackEventReference(this, "flag", "systemcheckresult", null)));
            }

        }

        /// <summary>
        /// The script starts with flag 1 and, after each answer, calls again until flag reaches 3;
        /// with no error lines it reloads, which shows Step4 once StepNum has moved on.
        /// </summary>
        private static string script = @"
<script type ='text/javascript'> 
 var flag = 1;
 var succeed=0; 
 function systemcheck(){     
    [DoCallback];      
 }
function systemcheckresult(args,context){
  if (args!='1'){  
       var ul = document.getElementById('checkresult');
       var li = document.createElement('li');
       li.innerHTML=args;            
       ul.appendChild(li);  
       succeed = 1;
   }
   if (flag < 3){
       flag += 1;
       systemcheck();
   } else {
       if (succeed == 0 ){
          location.href=location.href;  
       }else{
          document.getElementById('msg').innerHTML ='检测到系统存在以下问题，修复后再试。';
       }
   }    
}
 window.onload = function (){ systemcheck();}; 
</script>";

        public bool SystemPathCheck()
        {

            try
            {
                // Any exception while reading, mapping or testing the path counts as failure.
                string path = ConfigurationManager.AppSettings["configpath"];
                return Directory.Exists(Page.Server.MapPath(path));
            }
            catch
            {
                return false;
            }

        }

        public bool SystemFolderCheck(string foldername)
        {
            try
            {
                string configpath = MContext.MapPath(foldername);
                // Creating test.txt proves write access; the file is removed again, and any
                // exception counts as not writable.
                using (FileStream fs = new FileStream(Path.Combine(configpath, "test.txt"),
                                        FileMode.Create, FileAccess.ReadWrite,
                                        FileShare.ReadWrite))
                {
                    fs.Close();
                }
                if (File.Exists(Path.Combine(configpath, "test.txt")))
                {
                    File.Delete(Path.Combine(configpath, "test.txt"));
                    return true;
                }
                return false;

            }
            catch
            {
                return false;
            }


        }

        public bool SystemTempCheck()
        {
            // A fresh GUID name keeps concurrent checks from colliding; writing then reading one
            // line proves the temp folder is both writable and readable.
            string filename = Path.GetTempPath() + Guid.NewGuid().ToString() + ".tmp";
            try
            {
                using (StreamWriter writer = new StreamWriter(filename))
                {
                    writer.WriteLine(DateTime.Now);
                }
                using (StreamReader reader = new StreamReader(filename))
                {
                    reader.ReadLine();
                }
                return true;
            }
            catch
            {
                return false;
            }

        }

    }
}
