/*
 * Builds the console's left-hand menu for one section and sends a sibling frame to that section's
 * first page. The section number comes from the query value named by QueryKey. OnLoad fills Items
 * with groups of FlexItem entries, many of them only when the current user passes a permission
 * check, and remembers the first URL it adds. CreateItem gives every entry the Target frame, so
 * menu links open in the same frame the closing script navigates. R turns resource keys into
 * localized text.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;
using FendeVo.Configuration;

namespace FendeVo.Publishing
{
	/// <summary>
	/// 控制台左侧菜单
	/// </summary>
	public class FContentLeft : FlexMenu
	{
		/// <summary>
		/// 获取或设置查询内容的关键字
		/// </summary>
		public string QueryKey
		{
			get
			{
				object ret = ViewState["QueryKey"];
				// Defaults to "l" when nothing was stored in view state, so the section number is
				// read from the query value with that name.
				return ret == null?"l":(string)ret;
			}
			set{ViewState["QueryKey"] = value;}
		}

		/// <summary>
		/// 获取或设置对应左边菜单的框架名称
		/// </summary>
		public string Target
		{
			get
			{
				object ret = ViewState["Target"];
				// Empty unless set; both the menu links and the closing navigation script use this
				// frame name, so it needs a value before OnLoad runs.
				return ret == null?"":(string)ret;
			}
			set{ViewState["Target"] = value;}
		}
		
		#region 重载方法
		/// <summary>
		/// 重载Onload
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			MContext context = MContext.Current;
			string url = "";
			// Any number without a matching case falls to the default shortcut menu.
			int index = context.GetIntFromQueryString(QueryKey);
			FlexItem fi = null;
			switch(index)
			{
					#region 基本设置
				case 1:
					#region 添加程序设置菜单
					fi = CreateItem(R("cpt_settings"),"");
					fi.ChildItems.Add(CreateItem(R("system_config"),ResolveUrl(Urls.GetUrl("settings"))));
					fi.ChildItems.Add(CreateItem(R("system_sitesettings"),ResolveUrl(Urls.GetUrl("sitesettings"))));
					fi.ChildItems.Add(CreateItem(R("system_Contact"),ResolveUrl(Urls.GetUrl("sitecontact"))));
					fi.ChildItems.Add(CreateItem(R("system_register"),ResolveUrl(Urls.GetUrl("siteregister"))));
					fi.ChildItems.Add(CreateItem(R("system_email"),ResolveUrl(Urls.GetUrl("email"))));
					fi.ChildItems.Add(CreateItem(R("scoreset"),ResolveUrl(Urls.GetUrl("adminscore"))));
					fi.ChildItems.Add(CreateItem(R("system_watermark"),ResolveUrl(Urls.GetUrl("watermark"))));
					Items.Add(fi);
					#endregion

					#region 添加扩展应用菜单
					fi= CreateItem(R("system_extend"),"");
					fi.ChildItems.Add(CreateItem(R("statistic"),ResolveUrl(Urls.GetUrl("statistic"))));
					fi.ChildItems.Add(CreateItem(R("system_tasks"),ResolveUrl(Urls.GetUrl("admintasks"))));
					fi.ChildItems.Add(CreateItem(R("system_passport"),ResolveUrl(Urls.GetUrl("managepassport"))));
					Items.Add(fi);
					#endregion

					#region 添加数据设置菜单
					fi = CreateItem(R("cpt_data"),"");
					fi.ChildItems.Add(CreateItem(R("system_createdata"),ResolveUrl(Urls.GetUrl("enumtypeEditor"))));
					fi.ChildItems.Add(CreateItem(R("system_data"),ResolveUrl(Urls.GetUrl("enumtypelist"))));
					fi.ChildItems.Add(CreateItem(R("system_files"),ResolveUrl(Urls.GetUrl("managefiles"))));
					fi.ChildItems.Add(CreateItem(R("database"),ResolveUrl(Urls.GetUrl("database"))));
					Items.Add(fi);
					#endregion
					// Section 1 has no permission checks, so it always opens on the system
					// settings page.
					url = ResolveUrl(Urls.GetUrl("settings"));
					break;
					#endregion
					#region  内容管理
				case 2:
					fi = CreateItem(R("management_channel"),"");
					// Each entry below appears only when its check passes, and url keeps the first
					// entry that did; for example, a user with only comment and HTML read rights
					// lands on the comments page.
					if(Validator.Validate(PermissionAccess.Read,ConsolePermissions.ChannelAdmin))
					{
						fi.ChildItems.Add(CreateItem(R("channel_manage"),ResolveUrl(Urls.GetUrl("channellist"))));
						url = ResolveUrl(Urls.GetUrl("channellist"));
					}
					if(Validator.Validate(PermissionAccess.Read,ConsolePermissions.SpecialAdmin))
					{
						fi.ChildItems.Add(CreateItem(R("channel_special"),ResolveUrl(Urls.GetUrl("speciallist"))));
						if(string.IsNullOrEmpty(url))
						{
							url = ResolveUrl(Urls.GetUrl("speciallist"));
						}
					}
					if(Validator.Validate(PermissionAccess.Read,ConsolePermissions.CommentAdmin))
					{
						fi.ChildItems.Add(CreateItem(R("channel_comment"),ResolveUrl(Urls.GetUrl("managecomments"))));
						if(string.IsNullOrEmpty(url))
						{
							url = ResolveUrl(Urls.GetUrl("managecomments"));
						}
					}
					if(Validator.Validate(PermissionAccess.Read,ConsolePermissions.HtmlAdmin))
					{
						fi.ChildItems.Add(CreateItem(R("channel_build"),ResolveUrl(Urls.GetUrl("build"))));
						if(string.IsNullOrEmpty(url))
						{
							url = ResolveUrl(Urls.GetUrl("build"));
						}
					}
					// Content registration needs Admin access to the system console rather than
					// Read access on its own permission.
					if(Validator.Validate(PermissionAccess.Admin,ConsolePermissions.SystemConsole))
					{
						fi.ChildItems.Add(CreateItem(R("channel_contentreg"),ResolveUrl(Urls.GetUrl("contentreg"))));
						if(string.IsNullOrEmpty(url))
						{
							url = ResolveUrl(Urls.GetUrl("contentreg"));
						}
					}
					
					Items.Add(fi);
					ContentConfiguration cc = ContentConfiguration.GetConfig;
					// Each content type with its own menu gets a separate group after the channel
					// group; null types are skipped. Their commands become the start page only
					// when none of the checks above passed.
					foreach(ContentType type in cc.Items)
					{
						if(type != null && type.HasMenu)
						{
							fi = CreateItem(type.GetCultureName,"");
							foreach(CommandItem item in type.ContentMenu)
							{
								fi.ChildItems.Add(CreateItem(item.GetCultureText,ResolveUrl(item.Url)));
								if(string.IsNullOrEmpty(url))
								{
									url = ResolveUrl(item.Url);
								}
							}
							Items.Add(fi);
						}
					}
					break;
					#endregion
					#region 内容管理
				case 3:
					ControlText  = R("admincontents");
					// Section 3 places a channel tree control beside the menu items and gives it
					// the same target frame.
					FChannelTree tree = new FChannelTree();
					tree.Target = Target;
					Controls.Add(tree);

					ContentTypeCollection c = ContentConfiguration.GetConfig.Items;
					// The start page is the admincontents URL with ?t= and the first content
					// type's ID appended; with no types, url stays empty and the fallback after
					// the switch applies.
					if(c.Count>0)
					{
						url = ResolveUrl(Urls.GetUrl("admincontents")) + "?t="+c[0].ID;
					}

					// Commands from all content types with menus are merged into this one group,
					// which is added only when it ends up with at least one entry.
					fi= CreateItem(R("extendcontents"),"");
					foreach(ContentType type in c)
					{
						if(type != null && type.HasMenu)
						{
							foreach(CommandItem item in type.ContentMenu)
							{
								fi.ChildItems.Add(CreateItem(item.GetCultureText,ResolveUrl(item.Url)));
							}
						}
					}
					if(fi.ChildItems.Count>0)
					{
						Items.Add(fi);
					}
					break;
					#endregion
                    #region member management
				// Section 4 lists member, group and role pages with no permission checks and opens
				// on the user list.
				case 4:
					fi = CreateItem(R("management_member"),"");
					fi.ChildItems.Add(CreateItem(R("member_manage"),ResolveUrl(Urls.GetUrl("manageusers"))));
					fi.ChildItems.Add(CreateItem(R("member_search"),ResolveUrl(Urls.GetUrl("usersearch"))));
					fi.ChildItems.Add(CreateItem(R("member_usercreate"),ResolveUrl(Urls.GetUrl("createuser"))));
					Items.Add(fi);

					fi = CreateItem(R("cpt_usergroup"),"");
					fi.ChildItems.Add(CreateItem(R("member_group"),ResolveUrl(Urls.GetUrl("grouplist"))));
					fi.ChildItems.Add(CreateItem(R("title_sendtogroups"),ResolveUrl(Urls.GetUrl("sendto"))));
					Items.Add(fi);

					fi = CreateItem(R("cpt_role"),"");
					fi.ChildItems.Add(CreateItem(R("member_role"),ResolveUrl(Urls.GetUrl("rolelist"))));
					Items.Add(fi);
					url = ResolveUrl(Urls.GetUrl("manageusers"));
					break;
					#endregion
					#region 模板管理
				case 5:
					fi = CreateItem(R("management_template"),"");
					fi.ChildItems.Add(CreateItem(R("manage_template"),ResolveUrl(Urls.FormatUrl("managetemplate",-1,-1))));
					// The template list is always shown and is the start page; the tag register
					// needs Admin access to the system console.
					if(Validator.Validate(PermissionAccess.Admin,ConsolePermissions.SystemConsole))
					{
						fi.ChildItems.Add(CreateItem(R("manage_tags"),ResolveUrl(Urls.GetUrl("tagregister"))));
					}

					Items.Add(fi);

					fi= CreateItem(R("cpt_settings"),"");
					fi.ChildItems.Add(CreateItem(R("temp_theme"),ResolveUrl(Urls.FormatUrl("enumlist","sys_templatetheme"))));
					fi.ChildItems.Add(CreateItem(R("temp_group"),ResolveUrl(Urls.FormatUrl("enumlist","sys_template"))));
					Items.Add(fi);
					
					url = ResolveUrl(Urls.FormatUrl("managetemplate",-1,-1));
					break;
					#endregion
					#region 模块管理
				case 6:
					// Each enabled module the user may administer gets its own group, even when it
					// has no commands; the first command of the first such module becomes the
					// start page.
					foreach(Module m in ModuleConfiguration.Current.Items)
					{
						if(m.Enable && Validator.Validate(PermissionAccess.Admin,m.PermissionID))
						{
							fi = CreateItem(m.GetCultureName,"");
							if(m.HasCommand)
							{
								foreach(CommandItem item in m.Commands)
								{
									fi.ChildItems.Add(CreateItem(item.GetCultureText,ResolveUrl(item.Url)));
									if(string.IsNullOrEmpty(url))
									{
										url = ResolveUrl(item.Url);
									}
								}
							}
							Items.Add(fi);
						}
					}
						
					// This group is added even when the user lacks system console Admin access, in
					// which case it has no entries.
					fi = CreateItem(R("management_module"),"");
					if(Validator.Validate(PermissionAccess.Admin,ConsolePermissions.SystemConsole))
					{
						fi.ChildItems.Add(CreateItem(R("modulereg"),ResolveUrl(Urls.GetUrl("modulereg"))));
						if(string.IsNullOrEmpty(url))
						{
							url = ResolveUrl(Urls.GetUrl("modulereg"));
						}
					}
					Items.Add(fi);
					break;
					#endregion
					#region 我的控制台
				default:
					fi = CreateItem(R("shortcut"),"");
					fi.ChildItems.Add(CreateItem(R("adminhome"),ResolveUrl(Urls.GetUrl("adminmain"))));
					// url is set here to the admin home, so the user shortcuts and the shortcut
					// editor after it never become the start page.
					if(string.IsNullOrEmpty(url))
					{
						url = ResolveUrl(Urls.GetUrl("adminmain"));
					}

					System.Collections.Generic.List<ShortcutMenu> sm = Individuation.GetUserMenus();
					foreach(ShortcutMenu item in sm)
					{
						fi.ChildItems.Add(CreateItem(item.Caption,ResolveUrl(item.Url)));
						if(string.IsNullOrEmpty(url))
						{
							url = ResolveUrl(item.Url);
						}
					}

					fi.ChildItems.Add(CreateItem(R("cmd_shortcut"),ResolveUrl(Urls.GetUrl("adminshortcut"))));
					if(string.IsNullOrEmpty(url))
					{
						url = ResolveUrl(Urls.GetUrl("adminshortcut"));
					}
					Items.Add(fi);
					break;
					#endregion
			}
			// Covers sections where nothing set a start page, such as section 2 for a user who
			// passes no checks and has no content type menus.
			if(string.IsNullOrEmpty(url))
			{
				url = ResolveUrl(Urls.GetUrl("adminmain"));
			}
			// The script is written straight into the response, so it runs as the menu page loads
			// and opens url in the parent's frame named by Target.
			Page.Response.Write("<script>window.parent."+Target + ".location.href ='"+ url +"'</script>");
		}
		#endregion

		private string R(string name)
		{
			return MContext.GetString(name);
		}
		/// <summary>
		/// Group headers are created with an empty URL; every item, headers included, gets the
		/// current Target.
		/// </summary>
		private FlexItem CreateItem(string text,string url)
		{
			FlexItem item = new FlexItem();
			item.Text = text;
			item.NavigateUrl = url;
			item.Target = Target;
			return item;
		}
	}
}
