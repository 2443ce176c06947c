/*
 * Lets a user pick a template page, using a theme drop-down and a list of that theme's pages
 * loaded from templateselect.ascx. When the theme changes, a client callback sends the theme value
 * to the server. RaiseCallbackEvent answers with a "name:id" list joined by "^", and the script
 * rebuilds the list box from it. Choosing a page stores its id in a hidden field. The OK button,
 * or a double click, posts back and writes a script that calls window.parent.setvalue with the "c"
 * query value and the page's file name.
 */
using System;
using System.Collections.Generic;
using Meta.Contents;
using System.Web;
using Meta.Controls;
using Meta.Web;

namespace Meta.Web.UI
{
    public class TemplateSelect : BaseTemplateControl, global::System.Web.UI.ICallbackEventHandler
    {
        private ThemeDropDownList themeList;
        private global::System.Web.UI.WebControls.ListBox tempList;
        private global::System.Web.UI.WebControls.Button btOK;
        private global::System.Web.UI.WebControls.HiddenField hiddenField;


        #region **回调方法相关
             /// <summary>
             /// The key under which the script block is registered, so the page registers it only
             /// once.
             /// </summary>
             private static string script_key = "5BEBA8A2-D18F-4118-9A3D-53B053DC250A";

            /// <summary>
            /// This is a template with the placeholders [id], [tid] and [DoCallback], filled in
            /// OnPreRender. The response handler always empties the list box, and an empty reply or
            /// "none" leaves it empty.
            /// </summary>
            private static string script = @"
<script type ='text/javascript'> 

function _response(args,context){
   var req = args; 
   var objSelect=document.getElementById('[id]');
   
    var length = objSelect.options.length;
    for(var i=length-1;i>=0;i--){
        objSelect.options.remove(i);
    }
   

   req = req.replace(/^\s+|\s+$/g,'');           
   if ( req.length==0 || req=='none')
   {  
       return;
   } 
 
   var arr = req.split('^');
   var i;
   for( i=0; i<arr.length;i++)
   {
      var opt = arr[i];
      var optv = opt.split(':');
      objSelect.options.add(new Option(optv[0],optv[1]));     
   }
}  

 function _send(){ 
       var flag = document.getElementById('[tid]').value;     
       [DoCallback]; 
 }
</script>";
              
            /// <summary>
            /// html carries the reply from RaiseCallbackEvent to GetCallbackResult, which ASP.NET
            /// calls in that order within one callback request.
            /// </summary>
            private string html = "";


            #region ICallbackEventHandler 成员
            public string GetCallbackResult()
            {
                return html;
            }
         

            public void RaiseCallbackEvent(string eventArgument)
            {
                // An empty argument leaves html as it started, the empty string, and the client
                // then just clears the list.
                if(!string.IsNullOrEmpty(eventArgument))
                {
                    html = "";
                    // The argument is the theme value, parsed as an int. For example, pages "Home"
                    // with id 3 and "List" with id 7 give "Home:3^List:7".
                    List<TemplatePage> tps = Meta.Contents.Templates.GetTemplatePages(int.Parse(eventArgument));
                    foreach(TemplatePage tp in tps)
                    {
                        if (html.Length > 0)
                            html += "^";
                        html += tp.Name + ":" + tp.Id;                        
                    }
                }
            }
            #endregion

        #endregion



        public TemplateSelect()
        {              
            this.FileUrl = UIUtils.ResolveControlUrl("templateselect.ascx");
        }


        protected override void AttachChildControls()
        {
            themeList = this.FindControl("themeList") as ThemeDropDownList;
            tempList = this.FindControl("tempList") as global::System.Web.UI.WebControls.ListBox;
            btOK = this.FindControl("ok") as global::System.Web.UI.WebControls.Button;
            hiddenField = this.FindControl("hiddenField") as global::System.Web.UI.WebControls.HiddenField;
            // The first list comes from the site's configured theme, not from the selection in
            // themeList.
            List<TemplatePage> list = Meta.Contents.Templates.GetTemplatePages(SiteConfig.GetConfig().TemplateTheme);
            foreach (TemplatePage p in list)
            {
                tempList.Items.Add(new global::System.Web.UI.WebControls.ListItem(p.Name, p.Id.ToString()));
            }
            btOK.Click += new EventHandler(btOK_Click);
            themeList.Attributes.Add("onchange", "_send()");
            // The hidden field carries the chosen id to the server, because options built by the
            // client script are not in the server's item list.
            tempList.Attributes.Add("onchange", "javascript:document.getElementById('"+hiddenField.ClientID+"').value=this.value;");
            // A double click posts back as if OK had been clicked.
            tempList.Attributes.Add("ondblclick", "__doPostBack('"+btOK.UniqueID+"','')");
        }

        private void btOK_Click(object sender, global::System.EventArgs e)
        {
            string id = this.hiddenField.Value;
            if (!string.IsNullOrEmpty(id))
            {
                try
                {
                    // If the id fails to parse or the page lookup throws, the error is swallowed
                    // and nothing is written.
                    int tempid = int.Parse(id.ToString());
                    TemplatePage tempp = Templates.GetTemplatePage(tempid);
                    this.Page.Response.Write("<script>javascript:window.parent.setvalue('" + 
                        HttpUtility.JavaScriptStringEncode(MContext.GetQueryString("c")) + "','" + HttpUtility.JavaScriptStringEncode(tempp.GetFileName) + "');</script>");
                }
                catch { }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(script_key))
            {
                // The callback reference passes the script variable flag, the theme value, and
                // names _response as the handler. The placeholders are filled with this control's
                // client IDs.
                string newscript = script.Replace("[DoCallback]", this.Page.ClientScript.GetCallbackEventReference(this, "flag", "_response", null));
                newscript = newscript.Replace("[id]", this.tempList.ClientID);
                newscript = newscript.Replace("[tid]", this.themeList.ClientID);
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(),script_key, newscript);
            }
        }

    }
}
