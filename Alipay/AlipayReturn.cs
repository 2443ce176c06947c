/*
 * Handles the browser redirect back from the gateway after payment. It runs the same two checks as
 * the notify page, but on the query string, and removes the site's own "type" parameter first
 * because it is not signed. When both checks pass and trade_status is TRADE_FINISHED, it calls the
 * payment's ReturnCall with the filtered parameters. Otherwise it does nothing and writes no
 * output.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;

namespace Alipay
{
    /// <summary>
    /// AlipayReturn 的摘要说明。
    /// </summary>
    public class AlipayReturn : Page
    {
      
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        AlipayConfig cfg = AlipayConfig.GetConfig();
        string gateway = cfg.Gateway;
        string key = cfg.Key;
        string input_charset = cfg.Input_charset;
        string partner = cfg.Partner;

        //获取远程服务器ATN结果，验证是否是支付宝服务器发来的请求
        gateway += "service=notify_verify&partner=" + HttpUtility.UrlEncode(partner) + "&notify_id=" + HttpUtility.UrlEncode(Request.QueryString["notify_id"]);
        // The timeout is 120000 ms; any transport error yields a non-"true" string, so the check
        // fails.
        string responseTxt = Alipay.Get_Http(gateway, 120000);

        //获取支付宝的通知返回参数，可参考技术文档中服务器异步通知参数列表
        //payreturn.aspx 的 type (支付方式) 不是支付宝的参数, 不参与签名
        NameValueCollection coll = new NameValueCollection(Request.QueryString);
        // Removing "type" from a copy leaves Request.QueryString untouched and keeps "type" out of
        // the key list that is signed; Remove does nothing if the key is absent.
        coll.Remove("type");

        string[] requestItem = coll.AllKeys;
        string[] Sortedstr = Alipay.BubbleSort(requestItem);

        //Sortedstr中的数据按字母先后顺序排列过的，然后再将他们的键值队一一连接起来

        var message = new StringBuilder();
        for (int i = 0; i < Sortedstr.Length; i++)
        {
            // Keys come from the filtered copy, but values are read from Request.QueryString; this
            // is equivalent because only "type" was removed.
            if (Request.QueryString[Sortedstr[i]] != "" && Sortedstr[i] != "sign" && Sortedstr[i] != "sign_type")
            {
                if (message.Length == 0)
                {
                    message.Append(Sortedstr[i] + "=" + Request.QueryString[Sortedstr[i]]);
                }
                else
                {
                    message.Append("&" + Sortedstr[i] + "=" + Request.QueryString[Sortedstr[i]]);
                }
            }
        }

        message.Append(key);
        string mysign = Alipay.GetMD5(message.ToString(), input_charset);
        string sign = Request.QueryString["sign"];
        string trade_status = Request.QueryString["trade_status"];

        //判断是否是支付宝发来的请求
        if (mysign == sign && responseTxt == "true" && trade_status == "TRADE_FINISHED")
        {
            // Passes coll without "type" (it still contains sign and sign_type), the ConfigID, the
            // site's out_trade_no, the gateway's trade_no, and status 1.
            PaymentConfig.GetConfig()[cfg.ConfigID].GetPaycall.ReturnCall(coll, cfg.ConfigID, Request.QueryString["out_trade_no"], Request.QueryString["trade_no"], 1);
        }
    }
    }
}
