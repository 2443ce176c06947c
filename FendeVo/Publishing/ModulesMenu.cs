/*
 * Renders a menu with one panel per configured module that is enabled and readable by the current
 * user. During Render it builds a MenuItem for each such module, loaded from
 * ModuleContainerFileUrl and filled with the module's commands. It adds these items as child
 * controls and then lets the base class render them. OnPreRender registers, once per page, the
 * client script that collapses and expands a panel's content.
 */
using System;
using System.Web.UI.WebControls;
using FendeVo.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI;

namespace FendeVo.Publishing
{
    public class ModulesMenu : WebControl
    {
        protected override void Render(HtmlTextWriter writer)
        {
            ModuleCollection items = ModuleConfiguration.Current.Items;
            foreach (Module item in items)
            {
                if (item.Enable && Validator.Validate(Meta.Web.Security.PermissionAccess.Read, item.PermissionID))
                {
                    MenuItem menuItem = new MenuItem();
                    // A fresh GUID is used because the items are created anew on every render, so
                    // no stable ID carries over between requests.
                    menuItem.ID = Guid.NewGuid().ToString();
                    menuItem.FileUrl = ModuleContainerFileUrl;

                    menuItem.Text = item.GetCultureName;
                    if (item.HasCommand)
                    {
                        foreach (CommandItem command in item.Commands)
                        {
                            menuItem.Insert(command.GetCultureText, command.Url);
                        }
                    }
                    Controls.Add(menuItem);
                }
            }
            base.Render(writer);
        }

        /// <summary>
        /// Container skin used for every menu panel, kept in ViewState; it defaults to
        /// "containers/menupanel.ascx".
        /// </summary>
        public string ModuleContainerFileUrl
        {
            get
            {
                object state = ViewState["ModuleContainerFileUrl"];
                if (state != null) return (string)state;
                return "containers/menupanel.ascx";
            }
            set
            {
                ViewState["ModuleContainerFileUrl"] = value;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The fixed key keeps the script to a single registration when several menus are on
            // one page.
            if (!Page.ClientScript.IsClientScriptBlockRegistered("D5AE0778-65A7-4c7e-A50A-5D4884027882"))
            {
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "D5AE0778-65A7-4c7e-A50A-5D4884027882", script);
            }
            base.OnPreRender(e);
        }

        /// <summary>
        /// The toggle function drops the last six characters of the clicked element's id and
        /// appends "content" to find the panel body. For example, "m1toggle" finds "m1content". It
        /// then flips that body's display and swaps the expand/collapse image.
        /// </summary>
        private string script = @"
<script type='text/javascript' >
<!--
function ___toggle( id)
{   
   var client = id.substring(0,id.length-6);  
   var content = document.getElementById(client+'content');
   if (content.style.display == 'none'){
       content.style.display='block';
       document.getElementById(id).src='/themes/default/images/coll.gif';            
   }else{
       content.style.display='none';
       document.getElementById(id).src='/themes/default/images/exp.gif';       
   }      
}
//-->
</script> "
; 


    }
}
