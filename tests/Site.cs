/*
 * Copies the web folder into a fresh temporary folder, adds the test assembly to its bin folder,
 * and serves GET requests against the copy through an ASP.NET application domain created on the
 * first request. Tests edit files under Root and configs before the first Get, because the domain
 * reads them when it starts.
 */
using System;
using System.IO;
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

        public Site()
        {
            string web = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web"));
            // A new GUID per copy gives each copy its own folder.
            Root = Path.Combine(Path.GetTempPath(), "metasite-" + Guid.NewGuid().ToString("N"));
            Copy(web, Root);
            string test = typeof(Site).Assembly.Location;
            // ApplicationHost loads SiteHost from the copy's bin folder, so the test assembly must
            // be there; an existing file is overwritten.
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
            // An IOException, for example a file still held open, is swallowed and the folder
            // stays behind.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    public class SiteHost : MarshalByRefObject
    {
        public string Get(string page, string query)
        {
            StringWriter writer = new StringWriter();
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, query, writer));
            return writer.ToString();
        }

        public override object InitializeLifetimeService()
        {
            // A null lease keeps the proxy alive for as long as the copy is in use.
            return null;
        }
    }
}
