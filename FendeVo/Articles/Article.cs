using System;
using System.Web;
using System.Xml.Serialization;

using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;

namespace FendeVo.Articles
{
	public class Article : Content
	{
		#region 属性
		/// <summary>
		/// 标识
		/// </summary>
		private int articleid;
		/// <summary>
		/// 标识
		/// </summary>
		public int ArticleId
		{
			get { return articleid; }
			set { articleid = value; }
		}
		private string url;
		public string Url
		{
			get
			{
				return url;
			}
			set
			{
				url = value;
			}
		}
		/// <summary>
		/// 文章内容
		/// 正文
		/// </summary>
		private string body;
		/// <summary>
		/// 文章内容
		/// 正文
		/// </summary>
		public string Body
		{
			get
			{
				// Reading Body with AutoPaging on rewrites the stored body with page separators as
				// a side effect.
				if (this.AutoPaging)
					this.BodyPaging();

				return body;
			}
			set { body = value; }
		}

		/// <summary>
		/// 题图
		/// </summary>
		private string titleImage;
		/// <summary>
		/// 题图
		/// </summary>
		public string TitleImage
		{
			get
			{
				// Every read regenerates the thumbnail, passing the current titleImage in. When
				// the index is out of range, the assigned value is kept.
				CreateThumbnail();
				return titleImage;
			}
			set { titleImage = value; }
		}

		/// <summary>
		/// 排序
		/// </summary>
		private int sortid;
		/// <summary>
		/// 排序
		/// </summary>
		public int SortId
		{
			get { return sortid; }
			set { sortid = value; }
		}

		/// <summary>
		/// 联系人
		/// </summary>
		private string linkman;
		/// <summary>
		/// 联系人
		/// </summary>
		public string Linkman
		{
			get { return linkman; }
			set { linkman = value; }
		}

		/// <summary>
		/// 联系电话
		/// </summary>
		private string linktel;
		/// <summary>
		/// 联系电话
		/// </summary>
		public string Linktel
		{
			get { return linktel; }
			set { linktel = value; }
		}

		/// <summary>
		/// 联系邮箱
		/// </summary>
		private string linkemail;
		/// <summary>
		/// 联系邮箱
		/// </summary>
		public string Linkemail
		{
			get { return linkemail; }
			set { linkemail = value; }
		}

		/// <summary>
		/// 联系地址
		/// </summary>
		private string linkaddress;
		/// <summary>
		/// 联系地址
		/// </summary>
		public string Linkaddress
		{
			get { return linkaddress; }
			set { linkaddress = value; }
		}

		/// <summary>
		/// 备注
		/// </summary>
		private string comments;
		/// <summary>
		/// 备注
		/// </summary>
		public string Comments
		{
			get { return comments; }
			set { comments = value; }
		}

		/// <summary>
		/// 正文中是否含有图片
		/// </summary>
		public bool HasImage
		{
			get { return !string.IsNullOrEmpty(ImageUrl); }
		}

		/// <summary>
		/// 摘要图取自正文中的第几张图片，小于 1 为不生成摘要图
		/// </summary>
		private int thumbnailIndexOfImages;
		/// <summary>
		/// 摘要图取自正文中的第几张图片，小于 1 为不生成摘要图
		/// </summary>
		public int ThumbnailIndexOfImages
		{
			get
			{
				// Negative values read as 0, which turns thumbnail creation off.
				if (thumbnailIndexOfImages >= 0) return thumbnailIndexOfImages;
				return 0;
			}
			set { thumbnailIndexOfImages = value; }
		}

		/// <summary>
		/// 摘要图宽度，默认 100，小于 10 时取 100
		/// </summary>
		private double thumbnailWidth = 100;
		/// <summary>
		/// 摘要图宽度，默认 100，小于 10 时取 100
		/// </summary>
		public double ThumbnailWidth
		{
			get
			{
				if (thumbnailWidth < 10) return 100;
				return thumbnailWidth;
			}
			set { thumbnailWidth = value; }
		}
		/// <summary>
		/// 摘要图高度，默认 100，小于 10 时取 100
		/// </summary>
		private double thumbnailHeight = 100;
		/// <summary>
		/// 摘要图高度，默认 100，小于 10 时取 100
		/// </summary>
		public double ThumbnailHeight
		{
			get
			{
				if (thumbnailHeight < 10) return 100;
				return thumbnailHeight;
			}
			set { thumbnailHeight = value; }
		}

		/// <summary>
		/// 生成摘要图
		/// </summary>
		protected virtual void CreateThumbnail()
		{
			// The index is 1-based, so 1 takes ImageArray[0]. Only values from 1 up to the image
			// count produce a thumbnail.
			if (this.ThumbnailIndexOfImages < 1 || this.ThumbnailIndexOfImages > ImageArray.Length)
				return;
			this.titleImage = Thumbnail.CreateThumbnail(ImageArray[this.ThumbnailIndexOfImages - 1], this.ThumbnailWidth, this.ThumbnailHeight, ThumbnailStyle.Proportion, SiteConfig.GetConfig().FileUrl, this.titleImage);
		}

