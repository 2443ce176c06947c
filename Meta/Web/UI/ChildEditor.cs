/*
 * Supplies the object-building and save steps for an ObjectEditorControl that edits a channel's
 * child content. CreateObject loads the item named by the query-string id, or builds a new one
 * from cid and pid. It also works out a same-host return address and builds the breadcrumb from
 * the channel's parent chain. The editMode flag it sets later picks Update or Add when the item is
 * saved.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Meta;
using Meta.Data;
using Meta.Controls;
using Meta.Platform;
using Meta.Contents;
using Meta.Passport;

namespace Meta.Web.UI
{
        public class ChildEditor : ObjectEditorControl
        {
		/// <summary>
		/// Set in CreateObject and read in Update, so Update relies on CreateObject having run
		/// earlier in the same request.
		/// </summary>
		bool editMode = false;

                public ChildEditor()
                {
                        this.FileUrl = UIUtils.ResolveControlUrl("childeditor.ascx"); 
                }
		
		protected override object CreateObject()
		{
			Permissions.AccessCheck(ModuleId.Content, Authority.Edit);
			// The referrer is stored only on first load, so after postbacks it still points to the
			// page before the editor.
			if (!this.Page.IsPostBack && Page.Request.UrlReferrer != null)
			{
				ViewState["returl"] = Page.Request.UrlReferrer.AbsoluteUri;
			}
			editMode = false;
			ChildContent data = null;

			int id = MContext.GetIntFromQueryString("id");
			if (id > -1)
			{
				editMode = true;
				data = Channels.GetChildContent(id, false);
				if (data == null)
				{
					PageHelper.RedirectErrorPage(this.GetLang("Data not exist"));
				}

				// The code box is locked in edit mode, so an existing item's code stays unchanged.
				TextBox code = this.FindControl("code") as TextBox;
				if (code != null)
				{
					code.Enabled = false;
				}
			}
			else
			{
				data = new ChildContent();
				data.ChannelId = MContext.GetIntFromQueryString("cid");
				data.ParentId = MContext.GetIntFromQueryString("pid");
			}

			this.RedirectUrl = MContext.GetQueryString("ret");
			if (string.IsNullOrEmpty(this.RedirectUrl))
			{
				object url = this.ViewState["returl"];
				if(url!=null)
				{
					this.RedirectUrl = url.ToString();
				}
			}
			else
			{
				// The ret value carries "^" in place of "&", so "list.aspx?a=1^b=2" becomes
				// "list.aspx?a=1&b=2".
				this.RedirectUrl = this.RedirectUrl.Replace("^", "&");
			}
			// Any return address that is not local is cleared instead of being used.
			if (!string.IsNullOrEmpty(this.RedirectUrl) && !this.IsLocalUrl(this.RedirectUrl))
			{
				this.RedirectUrl = string.Empty;
			}

			SiteMap.AddNode(this.GetLang("Channel", " manage"), Urls.GetUrl("channellist"));
			NameValueCollection dz = new NameValueCollection();
			int cpid = data.ChannelId;
			// Walks from the item's channel up through its parents until a negative id is reached;
			// the loop below adds the nodes in reverse, so the root channel comes first.
			while (cpid > -1)
			{
				Channel c = Channels.GetChannel(cpid);
				dz.Add(c.ChannelName, Urls.GetUrl("channellist") + "?pid=" + cpid);
				cpid = c.ParentId;
			}
			for (int i = dz.Count - 1; i > -1; i--)
			{
				SiteMap.AddNode(dz.Keys[i], dz[i]);
			}

			SiteMap.AddNode("子级内容");

			return data;
		}

		protected override void Update(object data)
		{
			Channels.ChildContentAccess((ChildContent)data, editMode ? ActionType.Update : ActionType.Add);
		}

		private bool IsLocalUrl(string url)
		{
			// A relative address resolves against the current page. For example, "/x" is kept, but
			// "//other.host/x" resolves to another host and is rejected.
			Uri current = Page.Request.Url;
			Uri target;
			if (!Uri.TryCreate(current, url, out target))
				return false;
			if (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps)
				return false;
			return string.Equals(target.Host, current.Host, StringComparison.OrdinalIgnoreCase);
		}
        }
}
