/*
 * Adds two embedded scripts to the page during PreRender: modal.js from the assembly that holds
 * PageHelper, and dialog.js from this control's assembly. The type argument decides which assembly
 * the resource is read from.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Web.UI
{
    public class ScriptRegist : Literal
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.Page.ClientScript.RegisterClientScriptResource(
                typeof(PageHelper),
                "Meta.Resources.modal.js");

            this.Page.ClientScript.RegisterClientScriptResource(
                typeof(ScriptRegist),
                "Meta.Web.UI.Resources.dialog.js");
            
        }
    }
}
