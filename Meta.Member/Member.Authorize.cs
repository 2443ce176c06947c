/*
 * Authorization records that grant a user rights on an item, identified by a type code and a type
 * id. Each record also stores the item's owner. The static helpers query or change rows of the
 * "authorize" entity through DataHelper. Lookups are scoped to Users.CurrentUser: by owner, by
 * granted user, or as the yes/no check that Comment.Write uses for shops.
 */
using System;
using System.Collections.Generic;
using Meta.Data;
using System.Data.Common;
using Meta.Passport;

namespace Meta.Member
{
	public class Authorize : BaseObject
	{
		
		private int id;
		private int typeId;
		private int ownerid;
		private int userid;
		private string typeCode;
		private string rules;
		public int Id
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}

		public int TypeId
		{
			get
			{
				return this.typeId;
			}
			set
			{
				this.typeId = value;
			}
		}
		/// <summary>
		/// 拥有者ID
		/// </summary>
		public int OwnerId
		{
			get
			{
				return this.ownerid;
			}
			set
			{
				this.ownerid = value;
			}
		}
		/// <summary>
		/// 已授权用户ID
		/// </summary>
		public int UserId
		{
			get
			{
				return this.userid;
			}
			set
			{
				this.userid = value;
			}
		}

		public string TypeCode
		{
			get
			{
				return typeCode;
			}
			set
			{
				typeCode = value;
			}
		}
		public string Rules
		{
			get
			{
				return this.rules;
			}
			set
			{
				this.rules = value;
			}
		}

		/// <summary>
		/// Lists the entries for one item owned by the current user, covering every user granted
		/// access to it.
		/// </summary>
		public static List<object> GetOrizeByOwner(int typeId,string type)
		{
			Query q = new Query(EntityCode);
			q.AddParam("typeid", typeId);
			q.AddParam("typeCode", type, true);
			q.AddParam("ownerid", Users.CurrentUser.UserId);
			var res = DataHelper.GetList(q);
			return res.List;
		}

		public static void AddOrRemove(Authorize au,ActionType ac)
		{
			DataHelper.Access(EntityCode, au, ac);
		}
		/// <summary>
		/// 删除不授权的用户
		/// </summary>
		public static void Remove(string type,int typeId, string[] ids)
		{
			
			// An empty ids array deletes nothing.
			if (ids.Length>0)
			{
				var userIds = new List<string>();
				foreach (string uid in ids)
				{
					int n;
					// Only ids that parse as integers are kept, e.g. {"3","x","7"} yields "3,7";
					// if none parse, no SQL runs.
					if (int.TryParse(uid, out n)) userIds.Add(n.ToString());
				}
				if (userIds.Count == 0) return;
				// Single quotes are doubled so the type code stays inside its SQL string literal;
				// a null type becomes an empty code.
				string safeType = (type ?? string.Empty).Replace("'", "''");
				string sql = "delete from {0}Authorize where typeCode='{1}' and typeid={2} and userid in({3})";
				sql = string.Format(sql,DataHelper.Tableprefix,safeType,typeId, string.Join(",", userIds));
				DataHelper.ExecuteSql(sql);
			}
		}

		public static List<object> GetOrizeByUser(string type)
		{
			Query q = new Query(EntityCode);
			q.AddParam("typeCode",type, true);
			q.AddParam("userid", Users.CurrentUser.UserId);
			var res = DataHelper.GetList(q);
			return res.List;
		}
		/// <summary>
		/// True when the current user has at least one entry for this type code and type id.
		/// </summary>
		public static bool Validate(string type,int typeid)
		{
			Query q = new Query(EntityCode);
			q.AddParam("typeCode", type, true);
			q.AddParam("userid", Users.CurrentUser.UserId);
			q.AddParam("typeid", typeid);
			var res = DataHelper.GetList(q);
			return res.HasData;
		}
		public static string EntityCode = "authorize";
	}
}
