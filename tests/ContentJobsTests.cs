/*
 * These tests run the queued-message sender, attachment upload and download, search indexing and
 * score rules against the shared data collection's database. A local SMTP listener captures what
 * the sending task mails. An in-process ASP.NET host serves copies of the site, so uploads and
 * downloads go through the real handlers. Upload tests first fetch uploader.aspx to get a session
 * id, then post multipart bodies carrying that id. Search tests add and index articles before they
 * query. Config objects changed here are cached, so Dispose removes those cache entries and each
 * test reloads them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Xml;
using Meta.Contents;
using Meta.Data;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Tasking;
using Xunit;
using Path = System.IO.Path;

namespace Meta.Tests
{
    /// <summary>
    /// A small SMTP receiver on a free local port: it accepts any sender and recipients and keeps each message's
    /// recipients and data.
    /// </summary>
    public class SmtpReceiver : IDisposable
    {
        /// <summary>
        /// Set only after Start, because binding to port 0 lets the system pick a free port.
        /// </summary>
        public readonly int Port;
        /// <summary>
        /// One entry per message: its RCPT lines followed by the data lines up to the lone dot.
        /// Serve adds entries under a lock on this list.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Listens on loopback only, so nothing outside the machine can reach it.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public SmtpReceiver()
        {
            listener.Start();
            // After Start, LocalEndpoint holds the port the system chose; the mail test points the
            // site's SmtpPort at it.
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // A background thread, so an accept still blocked when the tests end does not keep the
            // process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                // Serves one connection at a time; a second client waits until the first
                // connection is closed.
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                        // AutoFlush sends each reply at once, otherwise the client would wait
                        // forever for a reply still in the buffer; SMTP lines end in CRLF.
                        StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                        writer.WriteLine("220 localhost");
                        StringBuilder message = new StringBuilder();
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Only the first word decides the reply, for example "RCPT TO:<x>"
                            // gives "RCPT" and "quit" gives "QUIT".
                            string verb = line.Split(' ')[0].ToUpperInvariant();
                            if (verb == "QUIT") { writer.WriteLine("221 bye"); break; }
                            // RCPT lines are kept as sent, so the tests can look for "RCPT
                            // TO:<address>" in each message.
                            if (verb == "RCPT") message.AppendLine(line);
                            // Every other command, including HELO and MAIL, gets 250 without any
                            // check.
                            if (verb != "DATA") { writer.WriteLine("250 ok"); continue; }
                            writer.WriteLine("354 go on");
                            while ((line = reader.ReadLine()) != null && line != ".") message.AppendLine(line);
                            // Locked because the test thread reads the list while this thread
                            // writes to it.
                            lock (Messages) Messages.Add(message.ToString());
                            // Cleared so the next message on the same connection does not carry
                            // the previous recipients.
                            message.Clear();
                            writer.WriteLine("250 queued");
                        }
                    }
                }
            }
            // Stopped, or the client went away: an exception left on this thread would end the test run.
            catch (Exception) { }
        }

        public void Dispose()
        {
            // Stopping the listener makes the blocked AcceptTcpClient throw, which ends Serve
            // through its catch.
            listener.Stop();
        }
    }

    /// <summary>
    /// Serves requests of a Site copy with a session cookie, a Range header and an optional multipart body; returns
    /// the status, the Location header and the body (bytes as Latin-1 text).
    /// </summary>
    public class UploadHost : MarshalByRefObject
    {
        /// <summary>
        /// Feeds the cookie, Range, content headers and a preloaded body to the runtime, and
        /// captures the status, Location header and body bytes that it writes back.
        /// </summary>
        private class Request : SimpleWorkerRequest
        {
            private readonly byte[] body;
            private readonly string contentType;
            private readonly string cookie;
            private readonly string range;
            public readonly MemoryStream Body = new MemoryStream();
            public int Status;
            public string Location;

            /// <summary>
            /// Output goes to TextWriter.Null because the response is captured through the
            /// overrides below, not through the writer.
            /// </summary>
            public Request(string page, string query, string cookie, string range, string contentType, byte[] body) : base(page, query, TextWriter.Null)
            {
                this.cookie = cookie;
                this.range = range;
                this.contentType = contentType;
                this.body = body;
            }

            public override string GetHttpVerbName()
            {
                // A request with a body is sent as POST, and one without a body as GET.
                return body == null ? "GET" : "POST";
            }

            /// <summary>
            /// Content-Type and Content-Length are only reported when there is a body, so a GET
            /// carries no content headers; all other headers fall back to the base class.
            /// </summary>
            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderCookie) return cookie;
                if (index == HeaderRange) return range;
                if (body != null && index == HeaderContentType) return contentType;
                // The length of the preloaded body, so the runtime expects exactly the bytes of
                // the multipart form.
                if (body != null && index == HeaderContentLength) return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }

            public override byte[] GetPreloadedEntityBody()
            {
                return body;
            }

            /// <summary>
            /// Reports the whole body as preloaded, so the runtime takes it from
            /// GetPreloadedEntityBody and does not try to read more.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded()
            {
                return body != null;
            }

            public override void SendResponseFromMemory(byte[] data, int length)
            {
                // Response bytes are appended in the order the runtime sends them.
                Body.Write(data, 0, length);
            }

            public override void SendStatus(int statusCode, string statusDescription)
            {
                // Recorded before the base call, so tests can read codes such as 206 or 403.
                Status = statusCode;
                base.SendStatus(statusCode, statusDescription);
            }

            public override void SendKnownResponseHeader(int index, string value)
            {
                // Kept so tests can check where a response redirects.
                if (index == HeaderLocation) Location = value;
                base.SendKnownResponseHeader(index, value);
            }
        }

        /// <summary>
        /// Runs one request synchronously through the hosted runtime and returns { status,
        /// Location, body }. For example, a GET of uploader.aspx returns the page's session id at
        /// index 2.
        /// </summary>
        public string[] Send(string page, string query, string cookie = null, string range = null, string contentType = null, byte[] body = null)
        {
            Request request = new Request(page, query, cookie, range, contentType, body);
            HttpRuntime.ProcessRequest(request);
            // Code page 28591 maps each byte to one character, so a binary body such as a PNG
            // compares byte for byte as a string.
            return new[] { request.Status.ToString(), request.Location, Encoding.GetEncoding(28591).GetString(request.Body.ToArray()) };
        }

        /// <summary>
        /// A null lease keeps the remoting proxy in the test's application domain valid for the
        /// whole test, so it does not expire.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>
    /// Content jobs of 023 on the stand-in database: queued mail and text messages, attachments, search, points.
    /// </summary>
    [Collection("Data")]
    public class ContentJobsTests : IClassFixture<ProvidersFixture>, IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this runs after every test.
        /// </summary>
        public void Dispose()
        {
            // Settings changed here live in the cached config objects; the caches outlive this database.
            foreach (string file in new[] { "general", "contents", "scoreset", "scoreruleset" })
                MCache.Remove("MCACHE_CONFIG_" + file + ".config");
            // The channel list cache, dropped for the same reason as the config caches.
            MCache.Remove("MCACHE_CHANNELS");
            // The ignored-words cache, which the ignored-words test fills from a row it inserts.
            MCache.Remove("SearchIgnoreWordsTable");
        }

        private static void Sql(string sql, string value)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["metasql"].ConnectionString))
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql.Replace("{prefix}", DataHelper.Tableprefix), conn);
                cmd.Parameters.AddWithValue("@v", value);
                cmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void QueuedMessageIsMailedToEachAddressAndTextedOnceByTheSendingTask()
        {
            using (SmtpReceiver smtp = new SmtpReceiver())
            {
                // The cached config object is changed in memory; Dispose removes it so later tests
                // read the file again.
                SiteConfig.GetConfig().SmtpPort = smtp.Port;
                string sms = MContext.MapPath("~/logs/sms.txt");
                // The log is deleted first, so the single-line check below sees only this test's
                // text message.
                File.Delete(sms);
                // A bad address fails alone.
                Emsg.Enqq("hello", "queued body", "not an address,ann@example.org,bob@example.org", "13800000000", 5);

                // The task type string names the sending class as it stands; the task node is
                // built here and not read from the task config.
                Task task = new Task(new TaskNode { Name = "emsg", TaskType = "Meta.Contents.EsmgSender, Meta", Enabled = true });
                // Run twice: the second run must find the message already marked as sent, so there
                // are still two mails and one log line.
                task.ExecuteTask();
                task.ExecuteTask();

                // The malformed first address gets no mail, and the two others get one each, in
                // the order they are listed.
                Assert.Equal(2, smtp.Messages.Count);
                Assert.Contains("RCPT TO:<ann@example.org>", smtp.Messages[0]);
                Assert.Contains("RCPT TO:<bob@example.org>", smtp.Messages[1]);
                Assert.All(smtp.Messages, m => Assert.Contains("Subject: hello", m));
                // The log line ends with a tab, the number, another tab and the body.
                Assert.EndsWith("\t13800000000\tqueued body" + Environment.NewLine, File.ReadAllText(sms));
                // A single line proves that the second run did not text the message again.
                Assert.Single(File.ReadAllLines(sms));
            }
        }

        [Fact]
        public void QueueHandsOutUnsentMessagesByPriorityThenArrival()
        {
            // Enqueued first but with priority 9; lower numbers come out first, and equal
            // priorities come out in arrival order.
            Emsg.Enqq("late", "", "", "", 9);
            Emsg.Enqq("first", "", "", "", 1);
            Emsg.Enqq("second", "", "", "", 1);
            // The argument caps the count: two of the three unsent messages.
            List<object> two = Emsg.Emsgqq(2);
            Assert.Equal(new[] { "first", "second" }, two.ConvertAll(m => ((Emsg)m).Subject));

            // Only "first" is marked as sent, so "second" comes back on the next call.
            Emsg.Sended((Emsg)two[0]);
            List<object> rest = Emsg.Emsgqq(5);
            Assert.Equal(new[] { "second", "late" }, rest.ConvertAll(m => ((Emsg)m).Subject));
            rest.ForEach(m => Emsg.Sended((Emsg)m));
            // Once every message is marked as sent, the queue returns nothing.
            Assert.Empty(Emsg.Emsgqq(5));
        }

        /// <summary>
        /// Makes a site copy whose web.config gets this test run's metasql connection string, so
        /// its pages use the same database.
        /// </summary>
        private static Site InstalledSite()
        {
            Site site = new Site();
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(site.Root, "web.config"));
            XmlElement add = doc.CreateElement("add");
            add.SetAttribute("name", "metasql");
            add.SetAttribute("connectionString", ConfigurationManager.ConnectionStrings["metasql"].ConnectionString);
            doc.SelectSingleNode("//connectionStrings").AppendChild(add);
            doc.Save(Path.Combine(site.Root, "web.config"));
            string general = site.Config("general.config");
            // Allows .aspx and .ashx uploads and turns on 40×30 thumbnails; each Replace only
            // takes effect where general.config holds that exact text.
            File.WriteAllText(general, File.ReadAllText(general).Replace("<Filetypes />", "<Filetypes>.aspx,.ashx</Filetypes>")
                .Replace("<CreateThumbnail>false</CreateThumbnail>", "<CreateThumbnail>true</CreateThumbnail>")
                .Replace("<ThumbnailWidth>0</ThumbnailWidth>", "<ThumbnailWidth>40</ThumbnailWidth>").Replace("<ThumbnailHeight>0</ThumbnailHeight>", "<ThumbnailHeight>30</ThumbnailHeight>"));
            // The uploader sits on a page of the site and posts that page's session id.
            File.WriteAllText(Path.Combine(site.Root, "uploader.aspx"), "<%@ Page Language=\"C#\" %><% Session[\"upload\"] = 1; %><%= Session.SessionID %>");
            // Returned undisposed, so the caller's using block owns and removes the copy.
            return site;
        }

        /// <summary>
        /// Builds a multipart body with one file field "Filedata" and boundary XYZ, and posts it to
        /// a.ashx with the session id in both the query (ASPSESSID) and the cookie; any extra query
        /// must start with "&amp;".
        /// </summary>
        private static string[] Upload(UploadHost host, string session, string name, byte[] data, string query = "")
        {
            MemoryStream body = new MemoryStream();
            byte[] head = Encoding.ASCII.GetBytes("--XYZ\r\nContent-Disposition: form-data; name=\"Filedata\"; filename=\"" + name + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            byte[] tail = Encoding.ASCII.GetBytes("\r\n--XYZ--\r\n");
            body.Write(head, 0, head.Length);
            body.Write(data, 0, data.Length);
            body.Write(tail, 0, tail.Length);
            return host.Send("a.ashx", "ASPSESSID=" + session + query, "ASP.NET_SessionId=" + session, null, "multipart/form-data; boundary=XYZ", body.ToArray());
        }

        /// <summary>
        /// The default color is Color.Empty (ARGB 0), so unnamed images are filled transparent.
        /// </summary>
        private static byte[] Png(int width, int height, Color color = default(Color))
        {
            using (Bitmap bmp = new Bitmap(width, height))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(color);
                // Saved as PNG, so the handler receives a real image it can thumbnail or mark.
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        [Fact]
        public void UploadedImageIsStoredThumbnailedDownloadedAndCounted()
        {
            using (Site site = InstalledSite())
            {
                // The host runs in a new application domain rooted at the site copy; calls on it
                // go through a remoting proxy.
                UploadHost host = (UploadHost)ApplicationHost.CreateApplicationHost(typeof(UploadHost), "/", site.Root);
                byte[] png = Png(200, 100);
                // The session id comes from the body of uploader.aspx, and the upload's reply body
                // is the new attachment id.
                int id = int.Parse(Upload(host, host.Send("uploader.aspx", "")[2], "photo.png", png)[2]);

                Attachment att = Attachments.GetAttachment(id);
                Assert.Equal("photo.png", att.FileName);
                string file = Path.Combine(site.Root, "upload", att.FilePath);
                Assert.Equal(png, File.ReadAllBytes(file));
                // The thumbnail sits beside the file with a "v_" prefix; the 200×100 image comes
                // out at exactly the configured 40×30.
                using (Image thumbnail = Image.FromFile(Path.Combine(Path.GetDirectoryName(file), "v_" + Path.GetFileName(file))))
                    Assert.Equal(new[] { 40, 30 }, new[] { thumbnail.Width, thumbnail.Height });

                // "d=" returns the stored bytes unchanged.
                Assert.Equal(Encoding.GetEncoding(28591).GetString(png), host.Send("a.ashx", "d=" + id)[2]);
                // "a=" with a width answers with a redirect to t.ashx for the stored path at that
                // width.
                Assert.Equal("/t.ashx?src=/upload/" + att.FilePath + "&w=20", host.Send("a.ashx", "a=" + id + "&w=20")[1]);
                // Both the download and the redirect were counted, giving 2.
                Assert.Equal(2, Attachments.GetAttachment(id).DvCount);
            }
        }

        [Fact]
        public void UploadNeedsThePageSessionRiskyFilesAreStoredAsConfigDownloadsResumeAndMarkedImagesGetThumbnails()
        {
            using (Site site = InstalledSite())
            {
                string general = site.Config("general.config");
                // Watermark type 1 uses watermark.gif from the site root, which is written next.
                File.WriteAllText(general, File.ReadAllText(general).Replace("<WatermarkType>0</WatermarkType>", "<WatermarkType>1</WatermarkType>"));
                File.WriteAllBytes(Path.Combine(site.Root, "watermark.gif"), Png(5, 5, Color.Red));
                UploadHost host = (UploadHost)ApplicationHost.CreateApplicationHost(typeof(UploadHost), "/", site.Root);
                string session = host.Send("uploader.aspx", "")[2];
                // A well-formed session id that no page issued gets an empty body and no
                // attachment id.
                Assert.Equal("", Upload(host, "0123456789ABCDEF01234567", "photo.png", Png(10, 10))[2]);

                // .aspx is in the allowed types, but the file is stored with ".config" appended.
                int id = int.Parse(Upload(host, session, "run.aspx", Encoding.ASCII.GetBytes("<%@ Page %>0123456789"))[2]);
                string path = Attachments.GetAttachment(id).FilePath;
                Assert.EndsWith(".aspx.config", path);
                Assert.True(File.Exists(Path.Combine(site.Root, "upload", path)));

                // "<%@ Page %>" is 11 bytes long, so "bytes=11-" returns the ten digits with
                // status 206.
                string[] part = host.Send("a.ashx", "d=" + id, null, "bytes=11-");
                Assert.Equal(new[] { "206", "0123456789" }, new[] { part[0], part[2] });

                // Images of 160 pixels or more on each side are marked.
                byte[] png = Png(200, 160);
                // "&wm=1" asks for marking, so the stored bytes differ from the uploaded 200×160
                // image, which is at least 160 on each side.
                string file = Path.Combine(site.Root, "upload", Attachments.GetAttachment(int.Parse(Upload(host, session, "marked.png", png, "&wm=1")[2])).FilePath);
                Assert.NotEqual(png, File.ReadAllBytes(file));
                Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(file), "v_" + Path.GetFileName(file))));

                // A file into a folder of the site (the site files screen's upload) needs that screen's permission.
                Assert.Equal("403", Upload(host, session, "note.txt", Encoding.ASCII.GetBytes("note"), "&path=/upload")[0]);
                // The refused upload leaves no file behind.
                Assert.False(File.Exists(Path.Combine(site.Root, "upload", "note.txt")));
            }
        }

        [Fact]
        public void FilesOfTheRiskyTypesTakenByTheUploadControlAreStoredAsConfig()
        {
            using (Site site = InstalledSite())
            {
                // The control stores its files under upload, so that folder must already exist.
                Directory.CreateDirectory(Path.Combine(site.Root, "upload"));
                // The page hosts ExtendFileUpload and prints the saved file names between brackets
                // after the form.
                File.WriteAllText(Path.Combine(site.Root, "files.aspx"), "<%@ Page Language=\"C#\" %><%@ Register TagPrefix=\"m\" Namespace=\"Meta.Controls\" Assembly=\"Meta\" %>"
                    + "<form runat=\"server\"><m:ExtendFileUpload ID=\"up\" runat=\"server\"/></form>[<%= string.Join(\",\", up.FilesName) %>]");
                UploadHost host = (UploadHost)ApplicationHost.CreateApplicationHost(typeof(UploadHost), "/", site.Root);
                StringBuilder form = new StringBuilder();
                // The first GET renders the form; its hidden and submit inputs are copied into the
                // multipart post so the postback is accepted, with values HTML-decoded because
                // they are rendered encoded.
                foreach (Match field in Regex.Matches(host.Send("files.aspx", "")[2], "<input type=\"(?:hidden|submit)\" name=\"([^\"]+)\"[^>]*? value=\"([^\"]*)\""))
                    form.Append("--XYZ\r\nContent-Disposition: form-data; name=\"" + field.Groups[1].Value + "\"\r\n\r\n" + HttpUtility.HtmlDecode(field.Groups[2].Value) + "\r\n");
                form.Append("--XYZ\r\nContent-Disposition: form-data; name=\"File\"; filename=\"run.aspx\"\r\nContent-Type: text/plain\r\n\r\n<%@ Page %>\r\n--XYZ--\r\n");
                // Takes the bracketed text that begins with a digit, which is the saved name.
                string saved = Regex.Match(host.Send("files.aspx", "", null, null, "multipart/form-data; boundary=XYZ", Encoding.UTF8.GetBytes(form.ToString()))[2], "\\[(\\d+[^\\]]*)\\]").Groups[1].Value;
                Assert.EndsWith(".aspx.config", saved);
                Assert.True(File.Exists(Path.Combine(site.Root, "upload", saved)));
            }
        }

        /// <summary>
        /// Adds an approved article and indexes it; Search only finds content that has been
        /// indexed.
        /// </summary>
        private static Meta.Plugin.Article Indexed(Channel cn, string subject, string description)
        {
            Meta.Plugin.Article article = new Meta.Plugin.Article { ContentId = Guid.NewGuid(), Subject = subject, Description = description, Author = "ann", Body = "", ChannelId = cn.ChannelId, State = ApproveState.Approved, Dateline = DateTime.Now };
            Accessor.Access(article, ActionType.Add);
            SearchIndexs.IndexContent(article);
            return article;
        }

        /// <summary>
        /// Asks for the first page of ten with segmented words and returns the subjects in result
        /// order.
        /// </summary>
        private static List<string> Search(string text)
        {
            SearchQuery query = new SearchQuery { QueryText = text, SegWord = true, PageSize = 10, PageIndex = 1 };
            return SearchIndexs.Search(query).List.ConvertAll(item => ((SearchItem)item).Subject);
        }

        [Fact]
        public void ContentIsFoundByTheSegmentedWordsOfTheQueryBestMatchFirst()
        {
            // Content type 1000 is the id that "art" maps to, as the query-string test below
            // shows.
            Channel cn = Channels.ChannelAltering(new Channel { ChannelName = "search", ContentType = 1000 }, ActionType.Add);
            Indexed(cn, "北京今天天气很好", "出门旅游");
            // Newer, but the word is only in the description, which weighs less than the subject.
            Indexed(cn, "上海新闻", "北京来的朋友");

            Assert.Equal(new[] { "北京今天天气很好", "上海新闻" }, Search("北京"));
            // Both query words are in this subject, so it ranks first.
            Assert.Equal("北京今天天气很好", Search("天气北京")[0]);
            // No indexed subject or description contains this word.
            Assert.Empty(Search("广州"));
            Guid match = Indexed(cn, "周末的足球比赛", "").ContentId;
            Assert.Equal(new[] { "周末的足球比赛" }, Search("比赛"));
            // A subject changed on the cached copy is indexed again when it is saved.
            Content cached = Accessor.GetContent("art", match);
            cached.Subject = "广州的足球比赛";
            // The update puts the changed subject into the index, so the old article is now found
            // under the new word.
            Accessor.Access(cached, ActionType.Update);
            Assert.Equal(new[] { "广州的足球比赛" }, Search("广州"));
        }

        [Fact]
        public void IgnoredWordsAreLeftOutOfTheIndex()
        {
            // The ignored word goes straight into the table, and the cache is removed so that
            // indexing reads the new row.
            Sql("insert into {prefix}searchIgnoreWords (Word) values (@v)", "市场");
            MCache.Remove("SearchIgnoreWordsTable");
            Channel cn = Channels.ChannelAltering(new Channel { ChannelName = "market", ContentType = 1000 }, ActionType.Add);
            Indexed(cn, "汽车市场价格", "");

            // The ignored word was left out when the subject was indexed, while the other words of
            // the subject are still indexed.
            Assert.Empty(Search("市场"));
            Assert.Equal(new[] { "汽车市场价格" }, Search("价格"));
        }

        [Fact]
        public void SearchQueryTakesContentTypesByCodeOrId()
        {
            // "art" is mapped to its id 1000, and "1005" is taken as it is, in the given order.
            Assert.Equal(new[] { 1000, 1005 }, SearchIndexs.GetSearchQueryFromQueryString(new System.Collections.Specialized.NameValueCollection { { "t", "art,1005" } }).ContentsToSearch);
        }

        [Fact]
        public void QueryWordsAreTheDictionaryWordsAndRunsOfTwoOrMoreCharactersPlusThePhrase()
        {
            // Segmenter words first, then the runs of two or more Latin letters or digits, then
            // the whole phrase last; the lone "的" is dropped.
            Assert.Equal(new[] { "北京", "天气", "abc", "2024", "北京的天气abc2024" }, new SearchQuery { QueryText = "北京的天气abc2024", SegWord = true }.QueryWords);
            // When no word qualifies, only the phrase is left.
            Assert.Equal(new[] { "的了" }, new SearchQuery { QueryText = "的了", SegWord = true }.QueryWords);
            // Without SegWord, the whole text is the only word.
            Assert.Equal(new[] { "北京天气" }, new SearchQuery { QueryText = "北京天气" }.QueryWords);
        }

        [Fact]
        public void SearchTagListsTheFoundContentsThroughTagAshx()
        {
            Channel cn = Channels.ChannelAltering(new Channel { ChannelName = "tagged", ContentType = 1000 }, ActionType.Add);
            Indexed(cn, "体育新闻", "");
            // Emptying a channel leaves its articles in the index; the search skips them.
            Channel emptied = Channels.ChannelAltering(new Channel { ChannelName = "emptied", ContentType = 1000 }, ActionType.Add);
            Indexed(emptied, "体育快讯", "");
            // Empties the channel; its article stays in the index.
            Accessor.SetContents("art", emptied.ChannelId, 0);
            // A unique folder per run, deleted in finally.
            string folder = "~/templets/s" + Guid.NewGuid().ToString("N") + "/";
            Directory.CreateDirectory(MContext.MapPath(folder));
            try
            {
                File.WriteAllText(MContext.MapPath(folder + "page.htm"), "<html><body><cms:SearchX ID=\"s\" box=\"q\" type=\"1000\" pagesize=\"10\"><ItemFormat>{Subject};</ItemFormat><Pager><Pages>[{PageIndex}]</Pages></Pager></cms:SearchX></body></html>");
                string html = new Template(folder + "page.htm").Render();
                // The tag renders a script call; the regex takes the posted data and the tag.ashx
                // query.
                Match call = Regex.Match(html, @"var data = '(?<data>[^']*)';\s*var url = '/tag.ashx\?(?<url>.*)';");
                // Fills in the placeholders a browser would: page 1 and the URL-encoded search box
                // text.
                string query = call.Groups["url"].Value.Replace("'+p+'", "1").Replace("'+document.getElementById('q').value+'", HttpUtility.UrlEncode("体育")) + "&" + call.Groups["data"].Value;
                using (Site site = InstalledSite())
                {
                    RefererHost host = (RefererHost)ApplicationHost.CreateApplicationHost(typeof(RefererHost), "/", site.Root);
                    // Only the article in the kept channel is listed.
                    Assert.Equal("体育新闻;", host.Get("tag.ashx", query, "http://localhost/search.html"));
                }
            }
            finally
            {
                Directory.Delete(MContext.MapPath(folder), true);
            }
        }

        /// <summary>
        /// A user with a score account (made on the first look-up of a signed-in user's points) and the rule
        /// "ruleId,post item,comment item" for articles; the rule's items are worth 5 and 2 points of 积分 (Extend1).
        /// </summary>
        private static int Scorer(string name, string rule, bool enabled)
        {
            Meta.Passport.UserCreateStatus status;
            int userId = Meta.Passport.Users.CreateUser(name, name, "secret", name + "@example.org", "q", "a", 0, 1, out status).UserId;
            // The score account is added here, so the balance starts at 0.
            Scores.ScoresAltering(new UserScore { UserId = userId }, ActionType.Add);
            ScoreRule scoreRule = new ScoreRule { RuleId = Guid.NewGuid(), ScoreName = "积分", Enabled = enabled };
            scoreRule.Rules.Add(new ScoreRule.ScoreRuleItem { Id = 1, Value = 5 });
            scoreRule.Rules.Add(new ScoreRule.ScoreRuleItem { Id = 2, Value = 2 });
            ScoreRuleSet.GetConfig().Items.Add(scoreRule);
            // The article type's rule becomes the rule id followed by the item list, for example
            // "<guid>,1,2".
            ContentConfig.GetConfig().Get("art").ScoreRule = scoreRule.RuleId + rule;
            return userId;
        }

        /// <summary>
        /// Creates or deletes the comment, then returns the user's Extend1 balance.
        /// </summary>
        private static int Commented(int userId, ActionType action, Comment comment = null)
        {
            comment = comment ?? new Comment { ContentId = Guid.NewGuid(), UserId = userId, ContentType = "art", Subject = "story", Content = "nice", Dateline = DateTime.Now };
            Comments.Access(comment, action);
            return Scores.GetScore(userId).Extend1;
        }

        [Fact]
        public void CommentEarnsThePointsOfItsTypesRuleAndDeletingTakesThemBack()
        {
            int userId = Scorer("scorer", ",1,2", true);
            Comment comment = new Comment { ContentId = Guid.NewGuid(), UserId = userId, ContentType = "art", Subject = "story", Content = "nice", Dateline = DateTime.Now };
            // A comment earns item 2 of the rule, worth 2 points.
            Assert.Equal(2, Commented(userId, ActionType.Create, comment));
            // Deleting the same comment takes the 2 points back, leaving 0.
            Assert.Equal(0, Commented(userId, ActionType.Delete, comment));

            ObjectSet records = Scores.GetScoreRecords(userId, ScoreAction.All, DateTime.MinValue, DateTime.MinValue, 1, 10);
            // Sorted with an ordinal comparison, because the order of the stored records is not
            // part of the check.
            Assert.Equal(new[] { "删除:story -2", "评论:story 2" }, records.List.Select(r => ((ScoreRecord)r).Comment + " " + (int)((ScoreRecord)r).ScoreValue).OrderBy(r => r, StringComparer.Ordinal));
        }

        [Fact]
        public void NoPointsWithoutARuleItemOrWithADisabledRuleAndPointsExchangeAtTheRate()
        {
            // The rule ",1" holds no comment item, so a comment earns nothing.
            Assert.Equal(0, Commented(Scorer("postonly", ",1", true), ActionType.Create));
            // A disabled rule gives no points even when it has the comment item.
            Assert.Equal(0, Commented(Scorer("disabled", ",1,2", false), ActionType.Create));

            int userId = Scorer("trader", ",1,2", true);
            Commented(userId, ActionType.Create);
            // Two comments of 2 points each make 4.
            Commented(userId, ActionType.Create);
            Scoreset.GetConfig().Items[0].Exchange = "金币";
            // At rate 0.5, 4 points of 积分 become 4 × 0.5 = 2 points of 金币.
            Scoreset.GetConfig().Items[0].Rate = 0.5m;
            // The target score must be listed, with the column Extend2 that holds it.
            Scoreset.GetConfig().Items.Add(new Score { ExtendName = "Extend2", Name = "金币" });
            UserScoreset.ScoreExchange(userId, "积分", 4, "exchange");
            UserScore score = Scores.GetScore(userId);
            // All 4 points are spent, so Extend1 is 0 and Extend2 is 2.
            Assert.Equal(new[] { 0, 2 }, new[] { score.Extend1, score.Extend2 });
        }

        [Fact]
        public void ExchangeRecordsTheCreditUnderTheTargetScore()
        {
            int userId = Scorer("changer", ",1,2", true);
            Scoreset.GetConfig().Items[0].Exchange = "金币";
            Scoreset.GetConfig().Items.Add(new Score { ExtendName = "Extend2", Name = "金币" });
            // The user's points here come from no comments; only the records of the exchange are
            // checked.
            UserScoreset.ScoreExchange(userId, "积分", 4, "exchange");
            ObjectSet records = Scores.GetScoreRecords(userId, ScoreAction.Exchange, DateTime.MinValue, DateTime.MinValue, 1, 10);
            // The exchange writes one record under the source name and one under the target name.
            Assert.Equal(new[] { "积分", "金币" }, records.List.Select(r => ((ScoreRecord)r).Name).OrderBy(n => n, StringComparer.Ordinal));
        }
    }
}
