/*
 * Base class for member profile objects: plain get/set profile fields plus computed values used
 * when rendering a member's space. RegistUser loads the account for userid on first access and
 * caches it, so Online, SetPageUrl and PageUrl all need UserId set before that first access. Poll
 * holds a serialized vote string; PollVote parses it once and writes the updated string back into
 * poll whenever a vote is cast. Subclasses supply search conditions through CreateQueryItem, which
 * GetQueryItem calls with lower-cased arguments.
 */
using System;
using System.Web;
using Meta.Passport;
using Meta.Contents;
using Meta.Data;

namespace Meta.Member
{
	/// <summary>
	/// 会员基类
	/// </summary>
	public class Member:BaseObject
	{
		protected int userid=0;
		protected int region=0;
        protected string avatar = null;
        protected string profile = null;
        protected string name = null;
		protected Meta.Contents.UserGroupType utype;
		private int totalView = 0;
		private string mob=null;

        protected string extend1 = null; //扩展字段1
        protected string extend2 = null; //扩展字段2
        protected string extend3 = null; //扩展字段3
        protected string extend4 = null; //扩展字段4
        protected string extend5 = null; //扩展字段5
        protected string extend6 = null; //扩展字段6
		private string color = null; //会员昵称的颜色
		private string recommends = null;
		/// <summary>
		/// New members default to Approved state and a plain title style.
		/// </summary>
		private ApproveState state = ApproveState.Approved;
		private TitleStyle titleStyle = TitleStyle.Normal;

		private string poll = null;
		private Meta.Contents.PollVote pollVote = null;

		/// <summary>
		/// LastDate defaults to the moment the object is constructed.
		/// </summary>
		private DateTime lastDate=DateTime.Now;
		/// <summary>
		/// Cached account; it is never cleared, so changing UserId after the first access keeps the
		/// earlier user.
		/// </summary>
		private User registUser=null;

		public virtual Meta.Contents.UserGroupType UserType
		{
			set{utype= value;}
			get{return utype;}
		}

		public virtual int UserId
		{
			set{userid = value;}
			get{return userid;}
		}
		public virtual int Region
		{
			set{region= value;}
			get{return region;}
		}

		public string Mob
		{
			set{mob = value;}
			get{return mob;}
		}

		public virtual string Avatar
		{
			set{avatar = value;}
			get{return avatar;}
		}
		public virtual string Profile
		{
			set{ profile = value;}
			get{return profile;}
		}
		public virtual string Name
		{//昵称
			set{name = value;}
			get{return name;}
		}

		public virtual int TotalView
		{
			set{totalView = value;}
			get{return totalView;}
		}
        /// <summary>
        /// 扩展字段1
        /// </summary>
        public virtual string Extend1
        {
            set { extend1 = value; }
            get { return extend1; }
        }
        /// <summary>
        /// 扩展字段2
        /// </summary>
        public virtual string Extend2
        {
            set { extend2 = value; }
            get { return extend2; }
        }
        /// <summary>
        /// 扩展字段3
        /// </summary>
        public virtual string Extend3
        {
            set { extend3 = value; }
            get { return extend3; }
        }
        /// <summary>
        /// 扩展字段4
        /// </summary>
        public virtual string Extend4
        {
            set { extend4 = value; }
            get { return extend4; }
        }
        /// <summary>
        /// 扩展字段5
        /// </summary>
        public virtual string Extend5
        {
            set { extend5 = value; }
            get { return extend5; }
        }
        /// <summary>
        /// 扩展字段6
        /// </summary>
        public virtual string Extend6
        {
            set { extend6 = value; }
            get { return extend6; }
        }
		public virtual string Color
		{
			set{color=value;}
			get{return color;}
		}

		public virtual string Recommends
		{
			set{recommends=value;}
			get{return recommends;}
		}
		public virtual ApproveState State
		{
			set{state=value;}
			get{return state;}
		}
		public virtual TitleStyle TitleStyle
		{
			set{titleStyle=value;}
			get{return titleStyle;}
		}
		
		public virtual string Poll
		{
			set{poll=value;}
			get{return poll;}
		}
		public DateTime LastDate
		{
			set{lastDate=value;}
			get{return lastDate;}
		}
		
		public string Online
		{
			get
			{
				if(Meta.Passport.Users.IsOnline(RegistUser.UserName))
					return "online";
				else
					return "offline";
			}
		}
		public string AvatarPath
		{
			get
			{
				// A null or empty avatar falls back to avatar.gif in the faces folder.
				string a = string.IsNullOrEmpty(avatar)?"avatar.gif":avatar;
				return   Urls.ResolveUrl("~/[memberpath]/faces/"+a); 
			}
		}
		// 会员昵称标记化
		public virtual string FormatName
		{
			get
			{
				// The name is HTML-encoded first, so only the tags added below are markup; each
				// flag is tested with bitwise AND, so combined flags nest, e.g. Bold|Italic gives
				// <i><b>name</b></i>.
				string nick = HttpUtility.HtmlEncode(this.Name);
				if ((TitleStyle & TitleStyle.Bold) == TitleStyle.Bold)
				{
					nick = "<b>"+nick+"</b>";
				}
				if ((TitleStyle & TitleStyle.Italic) == TitleStyle.Italic)
				{
					nick = "<i>"+nick+"</i>";
				}
				if ((TitleStyle & TitleStyle.Underline) == TitleStyle.Underline)
				{
					nick = "<u>"+nick+"</u>";
				}
				if ((TitleStyle & TitleStyle.Strike) == TitleStyle.Strike)
				{
					nick = "<s>"+nick+"</s>";
				}
				if(!string.IsNullOrEmpty(Color))
				{
					// The colour is encoded as well because it is placed inside an attribute
					// value.
					nick = "<font color=\""+HttpUtility.HtmlEncode(Color)+"\">"+nick+"</font>";
				}
				return nick;
			}
		}
	
