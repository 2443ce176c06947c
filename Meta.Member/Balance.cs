/*
 * Pays an order out of the current user's account balance. Only Pay has a body; GetConfig returns
 * null and both notify and return handlers do nothing.
 */
using Meta.Contents;
using Meta.Passport;
using Meta.Diagnostics;

namespace Meta.Member
{
    public class Balance : IPayment
    {
        #region IPayment 成员

        public IConfig GetConfig
        {
            get { return null; }
        }

        public void Pay(PayParams tradeParams)
        {
            User user = Users.CurrentUser;

            decimal balance =  Users.Balance( user.UserId);

            // Price is cast to decimal for the comparison; a shortfall shows a message and stops
            // before any spending is recorded.
            if (balance < (decimal)tradeParams.Price)
            {
                PageHelper.ShowMessageBox("支付失败，余额不足!");
                return;
            }

            Payment pt = PaymentConfig.GetConfig()[tradeParams.Paytype];
            if (pt != null)
            {
                // The balance is debited before the payment type's ReturnCall is invoked for the
                // trade number; when the payment type is not configured, nothing is debited.
                Users.Spending(user.UserId, (decimal)tradeParams.Price, 0, "订单：" + tradeParams.TradeNo);

                pt.GetPaycall.ReturnCall(null, tradeParams.Paytype, tradeParams.TradeNo, "余额支付", 1);
            }
            else
            {
                PageHelper.ShowMessageBox("支付失败!");
            }
        }



        public void PayNotify(System.Web.HttpContext context)
        {
            
        }

        public void PayReturn(System.Web.HttpContext context)
        {
            
        }

        #endregion


    }
}
