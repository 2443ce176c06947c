/*
 * A background task that replaces ~/bin/meta.web.ui.dll with the file of the same name plus
 * ".tmp". Target deletes the current file and then moves the .tmp file into its place; any
 * exception is caught and ignored. Progress returns a fixed label.
 */
using System;
using System.Web;
using System.Web.UI;


using Meta.Contents;
using Meta.Controls;
using Meta.Passport;

namespace Meta.Web.UI
{
    public class WebUIUpload : Meta.Tasking.IAsyncTask
    {
        public string Progress()
        {
            return "上传文件";
        }

        public void Target()
        {
            try
            {
                string fileName = MContext.MapPath("~/bin/meta.web.ui.dll");
                System.IO.File.Delete(fileName);
                System.IO.File.Move(fileName + ".tmp", fileName);
                System.IO.File.Delete(fileName + ".tmp");
            }
            catch
            {

            }
        }
    }
}
