/*
 * Popup control for choosing a template page. Changing the theme or sort list sends a client
 * callback, the server answers with the matching pages, and script refills the page list from that
 * answer. Picking an entry copies its id into a hidden field. The OK button reads that id, looks
 * up the page, and writes a script that passes the edit code, the page's file name and a back page
 * id to the parent window and closes the popup. OnPreRender registers the client script after
 * filling in the controls' client IDs and the callback reference.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.UC;
using Meta.Portal.Controls;
using Meta.Web.Common;

namespace FendeVo.Publishing 
{
    public class TemplateSelect : BaseTemplateControl,ICallbackEventHandler
    {
        private EnumerationDropDownList themeList;
        private EnumerationDropDownList sortList;
        private ListBox tempList;
        private Button btOK;
        private HiddenField hiddenField;

        /// <summary>
        /// Carries the callback answer from RaiseCallbackEvent, which ASP.NET calls first, to
        /// GetCallbackResult.
        /// </summary>
        private string html = "";
        
        #region ICallbackEventHandler 成员

        public string GetCallbackResult()
        {
            return html;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            if (!String.IsNullOrEmpty(eventArgument))
            {
                html = "";

                string param = eventArgument;

                // The argument is the theme and sort list values joined by '|' in the script's
                // _send. For example, "3|7" is split into 3 and 7 and passed to
                // Templates.GetTemplatePages.
                string[] args = param.Split('|');

                List<TemplatePage> pages = Templates.GetTemplatePages(int.Parse(args[0]), int.Parse(args[1]));

                foreach (TemplatePage page in pages)
                {
                    if (html.Length > 0)
                    {
                        html += "^";
                    }
                    // Pages are joined as name:id pairs separated by '^', for example "A:12^B:15",
                    // which _response splits back into list options.
                    html += page.Name + ":" + page.Id;
                }
            }
        }
        #endregion

        public TemplateSelect()
        {
            this.FileUrl = "skins/TemplateSelect.ascx";
        }

        protected override void AttachChildControls()
        {
            themeList = this.FindControl("themeList") as EnumerationDropDownList;
            sortList = this.FindControl("sortList") as EnumerationDropDownList;
            tempList = this.FindControl("tempList") as ListBox;

            btOK = this.FindControl("ok") as Button;
            hiddenField = this.FindControl("hiddenField") as HiddenField;
            
            // The theme list is fixed to the configured "templatetheme" value, and the script
            // still reads that value for each callback.
            themeList.Enabled = false;
            themeList.SelectedId = Meta.Web.Configuration.GeneralConfig.GetIntFromSettings("templatetheme");

            btOK.Click+=new EventHandler(btOK_Click);
            themeList.Attributes.Add("onchange", "_send()");
            sortList.Attributes.Add("onchange", "_send()");
            // Options added by the callback script exist only in the browser, so the chosen id
            // reaches the server through the hidden field rather than through the ListBox.
            tempList.Attributes.Add("onchange", "javascript:document.getElementById('" + hiddenField.ClientID + "').value=this.value;");
        }

        void btOK_Click(object sender, EventArgs e)
        {
            string value = hiddenField.Value;

            if (!String.IsNullOrEmpty(value))
            {
                // Any failure in parsing, lookup or query handling is caught, and no script is
                // written.
                try
                {
                    int id = int.Parse( value.ToString());
                    
                    TemplatePage page=Templates.GetTemplatePage(id);
                    string back_page_id = MContext.Current.QueryString["t"];
                    string edit_code = MContext.Current.QueryString["e"];
                    int back_id;
                    // A missing or non-numeric "t" becomes "0", so the value inserted unquoted
                    // into the script is always an integer.
                    if (String.IsNullOrEmpty(back_page_id) || !int.TryParse(back_page_id, out back_id))
                    {
                        back_page_id = "0";
                    }
                    else
                    {
                        back_page_id = back_id.ToString();
                    }
                    
                    // The edit code and the file name are JavaScript-encoded because they sit
                    // inside quoted script strings.
                    Page.Response.Write("<script>javascript:window.parent.__modalsetvalue('" + System.Web.HttpUtility.JavaScriptStringEncode(edit_code) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(page.FileName) + "'," + back_page_id + "); parent.hidePopWin(false);</script>");
                }
                catch { }
            }
           
        }

        static string script_key = "5BEBA8A2-D18F-4118-9A3D-53B053DC250A";

        static string script =@"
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
       var val = document.getElementById('[tid]').value;
       var val2 = document.getElementById('[sid]').value;
       var flag = val+'|'+val2;  
       [DoCallback];                  
      
 }
</script>";

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The key stops the block from being registered twice on one page.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(script_key))
            {
                // The callback reference uses the script variable flag as its argument and
                // _response as its result handler.
                string _script = script.Replace("[DoCallback]", Page.ClientScript.GetCallbackEventReference(this, "flag", "_response", null));
                _script = _script.Replace("[id]", tempList.ClientID);
                _script = _script.Replace("[tid]", themeList.ClientID);
                _script = _script.Replace("[sid]", sortList.ClientID);
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), script_key, _script);
            }
        }
    }
}
