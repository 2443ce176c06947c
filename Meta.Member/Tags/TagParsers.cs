/*
 * Adds member features to the site's page and tag system: a tag callback that texts a message to
 * the signed-in member's phone, a tag that saves a member comment, a sign-up page, a username
 * availability check, a user-type drop-down, an XML-mapped page template record, a score history
 * page with score exchange, and a favorites page. Tag callbacks read the HTTP request and return a
 * string to the client: either a prefixed status token or a script that redirects back to the
 * referring page. The pages rebuild their grid columns before every bind, and their row handlers
 * find cells by column position, so column order and handler index must change together.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;
using System.IO;
using System.Reflection;
using Meta;
using Meta.Data;
using Meta.Generating;
using Meta.Generating.Tags;


using Meta.Contents;using Meta.Passport;
using MetaArch = Meta.Member;
using MetaMember = Meta.Member.Controls;



namespace Meta.Member.Tags{
	//短信检测
	public class Sendsm : MetahodTag{
		public Sendsm():base(){}
		public Sendsm(string expression):base(expression){}
		public Sendsm(string att,string par):base(att,par){	}
		/// <summary>
		/// Adds client script that appends the `call` attribute and the `msg` variable to the
		/// `data` query string, so `call` and `msg` reach GetCallbackResult as request fields.
		/// </summary>
		protected override void Write(StringBuilder sb){
			string call = this.Attributes["call"];
			sb.Append("data+='&call="+call+"&msg='+ msg;");	
		}
		/// <summary>
		/// Builds the client function call from the `fun` attribute: "check" becomes "check(msg)",
		/// while "check(a)" already has a parenthesis and is returned unchanged.
		/// </summary>
		protected override string Metahod(){
			string fun = this.Attributes["fun"];
			if(!fun.Contains("(")){
			  return fun+"(msg)";
			}
			return fun;
		}
		/// <summary>
		/// Every outcome is one string with a prefix: "lormetia_msg:" for an error text,
		/// "lormetia_tip:" for a notice, and "lormetia_fun:" followed by the `call` value on
		/// success. The outer catch turns any exception into a "lormetia_msg:" reply instead of a
		/// failed callback.
		/// </summary>
		public override string GetCallbackResult(HttpRequest request){
			try{
				string msg = request["msg"];
				if(string.IsNullOrEmpty(msg)){
					return "lormetia_msg:"+ResourceLoader.GetString("Model/Member","Sms.Fail3");
				}
				
				User user=Users.CurrentUser;

				//验证是否已登录
				if(user.IsAnonymousUser){
					return "lormetia_tip:"+ResourceLoader.GetString("Model/Member","Sms.Tip");
				}
				//验证手机
				Member m=ProfileAccess.GetMember(user.UserId);
				if(string.IsNullOrEmpty(m.Mob)){
					return "lormetia_tip:"+ResourceLoader.GetString("Model/Member","Sms.Tip2");
				  }
				//发送短信
				string ret="";
				// When no SMS provider is returned, nothing is sent. Errors thrown by Send are
				// swallowed, so the caller still gets the "lormetia_fun:" reply whether or not the
				// text was delivered.
				ISMS sms=Sms.GetSms();
				if(sms!=null){
				try{
					sms.Send(msg,m.Mob,System.DateTime.Now,new NameValueCollection(),ref ret);
				}catch{}
				}
				
				//回调
				string call = request["call"];
				return "lormetia_fun:"+call;
			}catch(Exception e){
				return "lormetia_msg:"+e.Message;
			}
		}
	}

	//会员评论
	public class Msg : FormTag{
		public Msg():base(""){}
		public Msg(string expression):base(expression){}	
		public Msg(string att,string par):base(att,par){}

		/// <summary>
		/// Saves one board message from the posted `content` field and always answers with a script
		/// that sends the browser back to the referrer and shows an alert.
		/// </summary>
		public override string GetCallbackResult(HttpRequest request){
			Board msg = new Board();
			
			int  userid = Users.CurrentUser.UserId;
			int intOwner = -1;
			Uri refer= request.UrlReferrer;
			// The owner comes from the `u` parameter of the referring page's query; Substring(1)
			// drops the leading '?', and the length check skips a query that is only "?".
			if(refer!=null && refer.Query.Length>1){
				UrlParams up = new UrlParams(refer.Query.Substring(1));
				intOwner = TypeParse.ToInt(up["u"]);
			}
			// Rejects the post when the two ids sum below one. For example, userid 0 with no `u`
			// gives 0 + -1 = -1 and is rejected, while userid 5 with no `u` gives 4 and continues.
			if((userid+intOwner)<1){
				return "<script>window.location.href='"+HttpUtility.JavaScriptStringEncode(System.Web.HttpContext.Current.Request.UrlReferrer.ToString())
				+"';alert('提交失败！');</script>";
			}
			// Without an owner from the referrer, the message is posted to the poster's own board.
			if(intOwner < 0){
				intOwner = userid;
			}
			try{
				msg.UserName = Users.CurrentUser.UserName;
				msg.Body = request["content"];
				msg.OwnerId = intOwner;
				msg.UserId = userid;
				msg.CreateDate = System.DateTime.Now;
				msg.IPAddress = MContext.GetUserIP();
				
				BoardAccess.Access(msg,ActionType.Add);
			}catch(Exception e){
				return "<script>window.location.href='"+HttpUtility.JavaScriptStringEncode(System.Web.HttpContext.Current.Request.UrlReferrer.ToString())+"';alert('"+HttpUtility.JavaScriptStringEncode(e.Message)+"!');</script>";
			}
			return "<script>window.location.href='"+HttpUtility.JavaScriptStringEncode(System.Web.HttpContext.Current.Request.UrlReferrer.ToString())
			+"';alert('提交成功！');</script>";
		}	

	}
}

namespace Meta.Member{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
	using System.Collections.Specialized;
	using System.Collections.Generic;
	using MetaControl = Meta.Controls;
	using Meta.Contents;
	using Meta.Web.UI;
	using Meta.Passport;
	using Meta.Controls;
	
	public class Register : MetaControl.FormPage
	{
		protected Meta.Member.Controls.UserTypeList usertype;
		protected TextBox username;
		protected TextBox password;
		protected TextBox password2;
		protected TextBox email;
		protected Button btnreg;
		protected Literal wrongshow;
		protected TextBox name;
		protected TextBox mob;
		protected Authcode auth;
		protected FieldValidator fvuser;
		protected FieldValidator fvpass;
		PassportConfig pc = PassportConfig.GetConfig();

		SiteConfig sc;	public Register(){}

		/// <summary>
		/// AllowRegister is checked before base.OnLoad, so the redirect to the message page happens
		/// before the base page's load work runs.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			sc = SiteConfig.GetConfig();
			if(!sc.AllowRegister){
			   PageHelper.RedirectMessagePage(ResourceLoader.GetString("Wrong"),ResourceLoader.GetString("Site"," deny"," register"));
			}
			base.OnLoad(e);
			if(!Users.CurrentUser.IsAnonymousUser){
				Response.Redirect(App.Path);
			}
			
			// The Click handler is attached on every load, postbacks included, because event
			// wiring done in code is not kept between requests.
			this.btnreg.Click+=new EventHandler(OnRegister);

			if(!Page.IsPostBack){
			  ViewState["retUrl"]=Request.UrlReferrer;
			}
			sc = SiteConfig.GetConfig();
			// Username and password patterns come from site configuration, so validation follows
			// settings changes without edits to the markup.
			fvuser.ValidationExpression = sc.UsernameExpression;
			fvpass.ValidationExpression = sc.PasswordExpression;
		}
		
		/// <summary>
		/// Checks the steps in order: registration allowed, captcha (only when the page has an
		/// Authcode control), group choice, account creation, roles, profile, then the login
		/// script. Each failure writes to wrongshow and stops.
		/// </summary>
		protected virtual void OnRegister(object sender,EventArgs e)
		{
			if(!sc.AllowRegister){
			   wrongshow.Text="<div class='notewrong'>"+ResourceLoader.GetString("Site"," deny"," register")+"!</div>";
			   return;
			}

			//验证码验证
			if((auth!=null) && !auth.IsMatch()){
			   wrongshow.Text="<div class='notewrong'>验证码错误!</div>";
			   return;
			}
			
			#region 用户组
			UserType ut=MCConfig.GetConfig().Get(TypeParse.ToInt(usertype.SelectedValue,0));
			
			// Starts with the site's default group and switches to the group of the chosen user
			// type only when that group exists and is not a System group. The exception is thrown
			// only when neither group can be found.
			UserGroup Group = UserGroups.GetGroup(sc.DefaultRegisteUserGroup);
			if(ut!=null){
			  UserGroup g=UserGroups.GetGroup(ut.UserGroup)
			  ;if(g!=null && g.GroupType!=UserGroupType.System){Group=g;}
			}
			if(Group == null){
				throw new ApplicationException(ResourceLoader.GetString("User","group"," data not exist"));
			}
			#endregion
			
			UserCreateStatus status;
			// The username is also passed as the second argument. When RegisterApprove is set, the
			// account is created with 0, otherwise with 1.
			User u = Users.CreateUser(username.Text,username.Text,password.Text,email.Text,"","",Group.GroupId,sc.RegisterApprove?0:1, out status); 
			if(status != UserCreateStatus.Success){
				string err="";
				
				// Maps each duplicate status to its own message; every other failed status gets
				// the generic failure text.
				if(status == UserCreateStatus.DuplicateEmail){
					err = ResourceLoader.GetString("Email"," has been registered") + "!";
				}else if(status == UserCreateStatus.DuplicateUserName){
					err = ResourceLoader.GetString("Username"," has been registered") + "!";
				}else if(status == UserCreateStatus.DuplicateName){
					err = ResourceLoader.GetString("Nickname"," has been registered") + "!";
				}else{
					err = ResourceLoader.GetString("Register"," failure") + "!";
				}
				wrongshow.Text="<div class='notewrong'>"+err+"！</div>";
				return;
			}else{
				// The plain password from the form is set on the returned user object before the
				// "regist" email is sent for that user.
				u.Password = password.Text;
				Meta.Contents.Emails.SendEmail("regist",u,u.Email);
				
				//设置用户类型
				Users.ChangeProperty(u,"usertype",TypeParse.ToInt(usertype.SelectedValue,0));
				u.UserType = TypeParse.ToInt(usertype.SelectedValue,0);
			}
			// Gives the new user every role linked to the group picked above, so the roles match
			// the group even when a user type changed it.
			int[] rs = RolesInUserGroup.RolesForUserGroup(Group.GroupId);
			Roles.AddUsersToRoles(new int[1]{u.UserId},rs);
			
			//绑定资料
				if((name!=null)||(mob!=null)){
				  Member m = ProfileAccess.GetMember(u.UserId);
				  m.Name = name!=null?name.Text:"";
				  m.Mob = mob!=null?mob.Text:"";
				  ProfileAccess.Access(m,ActionType.Update);
				}
			
			Dictionary<string,string> args = new Dictionary<string,string>();
				args.Add("password",password.Text);
				args.Add("email",email.Text);
			string syn = Syn.SetSyn("reg",username.Text,args);
				
			
			// Without approval, the user is signed in right away and sent to GetUrl(). With
			// approval, the browser goes to the login page instead. Either way the sync markup and
			// the redirect are emitted together as one startup script.
			if(!sc.RegisterApprove){
				args.Add("login","1");
				Authentication.SetAuthCookie(u,2592000);
				syn+="<script type='text/javascript'>window.location.href='"+HttpUtility.JavaScriptStringEncode(GetUrl())+"'</script>";
			}else{
				syn+="<script type='text/javascript'>window.location.href='"+ResolveUrl("~/login.aspx")+"'</script>";
			}
			Page.ClientScript.RegisterStartupScript(GetType(),"syn",syn);
		}
		
		/// <summary>
		/// Uses the `ret` request value only when IsWebUrl accepts it, and falls back to the
		/// profile page otherwise, including when `ret` is missing or empty.
		/// </summary>
		private string GetUrl(){
			string url= Request["ret"];
			if(string.IsNullOrEmpty(url) || !IsWebUrl(url)){
				url = ResolveUrl("~/space-pro-profile.aspx");
			}
			return url;
		}

		private static bool IsWebUrl(string url){
			Uri uri;
			if(Uri.TryCreate(url.Trim(),UriKind.Absolute,out uri)){
				return (uri.Scheme==Uri.UriSchemeHttp || uri.Scheme==Uri.UriSchemeHttps)
					&& string.Equals(uri.Host,HttpContext.Current.Request.Url.Host,StringComparison.OrdinalIgnoreCase);
			}
			// For relative input, whitespace and control characters are removed first, and a path
			// that begins with two slashes (backslashes counted as slashes) is rejected.
			string path = Regex.Replace(url,@"[\s\x00-\x1f]","");
			if(path.Replace('\\','/').StartsWith("//")){return false;}
			// A colon is accepted only after the first '/', '?' or '#': in "page.aspx?t=a:b" the
			// colon is at 13 and '?' at 9, so it passes. A path with no colon always passes.
			int colon = path.IndexOf(':');
			int end = path.IndexOfAny(new char[]{'/','?','#'});
			return colon<0 || (end>=0 && colon>end);
		}
	}
}
namespace Meta.Member.Controls{
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	/// Checks whether a username is taken while the user types. Changing the box runs a client
	/// callback to RaiseCallbackEvent, and GetCallbackResult returns "1" when that user exists,
	/// which makes the script clear the box.
	/// </summary>
	public class UserTextBox:TextBox,System.Web.UI.ICallbackEventHandler{
		
		string msg = "";
		protected override void OnPreRender(EventArgs e){
			base.OnPreRender(e);
			
			this.Attributes.Add("onchange","uservali(this.value)");
			Meta.Formatting.TextFormatting tf=new Meta.Formatting.TextFormatting();
			tf.Add("ID",this.ClientID);
			// The keys "ID" and "DoCallback" match the [ID] and [DoCallback] placeholders in the
			// script. The callback passes the client variable `flag` (the box value) as the event
			// argument and sends the reply to uservalicall.
			tf.Add("DoCallback",this.Page.ClientScript.GetCallbackEventReference(this,"flag","uservalicall",null));
			this.Page.ClientScript.RegisterClientScriptBlock(GetType(),this.ClientID,tf.Format(script),false);
		}
		
		public string GetCallbackResult(){
			return msg;
		}
		/// <summary>
		/// An empty argument leaves msg at its initial empty string; an anonymous or unknown user
		/// also yields "".
		/// </summary>
		public void RaiseCallbackEvent(string eventArgument){
			if( (eventArgument!=null) && (eventArgument!="")){
				User u=Users.GetUser(eventArgument);
				if(u==null || u.IsAnonymousUser){
					msg = "";
				}else{
					msg="1";
				}
			}
		}
		
		
		
		#region Script
		private static string script = @"
<script type ='text/javascript'> 
 function uservali(){
     var flag = document.getElementById('[ID]').value; 
    [DoCallback]; 
 }
function uservalicall(args,context){
    if (args == '1'){
        var box = document.getElementById('[ID]');
        alert('用户名已被使用。');
        box.value='';
        box.focus();
    }    
}
</script>";

		#endregion
	}
}
namespace Meta.Member.Controls{
	using System;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Text;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Meta.Controls;
	using System.Collections.Generic;
	
	public class UserTypeList : DropDownList,Meta.Controls.IValue{
		
		
		/// <summary>
		/// Items are added in OnInit, so BindStyle must already be set (for example declaratively)
		/// by then to choose between Id and EntityCode values.
		/// </summary>
		protected override void OnInit(System.EventArgs e){
			base.OnInit(e);
			List<UserType> ut=MCConfig.GetConfig().UserTypes;
			foreach(UserType u in ut){
				if(this.BindStyle==0){
				  this.Items.Add(new ListItem(u.Name,u.Id.ToString()));
				}else{
				  this.Items.Add(new ListItem(u.Name,u.EntityCode));
				}
			}
		}
		//绑定方式 0值 1编码
		public int BindStyle{
			get{
				Object o = ViewState["BindStyle"];
				return o==null?0:(int)o;
			}
			set{
				ViewState["BindStyle"]=value;
			}
		}
		
		#region IValue 成员

		public void SetParam(object o)
		{
			
		}

		/// <summary>
		/// In style 0, the selected value is parsed as an int, so a selection is required. In style
		/// 1, the code string is returned as is.
		/// </summary>
		public object Value
		{
			get
			{
				if(this.BindStyle == 0){
					return int.Parse(SelectedValue);
				}
				return SelectedValue;
			}
			set
			{
				SelectedValue =value.ToString();
			}
		}

		#endregion
	}

}
namespace Meta.Member{	
	#region PageTemplate
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Xml; 
	using System.Xml.Serialization;
	 

	/// <summary>
	/// XmlSerializer maps each instance to one element whose Id, Template and Pagefile values are
	/// stored as attributes.
	/// </summary>
	[Serializable]
	public class PageTemplate
    {
		private string template;
		[XmlAttribute("Id")]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        private string pagefile;
		[XmlAttribute("Template")]
        public string Template
        {
            get { return template; }
            set { template = value; }
        }
		[XmlAttribute("Pagefile")]
        public string Pagefile
        {
            get { return pagefile; }
            set { pagefile = value; }
        }

	    private int id;
    }
	#endregion
}
namespace Meta.Member{

    using System;
    using System.Data;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
	using System.Collections.Generic;
	using MetaControl = Meta.Controls;
	using Meta.Contents;
	using MetaData=Meta.Data;
	using Meta.Web.UI;
	using Meta.Passport;
	using Meta.Controls;

	public class Score:FormPage
	{
		protected GridView gridView;
		protected Pagination toPage;
		protected Button search;
		protected CheckBox getdate;
		protected DropDownList stype;
		protected DropDownCalendar begindate;
		protected DropDownCalendar enddate;
		protected DropDownList ens;
		protected TextBox sv;
		protected Button exc;

		/// <summary>
		/// The grid is bound on every request, postbacks included, before the click handlers run.
		/// The exchange list is filled only on the first load, and only with scores that define an
		/// Exchange.
		/// </summary>
		protected override void OnLoad(EventArgs e){

			base.OnLoad(e);
			
			gridView.RowDataBound+=new GridViewRowEventHandler(gridView_RowDataBound);
			
			search.Click+=new EventHandler(search_Click);
			exc.Click+=new EventHandler(exc_Click);
				
			GridDataBind();
			
			if(!Page.IsPostBack){
				List<Meta.Contents.Score> ls=  Scoreset.GetConfig().Items;
				foreach(Meta.Contents.Score s in ls){
					if(!string.IsNullOrEmpty(s.Exchange)){
					   ens.Items.Add(new ListItem(s.Name,s.ExtendName));
					}
				}
				
			}
		}
		/// <summary>
		/// Caps the amount at the current balance for that score: a balance of 50 and an entry of
		/// 80 exchanges 50. An amount of 0, or text that TypeParse turns into 0, does nothing.
		/// </summary>
		private void exc_Click(object sender,EventArgs e){
			if(!string.IsNullOrEmpty (ens.SelectedValue)){
				int s = Scores.Get(ens.SelectedValue);
				int v = TypeParse.ToInt(sv.Text,0);
				if(v==0){return;}
				if(v> s){v=s;}
				UserScoreset.ScoreExchange(Users.CurrentUser.UserId,ens.SelectedValue,v,"积分兑换");
			}
		}
		/// <summary>
		/// Puts the filters into the query string and redirects, so GridDataBind reads them back
		/// from `t`, `sd` and `ed`. Dates are written in the "d" short date format.
		/// </summary>
		private void search_Click(object sender,EventArgs e){
			string r=MContext.RawPath;
			string c="?t="+stype.SelectedValue;
			if(getdate.Checked){
			   c=c+"&sd="+begindate.Value.ToString("d")+"&ed="+enddate.Value.ToString("d");
			}
			Page.Response.Redirect(r+c);
		}

		#region 数据绑定
		private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if(e.Row.RowType==DataControlRowType.DataRow)
			{
				e.Row.Attributes.Add("onmouseover","this.className='grid_row_mouseover'");
				e.Row.Attributes.Add("onmouseout","this.className='grid_row'");
				// Cell 2 is the third column added in InitGridView (ScoreAction). Its enum name is
				// replaced by a label, and any other value is blanked.
				string ct = e.Row.Cells[2].Text;
				if(ct== (ScoreAction.Exchange).ToString()){
				  e.Row.Cells[2].Text="消费";
				}else if(ct== (ScoreAction.Income).ToString()){
				  e.Row.Cells[2].Text="积分";
				}else if(ct== (ScoreAction.Out).ToString()){
				  e.Row.Cells[2].Text="兑换";
				}else{
					e.Row.Cells[2].Text="";
				}
			}
		}
		
		protected void GridDataBind(){
			this.InitGridView();
			int t=MContext.GetIntFromQueryString("t");
			if(!Page.IsPostBack){
				stype.SelectedValue=t.ToString();
			}
			
			// A missing or unparsable date becomes DateTime.MinValue before it is passed to
			// GetScoreRecords.
			DateTime sd = TypeParse.ToDateTime(Page.Request["sd"],DateTime.MinValue);
			DateTime ed = TypeParse.ToDateTime(Page.Request["ed"],DateTime.MinValue);
			
			ObjectSet os=Scores.GetScoreRecords(Users.CurrentUser.UserId,(ScoreAction)t,sd,ed,toPage.PageIndex,toPage.PageSize);
			toPage.TotalData = os.TotalCount;
			
			gridView.DataSource = os.List;

			gridView.DataBind();
		}
		
		protected void InitGridView(){
			gridView.AutoGenerateColumns = false;
			gridView.Columns.Clear();
			
			gridView.DataKeyNames = new String[] {"userid"} ;
			BoundField bf ;
			
			bf = new BoundField();
			bf.HeaderText = ResourceLoader.GetString("Date");
			bf.DataField = "recordDate";
			bf.ItemStyle.Width = Unit.Pixel(150);
			bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			gridView.Columns.Add(bf);

			bf = new BoundField();
			bf.HeaderText =ResourceLoader.GetString("Score"," Name");
			bf.DataField = "Name";
			bf.ItemStyle.Width = Unit.Pixel(120);
			gridView.Columns.Add(bf);
			
			bf = new BoundField();
			bf.HeaderText = ResourceLoader.GetString("Score"," Type");
			bf.DataField = "ScoreAction";
			bf.ItemStyle.Width = Unit.Pixel(80);
			gridView.Columns.Add(bf);

			bf = new BoundField();
			bf.HeaderText = ResourceLoader.GetString("Score"," Value");
			bf.DataField = "ScoreValue";
			bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			bf.ItemStyle.Width = Unit.Pixel(60);
			gridView.Columns.Add(bf);
			
			bf = new BoundField();
			bf.HeaderText =ResourceLoader.GetString("Description");
			bf.DataField = "Comment";
			gridView.Columns.Add(bf);

		}
		#endregion
	}

	public class FavoriteList : MetaControl.FormPage
	{
		protected GridView gridView;
		protected Pagination toPage;
		protected Literal tabs;

		/// <summary>
		/// Shows one tab per content type that has at least one favorite, found by asking for a
		/// single-row page of each type. The `t` query value selects the tab only when that type
		/// has favorites; otherwise the first tab is used.
		/// </summary>
		Meta.Contents.PluginItem plug;protected override void OnLoad(EventArgs e){
			
			base.OnLoad(e);
			
			int t=MContext.GetIntFromQueryString("t");
			tabs.Text="";
			List<PluginItem> ls=Meta.Contents.ContentConfig.GetConfig().Items;
			List<PluginItem> lst = new List<PluginItem>();
			foreach(PluginItem p in ls){
				ObjectSet os=ProfileAccess.GetFavorites(Users.CurrentUser.UserId,p.ID,1,1);
				if(os.HasData){
					lst.Add(p);
					if(p.ID==t){
						plug=p;
					}
				}
			}
			//没有收藏
			if(lst.Count==0){
				tabs.Text+="<li class='menuon'><a href='javascript:void(0)'>我的收藏</a></li>";
				return;
			}
			if(plug==null){
				plug=lst[0];
			}
			foreach(PluginItem p in lst){
				if(p.ID==plug.ID){
					tabs.Text+="<li class='menuon'><a href='javascript:void(0)'>"+ResourceLoader.Replace(p.Name)+"</a></li>";
				}else{
					tabs.Text+="<li><a href='"+MContext.RawPath+"?t="+p.ID+"'>"+ResourceLoader.Replace(p.Name)+"</a></li>";
				}
			}
			
			gridView.RowDataBound+=new GridViewRowEventHandler(gridView_RowDataBound);
			gridView.RowCommand+=new GridViewCommandEventHandler(gridView_RowCommand);
			// The grid is bound only on the first load; on postbacks the rows come back from view
			// state so RowCommand can resolve the clicked row.
			if(!Page.IsPostBack){
				GridDataBind();
			}

		}
	
		#region 数据绑定
		private void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
		{
			// For a ButtonField, CommandArgument is the row index, which is then mapped to the
			// row's "id" data key. The favorite is loaded before the command name is checked.
			int idx=int.Parse(e.CommandArgument.ToString());
			int id = int.Parse(gridView.DataKeys[idx].Value.ToString());
			Favorite f=DataHelper.Get(Favorite.EntityCode,id) as Favorite;
			if(e.CommandName=="op"){
				DataHelper.Access(Favorite.EntityCode,f,ActionType.Delete);
			}
			GridDataBind();
		}
		private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if(e.Row.RowType==DataControlRowType.DataRow)
			{
				e.Row.Attributes.Add("onmouseover","this.className='grid_row_mouseover'");
				e.Row.Attributes.Add("onmouseout","this.className='grid_row'");
				// Cells[1] is the ButtonField added second in InitGridView, and its first control
				// is the link that gets the delete confirmation.
				LinkButton op = (e.Row.Cells[1].Controls[0]) as LinkButton;
				op.Attributes.Add("onclick","return confirm('确定要删除数据? ');");
			}
		}
		protected void GridDataBind(){
			this.InitGridView();
			int u=Users.CurrentUser.UserId;
			ObjectSet os=ProfileAccess.GetFavorites(u,plug.ID,toPage.PageIndex,toPage.PageSize);
			toPage.TotalData = os.TotalCount;
			
			gridView.DataSource = os.List;

			gridView.DataBind();
		}
		protected void InitGridView(){
			gridView.AutoGenerateColumns = false;
			gridView.Columns.Clear();
			
			gridView.DataKeyNames = new String[] {"id"} ;
			HyperLinkField ts = new HyperLinkField();
			ts.DataNavigateUrlFields =new String[]{"url"};
			ts.DataNavigateUrlFormatString ="{0}";
			ts.Target="_blank";
			ts.DataTextField = "Subject";
			ts.HeaderText = ResourceLoader.GetString("Subject");
			gridView.Columns.Add(ts);
			
			ButtonField bf ;
			bf = new ButtonField();
			bf.ButtonType=ButtonType.Link;
			bf.CommandName = "op";
			bf.ItemStyle.Width = Unit.Pixel(30);
			bf.Text="移除";
			bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			gridView.Columns.Add(bf);
		}
		#endregion
	}
}
