/*
 * Enterprise member entity with the entity code "ep". It holds company contact and profile fields
 * as plain properties. The linked User and the license images are loaded lazily on first access.
 * The search keys "i" and "l" become " in " filters on industry and lnsize.
 */
using Meta.Data;
using System.Data.Common;
using Meta.Passport;
using Meta;
using Meta.Contents;

namespace Meta.Member
{
	/// <summary>
	/// 企业
	/// </summary>
	public class Enterprise : Member
	{
		public static string EntityCode = "ep";
		private string fullname;
		private int lnsize;
		private int industry;
		private string address;
		private string tel;
		private string fax;
		private string website;
		private string linkman;
		private int sex;
		private string Linkmob;
		private string email;
		private string license;
		private User user;
		private ImageAtt[] licenses;
		public string License
		{
			get { return this.license; }
			set { this.license = value; }
		}

		public string FullName
		{
			get
			{
				return this.fullname;
			}
			set
			{
				this.fullname = value;
			}
		}

		public string Website
		{
			get { return this.website; }
			set { this.website = value; }
		}

		public int Lnsize
		{
			get
			{
				return this.lnsize;
			}
			set
			{
				this.lnsize = value;
			}
		}

		public string Address
		{
			get
			{
				return this.address;
			}
			set
			{
				this.address = value;
			}
		}

		public string Tel
		{
			get
			{
				return this.tel;
			}
			set
			{
				this.tel = value;
			}
		}

		public string Fax
		{
			get
			{
				return this.fax;
			}
			set
			{
				this.fax = value;
			}
		}


		public string Linkman
		{
			get
			{
				return this.linkman;
			}
			set
			{
				this.linkman = value;
			}
		}

		public int Sex
		{
			get
			{
				return this.sex;
			}
			set
			{
				this.sex = value;
			}
		}

		public string LinkMob
		{
			get
			{
				return this.Linkmob;
			}
			set
			{
				this.Linkmob = value;
			}
		}

		public string Email
		{
			get
			{
				return this.email;
			}
			set
			{
				this.email = value;
			}
		}

		public int Industry
		{
			get
			{
				return this.industry;
			}
			set
			{
				this.industry = value;
			}
		}

		public User User
		{
			get
			{
				// Loaded by userid, a field inherited from Member, and cached; a null result is
				// fetched again on the next read.
				if (this.user == null) this.user = Users.GetUser(this.userid);
				return this.user;
			}
		}

		public ImageAtt[] Licenses
		{
			get
			{
				// The License text is parsed into an image array once; if License is null,
				// Licenses stays null.
				if (this.licenses == null && this.License != null)
				{
					this.licenses = ImageAtt.GetImageArray(this.license);
				}
				return this.licenses;
			}
		}

		/// <summary>
		/// Maps a search key and its value to a query filter; any key other than "i" or "l" yields
		/// null.
		/// </summary>
		protected override QueryItem CreateQueryItem(string key, string value)
		{
			if (key == "i")
			{
				QueryItem item = new QueryItem();
				item.Compare = " in ";
				item.Field = "industry";
				// The numeric value is expanded by ProfileAccess.GetIDStrForSearch into the list
				// that the " in " comparison matches against.
				item.Value = ProfileAccess.GetIDStrForSearch(TypeParse.ToInt(value));
				return item;
			}
			else if (key == "l")
			{
				// Same as the "i" branch, but the filter is on the lnsize field.
				QueryItem item = new QueryItem();
				item.Compare = " in ";
				item.Field = "lnsize";
				item.Value = ProfileAccess.GetIDStrForSearch(TypeParse.ToInt(value));
				return item;
			}
			return null;
		}
	}
}
