/*
 * Lists the Top item of each of the current user's first twenty contents of ContentType in the
 * channels named by ChannelIds, binding them with an item format whose resource markers are
 * replaced first.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Contents;
using Content = Meta.Contents.Content;
using Meta.Data;
using Meta.Member;
using Meta.Passport;
namespace Meta.Member.Controls
{
	public class ActivityList : MetaDataList
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			int userid = Users.CurrentUser.UserId;
            // ChannelIds is pasted into the filter as a comma-separated list; when unset, the
            // default produces channelid in (-1).
            ObjectSet inc = Accessor.GetContents(ContentType, userid, Guid.Empty,new int[]{},-1,DateTime.MinValue,DateTime.MinValue,
				"channelid in ("+ChannelIds+")", 1, 20, new SortOrder());

			List<Content> topContents = new List<Content>();
			foreach (Content c in inc.List)
			{
				topContents.Add(c.Top);
			}

			// The format is expanded on every load, before DataBind uses it.
			this.ItemFormatString = ResourceLoader.Replace(this.ItemFormatString, null);
			this.DataSource = topContents;
			this.DataBind();
		}
		public string ChannelIds
		{
			get
			{
				if (ViewState["ChannelIds"] != null)
				{
					return (string)ViewState["ChannelIds"];
				}
				return "-1";
			}
			set
			{
				ViewState["ChannelIds"] = value;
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
				return "proto";
			}
			set
			{
				ViewState["ContentType"] = value;
			}
		}
	}
}
