/*
 * Runs the last install stage as a chain of ASP.NET client callbacks: an injected script sends
 * step numbers 0 to 3 one at a time, and the server runs the matching task and answers with a
 * status string. The tasks load the chosen SQL scripts into the database, create the admin account
 * with sample content, store the site host address, and register templates and the first build
 * tasks. The client moves on only when the answer is "1"; any other answer is shown as a message
 * and the chain stops. Choices made on earlier steps reach these tasks through cookies read by
 * InstallPage.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.Web;
using System.Web.UI;
using Meta.Plugin;
using Meta.Contents;
using Meta.Passport;

namespace Meta.Install
{
    public class Step7 : Step, ICallbackEventHandler
    {
        /// <summary>
        /// Callback reply. "1" means the step finished, and anything else is shown to the user as
        /// text. Each callback builds a new page, so it starts as "1" and only a failing step
        /// overwrites it.
        /// </summary>
        private string progress = "1";

        /// <summary>
        /// flag counts finished steps and is also sent as the callback argument. Example: after
        /// step 0 replies "1", flag becomes 1, the bar shows 25% and step 1 is requested; after
        /// step 3 replies, flag is 4, the bar shows 100% and the page reloads.
        /// </summary>
        private static string script = @"
<script type ='text/javascript'> 
var flag = 0;
var array = new Array('安装数据库','创建管理员账户','更新配置','创建模版索引','完成安装');
 function install(){    
     [DoCallback];            
 }
function progress(args,context){  
   var bar = document.getElementById('bar');   
   var msg = document.getElementById('msg');
   if (args != '1') {
       msg.innerHTML = args;
       return;
   }
   flag += 1;        
   msg.innerHTML= array[flag];
   bar.style.width=(flag*25)+'%'
   if (flag<4)
       install();
   else
       location.href=location.href;  
}
 window.onload = function (){install();}; 
</script>";

        /// <summary>
        /// Wizard buttons are disabled; the page leaves this step only through the StepNum
        /// increment in the last callback and the script's reload.
        /// </summary>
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
        /// ASP.NET calls this after RaiseCallbackEvent in the same request, so it returns whatever
        /// the step left in progress.
        /// </summary>
        public string GetCallbackResult()
        {
            return this.progress;
        }

        /// <summary>
        /// The step methods' return values are ignored here, so a failure reaches the client only
        /// if the step wrote a message into progress. An argument outside "0" to "3" does nothing
        /// and still answers "1".
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            if (eventArgument == "0")
            {
                InstallDb();
            }
            else if (eventArgument == "1")
            {
                CreateAdminUser();
            }
            else if (eventArgument == "2")
            {
                UpdateConfig();
            }
            else if (eventArgument == "3")
            {
                IndexTemplate();
                // Moves the wizard on after the final task; the script reloads the page once this
                // reply arrives.
                InstallPage.StepNum++;
            }
        }

        /// <summary>
        /// Formats a percentage and a message, e.g. 50 and "text" give "50%|text".
        /// </summary>
        private void th_InstallProgressChanged(int progressPercentage, string message)
        {
            progress = progressPercentage + "%|" + message;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string key = "___install";
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(key))
            {
                // GetCallbackEventReference yields the script call that sends the client variable
                // flag as the argument and passes the reply to the client function progress. It
                // replaces the [DoCallback] placeholder inside install().
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), key,
                                script.Replace("[DoCallback]", this.Page.ClientScript.GetCallbackEventReference(this, "flag", "progress", null)));
            }
        }
         
        /// <summary>
        /// Reads the comma-separated script list from the install_script cookie. For "base,user" it
        /// runs base_roll.sql, base.sql, user_roll.sql and user.sql in that order, then registers
        /// the member generators after user. The first failing file ends the method, with progress
        /// already holding the error; scripts that already ran stay applied.
        /// </summary>
        private bool InstallDb()
        {
            string sqlFilesStr = InstallPage.GetCookie("install_script");
            string[] sqlFileItem = sqlFilesStr.Split(',');
            bool install_base = false;

            foreach (string sqlFile in sqlFileItem)
            {
                if (sqlFile == "base")
                {
                    install_base = true;
                }

                if (!this.ExecuteSqlInFile(HttpContext.Current.Server.MapPath("sqlscripts/" + sqlFile + "_roll.sql")))
                {
                    return false;
                }

                if (!this.ExecuteSqlInFile(HttpContext.Current.Server.MapPath("sqlscripts/" + sqlFile + ".sql")))
                {
                    return false;
                }

                if (sqlFile == "user")
                {
                    MetaConfig.SetValue("appsettings", "member", "1");
                    MetaConfig.SetValue("generator", "会员", "Meta.Member.Generat,Meta.Member");
                    MetaConfig.SetValue("generatcontent", "user", "Meta.Member.GeneratMember,Meta.Member");
                }
                else if (sqlFile == "shop")
                {
                    MetaConfig.SetValue("generator", "商城", "Meta.Shop.Generat,Meta.Shop");
                    MetaConfig.SetValue("generatcontent", "shop", "Meta.Shop.GeneratPromote,Meta.Shop");
                }
            }

            // The CreateAdminUser cookie is what lets the next callback create the admin, so the
            // account is made only when the base scripts were run.
            if (install_base)
            {
                InstallPage.SetCookie("CreateAdminUser", install_base);
            }
            MetaConfig.SetValue("appsettings", "install", "1");

            return true;
        }

        private bool UpdateConfig()
        {
            HttpContext context = HttpContext.Current;
            string port = context.Request.Url.Port == 80 ? string.Empty : ":" + context.Request.Url.Port.ToString();
            string hostPath = string.Format("{0}://{1}{2}", context.Request.Url.Scheme, context.Request.Url.Host, port);

            try
            {
                Meta.Generating.GeneratConfig config = Meta.Generating.GeneratConfig.GetConfig();
                config.Hostpath = hostPath;
                ConfigManager.SaveConfig(config);
            }
            catch { 
            
            }
            return true;
        }

        /// <summary>
        /// Does nothing unless InstallDb set the CreateAdminUser cookie. The name, password and
        /// email come from cookies set on an earlier step.
        /// </summary>
        private bool CreateAdminUser()
        {
            if (!string.IsNullOrEmpty(InstallPage.GetCookie("CreateAdminUser")))
            {
                string username = InstallPage.GetCookie("admin_username");
                string password = InstallPage.GetCookie("admin_password");
                string email = InstallPage.GetCookie("admin_email");

                UserCreateStatus status;
                // 创建管理员
                Meta.Passport.Users.CreateUser(username, username, password, email, "??", "!!", 1, 1, out status);
                // The failure text uses the localized message for the status name, and no sample
                // content is created.
                if (status != UserCreateStatus.Success)
                {
                    progress = "创建管理员账户失败：" + ResourceLoader.GetString(status.ToString());
                    return false;
                }
                // Adds a news channel with a welcome article and a hidden vote channel with a
                // poll. Any exception here is ignored, so the step still answers success even if
                // it stops partway.
                try
                {
                    Channel channel = new Channel();
                    channel.ChannelCode = "news";
                    channel.ChannelName = "新闻";
                    channel.ContentType = 1000;
                    channel.ChannelTemplate = "art_list.htm";
                    channel.ContentTemplate = "art_show.htm";

                    Channels.ChannelAltering(channel, Data.ActionType.Create);
                    Article m = new Article();
                    m.ContentId = Guid.NewGuid();
                    m.Subject = "欢迎使用UECMS";
                    m.UserName = username;

                    m.Body = "UECMS是一款基于微软.NET平台开发的网站内容管理系统，旨在帮用户加快网站开发的速度和降低网站开发的成本，同时为用户提供一个安全、稳定、易用的网站基础平台。自2007年开始设计开发并发布第一个版本以来，UECMS团队不断收集总结各方意见，不断完善原功能、创意新功能，系统目前已经基本成熟，是政府、企业、学校、媒体及个人建站的理想选择！";
                    m.Description = m.Body;
                    m.Recommends = "|2|3|";
                    m.Source = "原创";
                    // Channel ids are fixed numbers here, not read back from the channels created
                    // above.
                    m.ChannelId = 1;
                    m.State = Data.ApproveState.Approved;
                    m.ApprovedBy = username;
                    Accessor.Access(m, Data.ActionType.Create);

                    channel = new Channel();
                    channel.Display = 0;
                    channel.ChannelCode = "vote";
                    channel.ChannelName = "投票";
                    channel.ContentType = 1005;
                    channel.ChannelTemplate = "vt_list.htm";
                    channel.ContentTemplate = "vt_show.htm";

                    Channels.ChannelAltering(channel, Data.ActionType.Create);
                    Vote v = new Vote();
                    v.ContentId = Guid.NewGuid();
                    v.Subject = "您是如何知道本站的？";
                    v.UserName = username;
                    v.Description = "您是如何知道本站的？请选择.";
                    v.Options = "搜索引擎|报纸杂志|宣传手册|朋友介绍";
                    v.EndDate = DateTime.Now.AddYears(1);
                    v.Mode = VoteMode.Radio;
                    v.ChannelId = 2;
                    v.State = Data.ApproveState.Approved;
                    v.ApprovedBy = username;
                    Accessor.Access(v, Data.ActionType.Create);
                }
                catch  
                { 
                
                }
            }
            return true;

        }

        /// <summary>
        /// Registers each subfolder of the template area as a theme enum item under parent 1, and
        /// each top-level .htm file as a template page of theme 1. It then queues the side-content
        /// and home page builds. Any exception ends the method without a message and skips the
        /// remaining work.
        /// </summary>
        private void IndexTemplate()
        {
            try
            {
                // template
                Meta.Data.EnumItem areaItem = Meta.Data.Dictionarys.GetDDItem (1);
                int i = 1;
                // Dictionary item 1 gives the path under ~/templets/. If that folder is missing,
                // themes and templates are skipped, but the tasks are still queued.
                string templetPath = MContext.MapPath ("~/templets/" + Meta.Data.Dictionarys.GetPathString (areaItem, true, "/"));
                if (Directory.Exists (templetPath))
                {
                    string[] directorys = Directory.GetDirectories (templetPath);
                    foreach (string directory in directorys)
                    {
                        string[] items = directory.Split (new char[] { Path.DirectorySeparatorChar });
                        string themeName = items [items.Length - 1];
                        Meta.Data.EnumItem newItem = new Meta.Data.EnumItem ();
                        newItem.Code = themeName;
                        newItem.EnumType = "theme";
                        newItem.ParentId = 1;
                        Meta.Data.DataHelper.Execute (newItem, Data.ActionType.Create);
                        i++;
                    }
                    // The cached theme list is dropped so later reads see the items just created.
                    MCache.Remove ("enum-theme");
                    i = 1;
                    string[] files = Directory.GetFiles (templetPath);
                    foreach (string file in files)
                    {
                        string ext = Path.GetExtension (file);
                        if (ext.ToLower () == ".htm")
                        {
                            TemplatePage tp = new TemplatePage ();
                            tp.Name = Path.GetFileNameWithoutExtension (file);
                            tp.CreateDate = DateTime.Now;
                            tp.FileName = Path.GetFileName (file);
                            tp.ThemeId = 1;
                            // Underscore templates get a static page path, e.g. _news.htm gives
                            // /news/index.html.
                            if (tp.FileName.StartsWith ("_"))
                            {
                                tp.StaticPage = "/" + tp.Name.Substring (1) + "/index.html";
                            }
                            Templates.Access (tp, Data.ActionType.Create);
                            i++;
                        }
                    }
                }
                // These tasks are handed to the async runtime rather than run within this
                // callback. The strings are their display labels.
                TaskGeneratSideContents taskSide = new TaskGeneratSideContents (new List<Content> (), true);
                Meta.Tasking.AsyncTaskRuntime.Instance ().RegistTask (taskSide, "初始化页面");

                TaskBuildSite index = new TaskBuildSite ();
                Meta.Tasking.AsyncTaskRuntime.Instance ().RegistTask (index, "更新首页");
                // A collect definition in install/test.xml is imported if the file exists;
                // otherwise the method returns here.
                string filename = this.Page.MapPath ("~/install/test.xml");
                 if (!File.Exists (filename)){
                     return;
                 }
                 using (Stream stream = File.Open (filename, FileMode.Open))
                 {
                     CollectItem item = CollectAccess.GetCollect (stream);
                     CollectAccess.Access (item, Data.ActionType.Create);
                 }
              
                  
            }
            catch { 
            }
        }
         
        /// <summary>
        /// 执行SQL文件
        /// </summary>
        /// <param name="filePath">文件完整路径</param>
        /// <returns>执行成功或失败</returns>
        public bool ExecuteSqlInFile(string filePath)
        {
            // Runs each GO-separated batch of the file on one connection from the metasql
            // connection string, reading the file as gb2312 and putting the configured table
            // prefix in place of {prefix}. The connection is opened before the file check, and
            // finally closes it on every return path. The first batch that throws stores its
            // message in progress and returns false. Earlier batches are not rolled back.
            SqlConnection connection = null;
             
            try
            {
                string sqlScript = "";
                 
                connection = new SqlConnection(ConfigurationManager.ConnectionStrings["metasql"].ConnectionString);
                connection.Open();
                if (!File.Exists(filePath))
                {
                    progress = "未找到脚本文件" + filePath;
                    return false;
                }
                using (StreamReader reader = new StreamReader(filePath, Encoding.GetEncoding("gb2312")))
                {
                    using (SqlCommand command = new SqlCommand())
                    {
                        command.Connection = connection;
                        try
                        {
                            while ((sqlScript = ReadNextSqlFromStream(reader)) != null)
                            {
                                command.CommandText = sqlScript.Replace("{prefix}", Meta.Data.DataHelper.Tableprefix);
                                command.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ex)
                        {
                            progress = ex.Message;
                            return false;
                        }
                    }
                    reader.Close();
                    return true;
                }
            }
            finally { 
                connection.Close();
            }
        }


        /// <summary>
        /// Returns the next batch, made of the lines up to one that reads GO in any case once
        /// trailing spaces are trimmed; each line keeps a newline. Example: the lines "select 1",
        /// "go", "select 2" yield "select 1", then "select 2", then null. At end of file any
        /// leftover text is returned, otherwise null. A read error also returns null, which the
        /// caller treats as the end of the script.
        /// </summary>
        private static string ReadNextSqlFromStream(StreamReader reader)
        {
            try
            {
                StringBuilder sqlStatement = new StringBuilder();
                while (true)
                {
                    string line = reader.ReadLine();
                    if (line == null)
                    {

                        if (sqlStatement.Length > 0)
                        {
                            return sqlStatement.ToString();
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else if (line.TrimEnd().ToUpper() == "GO")
                    {
                        break;
                    }
                    else
                    {
                        sqlStatement.Append(line + Environment.NewLine);
                    }
                }
                return sqlStatement.ToString();
            }
            catch
            {
                return null;
            }
        }
    }
}
