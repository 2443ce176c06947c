// Stand-in for the Alipay payment gateway that Alipay/ talks to (alipay.config Gateway). A payment request
// (any service but notify_verify) is checked against the shared key (MD5 of the sorted fields plus the key) and
// kept as an unpaid trade: the answer is "{out_trade_no} WAIT_BUYER_PAY", or "ILLEGAL_SIGN" / "ILLEGAL_PARTNER".
// No buyer pays here: only a call of /pay?out_trade_no= (a test's own call) sets a trade paid; it answers the
// signed query string the gateway returns with (trade_status TRADE_FINISHED, a fresh notify_id), to be sent to the
// site's return or notify page. service=notify_verify answers "true" for a notify_id it issued, else "false".
// Each call is printed as a line.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace AlipayStandIn
{
    static class Program
    {
        static readonly Dictionary<string, NameValueCollection> trades = new Dictionary<string, NameValueCollection>();
        static readonly HashSet<string> notifyIds = new HashSet<string>();
        static string partner = "", key = "";

        static int Main(string[] args)
        {
            string port = "18092";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = args[i + 1];
                else if (args[i] == "--partner") partner = args[i + 1];
                else if (args[i] == "--key") key = args[i + 1];
                else { Console.Error.WriteLine("usage: Alipay.exe [--port N] [--partner ID] [--key KEY]"); return 2; }
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Alipay stand-in listening on http://127.0.0.1:" + port + "/gateway.do");
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                NameValueCollection query = HttpUtility.ParseQueryString(ctx.Request.Url.Query, Encoding.UTF8);
                string result = ctx.Request.Url.AbsolutePath == "/pay" ? Pay(query["out_trade_no"]) : Gateway(query);
                Console.WriteLine(ctx.Request.Url.AbsolutePath + " " + query["service"] + " " + query["out_trade_no"] + " " + result);
                byte[] bytes = Encoding.UTF8.GetBytes(result);
                ctx.Response.ContentType = "text/plain; charset=utf-8";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        static string Gateway(NameValueCollection query)
        {
            lock (trades)
            {
                if (query["service"] == "notify_verify")
                    return (query["partner"] == partner && notifyIds.Contains(query["notify_id"] ?? "")).ToString().ToLower();
                if (query["partner"] != partner) return "ILLEGAL_PARTNER";
                if (Sign(query) != query["sign"]) return "ILLEGAL_SIGN";
                trades[query["out_trade_no"] ?? ""] = query;
                return query["out_trade_no"] + " WAIT_BUYER_PAY";
            }
        }

        static string Pay(string tradeNo)
        {
            lock (trades)
            {
                NameValueCollection trade;
                if (tradeNo == null || !trades.TryGetValue(tradeNo, out trade)) return "TRADE_NOT_EXIST";
                string notifyId = Guid.NewGuid().ToString("N");
                notifyIds.Add(notifyId);
                NameValueCollection ret = new NameValueCollection();
                ret["out_trade_no"] = tradeNo;
                ret["trade_no"] = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                ret["trade_status"] = "TRADE_FINISHED";
                ret["total_fee"] = trade["price"];
                ret["notify_id"] = notifyId;
                ret["sign"] = Sign(ret);
                ret["sign_type"] = "MD5";
                return string.Join("&", ret.AllKeys.Select(k => k + "=" + HttpUtility.UrlEncode(ret[k])));
            }
        }

        /// <summary>MD5 of the fields but sign and sign_type, sorted by name as "k=v" joined by '&amp;', followed by the key.</summary>
        static string Sign(NameValueCollection fields)
        {
            string[] names = fields.AllKeys.Where(k => k != "sign" && k != "sign_type").OrderBy(k => k, StringComparer.Ordinal).ToArray();
            string text = string.Join("&", names.Select(k => k + "=" + fields[k])) + key;
            StringBuilder sb = new StringBuilder();
            foreach (byte b in MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text))) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }
}
