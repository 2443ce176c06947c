using System;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Hosting;

namespace Meta.Tests
{
    /// <summary>
    /// A copy of web/ in a temporary folder, run by System.Web.Hosting the way the web server runs it.
    /// </summary>
    public class Site : IDisposable
    {
        public readonly string Root;
        private SiteHost host;

        /// <summary>
        /// Copies left by earlier runs (a day old) are removed here, not when a test ends: removing a copy while its
        /// application runs makes ASP.NET unload that application's domain, which Mono may not survive.
        /// </summary>
        static Site()
        {
            foreach (string d in Directory.GetDirectories(Path.GetTempPath(), "metasite-*"))
            {
                if (Directory.GetCreationTime(d) > DateTime.Now.AddDays(-1)) continue;
                try { Directory.Delete(d, true); } catch (Exception) { }
            }
        }

        public Site()
        {
            string web = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web"));
            Root = Path.Combine(Path.GetTempPath(), "metasite-" + Guid.NewGuid().ToString("N"));
            Copy(web, Root);
            string test = typeof(Site).Assembly.Location;
            File.Copy(test, Path.Combine(Root, "bin", Path.GetFileName(test)), true);
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        public string Config(string file)
        {
            return Path.Combine(Root, "configs", file);
        }

        /// <summary>
        /// Serves one GET request and returns the response body.
        /// </summary>
        public string Get(string page, string query = "")
        {
            if (host == null)
                host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", Root);
            return host.Get(page, query);
        }

        public void Dispose()
        {
        }
    }

    public class SiteHost : MarshalByRefObject
    {
        public string Get(string page, string query)
        {
            StringWriter writer = new StringWriter();
            Serve(new SimpleWorkerRequest(page, query, writer));
            return writer.ToString();
        }

        /// <summary>
        /// Serves one request in this application's domain. Mono may not survive unloading an application's
        /// domain in the test process, so once the application has started its file watchers are turned off:
        /// files a test changes in the site copy don't restart it.
        /// </summary>
        public static void Serve(HttpWorkerRequest request)
        {
            HttpRuntime.ProcessRequest(request);
            typeof(HttpRuntime).Assembly.GetType("System.Web.HttpApplicationFactory").GetMethod("DisableWatchers", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
