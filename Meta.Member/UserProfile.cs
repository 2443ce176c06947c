/*
 * Holds a member's profile fields on top of Member. Sta builds a Total for the member: the content
 * count in one channel with its first item in descending order, and the comment count with the
 * first comment returned. Total runs both queries in its constructor, so its values are fixed once
 * it is created.
 */
using System;
using System.Collections.Generic;
using Meta.Contents;
using Meta.Data;

namespace Meta.Member
{
	public class UserProfile:Member
	{
		public static string EntityCode = "pro";

		private int sex = 1;
		private DateTime birthdate = DateTime.Now;
		
		private int idype;
		private string idno;
		private string telephone;
		private string qq;
		public int Sex
		{
			set{sex=value;}
			get{return sex;}
		}

		public DateTime Birthdate
		{
			set{birthdate=value;}
			get{return birthdate;}
		}
		public int IdType
		{
			set{idype = value;}
			get { return idype; }
		}
		public string IdNo
		{
			set{idno = value;}
			get { return idno; }
		}
		public string Telephone
		{
			set{telephone = value;}
			get { return telephone; }
		}
		public string QQ
		{
			set{qq = value;}
			get { return qq; }
		}

		/// <summary>
		/// Returns null for every key and value.
		/// </summary>
		protected override Meta.Data.QueryItem CreateQueryItem(string key,string value)
		{
			return null;
		}
		/// <summary>
		/// 统计会员的文章信息
		/// </summary>
		/// <param name="channelid"></param>
		/// <returns></returns>
		public Total Sta(string channelid,string type)
		{
			return new Total(userid, TypeParse.ToInt(channelid),type);
		}
		
		public class Total
		{
		
			int count;
			int count2;
			Content last;
			Comment last2;
			public Content Last
			{
				get
				{
					return last;
				}
			}
			public int Count
			{
				get
				{
					return count;
				}
			}
			public Comment Last2
			{
				get
				{
					return last2;
				}
			}
			public int Count2
			{
				get
				{
					return count2;
				}
			}

			public Total(int userid, int channelid,string type)
			{
				// The page size is 1 and the page number is 1, so List holds at most one item.
				// TotalCount still counts every match.
				ObjectSet c = Accessor.GetContents(type,userid, new int[]{channelid}, new int[]{}, DateTime.MinValue, DateTime.MinValue, 1, 1, new SortOrder(SortOrderFlags.Desc));
				count = c.TotalCount;
				if (c.HasData)
				{
					last = c.List[0] as Content;
				}
				// Comments are counted for the user across all channels; channelid is not used
				// here.
				c = Comments.GetComments(userid, 1,1);
				count2 = c.TotalCount;
				if (c.HasData)
				{
					last2 = c.List[0] as Comment;
				}

			}

		}

	}

}
