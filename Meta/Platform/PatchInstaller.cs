/*
 * Downloads a patch archive, unpacks it into a folder named by the patch code under the
 * application's update directory, and installs it from the update.xml manifest found there.
 * Download extracts the archive when it arrives, CopyFiles places the manifest's files, and Update
 * runs the scripts and then deletes the temporary archive and folder. The manifest is read once in
 * the constructor, so the folder must already hold update.xml for CopyFiles and Update to see it.
 * All progress goes through one event, where -1 marks a status message with no percentage.
 */
using System;
using System.Net;
using System.IO;
using System.Xml.Serialization;
using System.Web;
using System.ComponentModel;

using Meta.Platform.ComponentModel;
using Meta.Platform.CodeAnalysis;

namespace Meta.Platform
{

    public class PatchInstaller
    {
        /// <summary>
        /// Fixed messages sent through the progress event; subscribers compare against them to tell
        /// end states from ordinary status text.
        /// </summary>
        public static string UpdateCompleted = "UpdateCompleted";
        public static string DownloadCompleted = "DownloadCompleted";
        public static string CopyFileCompleted = "CopyFileCompleted";

        public event UpdateProgressChangedEventHandler UpdateProgressChanged;

        /// <summary>
        /// Raises the <see cref="E:UpdateProgressChanged"/> event.
        /// </summary>
        /// <param name="progressPercentage">进度百分比.</param>
        /// <param name="message">消息.</param>
        protected virtual void OnUpdateProgressChanged(int progressPercentage, string message)
        {
            // With no subscribers the event field is null, so this check keeps the call from
            // throwing.
            if (this.UpdateProgressChanged != null)
            {
                //进度改变事件
                UpdateProgressChanged(progressPercentage, message);
            }
        }

        private Patch patch;
        private string zipFile;
        private string fileDir;
        private UpdateFiles upfiles;

        /// <summary>
        /// Initializes a new instance of the <see cref="PatchInstaller"/> class.
        /// </summary>
        public PatchInstaller(Patch dlpatch)
        {
            try
            {
                patch = dlpatch;
                // BaseDirectory ends with a separator, so for patch code A1 the archive becomes
                // update/A1.zip and its files unpack into update/A1.
                string baseDir = AppDomain.CurrentDomain.BaseDirectory + "update";
                if (!Directory.Exists(baseDir))
                {
                    Directory.CreateDirectory(baseDir);
                }
                zipFile = baseDir + "/" + patch.Code + ".zip";
                fileDir = baseDir + "/" + patch.Code;
                // Any failure here, such as a missing manifest, is caught below and reported as
                // UpdateCompleted, and upfiles stays null.
                upfiles = Load(typeof(UpdateFiles), fileDir + "/update.xml") as UpdateFiles;
            }
            catch
            {
                OnUpdateProgressChanged(-1, UpdateCompleted);
            }
        }
        /// <summary>
        /// 拷贝配置和数据文件
        /// </summary>
        public void CopyFiles()
        {
            try
            {
                string filePath, destDir;
                foreach (UpdateFiles.FileItem file in upfiles.Files)
                {
                    // Needs a current HTTP request, because the destination is resolved with that
                    // request's Server.MapPath.
                    filePath = HttpContext.Current.Server.MapPath(Locations.Fomat(file.DestPath));
                    destDir = Path.GetDirectoryName(filePath);
                    if (!Directory.Exists(destDir))
                    {
                        Directory.CreateDirectory(destDir);
                    }
                    // Overwrites any existing file at the destination.
                    File.Copy(fileDir + "/" + file.FileName, filePath, true);
                    if (Path.GetExtension(filePath).ToLower() == ".zip")//是zip文件时自动解压
                    {
                        // A copied archive is expanded into its own directory and then removed, so
                        // only its contents remain.
                        ZipHelper.UnCompress(filePath, Path.GetDirectoryName(filePath));
                        File.Delete(filePath);//删除zip文件
                    }
                }
                // 运行中的界面程序集不能覆盖: 补丁把它放成 ~/bin/meta.web.ui.dll.tmp, 由后台任务换上
                if (File.Exists(MContext.MapPath("~/bin/meta.web.ui.dll.tmp")))
                    Meta.Tasking.AsyncTaskRuntime.Instance().RegistTask(new Meta.Web.UI.WebUIUpload(), "meta.web.ui.dll");
            }
            catch
            {

            }
        }

