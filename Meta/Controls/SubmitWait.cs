/*
 * Registers an on-submit statement once per page for this type's key, which stops the form submit
 * whenever the client function waiting() returns false. When the page has a form, it also renders
 * a script tag for the embedded mask.js resource.
 */
using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace Meta.Controls
{
	public class SubmitWait : Literal
	{
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			string key = this.GetType().ToString();
			if (!Page.ClientScript.IsClientScriptBlockRegistered(key))
			{
				Page.ClientScript.RegisterOnSubmitStatement(typeof(SubmitWait), key, "if(!waiting()) return false;");
			}
		}
		protected override void Render(HtmlTextWriter writer)
		{
			if (Page.Form != null)
			{
				writer.Write(string.Format("<script type='text/javascript' src='{0}'></script>", Page.ClientScript.GetWebResourceUrl(typeof(SubmitWait), "Meta.Controls.Resources.mask.js")));
			}
		}
	}
}
