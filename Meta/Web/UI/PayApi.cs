/*
 * Payment page. A "tradeno" query value switches it to an info panel showing that number
 * HTML-encoded. Otherwise the user picks a payment type and clicks OK. The click looks the type up
 * in PaymentConfig. If its Type contains a slash, the page redirects there. If not, and a CallApi
 * is set, the configured paycall validates the request and the payment assembly receives the
 * filled PayParams. Errors are logged and shown in a message box.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta;
using Meta.Security;
using Meta.Contents;
using Meta.Diagnostics;

namespace Meta.Web.UI
{
    public class PayApi : System.Web.UI.Page
    {
        protected PayTypeList payList;
        protected Button ok;
        protected Panel selectPay;
        protected Panel showInfo;
        protected Literal info;
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);            
            ok.Click += new EventHandler(ok_Click);

            string tradeno = Request["tradeno"];
            if (!string.IsNullOrEmpty(tradeno))
            {
                showInfo.Visible = true;
                selectPay.Visible = false;
                info.Text = Server.HtmlEncode(tradeno);
            }
        }


        void ok_Click(object sender, EventArgs e)
        {
            try
            {

                if (string.IsNullOrEmpty(payList.SelectedValue))
                {
                    return;
                }
               

                PaymentConfig pc = PaymentConfig.GetConfig();
                // The selected list value is the key into the payment configuration.
                Payment py = pc[payList.SelectedValue];
                if (IsPath(py.Type))
                {
                    Response.Redirect(py.Type);
                    return;
                }
                else
                {
                    if (!string.IsNullOrEmpty(py.CallApi))
                    {

                        IPaycall pb = py.GetPaycall;
                        string msg;
                        PayParams p;
                        // ValiDate produces both the user message and the parameters. Only on
                        // success are the setting id and payment type added before Pay runs.
                        if (pb.ValiDate(Context, out msg, out p))
                        {
                            p.SettingId = py.ID;
                            p.Paytype = payList.SelectedValue;
                            py.GetAssembly.Pay(p);

                        }
                        else
                        {
                            PageHelper.ShowMessageBox(msg);
                        }



                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteErrorX(ex.ToString());
                PageHelper.ShowMessageBox(ex.Message);
            }
        }



        bool IsPath(string s)
        {
            // Any '/' marks the Type as a URL to redirect to, rather than a type name.
            return s.Contains("/");
        }
    }
}
