/*
 * Describes picture content: a comma-separated list of image paths, a thumbnail and thumbnail
 * sizes. Setting Images also copies each path into the content's indexer as "image1", "image2" and
 * so on. The paging members treat each image as one page, so a multi-image picture can be paged by
 * the shared paging logic. CreateThumbnail builds the thumbnail from one chosen image.
 */
using System;
using System.Web;

using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;

namespace FendeVo.Pictures
{
    /// <summary>
    /// Picture 的摘要说明
    /// </summary>
    public class Picture : Content
    {
        /// <summary>
        /// The defaults match the 100 fallback used by the getters below.
        /// </summary>
        private double thumbnailWidth = 100.0;
        private double thumbnailHeight = 100.0;

         #region Property 属性

      private string filename;

       public string FileName
        {
            get { return filename; }
            set 
            {
             filename = value;
            }
        }

        private string thumbnail;
        /// <summary>
        /// 缩略图
        /// </summary>
        public string Thumbnail
        {
            get { return thumbnail; }
            set { thumbnail = value; }
        }

        private string images;
        /// <summary>
        /// 多个图像
        /// </summary>
        public string Images
        {
            get { return images; }
            set
            {
                images = value;
                SetImages();
            }
        }

        private int thumbnailIndexOfImages;

        /// <summary>
        /// 图像中缩略图的位置序号　(大于0)
        /// </summary>
        public int ThumbnailIndexOfImages
        {
            get
            {
                // Zero or negative values read back as 0, which CreateThumbnail treats as "no
                // thumbnail image chosen".
                if (thumbnailIndexOfImages > 0)
                {
                    return thumbnailIndexOfImages;
                }
                return 0;
            }
            set
            { thumbnailIndexOfImages = value; }
        }
        
        /// <summary>
        /// 缩略图宽度
        /// </summary>
        public double ThumbnailWidth
        {
          get
          {
              // Widths below 10 fall back to 100; for example, a stored 5 reads as 100, while 10
              // is kept.
              if (thumbnailWidth < 10)
              {
                  return 100;
              }
              return thumbnailWidth ;
          }
          set
          {
              thumbnailWidth = value;
          }
        }

        /// <summary>
        /// 缩略图高度
        /// </summary>
        public double ThumbnailHeight
        {
            get
            {
                if (thumbnailHeight < 10)
                {
                    return 100;
                }
                return thumbnailHeight;
            }
            set
            {
                thumbnailHeight = value;
            }
        }

        #region 构造
        /// <summary>
        /// 创建缩略图
        /// </summary>
        protected virtual void CreateThumbnail()
        {
            // The index is one-based: with Images "a.jpg,b.jpg,c.jpg" and index 2, ImageArray[1]
            // ("b.jpg") is used, and 4 or 0 skips creation.
            if (ThumbnailIndexOfImages >  0 && 
                ThumbnailIndexOfImages <= ImageArray.Length)
            {
                // The current thumbnail value is passed in and replaced by the returned path, and
                // the image is cropped to the configured size under the site's file URL.
                thumbnail =
                    Meta.Web.Controls.Thumbnail.CreateThumbnail(
                    ImageArray[ThumbnailIndexOfImages-1],
                    ThumbnailWidth, ThumbnailHeight,
                    ThumbnailStyle.Cut,
                    SiteConfig.GetConfig().FileUrl,
                    thumbnail);
            }
        }

        /// <summary>
        /// 抽取图像
        /// </summary>
        private void SetImages()
        {
            if (!string.IsNullOrEmpty(Images))
            {
                // For example, "a.jpg,b.jpg" sets this["image1"] = "a.jpg" and this["image2"] =
                // "b.jpg"; the parts are not trimmed.
                string[] imgs = Images.Split(',');
                int i = 1;

                foreach (string img in imgs)
                {
                    this["image" + i.ToString()] = img;
                    ++i;
                }
            }
        }
        #endregion
        #endregion   
        #region 基类
        /// <summary>
        /// 类型
        /// </summary>
        public override string ContentType
        {
            get
            {
                return "Picture";
            }
        }

        #endregion
        #region 其他
        /// <summary>
        /// 图像数组
        /// </summary>
        public String[] ImageArray
        {
            get
            {
                if (!string.IsNullOrEmpty(Images))
                {
                    // The string is split anew on each read, so every use of ImageLength or
                    // ImageRead re-parses Images.
                    return Images.Split(',');
                }
                return new String[0];
            }
        }

        /// <summary>
        /// 数量
        /// </summary>
        public int ImageLength
        {
            get
            {
                return ImageArray.Length;
            }
        }

        /// <summary>
        /// 是否有图片
        /// </summary>
        public bool HasImages
        {
            get
            {
                return !string.IsNullOrEmpty(Images);
            }
        }

        /// <summary>
        /// 重载
        /// </summary>
        public override bool HasMorePages
        {
            get
            {
                // A single image never reports more pages; with 3 images, pages 1 and 2 do and
                // page 3 does not.
                return ImageLength > 1 && PageIndex < ImageLength;
            }
        }

        public string ImageRead
        {
            get
            {
                // An out-of-range page is clamped to the last image and written back to PageIndex
                // before the one-based lookup.
                if (this.PageIndex > this.ImageLength)
                {
                    this.PageIndex = this.ImageLength;
                }
                return ImageArray[this.PageIndex - 1];
            }
        }

        /// <summary>
        /// 重载
        /// </summary>
        public override int PageCount
        {
            get
            {
                return ImageLength;
            }
        }

        #endregion
    }
}
