/*
 * Tests that start a copy of the site in its own ASP.NET application domain, then check the signed
 * HTTP API, account pushes to a partner, content and files managed over .NET Remoting, and the
 * approval workflow. ServicesFixture rewrites the copy's configuration, creates the ServicesHost
 * and seeds the users admin and ed; every test in the class shares that host, its database and its
 * configuration. Requests reach the copy in two ways: ServicesHost.Send hands it a built POST
 * request directly, and Relay forwards real HTTP from an HttpListener into Send so that a remoting
 * client can reach RemoteProcessor.rem. ServicesHost.Run executes a delegate inside the copy,
 * optionally after signing a user in. Remote calls succeed only after Register has answered "1"
 * for the host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Meta.Contents;
using Meta.Contents.Common;
using Meta.Data;
using Meta.Passport;
using Meta.Plugin;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// A site copy on a fresh stand-in database (base.sql) with the services settings: appsettings serviceskey,
    /// the enabled single sign-on provider (lormetia.config, shared secret "s3cret"). Users: admin (id 1, the
    /// administrators' group and role) and ed (role Editor, id 2).
    /// </summary>
    public class ServicesFixture : IDisposable
    {
        /// <summary>
        /// Declared before Site, so its initializer runs first; NewSite reads the "metasql"
        /// connection string while Site is being initialized.
        /// </summary>
        private readonly ProvidersFixture database = new ProvidersFixture();
        public readonly Site Site = ServicesFixture.NewSite();
        public readonly ServicesHost Host;

        public ServicesFixture()
        {
            // Runs after the field initializers, so the site's configuration files are already
            // rewritten when the new application domain reads them.
            Host = ServicesHost.Create(Site);
            // A null user name means no sign-in. The delegate runs inside the copy's domain and
            // seeds the two users that the tests sign in as.
            Host.Run(null, a =>
            {
                UserCreateStatus status;
                Users.CreateUser("admin", "admin", "adminpw", "admin@example.com", "q", "a", 1, 1, out status);
                User ed = Users.CreateUser("ed", "ed", "edpw", "ed@example.com", "q", "a", 2, 1, out status);
                Roles.AddUsersToRoles(new[] { ed.UserId }, new[] { 2 });
                return null;
            });
        }

        /// <summary>
        /// Also used by the remoting test to get a second, independent copy; each call creates a
        /// new Site and rewrites its own files.
        /// </summary>
        public static Site NewSite()
        {
            Site site = new Site();
            string config = Path.Combine(site.Root, "web.config");
            // Copies this process's "metasql" connection string into the copy's web.config, right
            // after the opening connectionStrings tag, so the copy's domain uses the same
            // database.
            File.WriteAllText(config, File.ReadAllText(config).Replace("<connectionStrings>", "<connectionStrings><add name=\"metasql\" connectionString=\""
                + ConfigurationManager.ConnectionStrings["metasql"].ConnectionString + "\" />"));
            // Sets serviceskey to "svc-key". Register and Relay send MD5("svc-key"), so these must
            // match. The text is replaced only if it matches the attribute exactly as written.
            File.WriteAllText(site.Config("meta.config"), File.ReadAllText(site.Config("meta.config")).Replace("key=\"serviceskey\" value=\"\"", "key=\"serviceskey\" value=\"svc-key\""));
            // string.Replace changes every occurrence of Enable="false" in passport.config, not
            // only the first.
            File.WriteAllText(site.Config("passport.config"), File.ReadAllText(site.Config("passport.config")).Replace("Enable=\"false\"", "Enable=\"true\""));
            // The secret here must equal the one the tests sign with and pass to the partner.
            // AppUrl starts empty; the partner test rewrites it.
            File.WriteAllText(site.Config("lormetia.config"), "<CMSConfig><ApiKey>lormetia</ApiKey><AppUrl /><Secret>s3cret</Secret></CMSConfig>");
            return site;
        }

        /// <summary>
        /// The site copy is disposed before the database it points at.
        /// </summary>
        public void Dispose()
        {
            Site.Dispose();
            database.Dispose();
        }
    }

    /// <summary>
    /// Runs in the site copy's domain: serves POST requests (any body, bytes back) and runs code there as a user
    /// signed in by the program's forms cookie.
    /// </summary>
    public class ServicesHost : MarshalByRefObject
    {
        /// <summary>
        /// Makes the runtime see a POST with a fully preloaded body. It captures the response bytes
        /// and content type instead of writing them to the output writer.
        /// </summary>
        private class Post : SimpleWorkerRequest
        {
            private readonly string type;
            private readonly byte[] body;
            public readonly MemoryStream Reply = new MemoryStream();
            public string ReplyType;

            /// <summary>
            /// The empty string is the query string. Output goes to TextWriter.Null because
            /// SendResponseFromMemory is overridden to collect the bytes.
            /// </summary>
            public Post(string page, string type, byte[] body) : base(page, "", TextWriter.Null)
            {
                this.type = type;
                this.body = body;
            }

            public override string GetHttpVerbName() { return "POST"; }
            public override byte[] GetPreloadedEntityBody() { return body; }
            /// <summary>
            /// Reporting the whole body as preloaded means the runtime takes it from
            /// GetPreloadedEntityBody.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            /// <summary>
            /// Response chunks are appended in the order the runtime sends them.
            /// </summary>
            public override void SendResponseFromMemory(byte[] data, int length) { Reply.Write(data, 0, length); }

            /// <summary>
            /// Content-Type and Content-Length come from the constructor arguments; for example, a
            /// 5-byte body yields "5". All other headers fall back to the base request.
            /// </summary>
            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderContentType) return type;
                if (index == HeaderContentLength) return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }

            public override void SendKnownResponseHeader(int index, string value)
            {
                // Only the content type is kept; other response headers are dropped.
                if (index == HeaderContentType) ReplyType = value;
            }
        }

        public static ServicesHost Create(Site site)
        {
            // CreateApplicationHost creates a new application domain rooted at the site copy. It
            // returns a proxy, so every method called on the result runs inside that domain.
            return (ServicesHost)ApplicationHost.CreateApplicationHost(typeof(ServicesHost), "/", site.Root);
        }

        /// <summary>
        /// The result crosses back between domains as a two-element array: the reply content type,
        /// then the reply bytes.
        /// </summary>
        public object[] Send(string page, string type, byte[] body)
        {
            Post post = new Post(page, type, body);
            HttpRuntime.ProcessRequest(post);
            return new object[] { post.ReplyType, post.Reply.ToArray() };
        }

        public string Api(string form)
        {
            // Posts form-encoded text and decodes element 1, the body, as UTF-8. For example,
            // "method=reg" without a signature returns "-1".
            return Encoding.UTF8.GetString((byte[])Send("api.ashx", "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(form))[1]);
        }

        /// <summary>
        /// Runs code under a fake request for index.aspx so that code relying on
        /// HttpContext.Current works. The delegate and its args go to the copy's domain, so tests
        /// pass values in through args.
        /// </summary>
        public object Run(string userName, Func<object[], object> code, params object[] args)
        {
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("index.aspx", "", TextWriter.Null));
            if (userName != null)
            {
                // SetAuthCookie writes the sign-in cookie onto the first context's response. A
                // second context then carries that cookie in its request, so the code sees the
                // user as signed in.
                Authentication.SetAuthCookie(Users.GetUser(userName), 600);
                HttpCookie cookie = HttpContext.Current.Response.Cookies[0];
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest("index.aspx", "", TextWriter.Null));
                HttpContext.Current.Request.Cookies.Add(cookie);
            }
            return code(args);
        }

        /// <summary>
        /// A null lease keeps the cross-domain proxy alive for as long as the tests hold it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>
    /// The signed HTTP API (api.ashx), accounts pushed to a partner site, the site managed over .NET Remoting and the
    /// approval workflow, on a site copy served by System.Web.Hosting.
    /// </summary>
    [Collection("Data")]
    public class ServicesTests : IClassFixture<ServicesFixture>
    {
        /// <summary>
        /// Taken from the class fixture, so users, channels and configuration changes persist
        /// between the tests of this class.
        /// </summary>
        private readonly Site site;
        private readonly ServicesHost host;

        public ServicesTests(ServicesFixture fixture)
        {
            site = fixture.Site;
            host = fixture.Host;
        }

        private static string Md5(string text)
        {
            return string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        private static ApiArgs Login(string user, string password)
        {
            ApiArgs args = new ApiArgs();
            args.Add("method", "login");
            args.Add("username", user);
            args.Add("password", password);
            return args;
        }

        [Fact]
        public void SignedCallIsAnsweredByTheServiceThatMetaConfigNames()
        {
            // An unsigned call gets "-1". A signature naming the unknown service "nosuch" gets
            // "-2".
            Assert.Equal("-1", host.Api("method=reg"));
            ApiArgs args = new ApiArgs();
            ApiArgs.Sign(args, "nosuch", "lormetia", "s3cret");
            Assert.Equal("-2", host.Api(args.PostData()));

            // Values are signed as the client encoded them: '+' and '%' arrive as typed.
            args = Login("dave", "50%+off");
            args.Add("method", "reg");
            args.Add("email", "dave@example.com");
            ApiArgs.Sign(args, "syn", "lormetia", "s3cret");
            // "1" means the account was registered; the next line checks that the stored password
            // kept '%' and '+' exactly.
            Assert.Equal("1", host.Api(args.PostData()));
            Assert.True((bool)host.Run(null, a => Users.ValidateUser("dave", "50%+off")));
        }

        [Fact]
        public void SignatureCoversEveryFieldWithTheSecretAndTheCallIdMustBeWithinFiveMinutes()
        {
            host.Run(null, a => { UserCreateStatus s; Users.CreateUser("fay", "fay", "pw", "fay@example.com", "q", "a", 2, 1, out s); return null; });
            ApiArgs args = Login("fay", "pw");
            // Signing with the wrong secret gives "-3", and so does changing a signed field
            // afterwards. The same args re-signed with the right secret get "1".
            ApiArgs.Sign(args, "syn", "lormetia", "wrong");
            Assert.Equal("-3", host.Api(args.PostData()));
            ApiArgs.Sign(args, "syn", "lormetia", "s3cret");
            Assert.Equal("-3", host.Api(args.PostData().Replace("password=pw", "password=px")));
            Assert.Equal("1", host.Api(args.PostData()));

            // CallId is a tick count shifted by the given seconds. 290 and -290 fall inside the
            // 300-second window, while 310 and -310 fall outside it and give "-3".
            foreach (int seconds in new[] { 290, -290, 310, -310 })
            {
                args.CallId = DateTime.Now.AddSeconds(seconds).Ticks.ToString();
                // After CallId changes, the signature is rebuilt by hand from QueryString plus the
                // secret instead of calling Sign again.
                Assert.Equal(Math.Abs(seconds) < 300 ? "1" : "-3", host.Api(args.QueryString + "&sig=" + Md5(args.QueryString + "s3cret")));
            }
        }

        /// <summary>
        /// The partner site's service (stubs/Partner) built and run with mono on a free port, as lormetia.config's AppUrl.
        /// </summary>
        private sealed class Partner : StandInProcess
        {
            public readonly string Url;

            /// <summary>
            /// The partner checks signatures with the same secret that lormetia.config holds; the
            /// base class chooses the port.
            /// </summary>
            public Partner() : base("Partner", "--secret s3cret")
            {
                Url = "http://127.0.0.1:" + Port;
            }

            /// <summary>The call the partner printed, or null if none came within a minute.</summary>
            public string Received()
            {
                // StandInProcess already consumed the first output line at start, so this reads
                // the line the partner prints for the next call. It gives up after 60000 ms.
                System.Threading.Tasks.Task<string> line = Process.StandardOutput.ReadLineAsync();
                return line.Wait(60000) ? line.Result : null;
            }
        }

        /// <summary>
        /// Binding port 0 lets the system pick a free port, which is read and then released;
        /// another socket can take it before it is used.
        /// </summary>
        private static int FreePort()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        [Fact]
        public void AccountChangesArePushedSignedToThePartnerSite()
        {
            using (Partner partner = new Partner())
            {
                File.WriteAllText(site.Config("lormetia.config"), "<CMSConfig><ApiKey>lormetia</ApiKey><AppUrl>" + partner.Url + "</AppUrl><Secret>s3cret</Secret></CMSConfig>");
                // Drops the copy's cached lormetia.config so that the next push reads the AppUrl
                // just written.
                host.Run(null, a => { MCache.Remove("MCACHE_CONFIG_lormetia.config"); return null; });
                // Pushes an account change for erin; the action and password come through args.
                // The password "e+1%" checks that '+' and '%' survive the push.
                Func<object[], object> syn = a => Meta.Member.Syn.SetSyn((string)a[0], "erin", new Dictionary<string, string> { { "password", (string)a[1] }, { "email", "erin@example.com" } });
                host.Run(null, syn, "reg", "e+1%");
                Assert.Equal("reg erin 1", partner.Received());
                host.Run(null, syn, "login", "e+1%");
                Assert.Equal("login erin 1", partner.Received());
            }
        }

        /// <summary>
        /// Serves the site copy over HTTP on this machine: an HttpListener hands each request to the copy's runtime,
        /// where the machine web.config maps *.rem to the remoting handler.
        /// </summary>
        private sealed class Relay : IDisposable
        {
            public readonly IRemoteProcessor Processor;
            private readonly HttpListener listener = new HttpListener();

            public Relay(ServicesHost host)
            {
                // The listener and the remoting client use the same loopback URL on a free port.
                string url = "http://127.0.0.1:" + FreePort() + "/";
                listener.Prefixes.Add(url);
                listener.Start();
                // A background thread does not keep the test process alive; Serve ends when
                // Dispose closes the listener.
                new Thread(() => Serve(host)) { IsBackground = true }.Start();
                // The channel registry is process-wide, so the lock and the name check ensure
                // concurrent Relays register the "services" channel once.
                lock (typeof(Relay))
                {
                    if (ChannelServices.GetChannel("services") == null)
                    {
                        // An HTTP client channel with the binary formatter (System.Runtime.Remoting, loaded by name).
                        const string assembly = ", System.Runtime.Remoting, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
                        // Type.GetType is passed true, so it throws if the assembly-qualified name
                        // cannot be resolved.
                        object binary = Activator.CreateInstance(Type.GetType("System.Runtime.Remoting.Channels.BinaryClientFormatterSinkProvider" + assembly, true));
                        ChannelServices.RegisterChannel((System.Runtime.Remoting.Channels.IChannel)Activator.CreateInstance(
                            Type.GetType("System.Runtime.Remoting.Channels.Http.HttpClientChannel" + assembly, true), new Hashtable { { "name", "services" } }, binary), false);
                    }
                }
                // Raises the per-host client connection limit, which defaults to 2, so that
                // remoting calls to this URL are not queued behind each other.
                ServicePointManager.FindServicePoint(new Uri(url)).ConnectionLimit = 100;
                // GetObject only builds a proxy; the first Invoke is what reaches
                // RemoteProcessor.rem, so an unregistered service fails there.
                Processor = (IRemoteProcessor)Activator.GetObject(typeof(IRemoteProcessor), url + "RemoteProcessor.rem");
            }

            private void Serve(ServicesHost host)
            {
                try
                {
                    while (true)
                    {
                        // Requests are served one at a time. The path without its leading slash
                        // becomes the page, so "/RemoteProcessor.rem" becomes
                        // "RemoteProcessor.rem".
                        HttpListenerContext ctx = listener.GetContext();
                        MemoryStream body = new MemoryStream();
                        ctx.Request.InputStream.CopyTo(body);
                        object[] reply = host.Send(ctx.Request.Url.AbsolutePath.Substring(1), ctx.Request.ContentType, body.ToArray());
                        ctx.Response.ContentType = (string)reply[0];
                        ctx.Response.OutputStream.Write((byte[])reply[1], 0, ((byte[])reply[1]).Length);
                        ctx.Response.Close();
                    }
                }
                catch (HttpListenerException) { }
                catch (ObjectDisposedException) { }
            }

            /// <summary>
            /// Calls with the user's token in the call context; an error comes back as LastError.
            /// </summary>
            public object Call(string password, string typeKey, string method, params object[] args)
            {
                // Same as CallAs with the admin user; the tests pass "adminpw" or a wrong
                // password.
                return CallAs("admin", password, typeKey, method, args);
            }

            public object CallAs(string user, string password, string typeKey, string method, params object[] args)
            {
                // The token carries the user, the password and MD5 of the services key; the server
                // checks it on every call.
                CallContext.SetData("UserToken", new UserToken(user, password, StringHelper.MD5("svc-key")));
                try
                {
                    return Processor.Invoke(typeKey, method, args);
                }
                finally
                {
                    // Freed in finally so that the token of one call never reaches the next one,
                    // even when Invoke throws.
                    CallContext.FreeNamedDataSlot("UserToken");
                }
            }

            public string LastError()
            {
                // A failed call returns null and leaves its error here. Freeing the slot means the
                // next check sees only newer errors.
                RemoteException error = CallContext.GetData("LastError") as RemoteException;
                CallContext.FreeNamedDataSlot("LastError");
                return error == null ? null : error.Message;
            }

            public void Dispose()
            {
                listener.Close();
            }
        }

        /// <summary>
        /// The client's first call: api.ashx, server Globals, signed with the admin's stored password, skey = MD5(serviceskey).
        /// </summary>
        private static string Register(ServicesHost host, string skey)
        {
            ApiArgs args = new ApiArgs();
            args.Add("skey", skey);
            // Registers for the Globals service with "admin" as the key. The signing secret is the
            // admin's stored password, read inside the copy. A wrong skey gives "-10" and a
            // matching one gives "1".
            ApiArgs.Sign(args, "Meta.Contents.Services.Globals, Meta.Contents.Services", "admin", (string)host.Run(null, a => BasePassportDataProvider.Instance.GetUser(-1, "admin").Password));
            return host.Api(args.PostData());
        }

        [Fact]
        public void RemoteProcessorIsPublishedByTheServicesKeyAndChecksTheUserOnEveryCall()
        {
            // A separate copy whose remote processor is not yet published, whatever other tests
            // did to the shared host.
            using (Site own = ServicesFixture.NewSite())
            {
                ServicesHost ownHost = ServicesHost.Create(own);
                using (Relay relay = new Relay(ownHost))
                {
                    // Before Register publishes the processor, the call itself throws.
                    Assert.Throws<RemotingException>(() => relay.Call("adminpw", "App", "GetEnums", "recom"));
                    Assert.Equal("-10", Register(ownHost, StringHelper.MD5("other")));
                    Assert.Equal("1", Register(ownHost, StringHelper.MD5("svc-key")));

                    // With a wrong password the call returns null, and the error message is then
                    // read through LastError.
                    Assert.Null(relay.Call("wrong", "App", "GetEnums", "recom"));
                    Assert.Equal("用户未登录!", relay.LastError());
                    NameValueCollection recom = (NameValueCollection)relay.Call("adminpw", "App", "GetEnums", "recom");
                    // The "recom" enum values are compared in key order.
                    Assert.Equal(new[] { "头条", "推荐" }, recom.AllKeys.Select(k => recom[k]));
                }
            }
        }

        [Fact]
        public void ContentIsAddedApprovedReadAndDeletedRemotely()
        {
            // Register is called again in every test that needs it, and each call answers "1".
            Assert.Equal("1", Register(host, StringHelper.MD5("svc-key")));
            int channel = (int)host.Run(null, a => Channels.ChannelAltering(new Channel { ChannelName = "remote", ContentType = 1000 }, ActionType.Add).ChannelId);
            using (Relay relay = new Relay(host))
            {
                Hashtable fields = new Hashtable { { "contentid", Guid.NewGuid() }, { "subject", "from the desk" }, { "channelid", channel }, { "state", 1 } };
                relay.Call("adminpw", "ContentAccessor", "SetContent", 1000, fields);
                // The arguments that follow the content type, -1 and the channel in each
                // GetContents call.
                object[] list = { ApproveState.All, "", DateTime.MinValue, DateTime.MaxValue, 1, 10 };
                ObjectSet set = (ObjectSet)relay.Call("adminpw", "ContentAccessor", "GetContents", new object[] { 1000, -1, channel }.Concat(list).ToArray());
                ContentData data = (ContentData)Assert.Single(set.List);

                // After approval the content reads back with state 2 and approvedby admin.
                relay.Call("adminpw", "ContentAccessor", "Approval", new object[] { data }, 1000, ApproveState.Allow);
                Hashtable content = (Hashtable)relay.Call("adminpw", "ContentAccessor", "GetContent", 1000, Guid.Empty, data.Id);
                Assert.Null(relay.LastError());
                Assert.Equal(new object[] { "from the desk", 2, "admin" }, new[] { content["subject"], content["state"], content["approvedby"] });

                relay.Call("adminpw", "ContentAccessor", "DelContents", new object[] { data }, 1000);
                // After DelContents the same query counts 0 items.
                Assert.Equal(0, ((ObjectSet)relay.Call("adminpw", "ContentAccessor", "GetContents", new object[] { 1000, -1, channel }.Concat(list).ToArray())).TotalCount);
            }
        }

        [Fact]
        public void ContentIsSetRemotelyOnlyInAChannelWhereTheUserMayAdd()
        {
            Assert.Equal("1", Register(host, StringHelper.MD5("svc-key")));
            int[] channels = (int[])host.Run(null, a =>
            {
                // Only the first channel gets a permission for role 2, ed's role; the second
                // channel has none.
                int own = Channels.ChannelAltering(new Channel { ChannelName = "ed's", ContentType = 1000 }, ActionType.Add).ChannelId;
                Permissions.Update(new Permission { Id = own, RoleId = 2, AllowString = "3" });
                return new[] { own, Channels.ChannelAltering(new Channel { ChannelName = "not ed's", ContentType = 1000 }, ActionType.Add).ChannelId };
            });
            using (Relay relay = new Relay(host))
            {
                object[] list = { ApproveState.All, "", DateTime.MinValue, DateTime.MaxValue, 1, 10 };
                foreach (int channel in channels)
                {
                    relay.CallAs("ed", "edpw", "ContentAccessor", "SetContent", 1000, new Hashtable { { "contentid", Guid.NewGuid() }, { "subject", "from ed" }, { "channelid", channel } });
                    // Only the set into ed's own channel succeeds without an error, and only that
                    // channel then lists one item.
                    Assert.Equal(channel == channels[0], relay.LastError() == null);
                    ObjectSet set = (ObjectSet)relay.Call("adminpw", "ContentAccessor", "GetContents", new object[] { 1000, -1, channel }.Concat(list).ToArray());
                    Assert.Equal(channel == channels[0] ? 1 : 0, set.TotalCount);
                }
            }
        }

        [Fact]
        public void FilesAreWrittenZippedAndUploadedRemotelyUnderTheSite()
        {
            Assert.Equal("1", Register(host, StringHelper.MD5("svc-key")));
            using (Relay relay = new Relay(host))
            {
                // GetFileStarem is the processor's method name as it stands.
                relay.Call("adminpw", "App", "SetFolder", "~/upload/docs", true);
                relay.Call("adminpw", "App", "SetFile", "~/upload/docs/a.txt", Encoding.ASCII.GetBytes("aaa"));
                Assert.Equal("aaa", Encoding.ASCII.GetString((byte[])relay.Call("adminpw", "App", "GetFileStarem", "~/upload/docs/a.txt")));

                // Zip entries are named from the zipped folder down.
                relay.Call("adminpw", "App", "Zip", "~/upload/docs");
                // Code page 28591 maps each byte to one character, so entry names stored in the
                // zip can be searched as text.
                string zip = Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(Path.Combine(site.Root, "upload/docs.zip")));
                Assert.Contains("docs/a.txt", zip);
                Assert.DoesNotContain("upload/docs/a.txt", zip);

                string image = (string)relay.Call("adminpw", "ContentAccessor", "UploadImage", "x.png", new byte[] { 1, 2, 3 });
                // The returned path is read relative to the site root after its first two
                // characters, and it must not climb out with "..".
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(site.Root, image.Substring(2))));
                Assert.DoesNotContain("..", image);
            }
        }

        /// <summary>
        /// ed adds an article waiting for approval in a channel whose approval path has the given role ids.
        /// </summary>
        private Guid Submit(string roles)
        {
            // Runs as ed. It adds a flow with the given role list, a channel that uses the flow
            // added last, and an article waiting for approval, then returns the article's id.
            return (Guid)host.Run("ed", a =>
            {
                Approvals.UpdateAppflow(new Appflow { Name = "flow", Roles = (string)a[0] }, ActionType.Add);
                Channel cn = Channels.ChannelAltering(new Channel { ChannelName = "flowed", ContentType = 1000, Approval = Approvals.GetAppflows().Last().Id }, ActionType.Add);
                Article art = new Article { ContentId = Guid.NewGuid(), Subject = "to approve", ChannelId = cn.ChannelId, State = ApproveState.WaitForApprove, Dateline = DateTime.Now };
                Accessor.Access(art, ActionType.Add);
                return art.ContentId;
            }, roles);
        }

        /// <summary>
        /// The user approves or denies; returns the role the flow waits for next, -1 when it has ended.
        /// </summary>
        private int Approve(string user, Guid content, bool agree)
        {
            return (int)host.Run(user, a =>
            {
                Approvals.GetAppflowInstance((Guid)a[0]).Approve((bool)a[1], "seen");
                // The instance is read again after the decision; null means the flow has ended,
                // which is reported as -1.
                AppflowInstance left = Approvals.GetAppflowInstance((Guid)a[0]);
                return left == null ? -1 : left.RoleId;
            }, content, agree);
        }

        private int Backlog(string user)
        {
            // The number of items waiting for this user, as reported for page 1 with a page size
            // of 10.
            return (int)host.Run(user, a => Approvals.GetAppflowInfoByUserId(10, 1).TotalCount);
        }

        [Fact]
        public void ContentWaitingForApprovalPassesTheFlowRolesInOrder()
        {
            // Roles of base.sql: 1 Administrator (admin), 2 Editor (ed).
            Guid content = Submit("2|1");
            // For "2|1" the flow starts at role 2, so only ed has a waiting item. After ed
            // approves it moves to role 1 (admin), and after admin approves it ends with -1.
            Assert.Equal(new[] { 1, 0 }, new[] { Backlog("ed"), Backlog("admin") });
            Assert.Equal(1, Approve("ed", content, true));
            Assert.Equal(new[] { 0, 1 }, new[] { Backlog("ed"), Backlog("admin") });
            Assert.Equal(-1, Approve("admin", content, true));

            // Each decision is recorded in order as user name and approval.
            string[] records = (string[])host.Run(null, a => Approvals.GetAppflowData((Guid)a[0]).Select(d => d.User.UserName + ":" + d.Approved).ToArray(), content);
            Assert.Equal(new[] { "ed:True", "admin:True" }, records);
        }

        [Fact]
        public void FlowStartsAtTheFirstListedRoleAndADenialEndsIt()
        {
            Appflow flow = new Appflow { Roles = "3|2|1" };
            // For "3|2|1": the flow starts at 3, moves from 3 to 2 and from 2 to 1, and after the
            // last role gives -1. An empty flow starts at -1.
            Assert.Equal(new[] { 3, 2, 1, -1 }, new[] { flow.StartRole(), flow.NextRole(3), flow.NextRole(2), flow.NextRole(1) });
            Assert.Equal(-1, Appflow.Empty.StartRole());

            Guid content = Submit("2|1");
            // A denial ends the flow at once, so the content is no longer in a flow.
            Assert.Equal(-1, Approve("ed", content, false));
            Assert.False((bool)host.Run(null, a => Approvals.InAppflow((Guid)a[0]), content));
        }
    }
}