		/// <summary>
		/// 文章内容图片地址，如果有多个，取第一个。如果没有则为空
		/// </summary>
		private string imageUrl;
		/// <summary>
		/// 文章内容图片地址，如果有多个，取第一个。如果没有则为空
		/// </summary>
		public string ImageUrl
		{
			get
			{
				// Parsed from Body once and cached together with imageUrls. Later body changes are
				// not reflected.
				if (imageUrl == null)
				{
					imageUrls = StringHelper.MatchImg(this.Body);
					imageUrl = imageUrls.Length > 0 ? imageUrls[0] : "";
				}
				return imageUrl;
			}
		}
		/// <summary>
		/// 文章内容的图片数组
		/// </summary>
		private string[] imageUrls;
		/// <summary>
		/// 文章内容的图片数组
		/// </summary>
		public string[] ImageArray
		{
			get
			{
				if (imageUrls == null)
					imageUrls = StringHelper.MatchImg(this.Body);
				return imageUrls;
			}
		}

		/// <summary>
		/// 内容种类
		/// </summary>
		public override string ContentType
		{
			get { return "Article"; }
		}
		#endregion

		/// <summary>
		/// Plain text is capped at 200 characters, then cut at the last "。", ".", "，" or ",", but
		/// only at index 80 or beyond. Example: if the last "。" is at 120, the first 120 characters
		/// plus "。" are returned. Otherwise, text over 160 characters is cut at 160. Shorter text
		/// is returned unchanged.
		/// </summary>
		protected override string GetDescription()
		{
			string des = StringHelper.ClearHtml(body);
			if (des.Length > 200) des = des.Substring(0, 200);
			int i = des.LastIndexOf("。");
			if (i < 80)
				i = des.LastIndexOf(".");
			if (i < 80)
				i = des.LastIndexOf("，");
			if (i < 80)
				i = des.LastIndexOf(",");
			if (i < 80)
				if (des.Length > 160)
					i = 160;
				else
					return des;
			return des.Substring(0, i) + "。";
		}

		#region 文章内容分页
		/// <summary>
		/// 自动将 Body 分页
		/// 以 &lt;/p&gt; 作为分页符标准
		/// </summary>
		private bool autopaging = false;
		/// <summary>
		/// 自动将 Body 分页
		/// 以 &lt;/p&gt; 作为分页符标准
		/// </summary>
		public bool AutoPaging
		{
			get { return autopaging; }
			set { autopaging = value; }
		}

		/// <summary>
		/// 每页长度，默认 3000 字符
		/// </summary>
		private int pageLength = 3000;
		/// <summary>
		/// 每页长度，默认 3000 字符
		/// </summary>
		public int PageLength
		{
			get
			{
				// Values below 10 fall back to 3000.
				if (pageLength >= 10)
					return pageLength;
				return 3000;
			}
			set { pageLength = value; }
		}
		protected virtual void BodyPaging()
		{
			int pageLength = this.PageLength;
			// Whether to page is decided on the text length without HTML, but break positions are
			// measured on the raw HTML.
			string tempbody = StringHelper.ClearHtml(body);
			if (tempbody.Length < pageLength)
				return;
			// Existing automatic and manual markers are removed first. Body calls this on every
			// read, so markers would otherwise pile up.
			body = body.Replace(pagesep, "");
			body = body.Replace("[##page##]", "");
			// Example: PageLength 3000 and a raw length of 10000 give 3 breaks, each after the
			// first "</p>" at or beyond 3000, 6000 and 9000.
			int breakCount = body.Length / pageLength;
			for (int i = 0; i < breakCount; i++)
			{
				int x = body.IndexOf("</p>", pageLength * (i + 1), StringComparison.OrdinalIgnoreCase);
				// A break within the last 100 characters would leave a near-empty page, so paging
				// stops there.
				if (x > body.Length - 100)
					return;
				if (x > 0)
				{
					body = body.Insert(x + 4, pagesep);
				}
				// If the "</p>" lies past the next boundary, that boundary is skipped so two
				// breaks are not placed close together.
				if (x > pageLength * (i + 2)) i++;
			}
		}
		private readonly string pagesep = "<!--##page##-->";
		private string[] bodys;
		private string[] Bodys
		{
			get
			{
				// Split once and cached on both marker forms. Empty pieces are dropped, so
				// adjacent markers don't create blank pages.
				if (bodys == null)
					bodys = this.Body.Split(new string[] { pagesep, "[##page##]" }, StringSplitOptions.RemoveEmptyEntries);
				return bodys;
			}
		}

		/// <summary>
		/// 是否拥有多个页面
		/// </summary>
		public override bool HasMorePages
		{
			get
			{
				return Bodys.Length > 1 && this.PageIndex < PageCount;
			}
		}

		/// <summary>
		/// 内容总页数
		/// </summary>
		public override int PageCount
		{
			get
			{
				return Bodys.Length;
			}
		}

		/// <summary>
		/// 当前页的实际内容
		/// </summary>
		public string BodyRead
		{
			get
			{
				if (PageCount > 1)
				{
					// PageIndex is treated as 1-based and clamped to the last page.
					if (this.PageIndex > PageCount)
						this.PageIndex = PageCount;
					return Bodys[this.PageIndex - 1];
				}
				return Body;
			}
		}
		#endregion
	}
}
