/*
 * Holds one visitor's activity record (id, user name, registration and existence flags, last
 * action, time, IP address, title and referrer) in mutable fields behind plain get/set properties,
 * with the constructor filling all of them at once.
 */
using System;

namespace Meta.Passport
{
	/// <summary>
	/// ³¬³öÕ¾µãÔËÐÐÊ±¼äÏÞÖÆ·µ»Ø¶ÔÏóÀà£¬·ÇÖÎÀíÔ±°´Õû¸öÕ¾µãËµÃ÷
	/// </summary>
	public class Track {
		#region ±äÁ¿ÊôÐÔ
		private string iD;
		private string userName;
		private bool registed;
		private bool exist;
		private string lastAction;
		private DateTime lastActivity;
		private string ipAddress;
		private string title;
		private string urlReferrer;
		#endregion

		#region ¹¹Ôìº¯Êý
		/// <summary>
		/// Argument order differs from the field order: reged comes third but e is last, so
		/// positional callers must match this signature.
		/// </summary>
		public Track(string id,string uname,bool reged,string action,string ip,string t,string url,bool e) {
			iD=id;
			userName=uname;
			lastAction=action;
			ipAddress=ip;
			// The activity time is not a parameter; it is stamped with local DateTime.Now at
			// construction, so a different time must be set through LastActivity afterwards.
			lastActivity=DateTime.Now;
			title=t;
			registed=reged;
			exist=e;
			UrlReferrer=url;
		}
		#endregion

		#region ÊôÐÔ·½·¨

		public string ID{
			get{return iD;}
			set {iD=value;}
		}

		public string UserName{
			get{return userName;}
			set{userName=value;}
		}

		public bool Registed{
			get{return registed;}
			set{registed=value;}
		}

		public bool Exist{
			get{return exist;}
			set{exist=value;}
		}

		public string LastAction{
			get{return lastAction;}
			set{lastAction=value;}
		}
		public DateTime LastActivity{
			get{return lastActivity;}
			set{lastActivity=value;}
		}
		public string IPAddress{
			get{return ipAddress;}
			set{ipAddress=value;}
		}
		public string Title{
			get{return title;}
			set{title=value;}
		}
		public string UrlReferrer{
			get{return urlReferrer;}
			set{urlReferrer=value;}
		}
		#endregion
	}
}
