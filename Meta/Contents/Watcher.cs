/*
 * Guards generated pages against outside edits: one shared instance watches the site root for
 * files matching the configured filter. A newly created file is deleted; a changed or removed page
 * is regenerated from the database, or, when that fails, a changed file is moved aside and a
 * maintenance page is written in its place. Settings are read from the Watching configuration
 * section when the instance is built, and Initialize or Start must run before events arrive. Stop
 * makes the handler ignore events, and each incident is appended as one line to the configured log
 * file.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Meta.Diagnostics;
using Meta.Generating;
using Meta.Watching;
using Meta.Platform;
using System.Collections.Generic;


namespace Meta.Contents
{
    public class Watcher
    {
        string rootPath;
        FileWatcher fileWatcer;
        /// <summary>
        /// 是否开启监控
        /// </summary>
        bool enableWatching;
        public static bool EnableWatching
        {
            get { return Instance().enableWatching; }
        }
        bool isSatrt;
        string filter;
        public readonly string LogFile;
        /// <summary>
        /// Built once by the static constructor; every caller shares this instance and its state.
        /// </summary>
        private static readonly Watcher watcher;
        public static Watcher Instance()
        {
            return watcher;
        }
        static Watcher()
        {
            watcher = new Watcher();
        }

        private Watcher()
        {

            // Without a Watching section watching stays off and LogFile remains null; filter
            // defaults to *.html when empty.
            NameValueCollectionConfig section = MetaConfig.GetSection("Watching");
            if (section != null)
            {
                enableWatching = section.GetBool("enableWatching");
                LogFile = Locations.Fomat(section.Get("logfile"));
                filter = section.Get("filter");
                if (string.IsNullOrEmpty(filter))
                    filter = "*.html";
            }
            else
            {
                enableWatching = false;
            }
        }
        public bool IsStart
        {
            get { return isSatrt; }
        }

        public void Initialize()
        {
            // Setup runs once; Start relies on this and calls FileWatcher.Start itself to resume
            // after Stop.
            if (fileWatcer == null)
            {
                fileWatcer = new FileWatcher();
                fileWatcer.FileChanged += new FileChangedEventHandler(fw_FileChanged);
                fileWatcer.Start();
                rootPath = MContext.MapPath("/");
                fileWatcer.AddWatcher("lormetia", rootPath, filter);
                isSatrt = true;
                fileWatcer.Error += new System.IO.ErrorEventHandler(fileWatcer_Error);
            }
        }

        void fileWatcer_Error(object sender, System.IO.ErrorEventArgs e)
        {
            // The exception text goes to the general error log, framed by separator lines and a
            // timestamp, not to the watch log.
            Log.WriteError("-------------------------------------------------------\r\ndatetime: " + DateTime.Now.ToString() + "\r\n-------------------------------------------------------\r\n" + e.GetException().ToString() + "\r\n\r\n-------------------------------------------------------\r\n");
        }



        public void Start()
        {
            Initialize();
            fileWatcer.Start();
            isSatrt = true;
        }
        public void Stop()
        {
            //停止所有的网站，就不监控
            if (fileWatcer != null)
            {
                fileWatcer.Stop();
            }
            isSatrt = false;
        }

        /// <summary>
        /// Takes a site URL, maps it to a physical path and makes the same ChangeFile call that
        /// DeletePage and CreatePage make before they touch a file.
        /// </summary>
        public void BeiginChangeFile(string pathUrl)
        {
            fileWatcer.ChangeFile(MContext.MapPath(pathUrl));
        }
        /// <summary>
        /// 监控到页面被改动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void fw_FileChanged(object sender, FileSystemEventArgs e)
        {
            // Events are dropped while stopped and for anything under ~/templets/, so template
            // edits are ignored.
            if (!isSatrt || e.FullPath.StartsWith(MContext.MapPath("~/templets/")))
                return;
            Log.WriteError(DateTime.Now.ToString() + "网页" + e.FullPath + "被非法更改 - " + e.ChangeType.ToString());
            List<string> log = new List<string>();
            log.Add(e.FullPath);
            log.Add(e.ChangeType.ToString());
            // A file that did not exist before is removed rather than repaired.
            if (e.ChangeType == WatcherChangeTypes.Created)
            {
                //网页被添加
                DeletePage(e.FullPath);
                log.Add("已删除");
            }
            else
            {
                if (Repair(e.FullPath))
                {
                    log.Add("已修复");
                }
                else
                {
                    if (e.ChangeType == WatcherChangeTypes.Changed)
                    {
                        // Any older .bak is deleted first because File.Move throws when the target
                        // exists; only Changed files are kept as a copy, while for other change
                        // types the maintenance page is just written.
                        DeletePage(e.FullPath + ".bak");
                        File.Move(e.FullPath, e.FullPath + ".bak");
                    }
                    CreatePage(e.FullPath);
                    log.Add("隔离");
                }
            }
            // The log line holds path, change type and outcome, joined by spaces after a
            // timestamp.
            WriteLog(log.ToArray());
        }

        private void DeletePage(string fileName)
        {
            if (File.Exists(fileName))
            {
                fileWatcer.ChangeFile(fileName);
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// 文件不存，或被替换
        /// </summary>
        /// <param name="fileName"></param>
        private void CreatePage(string fileName)
        {
            fileWatcer.ChangeFile(fileName);
            // File.Create truncates an existing file, so the maintenance page replaces whatever is
            // at the path.
            StreamWriter sw = new StreamWriter(File.Create(fileName));
            sw.Write("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n<head><title>");
            sw.Write("提示");
            sw.Write("</title><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
            sw.Write("<style type=\"text/css\"><!-- body { margin: 20px; font-family: Tahoma, Verdana; font-size: 14px; color: #333333; background-color: #FFFFFF; }a {color: #1F4881;text-decoration: none;}--></style></head><body><div style=\"border: #FFCC33 solid 1px; background:#FFF9D9; padding: 10px; width: 500px; margin:auto\" align=\"center\">");
            sw.Write("您访问的页面正在维护中，请稍后再试！");
            sw.Write("</div><br /><div style=\"border: 0px; padding: 0px; width: 500px; text-align:center;margin:auto\">");
            sw.Write("<strong><a href='javascript:history.back();'>返回</a></strong> ");
            sw.Write("</div></body></html>");
            sw.Close();
        }

        /// <summary>
        /// 恢复原来页面
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool Repair(string fileName)
        {
            try
            {
                // Content page names are parsed from the file name: text from the first "a" or "_"
                // past position 0 is cut off, and a stem that parses as a positive number names a
                // content. Example "3012345a_1": stem "3012345", first digit 3 gives the channel
                // id's digit count, so channel "012" is 12 and content "345" is 345.
                string h = Path.GetFileNameWithoutExtension(fileName);
                if (h.IndexOf("a") > 0)
                {
                    h = h.Substring(0, h.IndexOf("a"));
                }
                if (h.IndexOf("_") > 0)
                {
                    h = h.Substring(0, h.IndexOf("_"));
                }
                if (TypeParse.ToInt(h, -1) > 0)
                {

                    int contentCode = int.Parse(h[0].ToString());
                    // int.Parse failures, such as a stem too short for its digit count, land in
                    // the catch and report false.
                    int channelId = int.Parse(h.Substring(1, contentCode));
                    int contentId = int.Parse(h.Substring(contentCode + 1));
                    Channel c = Channels.GetChannel(channelId);
                    if (c != null)
                    {
                        Content content = Accessor.GetContent(c.ContentTypeCode, contentId);
                        GeneratHtml.GeneratContent(content, c);
                        return true;
                    }
                    return false;
                }
                else
                {
                    // Other pages are matched by their path relative to the site root, with
                    // forward slashes, first against the home page setting and then against
                    // channel URLs.
                    string path = fileName.Replace(rootPath, "").Replace("\\", "/");
                    //首页
                    if (path.ToLower() == SiteConfig.GetConfig().HomePage.ToLower())
                    {
                        GeneratHtml.GeneratIndexPage();
                        return true;
                    }
                    Channel channel = GetChannel("/" + path);
                    if (channel != null)
                    {
                        GeneratHtml.GeneratChannelPage(channel);
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception err)
            {
                // Any error during regeneration counts as a failed repair, which sends the caller
                // to the isolation path.
                Meta.Diagnostics.Log.WriteErrorX(err.ToString());
                return false;
            }
        }

        private Channel GetChannel(string path)
        {
            // Removes page-number suffixes such as "_2", so "/news/list_2.html" matches
            // "/news/list.html"; the first channel whose Url or IndexPage equals it, ignoring
            // case, wins.
            path = Regex.Replace(path, "_\\d+", "");
            List<Channel> channels = Channels.GetChannels();
            foreach (Channel item in channels)
            {
                if (item.Url.ToLower() == path.ToLower() || item.IndexPage.ToLower() == path.ToLower())
                    return item;
            }
            return null;
        }

        /// <summary>
        /// 返回监控日志
        /// </summary>
        /// <returns></returns>
        public string GetLogText()
        {
            string serverPath = MContext.MapPath(this.LogFile);
            // FileShare.ReadWrite allows reading while WriteLog may be appending to the same file.
            StreamReader sr = new StreamReader(File.Open(serverPath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite));
            try
            {
                return sr.ReadToEnd();
            }
            finally
            {
                sr.Close();
                sr.Dispose();
            }

        }
        /// <summary>
        /// 写入监控日志
        /// </summary>
        public void WriteLog(string[] log)
        {
            string serverPath = MContext.MapPath(this.LogFile);
            // Each call opens the file, appends one line and closes it, so nothing stays open
            // between events.
            StreamWriter sw = new StreamWriter(File.Open(serverPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
            try
            {
                sw.WriteLine(DateTime.Now.ToString() + " " + string.Join(" ", log));
            }
            finally
            {
                sw.Close();
                sw.Dispose();
            }

        }

    }
}
