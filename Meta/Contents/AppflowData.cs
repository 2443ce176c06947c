using System;
using Meta.Passport;

namespace Meta.Contents
{
	/// <summary>
	/// 表示流程实例记录
	/// </summary>
	public class AppflowData
	{
		private int id;
		/// <summary>
		/// Defaults to the moment the object is built.
		/// </summary>
		private DateTime createTime=DateTime.Now;
		private int userId;
		private Guid contentId;
		private string contenttype;
		private bool approved;
		private string comments;
		private User user;

		/// <summary>
		/// 获取 或设置实例编号
		/// </summary>
		public int Id
		{
			get{return id;}
			set{id=value;}
		}

		/// <summary>
		///获取 或设置创建时间
		/// </summary>
		public DateTime CreateTime
		{
			get{return createTime;}
			set{createTime=value;}
		}

		/// <summary>
		/// 获取 或设置用户编号
		/// </summary>
		public int UserId
		{
			get{return userId;}
			set{userId=value;}
		}

		/// <summary>
		/// 获取 或设置内容编号
		/// </summary>
		public System.Guid ContentId
		{
			get{return contentId;}
			set{contentId=value;}
		}

		/// <summary>
		/// 获取 或设置内容类型
		/// </summary>
		public string ContentType
		{
			get{return contenttype;}
			set{contenttype=value;}
		}

		/// <summary>
		/// 获取 或设置是否通过
		/// </summary>
		public bool Approved
		{
			get{return approved;}
			set{approved=value;}
		}

		/// <summary>
		/// 获取 或设置备注
		/// </summary>
		public string Comments
		{
			get{return comments;}
			set{comments=value;}
		}

		/// <summary>
		/// 获取操作人
		/// </summary>
		public User User
		{
			// Loads the user by UserId on first access and caches it; changing UserId afterwards
			// does not refresh it.
			get
			{
				if(user==null)user=Users.GetUser(userId);
				return user;
			}
		}
	}
}
