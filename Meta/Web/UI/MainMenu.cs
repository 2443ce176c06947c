/*
 * Renders an admin navigation menu as a list of hyperlinks, with nothing inside the list unless
 * the current user is a logged-in admin. Home and Contents always appear; the other entries depend
 * on permission checks and on the plugin configuration. Each rendered item gets a sequential id
 * (m0, m1, …) and an onclick call to itemClick with that index. OnPreRender registers that
 * function once per page, and it gives the clicked item CurrentClass and every other item
 * ItemClass. Each link URL is NavigateUrlFormatString with a section number substituted for {0}.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Passport;

namespace Meta.Web.UI
{
	public class MainMenu : WebControl
	{
		/// <summary>
		/// The outer element is a ul, so the li items written by RenderContents are its direct
		/// children, which is what the client script loops over through childNodes.
		/// </summary>
		protected override HtmlTextWriterTag TagKey
		{
			get{return HtmlTextWriterTag.Ul;}
		}

		/// <summary>
		/// Stored in ViewState so it survives postbacks; returns an empty string when unset and is
		/// copied onto every link's Target.
		/// </summary>
		public string Target
		{
			get
			{
				object o=this.ViewState["Target"];
				if(o!=null)
					return (string)o;
				return "";
			}
			set{this.ViewState["Target"]=value;}
		}

		public string ItemClass
		{
			get
			{
				object o=this.ViewState["ItemClass"];
				if(o!=null)
					return (string)o;
				return "";
			}
			set{this.ViewState["ItemClass"]=value;}
		}
		/// <summary>
		/// Applied to m0 at render time and, through the script, to whichever item is clicked.
		/// </summary>
		public string CurrentClass
		{
			get
			{
				object o=this.ViewState["CurrentClass"];
				if(o!=null)
					return (string)o;
				return "";
			}
			set{this.ViewState["CurrentClass"]=value;}
		}

		/// <summary>
		/// {0} receives a fixed section number, not the item index. For example, with
		/// "nav.aspx?s={0}" and both Global and Channels hidden, Contents renders as id m1 but
		/// links to nav.aspx?s=3.
		/// </summary>
		public string NavigateUrlFormatString
		{
			get
			{
				object o=this.ViewState["NavigateUrlFormatString"];
				if(o!=null)
					return (string)o;
				return "";
			}
			set{this.ViewState["NavigateUrlFormatString"]=value;}
		}

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The key is the type's full name, so a page with several menus gets one script block,
            // filled with the ClientID and classes of the first instance to reach this point.
            string type = this.GetType().FullName;
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(type))
            {
                string s = _script.Replace("[e]", this.ClientID);
                s = s.Replace("[css]", CurrentClass).Replace("[css2]", ItemClass);
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), type, s);
            }
        }

		protected override void RenderContents(HtmlTextWriter writer)
		{
            // Only the contents are skipped; the base class still writes the empty ul tags around
            // this method.
            if(!Validator.IsLoginAdminUser())return;

			writer.Write("<li id='m0' class='"+CurrentClass+"' onclick='itemClick(0)'>");

			HyperLink hl=new HyperLink();
			hl.Text=ResourceLoader.GetString("Home");
			hl.NavigateUrl=string.Format(this.NavigateUrlFormatString,0);
			hl.Target=this.Target;
			hl.Attributes.Add("hidefocus","true");
			hl.RenderControl(writer);

			writer.Write("</li>");

			// i counts items actually written, so ids stay contiguous when permission-gated
			// sections are skipped, keeping itemClick indexes aligned with the ids.
			int i=1;
            // Global appears if either of the two permissions is held.
            if (Permissions.HasPermission(9002) || Permissions.HasPermission(9005))
            {
                hl = new HyperLink();
                hl.Text = ResourceLoader.GetString("Global");
                hl.NavigateUrl = string.Format(this.NavigateUrlFormatString, 1);
                hl.Target = this.Target;
                hl.Attributes.Add("hidefocus", "true");

                writer.Write("<li id='m" + i + "' class='" + ItemClass + "' onclick='itemClick(" + i + ")'>");
                hl.RenderControl(writer);
                writer.Write("</li>");

                i++;
            }

            if (Permissions.HasPermission(9001))
            {
                hl = new HyperLink();
                hl.Text = ResourceLoader.GetString("Channels");
                hl.NavigateUrl = string.Format(this.NavigateUrlFormatString, 2);
                hl.Target = this.Target;
                hl.Attributes.Add("hidefocus", "true");

                writer.Write("<li  id='m" + i + "'  class='" + ItemClass + "' onclick='itemClick(" + i + ")'>");
                hl.RenderControl(writer);
                writer.Write("</li>");

                i++;
            }

			hl=new HyperLink();
			hl.Text=ResourceLoader.GetString("Contents");
			hl.NavigateUrl=string.Format(this.NavigateUrlFormatString,3);
			hl.Target=this.Target;
			hl.Attributes.Add("hidefocus","true");

			writer.Write("<li  id='m"+i+"'  class='"+ItemClass+"' onclick='itemClick("+i+")'>");
			hl.RenderControl(writer);
			writer.Write("</li>");
			
			i++;

			// Configured menus use their Name as the resource key and their own ID as the URL
			// number, and they are listed in configuration order.
			List<MainMenuItem> menus=PluginConfig.GetConfig().Menus;
			foreach(MainMenuItem menu in menus)
			{
				if(HasMenuPermission(menu))
				{
					hl=new HyperLink();
					hl.Text=ResourceLoader.GetString(menu.Name);
					hl.NavigateUrl=string.Format(this.NavigateUrlFormatString,menu.ID);
					hl.Target=this.Target;
					hl.Attributes.Add("hidefocus","true");

					writer.Write("<li  id='m"+i+"'  class='"+ItemClass+"'"+"onclick='itemClick("+i+")'>");
					hl.RenderControl(writer);
					writer.Write("</li>");

					i++;
				}
			}
            if (Permissions.HasPermission(9004))
            {
                hl = new HyperLink();
                hl.Text = ResourceLoader.GetString("Users");
                hl.NavigateUrl = string.Format(this.NavigateUrlFormatString, 4);
                hl.Target = this.Target;
                hl.Attributes.Add("hidefocus", "true");

                writer.Write("<li  id='m" + i + "'  class='" + ItemClass + "'" + "onclick='itemClick(" + i + ")'>");
                hl.RenderControl(writer);
                writer.Write("</li>");

                i++;
            }

			// Plugin section (number 6) appears when at least one operable plugin item's
			// permission is held.
			if(HasPermission())
			{
				hl=new HyperLink();
				hl.Text=ResourceLoader.GetString("Plugin");
				hl.NavigateUrl=string.Format(this.NavigateUrlFormatString,6);
				hl.Target=this.Target;
				hl.Attributes.Add("hidefocus","true");

				writer.Write("<li  id='m"+i+"'  class='"+ItemClass+"'"+"onclick='itemClick("+i+")'>");
				hl.RenderControl(writer);
				writer.Write("</li>");

				i++;
			}
            //add application
            if (HasAppPermission() && MetaConfig.GetSection("appsettings").GetInt("platform") == 1)
            {
                // The link text is a literal here rather than a ResourceLoader lookup. The entry
                // needs both HasAppPermission and an appsettings platform value of 1.
                hl = new HyperLink();
                hl.Text = "应用";
                hl.NavigateUrl = string.Format(this.NavigateUrlFormatString, 7);
                hl.Target = this.Target;
                hl.Attributes.Add("hidefocus", "true");

                writer.Write("<li  id='m" + i + "'  class='" + ItemClass + "'" + "onclick='itemClick(" + i + ")'>");
                hl.RenderControl(writer);
                writer.Write("</li>");

                i++;
            }
		}


        /// <summary>
        /// Returns true at once when Validate(9002, 2) passes. Otherwise it keeps only configured
        /// Apps with HasOperate set and returns true on the first whose PermissionId is held; an
        /// empty Apps list gives false.
        /// </summary>
        public bool HasAppPermission()
        {
            if (Permissions.Validate(9002, 2))
                return true;
            List<IPluginType> ps = new List<IPluginType>();
            List<PluginItem> items = new List<PluginItem>();
            items.AddRange(PluginConfig.GetConfig().Apps);
            foreach (PluginItem item in items)
            {
                if (item.HasOperate)
                {
                    ps.Add(item);
                }
            }
            foreach (IPluginType p in ps)
            {
                if (Permissions.HasPermission(p.PermissionId))
                    return true;
            }
            return false;
        }
        public bool HasMenuPermission(MainMenuItem menu)
        {
            return Permissions.HasPermission(menu.PermissionId);
        }
        /// <summary>
        /// Same scan as HasAppPermission but over the configured Items and without the 9002
        /// shortcut, so it is false when no operable item's permission is held.
        /// </summary>
        public bool HasPermission()
        {
            List<IPluginType> ps = new List<IPluginType>();
            List<PluginItem> items = new List<PluginItem>();
            items.AddRange(PluginConfig.GetConfig().Items);
            foreach (PluginItem item in items)
            {
                if (item.HasOperate)
                {
                    ps.Add(item);
                }
            }
            foreach (IPluginType p in ps)
            {
                if (Permissions.HasPermission(p.PermissionId))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// [e], [css] and [css2] are replaced in OnPreRender. Every child node whose id is not
        /// 'm'+index gets [css2], including whitespace text nodes.
        /// </summary>
        string _script = @"
<script language='javascript'>
//<![CDATA[
function itemClick(index){ 
  var list=document.getElementById('[e]');
  for (var i=0; i<list.childNodes.length; i++){
      var ch = list.childNodes[i];
      if (ch.id=='m'+index){
          ch.className='[css]';
      }else{               
          ch.className='[css2]';
      }          
   }
}    
//]]>              
</script>";
	}
}
