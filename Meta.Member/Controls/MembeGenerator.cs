/*
 * Regenerates member pages for a range through an ASP.NET client callback instead of a postback.
 * The button's script disables the button and sends the start, end and user type values as
 * "&s=..&e=..&t=..". RaiseCallbackEvent parses that into a Hashtable, and GeneratMembers loads the
 * matching members and builds their pages. The message it returns is kept in retmsg for
 * GetCallbackResult. The client shows that message in an alert and re-enables the button.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Collections;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Web.UI;
namespace Meta.Member.Controls
{
    public class MembeGenerator : BaseTemplateControl, ICallbackEventHandler
    {
        private TextBox start;
        private TextBox end;
        private Button btg;
        private UserTypeList usertype;
        public MembeGenerator()
            : base()
        {
            base.FileUrl = Urls.ResolveUrl("~/[memberpath]/controls/generat.ascx");
        }

        protected override void AttachChildControls()
        {
            start = this.FindControl("start") as TextBox;
            end = this.FindControl("end") as TextBox;
            btg = this.FindControl("btg") as Button;
            usertype = this.FindControl("usertype") as UserTypeList;
            // doGenerat returns false, which cancels the button's normal postback.
            btg.Attributes.Add("onclick", "return doGenerat();");
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The script block is keyed by the control's type name, so several instances on one
            // page register it only once.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(this.GetType().FullName + "do"))
            {
                string scr = @"
<script type ='text/javascript'> 
 function doGenerat(){       
     var flag ='&s='+ document.getElementById('" + start.ClientID + @"').value;    
      flag +='&e='+ document.getElementById('" + end.ClientID + @"').value;   
      flag +='&t='+ document.getElementById('" + usertype.ClientID + @"').value;    
      document.getElementById('[id]').disabled='disabled';    
     [DoCallback];  
      return false;       
 }
function doMsg(args,context){
    alert(args);
     document.getElementById('[id]').disabled=false;   
}
</script>";
                 // [id] becomes the button's client id, and [DoCallback] becomes the generated
                 // callback call, which sends the script variable flag and routes the reply to
                 // doMsg.
                 this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.GetType().FullName + "do", scr.Replace("[id]", btg.ClientID)
                     .Replace("[DoCallback]", this.Page.ClientScript.GetCallbackEventReference(this, "flag", "doMsg", null)));
            }
        }

        private string GeneratMembers(Hashtable args)
        {
            // Missing or unreadable values are passed to TypeParse.ToInt with -1 as the fallback.
            int s = TypeParse.ToInt(args["s"], -1);
            int end = TypeParse.ToInt(args["e"], -1);
            int t = TypeParse.ToInt(args["t"], -1);
            var set = ProfileAccess.GetMembers(t, s, end);
             ProfileAccess.BuildPage(set.List);
             // The reply is a fixed notice that the member page update has started, whatever the
             // number of members.
             return "更新会员页面开始执行！";
        }
        private string retmsg = "";
        /// <summary>
        /// Returns the message stored by the preceding RaiseCallbackEvent on this instance.
        /// </summary>
        public string GetCallbackResult()
        {
            return retmsg;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            Hashtable args = UIUtils.ToArray(eventArgument);
            retmsg = GeneratMembers(args);
        }
    }
}
