/*
 * Holds one member favorite: the content's id and numeric type, a subject, a link and the save
 * date, with the referenced content fetched on first read.
 */
using System;
using Meta.Contents;

namespace Meta.Member
{
	/// <summary>
	/// 会员喜爱列表
	/// </summary>
	public class Favorite:Data.BaseObject
	{
		public static string EntityCode = "fav";

		private int id;
		private int userId;
		private Guid contentId;
		private int contenttype;
		private string subject;
		private string url;
		private DateTime favDate;
		private Content data;

		public int Id
		{
			set{id = value;}
			get { return id; }
		}
		public int UserId
		{
			set{userId = value;}
			get { return userId; }
		}
		public int ContentType
		{
			set{contenttype = value;}
			get { return contenttype; }
		}
		public Guid ContentId
		{
			set{contentId = value;}
			get { return contentId; }
		}
		public DateTime FavDate
		{
			set{favDate = value;}
			get { return favDate; }
		}
		public string Subject
		{
			set{subject = value;}
			get { return subject; }
		}
		public string Url
		{
			set{url = value;}
			get { return url; }
		}
		public Content Content
		{
			get
			{
				// The type number is mapped to its code through ContentConfig before fetching; a
				// null result is not cached, so each read repeats the lookup.
				if (data == null)
				{
					data = Accessor.GetContent(ContentConfig.GetCode(contenttype), contentId);
				}
				return data;
			}
		}
	}
}
