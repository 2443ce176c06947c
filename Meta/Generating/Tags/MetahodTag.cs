/*
 * Emits a JavaScript function named by "fun". It posts to tag.ashx with the encrypted type name as
 * key and hands the reply to ___Callback. The script is registered with the template together with
 * the ajax include. Subclasses fill data in Write, pick the target element through Element and
 * answer the request in GetCallbackResult.
 */
using System.Text;
using System.Web;

namespace Meta.Generating.Tags
{
	/// <summary>
	/// 脚本标签
	/// </summary>
	public class MetahodTag : Tag, ICallback
	{
		public MetahodTag()
			: base("")
		{ }

		public MetahodTag(string expression)
			: base(expression)
		{

		}

		public MetahodTag(string att, string par)
			: base(att, par)
		{

		}

		protected virtual string GetPostPage()
		{
			string className = DynamicCreater.DESEncode(GetType().AssemblyQualifiedName);

			return MContext.ApplicationPath + "/tag.ashx?key=" + className;

		}

		protected virtual void Write(StringBuilder sb)
		{
		}

		protected virtual string Metahod()
		{
			return this.Attributes["fun"];
		}

		protected virtual string Element()
		{
			return "null";
		}

		public override string RenderContents()
		{

			StringBuilder sb = new StringBuilder();

			sb.Append("<script type='text/javascript'>\n");
			// No parentheses are added, so "fun" must already include them, for example "load()".
			sb.Append("function " + Metahod() + "{\n");
			sb.Append("var data;\n");
			Write(sb);
			sb.Append("var url='" + GetPostPage() + "';\n");
			sb.Append("___Callback(url,data," + Element() + ");\n");
			sb.Append("}\n");
			sb.Append("</script>\n");

			// The script is registered under the class name, so all instances of one class share
			// that key.
			Template.Script.RegisterScript(GetType().ToString(), sb.ToString());
			Template.Script.RegisterAjaxScriptInclude();
			// The tag itself renders nothing in place.
			return "";
		}

		#region ICallback 成员

		public virtual string GetCallbackResult(HttpRequest request)
		{
			return "";
		}

		#endregion


		

	}


}
