/*
 * Signs the current user out on load and sends the browser to a local path through a script
 * written into the response. When passport support is enabled, a Logout call goes to each enabled
 * passport with a loaded implementation. If the t query value is given, only passports whose Type
 * equals it are called. Forms authentication and the admin session are then cleared.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI;

using Meta.Web.Configuration;
using Meta;
using Meta.Web;
using Meta.UC;

namespace FendeVo.Publishing
{
    public class Logout : WebControl
    {
          
        protected override void OnLoad(EventArgs e)
        {

            base.OnLoad(e);
            string url = Urls.GetUrl("LogoutUrl");
            
            string r = this.Context.Request.QueryString ["ret"];
            
            if (string.IsNullOrEmpty(r) || !r.StartsWith("/") || r.StartsWith("//") || r.StartsWith("/\\")) { r = "/"; }
            PassportConfiguration conf =  PassportConfiguration.GetConfig ;
            if (conf.Enable)
            {
                string type = MContext.Current.GetQueryString("t");
                List<Passport> ps = conf.Items;
                bool isSet = false;

                // With no t value every enabled passport is signed out; otherwise only matching
                // types are.
                if (string.IsNullOrEmpty(type)) {
                    isSet = true;
                }

                string r1 = "";
                foreach (Passport p in ps)
                {
                    if (p.Enable)
                    {
                        IPassport pp = p.GetAssembly;
                        if (pp != null)
                        {
                            if (isSet || p.Type == type)
                            {
                                pp.Set(PassportKey.Logout , MContext.Current.UserName , "", 0, out r1);
                            }
 
                        }
                    }
                }
            }

            System.Web.Security.FormsAuthentication.SignOut ();
            Meta.Web.Security.Validator.LogoutAdminUser();
          
            this.Context.Cache.Remove(System.Web.Security.FormsAuthentication.FormsCookieName);
            
            // The target is JavaScript-string-encoded, so quotes or backslashes in it cannot end
            // the quoted literal in the script.
            this.Context.Response.Write("<script type ='text/javascript'>  window.location.href ='" + System.Web.HttpUtility.JavaScriptStringEncode(r) +"'</script>");
        }

            
         
    }
}
