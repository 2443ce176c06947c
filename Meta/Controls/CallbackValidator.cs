/*
 * Sends the watched input's value to the server whenever it changes and shows the returned text on
 * the page: at prerender it registers a script function named after the control and sets the
 * input's onchange to a page callback that hands its result to that function.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
    /// <summary>
    /// 回调提示: 被校验的输入框内容改变时经页面回调把值交给服务器 (子类实现 ICallbackEventHandler),
    /// 回调结果 args 由 GetClientScript 给出的脚本显示, 默认显示在本控件中. 不阻止提交
    /// </summary>
    public abstract class CallbackValidator : BaseValidator
    {
        /// <summary>
        /// 处理回调结果 args 的脚本
        /// </summary>
        protected virtual string GetClientScript()
        {
            return "var e=document.getElementById('" + ClientID + "');e.innerHTML=args;e.style.visibility='visible';";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string function = ClientID + "_callback";
            Page.ClientScript.RegisterClientScriptBlock(GetType(), function,
                "<script type='text/javascript'>function " + function + "(args,context){" + GetClientScript() + "}</script>");
            // If the control to validate is missing or is not a WebControl, no onchange is set and
            // no callback fires.
            WebControl input = NamingContainer.FindControl(ControlToValidate) as WebControl;
            if (input != null)
            {
                input.Attributes["onchange"] = Page.ClientScript.GetCallbackEventReference(this, "this.value", function, null);
            }
        }

        protected override bool EvaluateIsValid()
        {
            return true;
        }
    }
}
