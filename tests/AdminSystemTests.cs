using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The admin console's system screens (web/admin/) on an installed site: generation, settings, plug-in configs,
    /// login providers, payment, scores, scheduled and background tasks, database tools, site files and vouchers.
    /// </summary>
    [Collection("Data")]
    public class AdminSystemTests : IClassFixture<InstalledSite>
    {
        /// <summary>
        /// The one installed site shared by every test in the class; xUnit builds it once and
        /// passes it to each test instance.
        /// </summary>
        private readonly InstalledSite site;

        public AdminSystemTests(InstalledSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// Reads the file from disk on each call, so an assertion sees what the page saved just
        /// before.
        /// </summary>
        private string Config(string file)
        {
            return File.ReadAllText(site.Site.Config(file));
        }

        private string SitePath(string path)
        {
            return Path.Combine(site.Site.Root, path);
        }

        /// <summary>
        /// The generator page is hit three ways: anonymously, on its default channel tab and on the
        /// whole-site tab g=3.
        /// </summary>
        [Fact]
        public void GenerationRefusesTheChannelTabWithoutALicenceAndBuildsTheSiteFromItsTab()
        {
            // The permission check comes first: a visitor is sent to the admin login.
            Browser visitor = site.Browser();
            visitor.Get("admin/generator.aspx");
            Assert.Equal("/admin/login.aspx", visitor.Location);

            // The channel tab checks the licence (Meta.Keys.Validate) and refuses.
            Browser browser = site.AdminBrowser();
            Assert.Contains("系统错误", browser.Get("admin/generator.aspx"));
            // Takes the first *.log file under logs; the refused licence must have been written
            // there.
            Assert.Contains("LicenseException", File.ReadAllText(Directory.GetFiles(SitePath("logs"), "*.log")[0]));

            // The tabs, the custom generator of meta.config, and the whole site's tab, which queues the builds.
            string page = browser.Get("admin/generator.aspx?g=3");
            Assert.Contains("<a href='generator.aspx?g=0'>Channel</a>", page);
            Assert.Contains("<a href='generator.aspx?g=4'>", page);
            // Removing the channel index first makes its reappearance proof that the queued build
            // ran.
            File.Delete(SitePath("news/index.html"));
            // The callback flags turn on gchannel, gsp and gside and leave top, date and gcontent
            // off.
            Assert.Contains("tasks executed", browser.Post("__CALLBACKID", "ctl00", "__CALLBACKPARAM",
                "&top=false&date=false&gcontent=false&gchannel=true&gsp=true&gside=true"));
            Assert.Contains("个任务在执行", browser.Post("__CALLBACKID", "progress", "__CALLBACKPARAM", ""));
            // Polls up to 300 times at 100 ms, about 30 s, for the build to write the file.
            for (int i = 0; i < 300 && !File.Exists(SitePath("news/index.html")); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(SitePath("news/index.html")));
            // Then waits, as long again, for the progress callback to report no running tasks;
            // this wait asserts nothing.
            for (int i = 0; i < 300 && !browser.Post("__CALLBACKID", "progress", "__CALLBACKPARAM", "").Contains("有0个任务在执行"); i++)
                Thread.Sleep(100);
        }

        [Fact]
        public void RunningBackgroundJobsAreListedAndStopped()
        {
            Browser browser = site.AdminBrowser();
            // Without a top count the content build pages through up to a million contents: it runs a while.
            browser.Get("admin/generator.aspx?g=3");
            // Only gcontent is on here, so the long content build is the job that shows in the
            // task list.
            browser.Post("__CALLBACKID", "ctl00", "__CALLBACKPARAM", "&top=false&date=false&gcontent=true&gchannel=false&gsp=false&gside=false");
            string jobs = browser.Get("admin/tasks.aspx");
            Assert.Contains("<td>Site update contents</td>", jobs);
            Assert.Contains("style=\"width:60px;\">运行</", jobs);
            // The build hands pages to child jobs too: each is stopped in turn.
            for (int i = 0; i < 100 && browser.Get("admin/tasks.aspx").Contains("stop$0"); i++)
                browser.Submit("__EVENTTARGET", "tasks$skin$gridView", "__EVENTARGUMENT", "stop$0");
            // browser.Page is the task page fetched by the loop's last check, after up to 100 stop
            // clicks.
            Assert.Contains("当前共有0个任务在执行", browser.Page);
        }

        [Fact]
        public void SiteAndUploadSettingsAreSavedInGeneralConfigAndChangeTheSite()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/settings.aspx?f=siteinfo");
            // Fields go as name, value pairs; the saved title must then reach both general.config
            // and the rendered home page.
            Assert.Contains("设置成功", browser.Submit("SiteTitle", "Harbour news", "HomePage", "index.html", "HomePageTemplate", "index.html", "ok", "确定"));
            Assert.Contains("<SiteTitle>Harbour news</SiteTitle>", Config("general.config"));
            Assert.Contains("<title>Harbour news</title>", browser.Get("index.aspx"));

            // A skin name that leaves the skin folder shows the site info instead.
            Assert.Contains("SiteTitle", browser.Get("admin/settings.aspx?f=../login"));

            // Registration: unticked boxes are saved as false.
            browser.Get("admin/settings.aspx?f=regset");
            browser.Submit("UsernameExpression", "[a-z]+", "PasswordExpression", "(.*)", "DefaultRegisteUserGroup", "2", "ok", "确定");
            Assert.Contains("<AllowRegister>false</AllowRegister>", Config("general.config"));

            // Watermark and uploads; an unreadable font size falls back to 8.
            // The box labelled picture sends type 1, the one that is drawn.
            Assert.Matches("value=\"1\"[^>]*/><label[^>]*>图片<", browser.Get("admin/watermark.aspx"));
            browser.Submit("wstu", "1", "wpos", "5", "wtext", "harbour", "wsize", "big", "wtran", "7", "filepath", "~/upload/", "filelink", "~/upload/", "filetypes", "jpg,png", "btOk", "确定");
            // Read once: every assertion below checks the same save.
            string config = Config("general.config");
            Assert.Contains("<WatermarkType>1</WatermarkType>", config);
            Assert.Contains("<WatermarkStatus>5</WatermarkStatus>", config);
            Assert.Contains("<WatermarkText>harbour</WatermarkText>", config);
            Assert.Contains("<WatermarkFontSize>8</WatermarkFontSize>", config);
            Assert.Contains("<Filetypes>jpg,png</Filetypes>", config);
        }

        [Fact]
        public void LoginProvidersAreAddedSwitchedAndConfigured()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/adminpassport.aspx");
            // Adds a second provider named partner with the same assembly type the lormetia entry
            // uses.
            browser.Submit("txtName", "partner", "txtmodule", "Meta.Contents.LORMETIA, Meta", "btCreate", "添加");
            Assert.Contains("Name=\"partner\"", Config("passport.config"));
            // Switching state to start sets Enable on the Passports element itself, not on a
            // provider.
            browser.Submit("state", "start");
            Assert.Matches("<Passports[^>]* Enable=\"true\"", Config("passport.config"));
            // enable$0 acts on the first grid row, lormetia; Delete$1 below removes the second,
            // the partner just added.
            browser.Submit("__EVENTTARGET", "passport$skin$gridView", "__EVENTARGUMENT", "enable$0");
            Assert.Contains("Name=\"lormetia\" Assembly=\"Meta.Contents.LORMETIA, Meta\" Enable=\"true\"", Config("passport.config"));
            browser.Submit("__EVENTTARGET", "passport$skin$gridView", "__EVENTARGUMENT", "Delete$1");
            Assert.DoesNotContain("partner", Config("passport.config"));

            // The provider's own config object, through the list's setting link.
            Assert.Contains("href=\"configeditor.aspx?name=lormetia&amp;t=pass&amp;ret=adminpassport\"", browser.Page);
            browser.Get("admin/configeditor.aspx?name=lormetia&t=pass&ret=adminpassport");
            browser.Submit("ApiKey", "harbour", "AppUrl", "http://127.0.0.1:1/", "Secret", "s3", "ok", "确定");
            Assert.Contains("<ApiKey>harbour</ApiKey>", Config("lormetia.config"));
            // A config of another type, named by t: a number that does not read is refused and nothing is saved.
            browser.Get("admin/configeditor.aspx?name=general.config&t=Meta.Contents.SiteConfig,Meta");
            browser.Submit("WorkerThreads", "ten", "Copyright", "harbour", "ok", "确定");
            Assert.Contains("设置失败! WorkerThreads 的值无效: ten", browser.Page);
            Assert.DoesNotContain("<Copyright>harbour</Copyright>", Config("general.config"));
            // An unknown config name under t=pass gets an error page instead of an editor.
            Assert.Contains("did not find configuration types", browser.Get("admin/configeditor.aspx?name=none&t=pass"));
        }

        [Fact]
        public void PaymentInterfacesAreAddedListedAndDeleted()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/payeditor.aspx");
            // A new interface of the Testpay type; a successful save redirects to the list.
            browser.Submit("name", "Counter", "type", "Meta.Contents.Testpay, Meta", "imageurl", "", "comment", "pay at the counter", "callapi", "", "ok", "确定");
            Assert.Equal("/admin/adminpay.aspx", browser.Location);
            // The new entry is saved with ID 3, which the list's edit link then uses.
            Assert.Contains("ID=\"3\" Name=\"Counter\" Type=\"Meta.Contents.Testpay, Meta\"", Config("payment.config"));
            string list = browser.Get("admin/adminpay.aspx");
            Assert.Contains("pay at the counter", list);
            Assert.Contains("payeditor.aspx?n=3", list);
            // delete$2 is the third grid row, the Counter entry just added.
            browser.Submit("__EVENTTARGET", "pay$skin$gridView", "__EVENTARGUMENT", "delete$2");
            Assert.DoesNotContain("Counter", Config("payment.config"));
        }

        [Fact]
        public void ScoreTypesRatiosAndRulesAreSaved()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/scoreeditor.aspx");
            // Maps the new score type onto the Extend2 column; name, unit, rate and initial value
            // are stored as posted.
            browser.Submit("name", "金币", "unit", "枚", "rate", "2", "initial", "10", "exchange", "", "extend", "Extend2", "ok", "确定");
            Assert.Contains("ExtendName=\"Extend2\" Name=\"金币\" Unit=\"枚\" Rate=\"2\" Initial=\"10\"", Config("scoreset.config"));
            Assert.Contains("scoreeditor.aspx?n=金币", browser.Get("admin/adminscore.aspx"));

            // An extended score column already taken by another score type is refused.
            browser.Get("admin/scoreeditor.aspx");
            Assert.Contains("已被使用", browser.Submit("name", "银币", "unit", "枚", "rate", "1", "initial", "0", "extend", "Extend1", "ok", "确定"));
            Assert.DoesNotContain("银币", Config("scoreset.config"));
            // Nor is it saved with the next type.
            browser.Get("admin/scoreeditor.aspx");
            // A valid save after the refused one must not bring the refused 银币 type along.
            browser.Submit("name", "铜币", "unit", "枚", "rate", "1", "initial", "0", "extend", "Extend3", "ok", "确定");
            Assert.Contains("Name=\"铜币\"", Config("scoreset.config"));
            Assert.DoesNotContain("银币", Config("scoreset.config"));

            browser.Get("admin/adminscoreratio.aspx");
            // A ratio of 1.5 for group 2 on score type 0, saved under the attribute name Reta.
            browser.Submit("idtype", "0", "txtID", "2", "txtValue", "1.5", "create", "添加");
            Assert.Contains("GroupId=\"2\" ScoreType=\"0\" Reta=\"1.5\"", Config("scoreratioset.config"));

            // The rules list (on the score page) links a rule to its editor.
            browser.Get("admin/adminscore.aspx");
            // The rule id is a fixed value that the installed site already holds.
            string rule = "scorerule.aspx?id=8d1f6c1e-5b7a-4a57-9d1e-3c2b1a0f0001";
            Assert.Contains(rule, browser.Page);
            browser.Get("admin/" + rule);
            // v1 and v2 are the rule items' values: 8 is saved as given, the unreadable x as 0.
            browser.Submit("Name", "内容", "ScoreName", "积分", "Enabled", "on", "v1", "8", "v2", "x", "v3", "1", "ok", "确定");
            Assert.Contains("<ScoreRuleItem Id=\"1\" Name=\"发表\" Value=\"8\" />", Config("scoreruleset.config"));
            Assert.Contains("<ScoreRuleItem Id=\"2\" Name=\"评论\" Value=\"0\" />", Config("scoreruleset.config"));
        }

        [Fact]
        public void ATaskAddedInTheEditorRunsOnTheScheduler()
        {
            // Queues one unsent message with a mobile number, which the sender task below must
            // deliver.
            site.Scalar("insert into meta_Emsg (Priority, Entime, Subject, Body, Email, Mob, Sent) values (5, '2026-01-01', 'hello', 'body', '', '13800000000', 0)");
            Browser browser = site.AdminBrowser();
            browser.Get("admin/taskeditor.aspx");
            // Posts an unreadable interval and an hour of 30; the asserted node shows how the
            // editor stores them, and threadType 0 is saved as Single.
            browser.Submit("name", "send", "tasktype", "Meta.Contents.EsmgSender, Meta", "threadType", "0", "enabled", "on", "interval", "x", "hour", "30", "minute", "5", "txtparams", "", "ok", "确定");
            Assert.Equal("/admin/admintasks.aspx", browser.Location);
            Assert.Contains("<TaskNode Interval=\"760\" Hour=\"0\" Minute=\"5\" Timing=\"false\" Name=\"send\" TaskType=\"Meta.Contents.EsmgSender, Meta\" ThreadType=\"Single\" Enabled=\"true\"", Config("tasks.config"));

            string list = browser.Get("admin/admintasks.aspx");
            Assert.Contains("taskeditor.aspx?n=send", list);
            // Starts the scheduler that the run-now callback below goes through.
            Assert.Contains("Task service started", browser.Submit("start", "启动"));
            Assert.EndsWith(", 1", browser.Post("__CALLBACKID", "tasks", "__CALLBACKPARAM", "#####").Trim());

            // Run now: the scheduler's task sends the queued message (the text goes to the SMS stand-in).
            Assert.Contains("cell#", browser.Post("__CALLBACKID", "tasks", "__CALLBACKPARAM", "send:1:cell"));
            Assert.Equal(true, site.Scalar("select Sent from meta_Emsg where Subject='hello'"));
            Assert.Contains("13800000000\tbody", File.ReadAllText(SitePath("logs/sms.txt")));
            // Stops the service again so it is not left running on the shared site.
            browser.Submit("stop", "停止");
        }

        [Fact]
        public void TaskEditorShowsTheSavedThreadTypeAndSavesItBack()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/taskeditor.aspx");
            // threadType 1 is stored as Multi.
            browser.Submit("name", "multi", "tasktype", "Meta.Contents.IndexGenerator, Meta", "threadType", "1", "ok", "确定");
            // Saved unchanged: a browser posts the option shown selected.
            browser.Get("admin/taskeditor.aspx?n=multi");
            // If the editor marked no option selected, the regex group is empty and an empty
            // thread type is posted, failing the assert below.
            browser.Submit("threadType", Regex.Match(browser.Page, "<option selected=\"selected\" value=\"(\\d)\">").Groups[1].Value, "ok", "确定");
            Assert.Contains("Name=\"multi\" TaskType=\"Meta.Contents.IndexGenerator, Meta\" ThreadType=\"Multi\"", Config("tasks.config"));
        }

        [Fact]
        public void DatabaseIsBackedUpAndSqlRun()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/admindb.aspx");
            // The backup path is a site-relative ~ path; the file must exist and not be empty.
            Assert.Contains("数据库备份成功", browser.Submit("path", "~/upload/test.bak", "backup", "备份"));
            Assert.True(new FileInfo(SitePath("upload/test.bak")).Length > 0);

            browser.Get("admin/admindb.aspx");
            // An empty path with the sql button runs the statement instead of backing up.
            Assert.Contains("执行成功", browser.Submit("path", "", "sqltext", "update meta_article set Subject='renamed' where Id=1", "sql", "执行"));
            Assert.Equal("renamed", site.Scalar("select Subject from meta_article where Id=1"));
            // A failing statement is logged (the screen reports every statement as run).
            browser.Submit("path", "", "sqltext", "update nosuchtable set a=1", "sql", "执行");
            // Only the log shows the failure: the first *.log file must name the missing table.
            Assert.Contains("nosuchtable", File.ReadAllText(Directory.GetFiles(SitePath("logs"), "*.log")[0]));
        }

        [Fact]
        public void SiteFoldersAreCreatedListedAndDeletedInsideTheSiteOnly()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/sitefiles.aspx?cif=upload");
            // The files callback's parameter is the new folder's name, created inside the folder
            // given by cif.
            browser.Post("__CALLBACKID", "files", "__CALLBACKPARAM", "photos");
            Assert.True(Directory.Exists(SitePath("upload/photos")));
            string page = browser.Get();
            // Folders are listed with a leading colon, the same form SelectFile takes when the
            // folder is deleted at the end.
            Assert.Contains("divClick(this,&#39;:photos&#39;)", page);
            // A file name with a quote stays inside the click handler's string.
            File.WriteAllText(SitePath("upload/o'neil.txt"), "x");
            Assert.Contains("divClick(this,&#39;o\\u0027neil.txt&#39;)", browser.Get());
            // The click handler looks up the element whose id ends in SelectFile, the field that
            // Delete and Download post below.
            Assert.Matches("function divClick\\(e,name\\)\\{\\s*document.getElementById\\('[^']*SelectFile'\\)", page);
            // The upload control's button and progress have their places.
            Assert.Contains("<span id=\"spanButtonPlaceholder\"></span><div id=\"divFileProgressContainer\"></div>", page);

            // A folder outside the site is refused.
            browser.Post("__CALLBACKID", "files", "__CALLBACKPARAM", "../../escaped");
            Assert.False(Directory.Exists(Path.Combine(site.Site.Root, "../escaped")));

            browser.Submit("SelectFile", ":photos", "Delete", "删除");
            Assert.False(Directory.Exists(SitePath("upload/photos")));
        }

        [Fact]
        public void SiteFileIsDownloadedWithoutThePageAfterIt()
        {
            File.WriteAllText(SitePath("upload/tide.txt"), "tide table\n");
            Browser browser = site.AdminBrowser();
            browser.Get("admin/sitefiles.aspx?cif=upload");
            // The response must be exactly the file's bytes, with no page markup following them.
            Assert.Equal("tide table\n", browser.Post("SelectFile", "tide.txt", "Download", "下载"));
        }

        [Fact]
        public void SiteFileIsUploadedIntoTheFolderShown()
        {
            Browser browser = site.AdminBrowser();
            string page = browser.Get("admin/sitefiles.aspx?cif=upload");
            // What the page's upload control posts: the file, with the page's session id and folder.
            browser.Url = "a.ashx?ASPSESSID=" + Regex.Match(page, "\"ASPSESSID\":\"([^\"]+)\"").Groups[1].Value + "&path=" + Regex.Match(page, "\"path\":\"([^\"]+)\"").Groups[1].Value;
            browser.Page = "name=\"Filedata\"";
            browser.Referer = "http://127.0.0.1/admin/sitefiles.aspx?cif=upload";
            // The handler answers with the stored file's name.
            Assert.Equal("chart.txt", browser.Upload("Filedata", "chart.txt", System.Text.Encoding.ASCII.GetBytes("chart\n")));
            Assert.Equal("chart\n", File.ReadAllText(SitePath("upload/chart.txt")));
        }

        [Fact]
        public void VoucherCodesAreIssuedForAnActivityAndSent()
        {
            Guid activity = Guid.NewGuid();
            // An activity dated 2100 whose ContentId is a fresh Guid; the voucher codes are keyed
            // to that Guid as OwnerId.
            site.Scalar("insert into meta_activity (ContentId, UserId, Subject, Actedate, State, ChannelId) values ('" + activity + "', 1, 'Open day', '2100-01-01', 1, -1)");
            int id = Convert.ToInt32(site.Scalar("select Id from meta_activity where Subject='Open day'"));
            Browser browser = site.AdminBrowser();
            // An id 100 past the new one names no activity.
            Assert.Contains("活动不存在", browser.Get("admin/vouchlist.aspx?t=act&id=" + (id + 100)));

            browser.Get("admin/vouchlist.aspx?t=act&id=" + id);
            string page = browser.Submit("create", "生成");
            // The issued code is read from the database and must appear on the page.
            string key = site.Scalar("select Skey from meta_VouchCode where OwnerId='" + activity + "'").ToString();
            Assert.Contains(key, page);
            browser.Submit("send", "全部通知");
            Assert.Equal(true, site.Scalar("select Sended from meta_VouchCode where Skey='" + key + "'"));
            // The notice goes out as a queued message to the admin's address with the activity's
            // subject and the code in its body.
            Assert.Contains(key, site.Scalar("select Body from meta_Emsg where Subject='Open day' and Email='admin@example.com'").ToString());
        }

        /// <summary>
        /// A package: update.xml (described by the given elements) copies {name}.htm to ~/{name}/ and runs {name}.sql,
        /// which creates the table {name}.
        /// </summary>
        private static byte[] Package(string name, string describe)
        {
            // ToArray is called after the using block: disposing the ZipOutputStream finishes the
            // archive, and a closed MemoryStream still hands back its bytes.
            MemoryStream zip = new MemoryStream();
            using (ZipOutputStream output = new ZipOutputStream(zip))
            {
                // Three entries: update.xml naming the SQL file and the htm's destination, the SQL
                // with its {prefix} placeholder, and the htm whose content is just the name.
                foreach (string[] file in new[] {
                    new[] { "update.xml", "<root>" + describe + "<SqlFile>" + name + ".sql</SqlFile><Files><FileItem FileName=\"" + name + ".htm\" DestPath=\"~/" + name + "/" + name + ".htm\" /></Files></root>" },
                    new[] { name + ".sql", "create table {prefix}" + name + " (id int)" }, new[] { name + ".htm", name } })
                {
                    output.PutNextEntry(new ZipEntry(file[0]));
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(file[1]);
                    output.Write(bytes, 0, bytes.Length);
                }
            }
            return zip.ToArray();
        }

        /// <summary>The app server stand-in serving the site copy's folder apps/, named by meta.config appserver.</summary>
        private StandInProcess AppServer()
        {
            Directory.CreateDirectory(SitePath("apps"));
            StandInProcess server = new StandInProcess("AppServer", "--packages \"" + SitePath("apps") + "\" --apikey API_KEY_PLACEHOLDER --secret API_SECRET_PLACEHOLDER");
            File.WriteAllText(site.Site.Config("meta.config"), Regex.Replace(Config("meta.config"), "key=\"appserver\" value=\"[^\"]*\"", "key=\"appserver\" value=\"http://127.0.0.1:" + server.Port + "/\""));
            return server;
        }

        /// <summary>What the install and update pages' script does: download (0), wait, copy the files (2), run the scripts (3), wait.</summary>
        private static void Install(Browser browser, string code)
        {
            // Each callback is a step digit followed by the package code: 0 starts the download, 1
            // reads the status, 2 copies files, 3 runs scripts.
            browser.Callbacks("0" + code);
            // Polls the status for up to 30 s until it ends with DownloadCompleted.
            for (int i = 0; i < 300 && !browser.Callbacks("1" + code)[0].EndsWith("DownloadCompleted"); i++) Thread.Sleep(100);
            browser.Callbacks("2" + code, "3" + code);
            // Then polls, as long again, for UpdateCompleted.
            for (int i = 0; i < 300 && !browser.Callbacks("1" + code)[0].EndsWith("UpdateCompleted"); i++) Thread.Sleep(100);
        }

        [Fact]
        public void AnAppOfTheServersClassesIsInstalledFromTheAppsSection()
        {
            using (AppServer())
            {
                File.WriteAllBytes(SitePath("apps/hello.zip"), Package("hello", "<AppName>Hello</AppName><AppClass>工具</AppClass><Version>1.0</Version>"));
                Browser browser = site.AdminBrowser();
                Assert.Contains("left.aspx?l=7", browser.Get("admin/default.aspx"));
                Assert.Contains("<a href=\"/admin/installapp.aspx?c=1\" target=\"mainFrame\">工具</a>", browser.Get("admin/left.aspx?l=7"));
                // The install page's script gets the app's code as its path.
                Assert.Contains("path='hello';update();", browser.Get("admin/installapp.aspx?c=1"));
                Install(browser, "hello");
                Assert.Equal("hello", File.ReadAllText(SitePath("hello/hello.htm")));
                // A zero count proves the script ran with the prefix replaced by meta_.
                Assert.Equal(0, Convert.ToInt32(site.Scalar("select count(*) from meta_hello")));
                // The installed mark is polled for up to 10 s before the assert.
                for (int i = 0; i < 100 && !browser.Get("admin/installapp.aspx?c=1").Contains("value='已安装'"); i++) Thread.Sleep(100);
                Assert.Contains("value='已安装'", browser.Page);
            }
        }

        [Fact]
        public void AnUploadedAppZipIsInstalledWithoutTheServer()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/installapp.aspx");
            // The page answers an uploaded zip with an empty path, so Install follows with an
            // empty code.
            Assert.Contains("path='';update();", browser.Upload("upload", "upapp.zip", Package("upapp", ""), "install", "安装"));
            Install(browser, "");
            Assert.Equal("upapp", File.ReadAllText(SitePath("upapp/upapp.htm")));
            Assert.Equal(0, Convert.ToInt32(site.Scalar("select count(*) from meta_upapp")));
            // Polls up to 10 s for the app's record with code upapp to be written.
            for (int i = 0; i < 100 && site.Scalar("select Id from meta_AppSoft where Code='upapp'") == null; i++) Thread.Sleep(100);
            Assert.NotNull(site.Scalar("select Id from meta_AppSoft where Code='upapp'"));
        }

        [Fact]
        public void TheDashboardOffersTheServersNewerPatchAndTheUpdatePageAppliesIt()
        {
            using (AppServer())
            {
                Browser browser = site.AdminBrowser();
                // With the apps folder empty the server has no patch, so the dashboard offers no
                // update link.
                Assert.DoesNotContain("update.aspx", browser.Get("admin/main.aspx"));
                // No AppClass makes this a patch; its file name 20601 becomes its code and later
                // the patchnum setting.
                File.WriteAllBytes(SitePath("apps/20601.zip"), Package("patched", "<Version>5.0.0.20601</Version>"));
                Assert.Contains("update.aspx?v=5.0.0.20510", browser.Get("admin/main.aspx"));
                Assert.Contains("20601：5.0.0.20601", browser.Get("admin/update.aspx?v=5.0.0.20510"));
                Install(browser, "");
                Assert.Equal("patched", File.ReadAllText(SitePath("patched/patched.htm")));
                Assert.Equal(0, Convert.ToInt32(site.Scalar("select count(*) from meta_patched")));
                // Installing the patch records its code as patchnum.
                Assert.Contains("key=\"patchnum\" value=\"20601\"", Config("meta.config"));
                // Asking with the patch's own version finds nothing newer, and the page reports
                // the site up to date.
                Assert.Contains("已经是最新版本", browser.Get("admin/update.aspx?v=5.0.0.20601"));
            }
        }
    }
}
