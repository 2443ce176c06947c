/*
 * Renders the side menu for the tab chosen in Menubar. It reads the menu index from Menubar's
 * cookie and picks that menu from AppConfig.MyMenus. Each enabled app group that the user's group
 * may see is written as a clickable heading over a list of its enabled apps. OnPreRender
 * registers, once per page, the script that the headings call to collapse and expand their lists.
 * The list id and the script argument are both the group's Coding, which ties each heading to its
 * list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;


namespace Meta.Member.Controls
{
    public class AppMenu : Literal
    {
        protected override void Render(HtmlTextWriter writer)
        {
            StringBuilder sb = new StringBuilder();
            List<MenuItem> menus = AppConfig.MyMenus;
            // With no menus nothing is written at all, not even an empty element.
            if (menus.Count == 0)
                return;
            UserGroup group = UserGroups.GetGroup(Passport.Users.CurrentUser.GroupId);


            // The index comes from the cookie that Menubar writes when a tab is clicked, which
            // keeps the two controls in step across requests.
            int currentmenuIndex = Menubar.CurrentMenuIndex;

            if (currentmenuIndex > menus.Count)
                currentmenuIndex = 0;

            MenuItem selectedmenu = null;

            // The check above lets an index equal to menus.Count through. The catch covers that
            // and any other out-of-range index by falling back to the first menu.
            try
            {
                selectedmenu = menus[currentmenuIndex];
            }
            catch
            {
                selectedmenu = menus[0];
            }

            string ugroup = group.GroupId.ToString();

            // Admins are matched against AppConfig.AdminGroupId instead of their own group id, so
            // groups limited to that id are shown to them.
            if (Meta.Passport.Authentication.IsAdmin)
                ugroup = AppConfig.AdminGroupId;

            foreach (AppGroup item in selectedmenu.Apps)
            {

                if (item.Enabled)
                {
                    // UserGroup is a comma-separated list of group ids. An empty value shows the
                    // group to everyone; otherwise the user's id must appear in the list.
                    if (!string.IsNullOrEmpty(item.UserGroup) && !StringHelper.InArray(ugroup, item.UserGroup.Split(','), true))
                        continue;

                    sb.Append("<h2 class='title' onclick='onappclick(this,\"" + item.Coding + "\")'>" + ResourceLoader.Replace(item.Title) + "</h2>");
                    sb.Append("<ul id='" + item.Coding + "'>");

                    foreach (UserApp app in item.Items)
                    {
                        if (app.Enabled)
                        {
                            // Stored urls use ^ in place of &, which is turned back here. Any ~/
                            // left after resolving is replaced by the application path.
                            string url = Urls.ResolveUrl(app.Url.Replace("^", "&")).Replace("~/", MContext.ApplicationPath + "/");
                            sb.Append("<li><i><a href='" + Urls.ResolveUrl(app.CommandUrl.Replace("^", "&")).Replace("~/", MContext.ApplicationPath + "/") + "'>" + ResourceLoader.Replace(app.Command) + "</a></i><a style='background: url(" + Urls.ResolveUrl(app.ImageUrl) + ") no-repeat left center' href='" + url + "'>" + ResourceLoader.Replace(app.Name) + "</a></li>");
                        }
                    }
                    sb.Append("</ul>");
                }


            }

            writer.Write(sb.ToString());


        }


        private string _script = @"
<script language='javascript'>  
   function onappclick(e,p){     
        var u =document.getElementById(p);   
        if ( e.className=='title'){                 
            u.style.display='none';
            e.className='titleoff';
        }else{
            u.style.display='block';
            e.className='title';          
        }       
    }  
</script>";

        protected override void OnPreRender(EventArgs e)
        {
            string key = this.GetType().FullName;
            if (!Page.ClientScript.IsClientScriptBlockRegistered(key))
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), key, _script);
        }
    }

}
