/*
 * Renders the top admin menu as a list of links; each item calls a client script that gives the
 * clicked item the CurrentClass CSS class. OnLoad sends the parent window to the admin login page
 * when the user is not signed in or is not in an admin group. OnPreRender registers the script
 * once per page, with the control's client ID and class filled in. RenderContents writes the items
 * and shows most of them only when Validator grants the matching admin permission. Each link's URL
 * comes from NavigateUrlFormatString with a fixed page number from 0 to 6, while the index passed
 * to itemClick counts only the items actually rendered.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.UI;

namespace FendeVo.Publishing
{
    public class FMainMenu : WebControl
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Meta.Web.CurrentContext context = MContext.Current;
            // Page processing continues after the script is written; the redirect happens only in
            // the browser.
            if (!context.IsAuthenticated || !Validator.InAdminUserGroups(context.User.GroupId))
            {
                // Setting window.parent's location makes the login page replace the enclosing
                // window when the menu is loaded inside a frame.
                Page.Response.Write("<script>window.parent.location.href ='" + ResolveUrl("~/admin/login.aspx") + "'</script>");
            }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Ul;
            }
        }

        /// <summary>
        /// The target window for every link; an empty value leaves it unset.
        /// </summary>
        public string Target
        {
            get
            {
                object o = ViewState["Target"];
                if (o != null)
                {
                    return (string)o;
                }
                return "";
            }
            set
            {
                ViewState["Target"] = value;
            }
        }

        /// <summary>
        /// The CSS class that marks the current item; it is applied to the first item at render
        /// time and put into the script.
        /// </summary>
        public string CurrentClass
        {
            get
            {
                object o = ViewState["CurrentClass"];
                if (o != null)
                {
                    return (string)o;
                }
                return "";
            }
            set
            {
                ViewState["CurrentClass"] = value;
            }
        }

        /// <summary>
        /// A format string in which {0} receives the item's page number; the empty default makes
        /// every URL empty.
        /// </summary>
        public string NavigateUrlFormatString
        {
            get
            {
                object o = ViewState["NavigateUrlFormatString"];
                if (o != null)
                {
                    return (string)o;
                }
                return "";
            }

            set
            {
                ViewState["NavigateUrlFormatString"] = value;
            }
        }

        /// <summary>
        /// 刷新前加载JS代码
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The key is the type's full name, so one script block is registered per page, and its
            // [e] placeholder takes the ClientID of the first instance that registers.
            string p = (this.GetType()).FullName;
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(p))
            {
                string script = _script.Replace("[e]", this.ClientID);
                script = script.Replace("[css]", CurrentClass);
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), p, script);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // The home item is always rendered first with the current class preset, so it starts
            // highlighted and uses index 0.
            writer.Write("<li class='" + CurrentClass + "' onclick='itemClick(0)'>");
            HyperLink link = new HyperLink();
            link.Text = MContext.GetString("management_homepage");
            link.NavigateUrl = string.Format(NavigateUrlFormatString, 0);
            link.Target = Target;
            link.RenderControl(writer);
            writer.Write("</li>");

            // indexItem is the item's position among the rendered list items and must match the
            // script's childNodes index; for example, if only the system permission is missing,
            // the channel item gets itemClick(1) while its URL uses 2.
            int indexItem = 1;

            if (Validator.Validate(PermissionAccess.Admin, ConsolePermissions.SystemConsole))
            {
                link = new HyperLink();
                link.Text = MContext.GetString("management_system");
                link.NavigateUrl = string.Format(NavigateUrlFormatString, 1);
                link.Target = Target;
                writer.Write("<li onclick='itemClick(" + indexItem + ")'>");
                link.RenderControl(writer);
                writer.Write("</li>");
                indexItem++;
            }
            if (Validator.Validate(PermissionAccess.Admin, ConsolePermissions.ChannelAdmin))
            {
                link = new HyperLink();
                link.Text = MContext.GetString("management_channel");
                link.NavigateUrl = string.Format(NavigateUrlFormatString, 2);
                link.Target = Target;
                writer.Write("<li onclick='itemClick(" + indexItem + ")'>");
                link.RenderControl(writer);
                writer.Write("</li>");
                indexItem++;
            }

            // The content item has no permission check.
            link = new HyperLink();
            link.Text = MContext.GetString("management_content");
            link.NavigateUrl = string.Format(NavigateUrlFormatString, 3);
            link.Target = Target;
            // The items are written with no whitespace between them, so the list's childNodes
            // contain only the items and the indexes line up.
            writer.Write("<li onclick='itemClick(" + indexItem + ")'>");
            link.RenderControl(writer);
            writer.Write("</li>");
            indexItem++;

            if (Validator.Validate(PermissionAccess.Admin, Meta.UC.Validator.MemberAdmin))
            {
                link = new HyperLink();
                link.Text = MContext.GetString("management_member");
                link.NavigateUrl = string.Format(NavigateUrlFormatString, 4);
                link.Target = Target;
                writer.Write("<li onclick='itemClick(" + indexItem + ")'>");
                link.RenderControl(writer);
                writer.Write("</li>");
                indexItem++;
            }

            // The template item and the module item below both require the TemplateConsole
            // permission.
            if (Validator.Validate(PermissionAccess.Admin, ConsolePermissions.TemplateConsole))
            {
                link = new HyperLink();
                link.Text = MContext.GetString("management_template");
                link.NavigateUrl = string.Format(NavigateUrlFormatString, 5);
                link.Target = Target;
                writer.Write("<li onclick='itemClick(" + indexItem + ")'>");
                link.RenderControl(writer);
                writer.Write("</li>");
                indexItem++;
            }

            if (Validator.Validate(PermissionAccess.Admin, ConsolePermissions.TemplateConsole))
            {
                link = new HyperLink();
                link.Text = MContext.GetString("management_module");
                link.NavigateUrl = string.Format(NavigateUrlFormatString, 6);
                link.Target = Target;
                writer.Write("<li onclick='itemClick(" + indexItem + ")'>");
                link.RenderControl(writer);
                writer.Write("</li>");
                indexItem++;
            }
        }



        /// <summary>
        /// The client script template: itemClick sets the [css] class on the child at the given
        /// index of the [e] element and clears the class on the others.
        /// </summary>
        string _script = @"
<script language='javascript'>
<!--  
   function itemClick(index)
   { 
      var list=document.getElementById('[e]');
      for (var i=0; i<list.childNodes.length; i++)
      {
          var ch = list.childNodes[i];

          if (i==index){
                  ch.className='[css]';
          }else{               
                  ch.className='';
          }          
        }
    }
    
//-->                
</script>";
    }
}
