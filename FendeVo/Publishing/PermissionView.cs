/*
 * Renders one permission entry as a table row: an optional manage link, the permission or role
 * name, and seven checkboxes for the access bits. CreateChildControls builds the row and, when
 * DataSource is set, fills the label, link and checkboxes from it. Save reads the checkboxes back
 * into a Permission and either creates or updates it. Both depend on the order in which
 * CreateChildControls adds the checkboxes, so the item indexes used in Save and in the bind step
 * must change together.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Publishing
{
	/// <summary>
	/// 权限列表项
	/// </summary>
    public class PermissionView : WebControl,INamingContainer
	{
      
		/// <summary>
		/// 编辑列表
		/// </summary>
		private CheckBoxList checkList;

		/// <summary>
		/// 名称
		/// </summary>
		private Label nameLabel;

		/// <summary>
		/// 权限设置
		/// </summary>
		private PermissionSet pSet;

		/// <summary>
		/// 编辑
		/// </summary>
		private HyperLink editLink;

		/// <summary>
		/// Chooses whether the label shows the permission name (PermObject) or the role name
		/// (Role).
		/// </summary>
		public enum ShowStyle { Role=0,PermObject }

		/// <summary>
		/// 构造函数
		/// </summary>
        public PermissionView()
		{
			// At construction, CheckEnabled and DataSource are still unset. This first build
			// therefore always has the manage link and disabled checkboxes, with nothing bound.
			CreateChildControls();
		}

		/// <summary>
		/// 名称模式
		/// </summary>
        public PermissionView.ShowStyle ViewStyle
		{
			get
			{
				object o=ViewState["ViewStyle"];
				// With nothing stored, the label shows the permission name.
				return o==null?ShowStyle.PermObject:(ShowStyle)o;
			}
			set
			{
				ViewState["ViewStyle"]=value;

			}
		}

		/// <summary>
		/// 链接格式
		/// </summary>
		public string EditUrlFormatString
		{
			get
			{
				object o=ViewState["EditUrlFormatString"];
				return o==null?string.Empty:(string)o;
			}
			set
			{
				ViewState["EditUrlFormatString"]=value;
			}
		}

		/// <summary>
		/// 是否可编辑
		/// </summary>
		public bool CheckEnabled
		{
			get
			{
				object b=ViewState["CheckEnabled"];
				// A missing view-state entry means false, which gives read-only checkboxes and a
				// visible manage link.
				return b!=null&&(bool)b;
			}
			set
			{
				ViewState["CheckEnabled"]=value;
			}
		}
        /// <summary>
        /// Not kept in view state, so it must be set again on each request before binding or
        /// calling Save.
        /// </summary>
        public PermissionSet DataSource
		{
			get
			{
				return pSet;
			}
			set
			{
				pSet=value;
			}
		}

		/// <summary>
		/// 生成HTML标记
		/// </summary>
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				// The row added in CreateChildControls renders inside this table tag.
				return HtmlTextWriterTag.Table;
			}
		}

		/// <summary>
		/// 保存
		/// </summary>
        public void Save()
		{
			// Save does nothing when no DataSource is set.
			if(DataSource!=null)
			{
				// A missing Permission means no record exists yet for this role and permission. A
				// new one keyed by RoleId and PermId is then created instead of updated.
				bool create=DataSource.Permission==null;
				Permission p=DataSource.Permission;
				if(create)
				{
					p=new Permission();
					p.RoleId=DataSource.RoleId;
					p.PermissionId=DataSource.PermId;
				}
				// A checked item sets its bit to Allow and an unchecked one sets it to Deny, so
				// every bit is written on every save.
				p.SetBit(PermissionAccess.Admin,checkList.Items[0].Selected?AccessControlEntry.Allow:AccessControlEntry.Deny);
				p.SetBit(PermissionAccess.Delete,checkList.Items[1].Selected?AccessControlEntry.Allow:AccessControlEntry.Deny);
				p.SetBit(PermissionAccess.Modify,checkList.Items[2].Selected?AccessControlEntry.Allow:AccessControlEntry.Deny);
				p.SetBit(PermissionAccess.Add,checkList.Items[3].Selected?AccessControlEntry.Allow:AccessControlEntry.Deny);
				p.SetBit(PermissionAccess.Add,checkList.Items[4].Selected?AccessControlEntry.Allow:AccessControlEntry.Deny);
				p.SetBit(PermissionAccess.Read,checkList.Items[5].Selected?AccessControlEntry.Allow:AccessControlEntry.Deny);
				p.SetBit(PermissionAccess.Read,checkList.Items[6].Selected?AccessControlEntry.Allow:AccessControlEntry.Deny);
				if(create)
					Permissions.Create(p);
				else
					Permissions.Update(p);
			}
		}

		/// <summary>
		/// 构建演算项
		/// </summary>
		protected override void CreateChildControls()
		{
			// Clearing the controls and child view state lets the row be rebuilt without stacking
			// duplicates.
			Controls.Clear();
			ClearChildViewState();
			if(!CheckEnabled)
			{
				editLink=new HyperLink();
				editLink.Text="["+MContext.GetString("cmd_manage")+"]";
			}

			nameLabel=new Label();

			checkList=new CheckBoxList();
			checkList.RepeatDirection=RepeatDirection.Horizontal;
			checkList.Items.Add(MContext.GetString("permissionaccess_administer"));
			checkList.Items.Add(MContext.GetString("permissionaccess_delete"));
			checkList.Items.Add(MContext.GetString("permissionaccess_edit"));
			checkList.Items.Add(MContext.GetString("permissionaccess_post"));
			checkList.Items.Add(MContext.GetString("permissionaccess_reply"));
			checkList.Items.Add(MContext.GetString("permissionaccess_read"));
			checkList.Items.Add(MContext.GetString("permissionaccess_view"));

			checkList.Enabled=CheckEnabled;

			TableRow tableRow=new TableRow();
			TableCell tableCell=new TableCell();
			// The link cell exists only in read-only mode; it is fixed at 60 wide and comes before
			// the name cell.
			if(!CheckEnabled)
			{
				tableCell.Controls.Add(editLink);
				tableCell.Width=60;

				tableRow.Cells.Add(tableCell);
				tableCell=new TableCell();
			}
			tableCell.Controls.Add(nameLabel);
			tableRow.Cells.Add(tableCell);
			tableCell=new TableCell();
			tableCell.HorizontalAlign=HorizontalAlign.Right;
			tableCell.Controls.Add(checkList);
			tableRow.Cells.Add(tableCell);

			Controls.Add(tableRow);

			// BIND
			if(DataSource!=null)
			{
				nameLabel.Text=ViewStyle==ShowStyle.PermObject?DataSource.PermName:DataSource.RoleName;
				if(!CheckEnabled)
				{
					// The format string receives RoleId as {0} and PermId as {1}. For example,
					// edit.aspx?r={0}&p={1} fills in both ids.
					editLink.NavigateUrl=string.Format(EditUrlFormatString,DataSource.RoleId,DataSource.PermId);
				}
				// Selections are reset first, so an entry with no stored Permission shows every
				// box unchecked.
				for(int i=0;i<checkList.Items.Count;i++)
				{
					checkList.Items[i].Selected=false;
				}
				if(DataSource.Permission!=null)
				{
					Permission p=DataSource.Permission;
					if(p.Administer) checkList.Items[0].Selected=true;
					if(p.Delete) checkList.Items[1].Selected=true;
					if(p.Edit) checkList.Items[2].Selected=true;
					if(p.Post) checkList.Items[3].Selected=true;
					if(p.Reply) checkList.Items[4].Selected=true;
					if(p.Read) checkList.Items[5].Selected=true;
					if(p.View) checkList.Items[6].Selected=true;
				}
			}
		}
	}
}
