/*
 * Builds a signed redirect URL to the Alipay gateway for an order, and passes return and notify
 * requests on to page handlers. It also supplies shared helpers for the other files: an MD5 hex
 * digest, an ordinal sort of strings, and a fetch of a remote URL as text, which the notify and
 * return pages reuse to check incoming callbacks. Pay reads AlipayConfig, merges it with the trade
 * parameters and fixed logistics values, and redirects the current response to the URL that
 * CreatUrl returns. Signing and verifying follow one scheme: sort the pairs, join them with "&",
 * append the key with no separator, and hash the result in the configured charset.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Meta.Contents;

namespace Alipay
{
    /// <summary>
    ///   Alipay 的摘要说明
    /// </summary>
    public class Alipay : IPayment
    {
        /// <summary>
        /// Backing field for PayArgs; nothing else in this class reads it.
        /// </summary>
        private Payment paycfg;

        #region IPayment 成员

        public Meta.IConfig GetConfig
        {
            // Each access loads the settings again through AlipayConfig.GetConfig under the name
            // "alipay.config".
            get { return AlipayConfig.GetConfig(); }
        }

        public void Pay(PayParams tradeParams)
        {
            AlipayConfig cfg = GetConfig as AlipayConfig;
            // The logistics values are fixed: type "POST", fee "0", payment "BUYER_PAY". Only
            // price, quantity, order number, subject and body come from the trade.
            string sHtmlText = CreatUrl(
              cfg.Gateway,
              cfg.Service,
              cfg.Partner,
              cfg.Sign_type,
              tradeParams.TradeNo,
              tradeParams.Subject,
              tradeParams.Body,
              cfg.Payment_type,
              tradeParams.Price.ToString(),
              cfg.Show_url,
              cfg.Seller_email,
              cfg.Key,
              cfg.Return_url,
              cfg.Input_charset,
              cfg.Notify_url,
              "POST",
              "0",
              "BUYER_PAY",tradeParams.Quantity.ToString());
            // Response.Redirect(string) ends the response, so nothing after this call runs for the
            // request.
            HttpContext.Current.Response.Redirect(sHtmlText);
        }

        public void PayReturn(HttpContext context)
        {
            // A new page instance runs the full page lifecycle, so verification happens in
            // AlipayReturn.OnLoad.
            new AlipayReturn().ProcessRequest(context);
        }

        public void PayNotify(HttpContext context)
        {
            // As with PayReturn, the work happens in AlipayNotify.OnLoad on a fresh page instance.
            new AlipayNotify().ProcessRequest(context);
        }
        #endregion
        #region 静态方法
        /// <summary>
        ///   返回用指定字符集（_input_charset）编码的 md5 加密
        /// </summary>
        /// <param name = "s"></param>
        /// <param name = "_input_charset"></param>
        /// <returns></returns>
        public static string GetMD5(string s, string _input_charset)
        {
            HashAlgorithm md5 = new MD5CryptoServiceProvider();
            // The bytes, and so the digest, depend on the charset: the same non-ASCII text hashes
            // differently under utf-8 and other encodings.
            byte[] hash = md5.ComputeHash(Encoding.GetEncoding(_input_charset).GetBytes(s));
            var hex = new StringBuilder(32);
            for (int i = 0; i < hash.Length; i++)
            {
                // ToString("x") gives one character for bytes below 16, so PadLeft restores two
                // digits. For example, 0x0a becomes "a" and then "0a". The result is always 32
                // lowercase hex characters.
                hex.Append(hash[i].ToString("x").PadLeft(2, '0'));
            }
            return hex.ToString();
        }

        /// <summary>
        ///   冒泡排序,从a-z依次排序
        /// </summary>
        /// <param name = "r"></param>
        /// <returns></returns>
        public static string[] BubbleSort(string[] r)
        {
            // The sort works in place and returns the same array. The comparison is ordinal, so
            // uppercase letters and '_' sort before lowercase letters; for example,
            // "_input_charset=..." comes before "body=...".
            for (int i = 0; i < r.Length; i++)
            {
                bool tag = false;
                // Walks down from the second-to-last element to i, so each pass carries the
                // smallest remaining string down to index i.
                for (int j = r.Length - 2; j >= i; j--)
                {
                    if (String.CompareOrdinal(r[j + 1], r[j]) < 0)
                    {
                        string tempStr = r[j + 1];
                        r[j + 1] = r[j];
                        r[j] = tempStr;
                        tag = true;
                    }
                }
                // A pass with no swaps means the rest is already in order, so the loop stops
                // early.
                if (!tag)
                {
                    break;
                }
            }

            return r;
        }
        #endregion
        #region 订单和纠纷

        /// <summary>
        ///   生成带签名的支付跳转URL
        /// </summary>
        public string CreatUrl(string gateway, string service, string partner, string sign_type, string out_trade_no, string subject, string body, string payment_type, string total_fee, string show_url, string seller_email, string key, string return_url, string _input_charset, string notify_url, string logistics_type, string logistics_fee, string logistics_payment, string quantity)
        {
            //生成签名结果
            string[] stringA = {
                                 "service=" + service, "partner=" + partner, "subject=" + subject, "body=" + body,
                                 "out_trade_no=" + out_trade_no, "price=" + total_fee, "show_url=" + show_url,
                                 "payment_type=" + payment_type, "seller_email=" + seller_email, "notify_url=" + notify_url,
                                 "_input_charset=" + _input_charset, "return_url=" + return_url, "quantity=" + quantity,
                                 "logistics_type="+logistics_type,
      "logistics_fee="+logistics_fee,
                                 "logistics_payment="+logistics_payment

                             };

            // Whole "name=value" strings are sorted. Empty values stay in the list, for example
            // "body=" when the body is empty.
            string[] Sortedstr = BubbleSort(stringA);
            var prestr = new StringBuilder();
            for (int i = 0; i < Sortedstr.Length; i++)
            {
                // The last pair gets no trailing "&", so the key follows the final value directly,
                // e.g. "service=x" + key.
                if (i == Sortedstr.Length - 1)
                {
                    prestr.Append(Sortedstr[i]);
                }
                else
                {
                    prestr.Append(Sortedstr[i] + "&");
                }
            }
            prestr.Append(key);

            // The signature covers the raw, unencoded values, while the URL below carries encoded
            // values.
            string mysign = GetMD5(prestr.ToString(), _input_charset);

            //组织参数
            var Url = new StringBuilder();

            // Splitting with a limit of 2 keeps values that contain '=' intact, such as a show_url
            // with a query string.
            char[] sentSign = { '=' };

            // The default gateway already ends with "?", so the pairs are appended directly after
            // it.
            Url.Append(gateway);

            for (int i = 0; i < Sortedstr.Length; i++)
            {
                // Only the values are URL-encoded; the names go in as written. Each pair ends with
                // "&" so that sign can follow.
                Url.Append(Sortedstr[i].Split(sentSign, 2)[0] + "=" + HttpUtility.UrlEncode(Sortedstr[i].Split(sentSign, 2)[1]) +
                           "&");
            }

            // sign and sign_type come last and are not part of the signed string.
            Url.Append("sign=" + mysign + "&sign_type=" + sign_type);
            return Url.ToString();


        }

        /// <summary>
        ///   获取远程服务器ATN结果,验证返回URL
        /// </summary>
        /// <param name = "a_strUrl">指定URL路径地址</param>
        /// <returns>服务器ATN结果</returns>
        public static string Get_Http(string a_strUrl, int timeout)
        {
            string strResult;
            try
            {
                // HttpWebRequest.Timeout is in milliseconds; callers pass 120000, which is two
                // minutes.
                var HttpWReq = (HttpWebRequest)WebRequest.Create(a_strUrl);
                HttpWReq.Timeout = timeout;
                using (var HttpWResp = (HttpWebResponse)HttpWReq.GetResponse())
                using (Stream myStream = HttpWResp.GetResponseStream())
                using (var sr = new StreamReader(myStream, Encoding.Default))
                {
                    var strBuilder = new StringBuilder();
                    // Lines are joined without newlines, so a body of "true" followed by a line
                    // break yields exactly "true", which callers compare against.
                    while (-1 != sr.Peek())
                    {
                        strBuilder.Append(sr.ReadLine());
                    }

                    strResult = strBuilder.ToString();
                }
            }
            catch (Exception exp)
            {
                // A failure returns a message string instead of throwing. Callers compare the
                // result to "true", so any error counts as unverified.
                strResult = "错误：" + exp.Message;
            }
            return strResult;
        }

        #endregion

        public Payment PayArgs
        {
            get { return paycfg; }
            set { paycfg = value; }
        }
    }
}
