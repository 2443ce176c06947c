/*
 * Payment callback for account top-ups. ValiDate runs before payment: it reads the amount from the
 * session entry named by the id query value, builds a trade number from the time and user id, and
 * stores the amount and return path in PayContextData. ReturnCall runs when the payment returns:
 * it looks the amount up by trade number, logs it, credits the user on success and redirects to
 * the stored path with the trade number appended.
 */
namespace Meta.Member
{
    using System;
    using System.Net.Mail;
    using System.Collections.Specialized;
    using System.Web;
    using Meta;
    using Meta.Passport;
    using Meta.Contents;
    using Meta.Formatting;


    [AppGroup("FDDD99E7-DDBB-4C76-BA23-429A518FB0BD")]
    public class Prepaid : IPaycall
    {
        #region IPay 成员

        public bool ValiDate(HttpContext context, out string errMsg,out PayParams tradeParams)
        {
            tradeParams = new PayParams();
            errMsg = "";
            //验证物品,金额等
            try
            {
                string money = MContext.GetQueryString("id");
                // The query value names a session key, not an amount; a missing or unparsable
                // entry gives 0 through the default.
                double Price = TypeParse.ToFloat(context.Session[money],0);
                if (Price < 0)
                    return false;
                // The trade number is a 14-digit yyyyMMddHHmmss stamp followed by the user id
                // padded to 8 digits, so user 42 gives the stamp plus "00000042"; ReturnCall reads
                // the id back from position 14.
                string tradeNo = DateTime.Now.ToString("yyyyMMddHHmmss") + Users.CurrentUser.UserId.ToString("00000000");
                PayContextData.Set(tradeNo, Price);
                PayContextData.Set("refurl", context.Request.Url.PathAndQuery);
                // Once the session entry is cleared, a repeat with the same key reads 0.
                context.Session[money] = null;
                tradeParams.Body = "充值";
                tradeParams.Subject = "充值";
                tradeParams.ShowUrl = MContext.HostPath;
                tradeParams.TradeNo = tradeNo;
                tradeParams.Quantity = 1;
                tradeParams.Price = Price;

                return true;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }
        }

        #endregion

        #region IPayee 成员

        public void NotifyCall(string tradeno, int status)
        {
        }

        //付款后返回链接,进进行确认处理,和点确认付款前的操作有所不同
        public void ReturnCall(NameValueCollection tradeArgs, string payType,string outtradeno,string tradeno, int status)
        {
            try
            {
                // Amount stored for this trade, or 0 when absent; only a positive amount is logged
                // and credited.
                double money = TypeParse.ToFloat(PayContextData.Get(outtradeno), 0);
                if (money > 0)
                {
                    PayLog.Log(1, 1, (decimal)money, status == 1 ? true : false);
                    if (status == 1)
                    {
                        // The stored amount is zeroed before crediting, so a repeated return for
                        // the same trade finds 0 and credits nothing more.
                        PayContextData.Set(outtradeno, 0d);
                        // Substring(14) drops the timestamp, so the stamp plus "00000042" gives
                        // uid 42.
                        int uid = TypeParse.ToInt(outtradeno.Substring(14));
                        Users.Prepaid(uid, (decimal)money, 1, "充值");
                    }
                    else
                        outtradeno = "";
                }
                else
                    outtradeno = "";

                // On failure or an unknown trade, outtradeno is blank and the page gets an empty
                // tradeno. For example, "/pay.aspx?id=5" becomes "/pay.aspx?id=5&tradeno=" plus
                // the trade number; a path without "?" gets "?tradeno=" instead.
                string refurl = PayContextData.Get("refurl").ToString();
                if (refurl.IndexOf('?') > 0)
                    refurl += "&";
                else refurl += "?";
                refurl += "tradeno=" + outtradeno;
                MContext.Redirect(refurl);
            }
            catch (Exception e)
            {                 
                // Any exception is logged and ends the call without a redirect.
                Meta.Diagnostics.Log.WriteErrorX(e.ToString());
            }
        }

        #endregion
    }
}
