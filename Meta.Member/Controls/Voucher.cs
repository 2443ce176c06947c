/*
 * Top-up form that shows the user's balance. When pay is clicked, it checks that a payment type is
 * chosen and that the amount is at least 1, then builds a trade number. It records the trade
 * number with the amount and the return page in PayContextData, and hands a PayParams to the
 * chosen payment's assembly. Any exception is logged and its message shown to the user.
 */
using System;

using Meta.Controls;
using Meta.Diagnostics;
using Meta.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;

namespace Meta.Member.Controls
{
    public class Voucher : BaseTemplateControl
    {

        private PayTypeList payList;
        private MetaTextBox amount;
        private Button pay;
        private Label balance;

        public Voucher()
        {
            FileUrl = Urls.ResolveUrl("~/[memberpath]/controls/voucher.ascx");

        }

        /// <summary>
        /// The control ids come from voucher.ascx. The balance is filled on every attach, postbacks
        /// included.
        /// </summary>
        protected override void AttachChildControls()
        {
            payList = FindControl("payList") as PayTypeList;
            amount = FindControl("amount") as MetaTextBox;
            pay = FindControl("pay") as Button;
            balance = FindControl("balance") as Label;
            balance.Text = Meta.Passport.Users.Balance(Meta.Passport.Users.CurrentUser.UserId).ToString("0.00");
            pay.Click += new EventHandler(pay_Click);
        }

        void pay_Click(object sender, EventArgs e)
        {

            try
            {

                if (string.IsNullOrEmpty(payList.SelectedValue))
                {
                    PageHelper.ShowMessageBox("选择支付方式！");
                    return;
                }

                PaymentConfig config = PaymentConfig.GetConfig();

                var payment = config[payList.SelectedValue];


                PayParams pp = new PayParams();

                double n = TypeParse.ToDouble(amount.Text, 0);

                // Text that does not parse becomes 0, so it is rejected here along with any amount
                // under 1.
                if (n < 1)
                {
                    PageHelper.ShowMessageBox("请输入金额！");
                    return;
                }

                // The trade number is a 14-digit timestamp followed by the user id padded to eight
                // digits; user 42 gives the timestamp plus 00000042. Two top-ups by one user in
                // the same second therefore share a number.
                string TradeNo = DateTime.Now.ToString("yyyyMMddHHmmss") + Meta.Passport.Users.CurrentUser.UserId.ToString("00000000");

                // The amount is stored under the trade number, and refurl holds this page's path
                // and query.
                PayContextData.Set(TradeNo, n);

                PayContextData.Set("refurl", Page.Request.Url.PathAndQuery);

                pp.SettingId = payment.ID;
                pp.Body = "充值";
                pp.Subject = "充值";
                pp.ShowUrl = MContext.HostPath;
                pp.TradeNo = TradeNo;
                pp.Quantity = 1;
                pp.Price = n;
                pp.Paytype = payList.SelectedValue;

                payment.GetAssembly.Pay(pp);


            }
            catch (Exception ex)
            {
                Log.WriteErrorX(ex.ToString());
                PageHelper.ShowMessageBox(ex.Message);
            }

        }
    }
}
