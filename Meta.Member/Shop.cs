/*
 * Shop content type "shop", with store details held as string properties and some values derived
 * on read. Logo holds an attachment id that is resolved to a URL. The images text is parsed into
 * an image array once. Mappoint is split into two map coordinates. Total counts contents of
 * another type that are queried by this shop's Id.
 */
using System;
using Meta;
using Meta.Data;
using Meta.Contents;

namespace Meta.Member
{
	/// <summary>
	/// 店铺内容对象
	/// </summary>
	public class Shop : Content
	{
		private string address, tel, website, busline, hours, service, logo, images, mappoint, body, discount;
		private int region;
		private Attachment tia;
		private ImageAtt[] imageArray;

		public string Images
		{
			get { return this.images; }
			set { this.images = value; }
		}
		public string Logo
		{
			get { return this.logo; }
			set { this.logo = value; }
		}

		public string Address
		{
			get { return this.address; }
			set { this.address = value; }
		}

		public int Region
		{
			get { return this.region; }
			set { this.region = value; }
		}

		public string Tel
		{
			get { return this.tel; }
			set { this.tel = value; }
		}
		public string Busline
		{
			get { return this.busline; }
			set { this.busline = value; }
		}

		public string Hours
		{
			get { return this.hours; }
			set { this.hours = value; }
		}

		public string Service
		{
			get { return this.service; }
			set { this.service = value; }
		}

		public string Website
		{
			get
			{
				return this.website;
			}
			set
			{
				this.website = value;
			}
		}

		public string Mappoint
		{
			get { return this.mappoint; }
			set { this.mappoint = value; }
		}

		public string Body
		{
			get { return this.body; }
			set { this.body = value; }
		}

		public string Discount
		{
			get { return this.discount; }
			set { this.discount = value; }
		}

		/// <summary>
		/// 获取地图纵坐标
		/// </summary>
		public string MapX
		{
			get
			{
				// "x,y" gives "x"; an empty or null Mappoint gives "".
				if (!string.IsNullOrEmpty(this.Mappoint)) return this.Mappoint.Split(',')[0];
				return "";
			}
		}

		/// <summary>
		/// 获取地图横坐标
		/// </summary>
		public string MapY
		{
			get
			{
				if (!string.IsNullOrEmpty(this.Mappoint))
				{
					string[] st = this.Mappoint.Split(',');
					// A Mappoint without a second part, e.g. "120.1", gives "".
					if (st.Length > 1)
						return st[1];
				}
				return "";
			}
		}

		public string ImageUrl
		{
			get
			{
				int iid = TypeParse.ToInt(this.logo);
				// Only a parsed id above zero is looked up; otherwise the URL is "".
				if (iid > 0)
				{
					if (this.tia == null)
					{
						// The attachment is cached in tia after the first successful lookup; a
						// failed lookup is retried on each read.
						this.tia = Attachments.GetAttachment(iid);
					}
					if (this.tia != null) return tia.FullName;
				}
				return "";

			}
		}

		public ImageAtt[] ImageArray
		{
			get
			{
				if (this.imageArray == null && this.images != null)
				{
					this.imageArray = ImageAtt.GetImageArray(this.images);
				}
				return this.imageArray;
			}
		}

		public int Total(string type)
		{
			// Queries contents of the given type, passing this shop's Id as a filter argument, and
			// returns only the result's TotalCount.
			var os = Accessor.GetContents(type, -1, this.Id, new int[0], new int[0], -1, DateTime.MinValue, DateTime.MinValue, "", 1, 1, new SortOrder());
			return os.TotalCount;
		}

		public override bool AllowExtend
		{
			get
			{
				return true;
			}
		}

		public override string ContentType
		{
			get
			{
				return "shop";
			}
		}
	}
}
