/*
 * Stores a voucher record through DataHelper. It is created for an owner with a key, password,
 * order, user and expiry, then redeemed once by Validate, which records who used it and when.
 * GetList pages vouchers by optional owner, order and user filters.
 */
using System;
using System.Collections.Generic;
using Meta.Data;

namespace Meta.Contents {
	/// <summary>
	/// 优惠券
	/// </summary>
	public class VouchCode:BaseObject {
		public static string EntityCode="vouch";

		private int id;
		private Guid ownerId;
		private string subject;
		private string skey;
		private string password;
		private DateTime exptime;
		private int orderId;
		private int userId;
		private bool sended;
		private string usedtime="";
		private int byId;

		public int Id {
			get { return id; }
			set { id=value; }
		}

		public Guid OwnerId {
			get { return ownerId; }
			set { ownerId=value; }
		}

		public string Subject {
			get { return subject; }
			set { subject=value; }
		}

		public string Skey {
			get { return skey; }
			set { skey=value; }
		}

		public string Password {
			get { return password; }
			set { password=value; }
		}

		public int OrderId {
			get { return orderId; }
			set { orderId=value; }
		}

		public int UserId {
			get { return userId; }
			set { userId=value; }
		}

		public DateTime Exptime {
			get { return exptime; }
			set { exptime=value; }
		}

		public string Usedtime {
			get { return usedtime; }
			set { usedtime=value; }
		}

		public bool Sended {
			get { return sended; }
			set { sended=value; }
		}

		/// <summary>
		/// 使用优惠券的用户ID
		/// </summary>
		public int ById {
			get { return byId; }
			set { byId=value; }
		}

		#region 方法
		public static void Create(Guid ownerId,string s,string key,string pass,int orderId,int uid,DateTime ex) {
			// Usedtime starts as an empty string and ById as 0, which is how an unused voucher is
			// recognised.
			DataHelper.Access(new VouchCode { OwnerId=ownerId,Subject=s,Skey=key,Password=pass,OrderId=orderId,UserId=uid,Exptime=ex },ActionType.Add);
		}

		public static VouchCode Get(int id) {
			return DataHelper.Get(typeof(VouchCode),id) as VouchCode;
		}

		public static bool Validate(string key,string password,Guid ownerId,int byId) {
			Query q=new Query(typeof(VouchCode));
			q.AddParam("skey",key,true);
			q.AddParam("password",password,true);
			q.AddParam("ownerId",ownerId.ToString(),true);
			// Only the first row of the key, password and owner match is used.
			ObjectSet ds=DataHelper.GetList(q);
			if(ds.HasData) {
				VouchCode vouch=((List<object>)ds.List)[0] as VouchCode;
				// A voucher already used (ById above 0) or past its expiry is refused; otherwise
				// the user id and the current time are written back and true is returned.
				if(vouch.byId>0||vouch.Exptime<DateTime.Now)
					return false;
				vouch.ById=byId;
				vouch.Usedtime=DateTime.Now.ToString();
				Set(vouch);
				return true;
			} else {
				return false;
			}
		}

		public static void Set(VouchCode coupon) {
			DataHelper.Access(coupon,ActionType.Update);
		}

		public static ObjectSet GetList(Guid ownerId,int orderId,int userId,int pageIndex,int pageSize) {
			Query q=new Query(typeof(VouchCode));
			// Guid.Empty, or an order or user id of 0 or less, leaves that filter out, so passing
			// all of them lists every voucher page by page.
			if(ownerId!=Guid.Empty)
				q.AddParam("ownerId",ownerId.ToString(),true);
			if(orderId>0)
				q.AddParam("orderId",orderId);
			if(userId>0)
				q.AddParam("userId",userId);
			q.PageIndex=pageIndex; q.PageSize=pageSize;
			return DataHelper.GetList(q);
		}
		#endregion
	}
}
