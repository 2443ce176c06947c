/*
 * Handles the server-to-server payment notification posted to the notify URL. It runs two checks:
 * it asks the gateway, using notify_id, whether the notification is genuine (the reply must be
 * exactly "true"), and it recomputes the MD5 signature over the sorted form fields plus the key.
 * Only when both checks pass and trade_status is TRADE_FINISHED does it mark the order paid
 * through the configured payment's callback and write "success". Valid checks with any other
 * status write "fail", and failed checks write nothing.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;

namespace Alipay
{
    /// <summary>
    /// AlipayNotify 的摘要说明。
    /// </summary>
    public class AlipayNotify : Page
    {

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            AlipayConfig cfg = AlipayConfig.GetConfig();
            String https_verify_url = cfg.Gateway;
            String _key = cfg.Key;
            String _input_charset = cfg.Input_charset;
            String _partner = cfg.Partner;

            //获取远程服务器ATN结果，验证是否是支付宝服务器发来的请求

            https_verify_url += "service=notify_verify&partner=" + HttpUtility.UrlEncode(_partner) + "&notify_id=" + HttpUtility.UrlEncode(Request.Form["notify_id"]);
            // The timeout is 120000 ms. This call happens before the signature is checked, so
            // every notification costs one round trip to the gateway.
            string responseTxt = Alipay.Get_Http(https_verify_url, 120000);

            //获取支付宝的通知返回参数，可参考技术文档中服务器异步通知参数列表

            NameValueCollection coll = Request.Form;
            String[] requestItem = coll.AllKeys;
            // Only the key names are sorted, ordinally, which matches the order CreatUrl uses when
            // it sorts whole pairs.
            String[] Sortedstr = Alipay.BubbleSort(requestItem);

            //Sortedstr中的数据按字母先后顺序排列过的，然后再将他们的键值队一一连接起来

            String message = "";
            for (int i = 0; i < Sortedstr.Length; i++)
            {
                // Fields with empty values are left out, as are sign and sign_type; every other
                // posted field takes part in the signature.
                if (Request.Form[Sortedstr[i]] != "" && Sortedstr[i] != "sign" && Sortedstr[i] != "sign_type")
                {
                    if (message == "")
                    {
                        message += Sortedstr[i] + "=" + Request.Form[Sortedstr[i]];
                    }
                    else
                    {
                        message += "&" + Sortedstr[i] + "=" + Request.Form[Sortedstr[i]];
                    }
                }

            }

            // The key is appended with no separator, matching the way CreatUrl builds its signed
            // string.
            message = message + _key;

            String mysign = Alipay.GetMD5(message, cfg.Input_charset);

            // The comparison is exact and case-sensitive, and GetMD5 produces lowercase hex, so
            // the posted sign must be lowercase.
            String sign = Request.Form["sign"];

            //判断是否是支付宝发来的请求
            if (mysign == sign && responseTxt == "true")
            {


                if (Request.Form["trade_status"] == "TRADE_FINISHED")
                {
                    // 更新状态数据。
                    PaymentConfig paymentConfig = PaymentConfig.GetConfig();
                    // If no Payment entry matches ConfigID, the callback is skipped, but "success"
                    // is still written.
                    Payment payment = paymentConfig[cfg.ConfigID];
                    if (payment != null)
                    {
                        // Request's indexer searches the query string before the form, so
                        // out_trade_no is taken from either. Status 1 is passed to NotifyCall.
                        payment.GetPaycall.NotifyCall(Request["out_trade_no"], 1);
                    }
                    Response.Write("success");
                    return;

                }
                else
                {
                    //交易未完成
                    Response.Write("fail");


                }
            }

        }

    }
}
