/*
 * Checks the core services outside the control layer: URL rewriting through meta.config rules,
 * named links, the task scheduler reading tasks.config, the file watcher and its shared queue,
 * word segmentation, and RSA file signatures. RecordingTask keeps in static fields what the
 * scheduler hands it, so a test can inspect a configured task after running it. The scheduler test
 * saves the text of tasks.config first and writes it back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;
using Meta.Tasking;
using Meta.Watching;
using Meta.Watching.ComponentModel;
using Meta.WordSeg;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The static fields let the test see the instance the scheduler creates: Deserialize receives
    /// the node's Comments, and Execute receives the running Task.
    /// </summary>
    public class RecordingTask : ITask
    {
        public static string Comments;
        public static Task Executed;

        public void Execute(Task t)
        {
            Executed = t;
        }

        public void Deserialize(string comments)
        {
            Comments = comments;
        }
    }

    public class CoreTests
    {
        [Fact]
        public void RequestPathIsRewrittenByTheMetaConfigRuleTable()
        {
            using (Site site = new Site())
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(site.Config("meta.config"));
                XmlElement rule = doc.CreateElement("RewriterRule");
                // The rule captures the file name, so service/news.html becomes
                // api.ashx?server=news.
                rule.SetAttribute("LookFor", "~/service/(\\w+)\\.html");
                rule.SetAttribute("SendTo", "~/api.ashx?server=$1");
                doc.SelectSingleNode("/meta/Rewriter/Rules").AppendChild(rule);
                doc.Save(site.Config("meta.config"));

                // The rewritten path is served by api.ashx, which answers -1 to a request with no form;
                // a path the rule does not match whole is not rewritten.
                Assert.Equal("-1", site.Get("service/news.html"));
                Assert.NotEqual("-1", site.Get("service/news.html/x"));
            }
        }

        [Fact]
        public void NamedLinkIsResolvedFromUrlsConfig()
        {
            // FormatUrl fills the link's placeholders in argument order (id=5, cid=2), and an
            // unknown name resolves to # instead of null.
            Assert.Equal("~/admin/login.aspx", Urls.GetUrl("AdminLogin"));
            Assert.Equal("~/content.aspx?id=5&cid=2", Urls.FormatUrl("contentview", 5, 2));
            Assert.Equal("#", Urls.GetUrl("nosuchlink"));
        }

        [Fact]
        public void ConfiguredTaskIsRunByTheScheduler()
        {
            // The file is read first so the finally block can restore it whatever the test saved.
            string file = MContext.MapPath(AppSettings.ConfigPath + "tasks.config");
            string original = File.ReadAllText(file);
            try
            {
                TaskConfig config = TaskConfig.GetConfig();
                config.Items.Add(new TaskNode { Name = "rec", TaskType = typeof(RecordingTask).AssemblyQualifiedName, Enabled = true, Comments = "hello", Interval = 5 });
                config.Items.Add(new TaskNode { Name = "off", TaskType = typeof(RecordingTask).AssemblyQualifiedName, Enabled = false });
                ConfigManager.SaveConfig(config);

                // Only enabled nodes are loaded, so off is absent. The rec task is run by hand
                // rather than after its interval, and its Interval of 5 appears as Minutes.
                TaskRuntime.Instance().Start();
                Assert.True(TaskRuntime.Instance().Started);
                Assert.False(TaskRuntime.Instance().CurrentTasks.ContainsKey("off"));
                Task task = (Task)TaskRuntime.Instance().CurrentTasks["rec"];
                task.ExecuteTask();
                Assert.Same(task, RecordingTask.Executed);
                Assert.Equal("hello", RecordingTask.Comments);
                Assert.Equal(5, task.Minutes);
            }
            finally
            {
                TaskRuntime.Instance().Stop();
                File.WriteAllText(file, original);
            }
        }

        [Fact]
        public void TaskNodeDisablesItselfWhenTheTypeIsNoTask()
        {
            // A type that loads but is not an ITask makes TaskInstance return null and switch the
            // node off; a type that cannot be found also returns null but leaves Enabled true.
            TaskNode notask = new TaskNode { Name = "x", TaskType = typeof(CoreTests).AssemblyQualifiedName, Enabled = true };
            Assert.Null(notask.TaskInstance());
            Assert.False(notask.Enabled);

            TaskNode missing = new TaskNode { Name = "y", TaskType = "No.Such.Type, Nowhere", Enabled = true };
            Assert.Null(missing.TaskInstance());
            Assert.True(missing.Enabled);
        }

        [Fact]
        public void ChangedStaticPageIsDetectedByTheWatcherUnlessAnnounced()
        {
            string dir = Path.Combine(Path.GetTempPath(), "watch-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string page = Path.Combine(dir, "index.html");
            string other = Path.Combine(dir, "other.html");
            File.WriteAllText(page, "<p>1</p>");
            File.WriteAllText(other, "<p>1</p>");
            FileWatcher watcher = new FileWatcher();
            ManualResetEvent changed = new ManualResetEvent(false);
            string changedFile = null;
            watcher.FileChanged += delegate(object sender, FileSystemEventArgs e)
            {
                changedFile = e.FullPath;
                changed.Set();
            };
            try
            {
                watcher.AddWatcher("web", dir, "*.html");
                watcher.Start();

                // ChangeFile announces the write in advance, so the change that follows must raise
                // no FileChanged within three seconds.
                watcher.ChangeFile(other);
                File.WriteAllText(other, "<p>announced</p>");
                Assert.False(changed.WaitOne(3000));

                // Every FileWatcher in the process drains one shared queue, so another watcher (the site's, started
                // by other tests) may take an event: the page is tampered with again until this watcher reports it.
                bool detected = false;
                // Allows up to six writes with a five-second wait after each.
                for (int i = 0; i < 6 && !detected; i++)
                {
                    File.WriteAllText(page, "<p>tampered " + i + "</p>");
                    detected = changed.WaitOne(5000);
                }
                Assert.True(detected);
                Assert.Equal(page, changedFile);
            }
            finally
            {
                watcher.Stop();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void NewFileInASubFolderIsQueuedOnceAsCreatedUnderItsOwnPathWithMonosEvents()
        {
            string dir = Path.Combine(Path.GetTempPath(), "watch-" + Guid.NewGuid().ToString("N"));
            string page = Path.Combine(dir, "news", "stray.html");
            FileWatcher watcher = new FileWatcher();
            // Mono's managed watcher names a file in a sub-folder by its full path, and a new file's Changed comes first.
            MethodInfo onChanged = typeof(FileWatcher).GetMethod("OnChanged", BindingFlags.NonPublic | BindingFlags.Instance);
            onChanged.Invoke(watcher, new object[] { null, new FileSystemEventArgs(WatcherChangeTypes.Changed, dir, page) });
            onChanged.Invoke(watcher, new object[] { null, new FileSystemEventArgs(WatcherChangeTypes.Created, dir, page) });

            // Taken at once, before the one second any watcher's timer waits; events of other tests are left out.
            NotifyQueue queue = (NotifyQueue)MCache.Get("FileWatcher_Queue");
            List<FileSystemEventArgs> queued = new List<FileSystemEventArgs>();
            for (NotifyEvent notify = queue.Dequeue(); notify != null; notify = queue.Dequeue())
                if (notify.FileSystemEventArgs.FullPath.Contains(dir))
                    queued.Add(notify.FileSystemEventArgs);
            FileSystemEventArgs e = Assert.Single(queued);
            Assert.Equal(WatcherChangeTypes.Created, e.ChangeType);
            Assert.Equal(page, e.FullPath);
        }

        [Fact]
        public void ChineseSentenceIsSegmentedIntoDictionaryWords()
        {
            // Dictionary words are cut from the Chinese run, the letter run and the digit run come
            // out as separate words, and the array ends with an empty string.
            string[] words = new Seger().SegText("我们是中国人abc123");
            Assert.Equal(new[] { "我们", "是", "中国人", "abc", "123", "" }, words);
        }

        [Fact]
        public void FileSignaturesAreMadeAndCheckedOverSha256()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "page");
            // One generated key signs through both helpers: Meta.RSACrypto takes the XML key form,
            // and RSACrypto2 takes the CSP blob as a string from TypeParse.BytesToString. Each
            // returns hex that VerifyData accepts as a SHA-256 signature.
            System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider(1024);
            string signature = Meta.RSACrypto.CreateSignature(rsa.ToXmlString(true), file);
            Assert.True(rsa.VerifyData(File.ReadAllBytes(file), "SHA256", TypeParse.HexToBytes(signature)));
            Assert.True(Meta.RSACrypto.VerifySignature(rsa.ToXmlString(false), file, signature));
            signature = RSACrypto2.CreateSignature(TypeParse.BytesToString(rsa.ExportCspBlob(true)), file);
            Assert.True(rsa.VerifyData(File.ReadAllBytes(file), "SHA256", TypeParse.HexToBytes(signature)));
            Assert.True(RSACrypto2.VerifySignature(TypeParse.BytesToString(rsa.ExportCspBlob(false)), file, signature));
        }
    }
}