        /// <summary>
        /// 更新数据库
        /// </summary>
        public void Update()
        {
            #region 更新数据库
            try
            {
                // An empty or absent SqlFile entry skips the database step.
                if (!string.IsNullOrEmpty(upfiles.SqlFile))
                {
                    OnUpdateProgressChanged(-1, "升级数据库...");
                    SqlScript sqlScript = new SqlScript(fileDir + "/" + upfiles.SqlFile);
                    sqlScript.Execute();
                }
            }
            catch (System.Exception e)
            {
                // A SQL failure is logged and reported, then rethrown, so the code script and the
                // cleanup below never run.
                Meta.Diagnostics.Log.WriteErrorX(e.ToString());
                OnUpdateProgressChanged(-1, UpdateCompleted);
                throw;
            }
            #endregion

            #region 执行更新代码文件
            try
            {
                if (!string.IsNullOrEmpty(upfiles.CodeFile))
                {
                    OnUpdateProgressChanged(-1, "执行脚本...");
                    CodeScript codeScript = new CodeScript(fileDir + "/" + upfiles.CodeFile);
                    codeScript.Execute();
                }
            }
            catch (Exception e)
            {
                // A code script failure does not stop the method: cleanup still runs, and
                // UpdateCompleted is raised a second time at the end.
                Meta.Diagnostics.Log.WriteErrorX(e.ToString());
                OnUpdateProgressChanged(-1, UpdateCompleted);
            }
            #endregion

            OnUpdateProgressChanged(-1, "移除临时文件...");
            //                移除临时文件
            try
            {
                // File.Delete does not throw when the archive is already gone; the recursive
                // delete removes the extracted files together with the manifest.
                File.Delete(zipFile);
                Directory.Delete(fileDir, true);
            }
            catch (Exception)
            {
                //文件被占用，移除失败，可能无法移除，不处理异常
            }

            OnUpdateProgressChanged(-1, UpdateCompleted);
        }
        /// <summary>
        /// Downloads this instance.
        /// </summary>
        public void Download()
        {
            WebClient wc = new WebClient();

            //异步下载进度

            wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);


            //异步下载完成
            wc.DownloadFileCompleted += new AsyncCompletedEventHandler(wc_DownloadFileCompleted);


            // Sends the download through the system's default proxy settings.
            wc.Proxy = WebRequest.DefaultWebProxy;

            // Returns at once; progress and completion arrive through the two handlers attached
            // above.
            wc.DownloadFileAsync(new Uri(patch.DownUrl), zipFile);
        }

        /// <summary>
        /// 解压文件下载安装文件
        /// </summary>
        public void UnCompress()
        {
            // Performs the same extraction as the download handler, for an archive already on
            // disk.
            ZipHelper.UnCompress(zipFile, fileDir);
        }

        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                OnUpdateProgressChanged(-1, "解压文件...");
                // Extraction errors are reported as UpdateCompleted, so subscribers see
                // DownloadCompleted only after the archive has unpacked.
                ZipHelper.UnCompress(zipFile, fileDir);
                OnUpdateProgressChanged(-1, DownloadCompleted);
            }
            catch
            {
                OnUpdateProgressChanged(-1, UpdateCompleted);
            }
        }

        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Integer division truncates to whole kilobytes: 1,536,000 of 3,072,000 bytes shows as
            // 1500KB/3000KB next to the percentage.
            this.OnUpdateProgressChanged(e.ProgressPercentage, "下载：" + e.BytesReceived / 1024 + "KB/" + e.TotalBytesToReceive / 1024 + "KB");
        }



        /// <summary>
        /// 加载升级文件说明文件
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="filename">The filename.</param>
        /// <returns></returns>
        private object Load(Type type, string filename)
        {
            FileStream fs = null;
            try
            {
                // ReadWrite sharing lets the manifest open while another process holds it for
                // writing.
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                XmlSerializer ser = new XmlSerializer(type);
                return ser.Deserialize(fs);
            }
            finally
            {
                // Closes the stream even when deserialization throws; the exception still
                // propagates to the caller.
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }
    }
}
