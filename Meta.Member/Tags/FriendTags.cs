/*
 * Defines three tags that emit client script and answer its callbacks. Frds loads a user's friend
 * list through a loadfrds function run on page load. MbPoll records one vote per browser for a
 * member's poll, and Addfav saves content to the signed-in user's favorites. Each Write adds the
 * request parameters that the matching GetCallbackResult reads back, and each reply is prefixed
 * lormetia_msg: for a message or lormetia_fun: for script.
 */
using System;
using System.Text;
using System.Web;

using Meta.Contents;
using Meta.Passport;
using Meta.Generating;
using Meta.Generating.Tags;

namespace Meta.Member.Tags
{
	/// <summary>
	/// 获取某用户的朋友列表
	/// </summary>
	public class Frds : DynamicDataList
	{
		string format = null;
		public Frds():base(""){}
		public Frds(string expression) : base(expression)
		{
		}
		public Frds(string att,string par):base(att,par)
		{
			// Only this constructor sets format, which SetAttributes posts; with the others it
			// stays null.
			format = par;
		}

		protected override string GetClientElement()
		{
			return Attributes["client"];
		}

		protected override void SetAttributes()
		{
			this.PostData.Add("format", this.format);
			this.PostData.Add("fun", "loadfrds()");
			// The registered name matches the script function that CreateFunction returns.
			this.Template.Script.RegisterBodyOnLoad("loadfrds", "loadfrds()");
		}

		protected override Meta.Generating.Script CreateFunction()
		{
			return new Meta.Generating.Script("loadfrds");
		}

		protected override object CreateObject(DynamicQuery query,ref string errMsg)
		{
			int userid = TypeParse.ToInt(query.Get("u"));
			// A negative id falls back to the signed-in user; for anonymous visitors it is passed
			// on unchanged.
			if (userid < 0)
			{
				if(Meta.Passport.Authentication.IsAuthenticated)
				{
					userid = Meta.Passport.Users.CurrentUser.UserId;
				}
			}
			return FriendAccess.GetFriends(userid);
		}
	}
	public class MbPoll : MetahodTag
	{
		public MbPoll() : base("")
		{
		}
		public MbPoll(string expression) : base(expression)
		{
		}
		public MbPoll(string att, string par)
			: base(att,par)
		{
		}
		protected override void Write(StringBuilder sb)
		{
			int userid = TypeParse.ToInt(Attributes["uid"]);
			// A uid attribute of zero or more fixes the voted member; otherwise the script reads u
			// from the page URL.
			if (userid > -1)
			{
				sb.Append("data='&index='+index+'&id=" + userid + "';");
			}
			else
			{
				//以URL参数为准
				sb.Append("data='&index='+index+'&id='+___GetQuery('u');");
			}
		}
		public override string GetCallbackResult(HttpRequest request)
		{
			try
			{
				Member m = ProfileAccess.GetMember(TypeParse.ToInt(request["id"]));
				if (m == null)
				{
					return "lormetia_msg:投票出错!";
				}

				HttpCookie bc = new HttpCookie("___EP_Vote");
				bc.Expires = DateTime.Now.AddDays(1);
				HttpCookie cookie = HttpContext.Current.Request.Cookies["___EP_Vote"];

				if (cookie == null)
				{
					bc.Values.Add("VoteItem", "<" + m.UserId + ">");
				}
				else
				{
					string id = cookie.Values["VoteItem"].ToString();
					// Ids are wrapped in angle brackets so that a vote for 1 is not blocked by an
					// existing <12>; a cookie holding <5> that votes for 7 becomes <5><7>.
					if (id.IndexOf("<" + m.UserId + ">") == -1)
					{
						bc.Values.Add("VoteItem", cookie.Values["VoteItem"] + "<" + m.UserId + ">");
					}
					else
					{
						return "lormetia_msg:出错：你已投过票！";
					}
				}

				HttpContext.Current.Response.AppendCookie(bc);

				m.PollVote.DoPoll(request["index"]);
				//保存新的投票信息

				ProfileAccess.Access(m, Data.ActionType.Update);

				return "lormetia_fun:alert('已提交,感谢参与！');";
			}
			catch (Exception ex)
			{
				return "lormetia_msg:" + ex.Message;
			}
		}
	}
	public class Addfav : MetahodTag
	{
		public Addfav() : base("")
		{
		}
		public Addfav(string expression) : base(expression)
		{
		}
		public Addfav(string att, string par)
			: base(att, par)
		{
		}
		protected override void Write(StringBuilder sb)
		{
			sb.Append("data+='&id='+id+'&t='+t;");
		}

		public override string GetCallbackResult(HttpRequest request)
		{
			try
			{
				if (!Authentication.IsAuthenticated)
					return "lormetia_msg:登录用户才能执行此操作！";
				string id,type;
				id = request["id"];
				type = request["t"];
				// A malformed id makes the Guid constructor throw, and the catch returns its
				// message.
				Content c = Accessor.GetContent(type, new Guid(id));
				
				int userid = Users.CurrentUser.UserId;

				ProfileAccess.Addfav(userid, c);

				return "lormetia_msg:操作成功！";
			}
			catch (Exception ex)
			{
				return "lormetia_msg:错误：" + ex.Message;
			}
		}
	}
}
