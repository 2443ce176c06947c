// Stand-in for a partner site's account synchronisation service: the api.ashx that this program's
// single sign-on provider (lormetia.config AppUrl + "/api.ashx", server "syn") posts to. It checks the
// signature (MD5 of the posted fields before "&sig=" plus the shared secret, call id within 300 s),
// keeps the partner's accounts in memory (reg, login, uppw, logout), answers 1 or -1 (-3: refused)
// and prints each call as "method username result" on a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace PartnerStandIn
{
    static class Program
    {
        static readonly Dictionary<string, string> accounts = new Dictionary<string, string>();

        static int Main(string[] args)
        {
            string port = "18090", apikey = "lormetia", secret = "";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = args[i + 1];
                else if (args[i] == "--apikey") apikey = args[i + 1];
                else if (args[i] == "--secret") secret = args[i + 1];
                else { Console.Error.WriteLine("usage: Partner.exe [--port N] [--apikey KEY] [--secret S]"); return 2; }
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Partner stand-in listening on http://127.0.0.1:" + port + "/api.ashx");
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string result = Answer(body, apikey, secret);
                byte[] bytes = Encoding.UTF8.GetBytes(result);
                ctx.Response.ContentType = "text/html; charset=utf-8";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        static string Answer(string body, string apikey, string secret)
        {
            int s = body.LastIndexOf("&sig=");
            var form = HttpUtility.ParseQueryString(body);
            long callid;
            string result;
            if (s < 0 || form["server"] != "syn" || form["apikey"] != apikey || !long.TryParse(form["callid"], out callid)
                || Math.Abs(DateTime.Now.Ticks - callid) > 3000000000L || Md5(body.Substring(0, s) + secret) != form["sig"])
                result = "-3";
            else
                result = Syn(form["method"], form["username"] ?? "", form["password"]) ? "1" : "-1";
            Console.WriteLine(form["method"] + " " + form["username"] + " " + result);
            return result;
        }

        static bool Syn(string method, string username, string password)
        {
            lock (accounts)
            {
                string stored;
                bool known = accounts.TryGetValue(username, out stored);
                if (method == "reg" && !known || method == "uppw" && known) accounts[username] = password;
                else if (method == "login") return known && stored == password;
                else if (method != "logout") return false;
                return true;
            }
        }

        static string Md5(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text))) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }
}
