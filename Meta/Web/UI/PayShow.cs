/*
 * Web control that shows the result of a payment. When Src is set, it renders that template with
 * the request's pay, no and fee values, each HTML-encoded, as PayNo, No and Fee. An empty Src, or
 * any exception while loading or rendering the template, falls back to a fixed message with the
 * order number and amount.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Generating;

namespace Meta.Web.UI
{
    //支付信息显示控件
    public class PayShow : WebControl
    {

        protected override void Render(HtmlTextWriter writer)
        {

            string txt = "";
            if (!string.IsNullOrEmpty(Src))
            {
                string path = TemplateHelper.ResolveUrl(Src);
                try
                {
                    Template t = new Generating.Template(path);
                    Formatting.CustomObject o = new Formatting.CustomObject();
                    o.Add("PayNo", HttpUtility.HtmlEncode(Page.Request["pay"]));
                    o.Add("No", HttpUtility.HtmlEncode(Page.Request["no"]));
                    o.Add("Fee", HttpUtility.HtmlEncode(Page.Request["fee"]));
                    t.CurrentData = Formatting.DynamicObjectBuilder.Build(o);
                    txt = t.Render();
                }
                catch
                {
                    txt = DefaultHtml();
                }
            }
            else
            {
                txt = DefaultHtml();
            }
            writer.Write(txt);
        }

        private string DefaultHtml()
        {
            string txt = "支付成功：<br/>";
            txt += "订单号:" + HttpUtility.HtmlEncode(Page.Request["no"]) + "<br/>";
            txt += "金额:" + HttpUtility.HtmlEncode(Page.Request["fee"]);
            return txt; 
        }

        /// <summary>
        /// Kept in ViewState so it survives postbacks; it reads as an empty string when never set,
        /// which selects the default message.
        /// </summary>
        public string Src
        {
            get { 
                object o =  ViewState["Src"];
                if(o!=null){
                    return (string)o;
                }
                return "";
            }
            set { ViewState["Src"] = value; }
        }
    }
}
