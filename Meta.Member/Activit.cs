/*
 * Holds the shared fields of an activity record (ids, author, text, time, IP) and lazily resolves
 * the author's and owner's member profiles so their avatar paths can be read. Each profile is
 * fetched from the user store once per instance and then reused.
 */
using System;
using Meta.Passport;
using Meta.Data;

namespace Meta.Member
{
	/// <summary>
	/// 动态的基类。
	/// </summary>
	public abstract class Activit : BaseObject
	{
		private int id;
		/// <summary>
		/// 标识。
		/// </summary>
		public int Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		private int ownerid;
		/// <summary>
		/// 当前区域编号。
		/// </summary>
		public int OwnerId
		{
			get
			{
				return ownerid;
			}
			set
			{
				ownerid = value;
			}
		}

		private int userid;
		/// <summary>
		/// 操作者标识。
		/// </summary>
		public int UserId
		{
			get
			{
				return userid;
			}
			set
			{
				userid = value;
			}
		}

		private string userName;
		public string UserName
		{
			get
			{
				return userName;
			}
			set
			{
				userName = value;
			}
		}

		private string body;
		public string Body
		{
			get
			{
				return body;
			}
			set
			{
				body = value;
			}
		}

		/// <summary>
		/// Defaults to the moment the object is constructed, so a new activity gets a time without
		/// the caller setting it.
		/// </summary>
		private DateTime createdate = DateTime.Now;
		/// <summary>
		/// 创建时间。
		/// </summary>
		public DateTime CreateDate
		{
			get
			{
				return createdate;
			}
			set
			{
				createdate = value;
			}
		}

		private string ipaddress;
		public string IPAddress
		{
			get
			{
				return ipaddress;
			}
			set
			{
				ipaddress = value;
			}
		}

		private Member profile;
		private Member UserPro
		{
			get
			{
                // Resolved only on first access; the result, including the fallback, is kept for
                // the life of this instance.
                if (profile == null)
                {
                    User u = Meta.Passport.Users.GetUser(userid);

                    // The returned user's id must equal userid; otherwise, as when no user is
                    // found, an empty UserProfile is used so AvatarPath can still be read.
                    if (u!=null && userid == u.UserId)
                    {
                        profile = ProfileAccess.GetMember(u.UserId);
                    }
                    else
                    {
                        profile = new UserProfile();
                    }
                }
				return profile;
			}
		}

		private Member owner;
		private Member OwnerPro
		{
			get
			{
                if (owner == null)
                {
                    // Looks up ownerid in the same user store as UserPro, with the same match
                    // check and the same fallback.
                    User o = Meta.Passport.Users.GetUser(ownerid);
                    if (o != null && ownerid == o.UserId)
                    {
                        owner = ProfileAccess.GetMember(o.UserId);
                    }
                    else
                    {
                        owner = new UserProfile();
                    }
                }
				return owner;
			}
		}

		public string UserAvatar
		{
			get
			{
				return this.UserPro.AvatarPath;
			}
		}

		public string OwnerAvatar
		{
			get
			{
				return this.OwnerPro.AvatarPath;
			}
		}
	}
}
