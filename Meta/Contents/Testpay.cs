/*
 * Implements the payment interface as a test channel that settles a trade at once. Pay looks up
 * the configured payment by type, calls its return callback directly with the trade number, and
 * shows the payment's comment. When no such payment is configured, it shows a failure message
 * instead. The payment has no configuration object.
 */
using Meta.Data;
using Meta.Passport;
using System.Web;

namespace Meta.Contents
{
    /// <summary>
    /// 测试支付接口类
    /// </summary>
    public class Testpay : IPayment 
    {

        #region IPayment 成员

        public IConfig GetConfig
        {
            get { return null; }
        }

        public void Pay(PayParams tradeParams)
        {
            User u = Users.CurrentUser;

            Payment pay = PaymentConfig.GetConfig()[tradeParams.Paytype];
            if (pay != null)
            {
                // Passes a null context, an empty string and -1 straight to the callback; no
                // outside gateway is called.
                pay.GetPaycall.ReturnCall(null, tradeParams.Paytype, tradeParams.TradeNo, "", -1);
                PageHelper.ShowMessageBox(pay.Comment);
            }
            else
            {
                PageHelper.ShowMessageBox("提交失败!");
            }

        }



        public void PayNotify(HttpContext context)
        {
            
        }

        public void PayReturn(HttpContext context)
        {
            
        }

        #endregion
    }
}
