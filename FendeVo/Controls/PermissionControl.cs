/*
 * On load, requires a logged-in user, then checks read access for each channel id listed in
 * ValiIDs.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Controls
{
    public class PermissionControl : WebControl
    {
       public string ValiIDs
       {
           get 
           {
               object val = ViewState["ValiIDs"];
               if (val != null)
                   return (string)val;
               return "";
           }
           set { ViewState["ValiIDs"] = value; }
       }

       protected override void OnLoad(EventArgs e)
       {
           Permissions.CheckLogin();
           if (string.IsNullOrEmpty(ValiIDs))
               return;
           // Ids are comma-separated; for example "3,7" checks channels 3 and 7, and any entry
           // that converts below 0 is skipped.
           string[] vals = ValiIDs.Split(',');
           foreach (string val in vals)
           {
               int cid = Utils.ToInt(val);
               if (cid > -1)
                   Permissions.AccessCheck(cid, PermissionAccess.Read);
           }
           base.OnLoad(e);
       }
    }
}
