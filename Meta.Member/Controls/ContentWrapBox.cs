/*
 * On load, hides itself unless the current user's group is listed in GroupIds, then fetches a
 * content item by ContentType and id (falling back to the "id" query-string value when ContentId
 * is unset) and, if found, adds a WrapBox titled with its subject that holds a MetaDataView bound
 * to it with FormatString. It renders no outer tag of its own, only these children.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Contents;
using Content = Meta.Contents.Content;
using Meta.Controls;
using Meta.Passport;

namespace Meta.Member.Controls
{
	/// <summary>
	/// 包含指定内容的窗口
	/// </summary>
	[ParseChildren(true,"FormatString")]
	[PersistChildren(false)]
	public class ContentWrapBox : WebControl
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// An empty GroupIds lets every user see the box; with "1,3", a user in group 2 gets
			// Visible false.
			if(!string.IsNullOrEmpty(GroupIds))
			{
				if(!StringHelper.InArray(Users.CurrentUser.GroupId.ToString(),GroupIds.Split(','),true))
				{
					Visible = false;
					return;
				}
			}
			int cid = this.ContentId;
			// ContentId defaults to -1, so any negative value means "take the id from the query
			// string".
			if(cid < 0)
			{
				cid = MContext.GetIntFromQueryString("id");
			}

			Content c = Meta.Contents.Accessor.GetContent(ContentType,cid);
			// When no content is found, nothing is added and the control renders empty.
			if (c != null)
			{
				WrapBox wrap = new WrapBox();
				wrap.Title = c.Subject;

				MetaDataView data = new MetaDataView();
				data.FormatString = this.FormatString;
				data.DataSource = c;
				data.DataBind();

				wrap.Controls.Add(data);
				this.Controls.Add(wrap);
			}
		}

		public override void RenderBeginTag(HtmlTextWriter writer)
		{
		}

		public override void RenderEndTag(HtmlTextWriter writer)
		{
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public string FormatString
		{
			get
			{
				if (ViewState["FormatString"] != null)
				{
					return (string)ViewState["FormatString"];
				}
				return string.Empty;
			}
			set
			{
				ViewState["FormatString"] = value;
			}
		}

		public int ContentId
		{
			get
			{
				if (ViewState["ContentId"] != null)
				{
					return (int)ViewState["ContentId"];
				}
				return -1;
			}
			set
			{
				ViewState["ContentId"] = value;
			}
		}
		public string GroupIds
		{
			get
			{
				if (ViewState["GroupIds"] != null)
				{
					return (string)ViewState["GroupIds"];
				}
				return "";
			}
			set
			{
				ViewState["GroupIds"] = value;
			}
		}

		public string ContentType
		{
			get
			{
				if (ViewState["ContentType"] != null)
				{
					return (string)ViewState["ContentType"];
				}
				// Used when no ContentType was set.
				return "proto";
			}
			set
			{
				ViewState["ContentType"] = value;
			}
		}
	}
}
