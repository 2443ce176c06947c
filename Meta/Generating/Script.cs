/*
 * A name/value collection whose pairs become the key list and post data of a generated JavaScript
 * function. Register writes "function name(params){...}", which builds the data and url strings
 * and passes them to ___Callback. GetFunction supplies the call expression, used both as that
 * signature and as the startup call that AjaxScript emits.
 */
using System;
using System.Collections.Specialized;
using System.Text;

namespace Meta.Generating
{
	public class Script : NameValueCollection
	{
		private string receiveElement;

        public string ReceiveElement
		{
			get { return receiveElement; }
			set {
				receiveElement = value;
			} 
		}
	
		private string postUrl;

        public string PostUrl
        {
			get { return postUrl; }
			set {
				postUrl = value;
			} 
		}

        private bool startup = false;

        /// <summary>
        /// 是否启动时调用自身
        /// </summary>
        public bool Startup
        {
			get { return startup; }
			set {
				startup = value;
			} 
		}

        private string method;

        public string Method
		{
			get { return method; }
			set {
				method = value;
			}
		}
		private string[] _params;

		private string body;

		public string	Body
		{
			get { return body; }
			set {
				body = value;
			}
		}

		public Script(string fun, params string[] param)
		{
			_params = param;
			method=fun;

		}

		internal string GetFunction()
		{
			if (string.IsNullOrEmpty(method))
				return "";

			// With method "load" and params {"e"} this gives "load(e)"; with no params it gives
			// "load()".
			return method + "(" + string.Join(",", _params) + ")";
		}

		public string Register()
		{
			// An empty collection produces no function, and AjaxScript then also skips that
			// script's startup call.
			if (this.Count == 0)
				return "";

			StringBuilder sb = new StringBuilder();

			sb.Append("function " + GetFunction() + "{\r\n");

			string data="";
			string keys="";

			bool b=false;
			// Keys are joined by commas and values by "&": keys a,b with values x,y give keys
			// "a,b" and data "x&y".
			foreach (string key in Keys)
			{
				if (b)
				{
					keys += ",";
					data += "&";
				}
				else
					b = true;
				
				keys += key;
				data += this[key];
			}
			

			// Chooses the separator before "key=". A "?" at position 0 is not counted, and PostUrl
			// must not be null here.
			if (PostUrl.IndexOf("?") > 0)
				PostUrl += "&";
			else
				PostUrl += "?";

			if(!string.IsNullOrEmpty(body))
				sb.AppendLine(body);


			sb.AppendLine("var data = '" + data + "';");
			sb.AppendLine("var url = '" + PostUrl + "key=" + keys + "';");

			// A parameter named "e" forwards the event object. Otherwise the reply goes to
			// ReceiveElement, quoted, or to null when none is set.
			if (StringHelper.InArray("e", _params,true))
			{
				sb.AppendLine("___Callback(url,data,e);");
			}			
            else if (string.IsNullOrEmpty(this.ReceiveElement))
				sb.AppendLine("___Callback(url,data,null);");
			else
				sb.AppendLine("___Callback(url,data,'" + this.ReceiveElement + "');");

			sb.AppendLine("}");
			return sb.ToString();

		}

	}
}