		#region 以下为自定义的属性

		/// <summary>
		/// 会员的投票信息
		/// </summary>
		public PollVote PollVote
		{
			get
			{
				// The vote object and its Voted handler are created only once per member instance.
				if(pollVote==null)
				{
					pollVote = new PollVote(Poll);
					pollVote.Voted +=new EventHandler(pollVote_Voted);
				}
				return pollVote;
			}
		}
		public int PollValue(int index)
		{
			// With no votes, 0 is returned instead of dividing by zero.
			if(PollVote.TotalPoll == 0) return 0;
			// The share is rounded to two decimals and then scaled, e.g. 1 of 4 votes gives 0.25
			// and so 25.
			return (int)(Math.Round(PollVote[index]/(double)PollVote.TotalPoll,2)*100);
		}
		/// <summary>
		/// PollValue1 to PollValue6 map to option indexes 0 to 5.
		/// </summary>
		public int PollValue1
		{
			get
			{
				return PollValue(0);
			}
		}
		public int PollValue2
		{
			get
			{
				return PollValue(1);
			}
		}
		public int PollValue3
		{
			get
			{
				return PollValue(2);
			}
		}
		public int PollValue4
		{
			get
			{
				return PollValue (3);
			}
		}
		public int PollValue5
		{
			get
			{
				return PollValue(4);
			}
		}
		public int PollValue6
		{
			get
			{
				return PollValue(5);
			}
		}
		private void pollVote_Voted(object sender, EventArgs e)
		{
			// Keeps the poll field in step with the vote object, so saving Poll stores the new
			// vote.
			poll = this.PollVote.ToString();
		}
		#endregion
		
		/// <summary>
		/// Writes pageurl0, pageurl1, and so on into CustomProperties, one per page template of the
		/// member's user type: view-user-{id}x{n}.aspx when AspxPage is on, otherwise RootPath + id
		/// + "/" + Pagefile. With UserId 7, AspxPage off and two templates, the values are
		/// RootPath+"7/"+file. With no templates only pageurl0 is set, to the space URL.
		/// </summary>
		protected virtual void SetPageUrl()
		{
			SiteConfig config = SiteConfig.GetConfig();
			MCConfig.GetConfig();
			UserType ut = MCConfig.GetConfig().Get(RegistUser.UserType);
			int loop = 0;
			foreach(PageTemplate p in ut.Pages)
			{
				if(config.AspxPage)
				{
					CustomProperties["pageurl"+loop]=Urls.ResolveUrl("~/view-user-"+UserId+"x"+loop+".aspx");
				}
				else
				{
					CustomProperties["pageurl"+loop] = ut.RootPath + UserId.ToString() + "/" + p.Pagefile;
				}
				loop++;
			}
			if(ut.Pages.Count == 0)
			{
				CustomProperties["pageurl0"] = Urls.ResolveUrl("~/space/?u="+UserId);
			}
		}
		/// <summary>
		/// 用户信息
		/// </summary>
		public User RegistUser
		{
			get
			{
				if(registUser == null)
				{
					registUser = Users.GetUser(this.userid);
				}
				return registUser;
			}
		}
		/// <summary>
		/// 会员空间的页面URL
		/// </summary>
		public string PageUrl
		{
			get
			{
				// Same precedence as SetPageUrl's first page, but without AspxPage it points at
				// the member's folder rather than a file.
				if(SiteConfig.GetConfig().AspxPage)
				{
					return Urls.ResolveUrl("~/view-user-"+UserId+"x0.aspx");
				}
				UserType ut = MCConfig.GetConfig().Get(RegistUser.UserType);
				if(ut.Pages.Count>0)
				{
					return Urls.ResolveUrl(ut.RootPath+UserId.ToString()+"/");
				}
				return Urls.ResolveUrl("~/space/?u="+UserId);
			}
		}
		protected virtual QueryItem  CreateQueryItem(string key,string value)
		{
			// The base class builds no condition; subclasses override this.
			return null;
		}
		public virtual QueryItem GetQueryItem(string key, string value)
		{
			// A null or empty key or value returns null without calling CreateQueryItem.
			if(!string.IsNullOrEmpty(key)&&!string.IsNullOrEmpty(value))
			{
				key = key.ToLower();
				value = value.ToLower();
				return CreateQueryItem(key,value);
			}
			return null;
		}
	}
}
