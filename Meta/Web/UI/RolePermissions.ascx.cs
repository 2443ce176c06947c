/*
 * Edits one role's permissions for one permission category, with both the role and the category
 * taken from the rid and sty query values. AttachChildControls reads those values and wires the
 * buttons; for a non-negative role id it binds the DataList to the items LoadPermissions builds
 * for the category. list_ItemDataBound then fills each row's checkbox list from the role's stored
 * permission. The show button reloads the page with a new role in the query string, and ok_Click
 * writes each row's ticked operations back through Permissions.Update. OnPreRender registers the
 * client functions that tick all boxes, one row or one column.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using Meta.Data;
using Meta.Controls;
using Meta.Passport;
using Operate = Meta.Passport.Operate;
using Meta.Contents;

namespace Meta.Web.UI
{
    public class RolePermissions : BaseTemplateControl
    {
        private DataList list;
        /// <summary>
        /// Role id from rid; list_ItemDataBound and ok_Click both read this role's stored
        /// permissions.
        /// </summary>
        private int roleid;
        private int sty;

        private Button ok;
        private Button show;
        private RoleDropDownList rolelist;

        public RolePermissions()
        {
            FileUrl = UIUtils.ResolveControlUrl("rolepermissions.ascx");
        }

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(9004, 2);
            roleid = MContext.GetIntFromQueryString("rid");
            sty = MContext.GetIntFromQueryString("sty");
            list = FindControl("list") as DataList;
            rolelist = FindControl("rolelist") as RoleDropDownList;

            ok = FindControl("ok") as Button;
            show = FindControl("show") as Button;
            show.Click += new EventHandler(show_Click);
            ok.Click += new EventHandler(ok_Click);
            list.ItemDataBound += new DataListItemEventHandler(list_ItemDataBound);

            CheckBox all = FindControl("all") as CheckBox;
            if (all != null)
            {
                all.Attributes.Add("onclick", "selectall(this.checked)");
            }

            // A negative role id leaves the dropdown alone and binds nothing.
            if (roleid > -1)
                rolelist.SelectedValue = roleid.ToString();
            if (roleid > -1)
            {
                List<IPluginType> lst = LoadPermissions(sty);
                list.DataSource = lst;
                list.DataBind();
            }
            // Only the channel category (sty 2) gets column checkboxes: one per operation of
            // ContentPermissionType, numbered from 0, each passing its number to selectcol.
            if (sty == 2)
            {
                Panel pnlcheck = FindControl("colcheck") as Panel;
                if (pnlcheck != null)
                {
                    pnlcheck.Style.Add("float", "left");
                    ContentPermissionType cnt = new ContentPermissionType();
                    int i = 0;
                    foreach (Operate item in cnt.GetOperates())
                    {
                        CheckBox allcol = new CheckBox();
                        allcol.Text = Meta.ResourceLoader.Replace(item.Name);
                        allcol.ID = "all_" + i;
                        allcol.Attributes.Add("onclick", "selectcol(this.checked,'" + i + "')");
                        pnlcheck.Controls.Add(allcol);
                        i++;
                    }
                }
            }

            SiteMap.AddNode(GetLang("permissions", " manage"));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!this.Page.ClientScript.IsClientScriptBlockRegistered("selectall"))
            {
                // selectall ticks every checkbox on the page. selectrow works on the element two
                // levels above the clicked title box. selectcol ticks a box when the last place
                // its name holds the column number is the final character, so column 2 matches a
                // name ending in 2.
                string script = @"
<script type='text/javascript'>
function selectall(checked)
{
    var boxs = document.getElementsByTagName('INPUT');
    if(boxs == null || boxs.length == 0) 
        return ; 

    for(var i = 0; i < boxs.length; i++) 
    { 
        if(boxs[i]!=null && boxs[i].type.toLowerCase() == 'checkbox'){ 
            boxs[i].checked = checked;  
        }
    }
}
function selectrow(o)
{         
    var boxs = o.parentElement.parentElement.getElementsByTagName('INPUT');
    if(boxs == null || boxs.length == 0) 
        return ; 
 
    for(var i = 0; i < boxs.length; i++) 
    { 
        if(boxs[i]!=null && boxs[i].type.toLowerCase() == 'checkbox'){ 
            boxs[i].checked = o.checked;  
        }
    }
}
function selectcol(checked,id)
{
    var boxs = document.getElementsByTagName('INPUT');
    if(boxs == null || boxs.length == 0) 
        return ; 

    for(var i = 0; i < boxs.length; i++) { 
        var e = boxs[i];
        if(e!=null && e.type.toLowerCase() == 'checkbox'&&  e.name.lastIndexOf(id)==e.name.length-1){   
            boxs[i].checked = checked;  
        }
    }
}
</script>";
		        Page.ClientScript.RegisterClientScriptBlock(GetType(), "selectall", script);
	        }
        }
	
	    void show_Click(object sender, EventArgs e)
        {
            // Redirects rather than rebinding, so the chosen role travels as rid and the next
            // request loads it in AttachChildControls; the current sty is kept.
            this.Page.Response.Redirect(this.Page.Request.Path + "?sty=" + sty + "&rid=" + rolelist.SelectedValue);
        }

        private List<IPluginType> LoadPermissions(int s)
        {
            List<IPluginType> Items = new List<IPluginType>();

            // Category 1 is a fixed set of five permission objects, 2 is the channel tree, 3 is
            // the enum types marked Access, and 4 is the content and plugin items, apps and menus
            // that have operations; any other value gives an empty list.
            if (s == 1)
            {
                Items.Add(new SystemPermission());
                Items.Add(new ChannelPermission());
                Items.Add(new MemberPermission());
                Items.Add(new TemplatePermission());
                Items.Add(new ContentAdminPermission());
            }
            else if (s == 2)
            {
                // Starts from the channels returned for -1 and walks down through InsertItem.
                List<Channel> cns = Channels.GetChannels(-1);
                InsertItem(Items, cns, "");

            }
            else if (s == 3)
            {
                List<object> typs = Dictionarys.GetDDTypes();
                foreach (EnumType et in typs)
                {
                    if (et.Access)
                    {
                        EnumPermission ep = new EnumPermission(et);
                        Items.Add(ep);
                    }
                }
            }
            else if (s == 4)
            {
                List<PluginItem> tmp = new List<PluginItem>();
                tmp.AddRange(ContentConfig.GetConfig().Items);
                tmp.AddRange(PluginConfig.GetConfig().Items);
                tmp.AddRange(PluginConfig.GetConfig().Apps);                

                foreach (PluginItem pi in tmp)
                {
                    if (pi.HasOperate)
                    {
                        Items.Add(pi);
                    }
                }
                foreach (MainMenuItem mi in PluginConfig.GetConfig().Menus)
                {
                    if (mi.HasOperate)
                    {
                        Items.Add(mi);
                    }
                }
            }
            return Items;
        }
	
	    /// <summary>
	    /// Adds channels depth first, each one followed by its descendants. Each level adds four
	    /// non-breaking spaces to the name prefix, so a root News with a child Sports gives News,
	    /// then Sports after four spaces. A new Channel holding only the id and the indented name
	    /// is wrapped, so the fetched channel's name is left unchanged.
	    /// </summary>
	    private void InsertItem(List<IPluginType> Items, List<Channel> cns, string sp)
        {
            foreach (Channel c in cns)
            {
                Channel cn = new Channel();
                cn.ChannelId = c.ChannelId;
                cn.ChannelName = sp + c.ChannelName;
                Items.Add(new ContentPermission(cn));

                List<Channel> subs = Channels.GetChannels(c.ChannelId);
                if (subs.Count > 0)
                {
                    InsertItem(Items, subs, sp + HttpUtility.HtmlDecode("&nbsp;&nbsp;&nbsp;&nbsp;"));
                }
            }
        }	

        void list_ItemDataBound(object sender, DataListItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                IPluginType item = e.Item.DataItem as IPluginType;
                CheckBoxList list = e.Item.FindControl("permset") as CheckBoxList;

                CheckBox all = e.Item.FindControl("title") as CheckBox;
                all.Text = Meta.ResourceLoader.Replace(item.PermissionName);
                all.Attributes.Add("onclick", "selectrow(this)");

                // The permission id is kept in the checkbox list's ToolTip so that ok_Click can
                // tell which permission a row belongs to on postback.
                list.ToolTip = item.PermissionId.ToString();
                Permission ch = Permissions.GetPermission(item.PermissionId, roleid);
                // The role's stored allow string decides which operations start out ticked.
                PermissionSet ps = new PermissionSet(ch.AllowString);

                foreach (Operate o in item.PermissionType.GetOperates())
                {
                    ListItem i = new ListItem(Meta.ResourceLoader.Replace(o.Name));
                    // The operation id becomes the item's value, which ok_Click parses back.
                    i.Value = o.Id.ToString();
                    i.Selected = ps.Get(o.Id);
                    list.Items.Add(i);
                }
            }
        }
        void ok_Click(object sender, EventArgs e)
        {
            foreach (DataListItem item in list.Items)
            {
                if (item.ItemType == System.Web.UI.WebControls.ListItemType.Item || item.ItemType == System.Web.UI.WebControls.ListItemType.AlternatingItem)
                {
                    CheckBoxList cblist = item.FindControl("permset") as CheckBoxList;
                    // Reloads the stored permission for the row's id and starts from its allow
                    // string, so operations without a checkbox in this row keep their stored
                    // values.
                    Permission ch = Permissions.GetPermission(TypeParse.ToInt(cblist.ToolTip), roleid);
                    PermissionSet ps = new PermissionSet(ch.AllowString);

                    foreach (ListItem li in cblist.Items)
                    {
                        // Each checkbox's state sets its operation id to allowed or not allowed.
                        ps.Set(TypeParse.ToInt(li.Value), li.Selected);
                    }
                    ch.AllowString = ps.AllowString();
                    Permissions.Update(ch);
                }
            }
            // The channel tree is reset once, after all rows are saved.
            ChannelTree.ResetTree();
            DivDialog.ShowDialog("设置成功!",100);
        }
    }
}
