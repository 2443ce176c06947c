/*
 * Handles the return from a payment service: the type request value selects a configured payment,
 * whose assembly processes the request context, and an unknown type is only logged.
 */
using System; 
using Meta.Contents; 
using Meta.Diagnostics;

namespace Meta.Web.UI
{

 

    //支付返回页面处理过程
    public class PayReturn : System.Web.UI.Page
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            PaymentConfig pc = PaymentConfig.GetConfig();
            Payment p = pc[Request["type"]];
            if (p != null)
            {
                p.GetAssembly.PayReturn(Context);
            }
            else
            {
                Log.WriteErrorX("支付返回时：未找到配置类型" + Request["type"]);
            }

        }
    }
}
