/*
 * Renders a plain input button whose click opens FormURL in a new window of the given size,
 * passing InputId as the input parameter.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Web.Controls
{
    /// <summary>
    /// 弹出对话框按钮: 点击后在 DialogWidth x DialogHeight 的窗口中打开 FormURL, InputId 为调用页中的输入框
    /// </summary>
    public class ModalDialog : WebControl
    {
        public string Text { get; set; }
        public string InputId { get; set; }
        public string FormURL { get; set; }
        public int DialogWidth { get; set; }
        public int DialogHeight { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            // FormURL must not be null. With pick.aspx?x=1 and InputId t the result is
            // pick.aspx?x=1&input=t; without a ? the parameter starts the query.
            string url = FormURL + (FormURL.Contains("?") ? "&" : "?") + "input=" + InputId;
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            writer.AddAttribute(HtmlTextWriterAttribute.Onclick, string.Format(
                "window.open('{0}','','width={1},height={2}');", ResolveUrl(url).Replace("'", "\\'"), DialogWidth, DialogHeight));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }
    }
}
