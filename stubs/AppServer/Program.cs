// Stand-in for the vendor's app server that Meta.Platform's AppServer calls (meta.config appsettings/appserver).
// It serves the packages of a folder: each {code}.zip holds an update.xml (the PatchInstaller's file list, SqlFile,
// CodeFile) that also describes the package with the elements of a Patch: AppName, AppClass, Version, Author,
// Access, ImageUrl, Description. A package with an AppClass is an app, one without is a patch (its code the patch
// number). api.ashx (server "app", signed with the key and secret given: MD5 of the posted fields before "&sig="
// plus the secret, call id within 300 s; else "-3") answers getcls (the app classes found, numbered in name order)
// and getapp (the apps); update.ashx?v= answers the patch of the highest Version above v (an empty root if none);
// /{code}.zip downloads a package. The folder is read on each call. Each call is printed as a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace AppServerStandIn
{
    static class Program
    {
        static readonly string[] fields = { "AppName", "AppClass", "Version", "Author", "Access", "ImageUrl", "Description" };

        static int Main(string[] args)
        {
            string port = "18095", folder = "apps", apikey = "", secret = "";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = args[i + 1];
                else if (args[i] == "--packages") folder = args[i + 1];
                else if (args[i] == "--apikey") apikey = args[i + 1];
                else if (args[i] == "--secret") secret = args[i + 1];
                else { Console.Error.WriteLine("usage: AppServer.exe [--port N] [--packages FOLDER] [--apikey KEY] [--secret S]"); return 2; }
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("App server stand-in listening on http://127.0.0.1:" + port + "/, packages in " + Path.GetFullPath(folder));
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                string path = ctx.Request.Url.AbsolutePath, result;
                byte[] bytes;
                try
                {
                    string site = "http://" + ctx.Request.Url.Authority + "/";
                    if (path == "/api.ashx")
                        result = Api(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd(), apikey, secret, Packages(folder, site));
                    else if (path == "/update.ashx")
                        result = Update(ctx.Request.QueryString["v"], Packages(folder, site));
                    else
                        result = null;
                    string file = Path.Combine(folder, Path.GetFileName(HttpUtility.UrlDecode(path)));
                    if (result != null)
                        bytes = Encoding.UTF8.GetBytes(result);
                    else if (path.EndsWith(".zip") && File.Exists(file))
                        bytes = File.ReadAllBytes(file);
                    else
                    {
                        ctx.Response.StatusCode = 404;
                        bytes = new byte[0];
                    }
                    ctx.Response.ContentType = result != null ? "text/xml; charset=utf-8" : "application/zip";
                    ctx.Response.ContentLength64 = bytes.Length;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception e)
                {
                    ctx.Response.StatusCode = 500;
                    Console.WriteLine(e.Message);
                }
                ctx.Response.Close();
                Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " " + ctx.Response.StatusCode);
            }
        }

        /// <summary>The packages of the folder: each zip's code, its update.xml's descriptive elements, size and date, and its address.</summary>
        static List<Dictionary<string, string>> Packages(string folder, string site)
        {
            List<Dictionary<string, string>> packages = new List<Dictionary<string, string>>();
            if (!Directory.Exists(folder)) return packages;
            foreach (string zip in Directory.GetFiles(folder, "*.zip").OrderBy(f => f, StringComparer.Ordinal))
            {
                Dictionary<string, string> p = new Dictionary<string, string>();
                using (ZipArchive archive = new ZipArchive(File.OpenRead(zip), ZipArchiveMode.Read))
                {
                    ZipArchiveEntry entry = archive.GetEntry("update.xml");
                    if (entry == null) continue;
                    using (Stream s = entry.Open())
                    {
                        XElement root = XDocument.Load(s).Root;
                        foreach (string f in fields) p[f] = (string)root.Element(f) ?? "";
                    }
                }
                FileInfo info = new FileInfo(zip);
                p["Code"] = Path.GetFileNameWithoutExtension(zip);
                p["DownUrl"] = site + Uri.EscapeDataString(info.Name);
                p["Size"] = (info.Length / 1048576.0).ToString("0.00");
                p["Postdate"] = info.LastWriteTime.ToString("yyyy-MM-dd");
                packages.Add(p);
            }
            return packages;
        }

        static string Api(string body, string apikey, string secret, List<Dictionary<string, string>> packages)
        {
            int s = body.LastIndexOf("&sig=");
            var form = HttpUtility.ParseQueryString(body);
            long callid;
            if (s < 0 || form["server"] != "app" || form["apikey"] != apikey || !long.TryParse(form["callid"], out callid)
                || Math.Abs(DateTime.Now.Ticks - callid) > 3000000000L || Md5(body.Substring(0, s) + secret) != form["sig"])
                return "-3";
            List<string> classes = packages.Select(p => p["AppClass"]).Where(c => c != "").Distinct().OrderBy(c => c, StringComparer.Ordinal).ToList();
            if (form["method"] == "getcls")
                return new XElement("appclass", classes.Select(c => new XElement("cls", new XAttribute("id", classes.IndexOf(c) + 1), new XAttribute("name", c)))).ToString();
            if (form["method"] == "getapp")
                return new XElement("apps", packages.Where(p => p["AppClass"] != "").Select(p =>
                    new XElement("app", p.Select(f => new XAttribute(f.Key.ToLowerInvariant(), f.Value))))).ToString();
            return "-1";
        }

        static string Update(string v, List<Dictionary<string, string>> packages)
        {
            Version asked, version;
            if (!Version.TryParse(v ?? "", out asked)) asked = new Version(0, 0);
            Dictionary<string, string> newest = packages
                .Where(p => p["AppClass"] == "" && Version.TryParse(p["Version"], out version) && version > asked)
                .OrderBy(p => Version.Parse(p["Version"])).LastOrDefault();
            return new XElement("root", newest == null ? null : newest.Select(f => new XElement(f.Key, f.Value))).ToString();
        }

        static string Md5(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text))) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }
}
