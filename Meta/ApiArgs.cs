/*
 * Carries the name/value parameters of a signed API call, and both produces and checks its
 * signature. A caller fills the parameters and calls Sign. Sign stamps server, apikey and a
 * tick-based callid, then stores an MD5 hex digest of the parameter string plus a shared secret;
 * PostData then renders the form body with sig appended last. On receipt, the constructor merges
 * the posted form and diverts sig into its own field, and Validate recomputes the digest and
 * rejects stale callids. Typed getters read parameters with fallbacks.
 */
using System;
using System.Text;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Web;
namespace Meta
{
    /// <summary>
    /// API请求参数
    /// </summary>
    public class ApiArgs : UrlParams
    {
        /// <summary>
        /// Kept outside the parameter collection so that ToString(), which both signing and
        /// validation hash, never includes the signature itself.
        /// </summary>
        private string sig;
        public string Sig { get { return sig; } internal set { sig = value; } }
        public string Server { get { return this["server"]; } set { this.Add("server", value); } }
        public string ApiKey { get { return this["apikey"]; } set { this.Add("apikey", value); } }
        public string CallId { get { return this["callid"]; } set { this.Add("callid", value); } }

        public ApiArgs()
        {
        }
        public ApiArgs(NameValueCollection col)
        {
            this.Merge(col);
        }
        /// <summary>
        /// Copies every pair except sig into the parameters, while sig goes into the field; how
        /// repeated keys are handled follows Add in UrlParams.
        /// </summary>
        public void Merge(NameValueCollection col)
        {
            foreach (string key in col)
            {
                if (key == "sig")
                {
                    sig = col[key];
                }
                else
                {
                    Add(key, col[key]);
                }
            }
        }
        //验证安全校验码
        internal bool Validate(string secret)
        {
            // Rejects a missing callid, and a callid more than 3,000,000,000 ticks (300 seconds at
            // 100 ns per tick) from the local clock in either direction; long.Parse throws on
            // non-numeric text. Only after that is the digest of ToString() plus secret compared
            // with the posted sig.
            string callid = this["callid"];
            if (!string.IsNullOrEmpty(callid))
            {
                long l_callid = long.Parse(callid);
                if (Math.Abs(DateTime.Now.Ticks - l_callid) > 3000000000L)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return CreateSig(ToString() + secret).Equals(sig);
        }

        internal static string CreateSig(string src)
        {
            // Hex is lower case with two digits per byte, so an MD5 digest always gives 32
            // characters; Validate compares with Equals, so case matters.
            byte[] srcBytes = Encoding.UTF8.GetBytes(src);
            MD5 md5 = MD5.Create();
            byte[] sigBytes = md5.ComputeHash(srcBytes);
            StringBuilder sb = new StringBuilder();
            foreach (byte b in sigBytes)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="args">请求参数</param>
        /// <param name="server">服务名</param>
        /// <param name="apiKey">APIKEY</param>
        /// <param name="secret">通讯安全码</param>
        public static void Sign(ApiArgs args, string server, string apiKey, string secret)
        {
            args.Add("server", server);
            args.Add("apikey", apiKey);
            // callid is the current tick count, which is the value Validate later measures against
            // its own clock.
            args.Add("callid", DateTime.Now.Ticks.ToString());
            args.Sig = CreateSig(args.ToString() + secret);
        }

        public string PostData()
        {
            string posts = string.Empty;
            foreach (string key in this)
            {
                // Values are URL-encoded but keys are not; each pair ends in & so sig can be
                // appended directly after the loop.
                posts += key + "=" + HttpUtility.UrlEncode(this[key]) + "&";
            }
            posts += "sig=" + sig;
            return posts;
        }

        public int GetInt(string name)
        {
            // Passes -1 as the fallback to TypeParse.ToInt for an absent or unparsable value.
            return TypeParse.ToInt(this[name], -1);
        }

        public int GetInt(string name, int defaultValue)
        {
            return TypeParse.ToInt(this[name], defaultValue);
        }

        public string GetString(string name)
        {
            string r = this[name];
            if (r == null)
            {
                return "";
            }
            return r;
        }

        public bool GetBool(string name)
        {
            return TypeParse.ToBoolean(this[name], false);
        }

        public DateTime GetDateTime(string name)
        {
            string s = this[name];
            return TypeParse.ToDateTime(s, DateTime.MinValue);
        }

        public Guid GetGuid(string name)
        {
            string s = this[name];
            try
            {
                // A missing value (null) or malformed text makes the Guid constructor throw, which
                // is caught to yield Guid.Empty.
                return new Guid(s);
            }
            catch
            {
                return Guid.Empty;
            }
        }
    }
}
