/*
 * Renders a form whose action is tag.ashx with the encrypted type name as "key", so that
 * submitting it routes back to this class through GetCallbackResult. Attributes set the method
 * (post by default), onsubmit, enctype, target and an optional "call" name. Subclasses override
 * GetCallbackResult to handle the post, and can reply with GetResultScript or GetBackScript.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Meta.Generating.Tags
{
	/// <summary>
	/// form标签
	/// </summary>
	public class FormTag : Tag,ICallback
	{
		public FormTag()
		{
		}

		public FormTag(string expression)
			: base(expression)
		{

		}

		public FormTag(string att, string par)
			: base(att, par)
		{

		}

		/// <summary>
		/// 获取提交页面
		/// </summary>
		protected virtual string GetPostPage()
		{
			GeneratConfig c = GeneratConfig.GetConfig();
			if (c.AbsolutePath)
			{
				// Absolute mode prefixes the configured host through SiteUrl; otherwise the path
				// is relative to the application.
				return c.SiteUrl + "/tag.ashx";
			}
			else
				return MContext.ApplicationPath + "/tag.ashx";
		}

		protected string GetResultScript(string s)
		{
			// Requires a Referer header. It returns the browser to the referring page and then
			// shows s, which is inserted as given inside single quotes.
			return "<script>window.location.href='" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.UrlReferrer.ToString())
				+ "';alert('" + s + "');</script>";
		}

		protected string GetBackScript(string s)
		{
			return "<script>window.history.go(-1);alert('" + s + "');</script>";
		}

		public override  string RenderContents()
		{
			string className = DynamicCreater.DESEncode(GetType().AssemblyQualifiedName);

			string onsubmit = this.Attributes.GetString("onsubmit");

			string enctype = this.Attributes.GetString("enctype");
			string target = this.Attributes.GetString("target");


			string method = this.Attributes.GetString("method");
			string post = GetPostPage();

			if (post.IndexOf("?") > 0)
				post += "&";
			else
				post += "?";

			string call=this.Attributes.GetString("call");
			if (!string.IsNullOrEmpty(call))
				post += "call=" + call + "&";

			string result = "<form name='tagForm' method='" + (string.IsNullOrEmpty(method) ? "post" : method) + "' action='"
				+ post + "key=" + className + "'";

			if (!string.IsNullOrEmpty(onsubmit))
			{
				// A name without a closing parenthesis gets "()", so "check" becomes "return
				// check()".
				if (!onsubmit.EndsWith(")"))
				{
					onsubmit += "()";
				}

				result += "  onsubmit = 'return " + onsubmit + "'";
			}

			if (!string.IsNullOrEmpty(enctype))
			{
				result += " enctype = '" + enctype + "'";
			}

			if (!string.IsNullOrEmpty(target))
			{
				result += " target = '" + target + "'";
			}

			if (!string.IsNullOrEmpty(ID))
			{
				result += " id = '" + ID + "'";
			}

			result += ">";

			// The default attribute's text becomes the form's inner HTML.
			result += this.Attributes.GetDefaultAttribute;
			result += "</form>";


			return result;
		}

		#region ICallback 成员

		public virtual string GetCallbackResult(HttpRequest request)
		{
			string fun = request["call"];

			if (string.IsNullOrEmpty(fun))
				return "";

			// Without a valid dotted identifier in "call", the reply is empty.
			if (!Regex.IsMatch(fun, @"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*$"))
				return "";

			return "<script>eval(" + fun + "(''))\""+"+\"<\"+\"/script>";
		}
		#endregion
	}
}
