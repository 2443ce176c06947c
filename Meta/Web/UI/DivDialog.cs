/*
 * Builds client-side JavaScript strings that open popup windows, modal prompts and postback
 * confirmations through the showPopWin, showmodal and showconfirm functions on the browser's top
 * window. The helpers either attach that script to a control's onclick or emit it for the page.
 * The ShowDialog overloads chain into one of two final overloads. One writes the script straight
 * into the current HTTP response. The other registers it as a startup script on a given page.
 * Message text and URLs are placed between single quotes exactly as passed.
 */
using Meta.Contents;
using Meta.Platform;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;

namespace Meta.Web.UI
{
    /// <summary>
    /// 模态窗口等JS脚本操作的控件。
    /// </summary>
    public class DivDialog
    {
        public static string GetDialogScript(string win, int width, int height)
        {
            // Example: GetDialogScript("a.aspx", 400, 200) returns
            // "top.showPopWin('a.aspx',400,200,null);", which UserList also prefixes with
            // "javascript:" for hyperlinks.
            string script = "top.showPopWin('{0}',{1},{2},null);";
            return string.Format(script,win, width,height);
        }

        public static void RegistPopupScript(WebControl c,string win,int width,int height)
        {
            // The trailing "return false;" stops the click from submitting the form, so the
            // control only opens the popup and never raises a server Click.
            c.Attributes.Add("onclick", GetDialogScript(win, width, height) + "return false;");
        }

        public static void RegistDialog(WebControl c,string msg)
        {
            c.Attributes.Add("onclick", "top.showmodal('"+ResourceLoader.GetString("prompt")+"','" + msg +"',400,140);return false;");
        }

        public static void RegistPostBackConfirm(WebControl c, string msg)
        {
            // The control's UniqueID is handed to the client confirm function, and the click
            // itself returns false, so any postback has to be started from client script after
            // confirmation.
            c.Attributes.Add("onclick", "top.showconfirm('" + msg + "','"+c.UniqueID+"'); return false;");
        }

        public static void ShowDialog(string msg)
        {
            ShowDialog(msg, "window.history.go(-1);");
        }
        public static void ShowDialog(string msg, int go)
        {
            // Any value below 5 becomes a history jump, including negatives: -2 gives
            // "window.history.go(-2);". A value of 5 or more shows the prompt with no navigation,
            // which is why WatermarkSetting passes 100.
            if (go < 5)
            {
                ShowDialog(msg, "window.history.go(" + go + ");");
            }
            else
            {
                ShowDialog(msg, "");
            }
        }
        /// <summary>
        /// 弹出模态提示窗口
        /// </summary>
        /// <param name="msg">提示信息</param>
        public static void ShowDialog(string msg, string js)
        {
            if (!string.IsNullOrEmpty(js))
            {
                // The js text is wrapped in double quotes inside eval, so it must not contain an
                // unescaped double quote. Assigning window.onload replaces any handler set earlier
                // on the page.
                System.Web.HttpContext.Current.Response.Write("<script>window.onload= function(){top.showmodal('" + ResourceLoader.GetString("prompt") + "','"+msg+"',400,140);eval(\""+js+"\");}</script>");
            }
            else
            {
                System.Web.HttpContext.Current.Response.Write("<script>window.onload= function(){top.showmodal('" + ResourceLoader.GetString("prompt") + "','" + msg + "',400,140);}</script>");
            }
        }

        public static void ShowDialog(Page owner, string msg)
        {
            ShowDialog(owner, msg, "window.history.go(-1);");
        }
        public static void ShowDialog(Page owner, string msg, int go)
        {
            if (go < 5)
            {
                ShowDialog(owner, msg, "window.history.go(" + go + ");");
            }
            else
            {
                ShowDialog(owner, msg, "");
            }
        }
         /// <summary>
        /// 弹出模态提示窗口
        /// </summary>
        /// <param name="owner">需要使用JS的页面组件。</param>
        /// <param name="msg">提示信息</param>
        public static void ShowDialog(Page owner, string msg, string js)
        {
            if (!string.IsNullOrEmpty(js))
            {
                // The script is registered under the fixed key "showdlg" for the page type, so
                // only the first ShowDialog call per request on that page is emitted.
                owner.ClientScript.RegisterStartupScript(owner.GetType(), "showdlg", "<script>window.onload=function(){top.showmodal('" + ResourceLoader.GetString("prompt") + "','" + msg + "',400,140);eval(\"" + js + "\");};</script>");
            }
            else
            {
                owner.ClientScript.RegisterStartupScript(owner.GetType(), "showdlg", "<script>window.onload=function(){top.showmodal('" + ResourceLoader.GetString("prompt") + "','" + msg + "',400,140)};</script>");
            }
        }


        /// <summary>
        /// 注册对话框脚本。
        /// </summary>
        /// <param name="page">需要使用JS的页面组件</param>
        public static void RegistDialogScript(Page page)
        {
            // The resource name must match the embedded resource in the assembly that defines
            // DivDialog.
            page.ClientScript.RegisterClientScriptResource(typeof(DivDialog),"Meta.Web.UI.Resources.dialog.js");
        }
    }
}
