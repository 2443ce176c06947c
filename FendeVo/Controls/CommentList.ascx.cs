/*
 * Template control that posts and lists comments for the content whose Guid comes from the "id"
 * query value. When the request carries "contenttype", the control can first log the user in from
 * "un"/"pass". It then checks Add permission on channel "cid" and stores an HTML-encoded comment.
 * After that it binds one page of comments to the "comments" list and sets the total on the
 * "paging" control. Any recorded error replaces the whole rendered output.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using System.Web.Security;


namespace FendeVo.Controls
{
	public class CommentList : BaseTemplateControl
	{
		/// <summary>
		/// An empty value means no error. Any text set while posting makes Render write only
		/// "error:" followed by that text.
		/// </summary>
		string error = "";
		public CommentList() : base()
		{
			this.FileUrl = Templates.GetTemplate("commentlist.ascx","~/themes/controls/commentlist.ascx");
		}

		protected override void  AttachChildControls()
		{

			Meta.Web.CurrentContext context = MContext.Current;
			HttpRequest Request = this.Page.Request;
			Guid id = context .GetGuidFromQueryString("id");
			string contentype = Request["contenttype"];
			// A request without contenttype only lists comments and does not post one.
			if(!string.IsNullOrEmpty(contentype))
			{
				try{
					bool nameless = Request["ano"] == "1";
					bool login = context.IsAuthenticated;
					int channelId = Utils.ToInt(Request["cid"]);
					#region Login
					// Credentials can be sent along with the comment. On success the forms cookie
					// is set and the context is filled, so the comment is attributed to that user.
					// If no "un" is given, posting goes on without a login.
					if(!login)
					{
						string un  = Request["un"];
						string pass  = Request["pass"];
						if(!string.IsNullOrEmpty(un))
						{
							if(!Users.ValidateUser(un,pass))
							{
								error = "用户名或密码错误";
							}
							else
							{
								FormsAuthentication.SetAuthCookie(un,false);
								context.UserName = un;
								context.User = Users.GetUser(un);
								login = true;
							}
						}
					}
					#endregion
					if(error =="")
					{
						if(!Permissions.Validate(channelId,PermissionAccess.Add))
						{
							error = "你没有权限发表评论!";
						}
						else
						{
							Comment comment = new Comment();
							comment.ContentId = id;
							comment.UserId = context.User.UserId;
							comment.Dateline = DateTime.Now;
							comment.ContentType =contentype;
							comment.Content = Page.Server.HtmlEncode(Request["body"]);
							comment.UserIP = Request.UserHostAddress;
							// The anonymous name is used when "ano" is 1 or the user is not logged
							// in. Otherwise the user's nickname is stored.
							comment.UserName = nameless || !login ? "匿名" :context.User .NickName ;
							comment.Subject = Request["subject"];
							Comments.Access(comment, Meta.Web.Common.ObjectAction.Create);
						}
					}
				}
				catch(Exception e)
				{
					// The exception message is written straight to the response, and the listing
					// below still runs.
					System.Web.HttpContext.Current.Response.Write(e.Message);
				}
			}

			MetaDataList comments = this.FindControl("comments") as MetaDataList;
			Paging topage = this.FindControl("paging") as Paging;

			// The page number comes from "p" and defaults to 1. The page size comes from the
			// paging control.
			int pageIndex = context.GetIntFromQueryString("p",1);
			int pageSize = topage.PageSize;
			ObjectSet set = Comments.GetComments(id,pageIndex,pageSize);
			
	
			topage.TotalData = set.TotalCount;
			comments.DataSource = (System.Collections.Generic.List<object>)set.List;
			comments.DataBind();
			
		}

		protected override void Render(HtmlTextWriter writer)
		{
			if(error.Length>0)
			{
				writer.Write("error:"+error);
				return;
			}
			base.Render(writer);
		}
	}
}
