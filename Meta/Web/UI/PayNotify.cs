/*
 * Handles payment notifications: the "type" request value picks a payment from the payment
 * configuration, whose assembly processes the request; an unknown type does nothing.
 */
using System;
using System.Web.UI;
using Meta.Contents;

namespace Meta.Web.UI
{
    /// <summary>
    /// 付款通知处理
    /// </summary>
    public class PayNotify : Page
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            PaymentConfig config = PaymentConfig.GetConfig();
            Payment payment = config[Request["type"]];
            if (payment != null)
            {
                payment.GetAssembly.PayNotify(this.Context);
            }
        }
    }
}
