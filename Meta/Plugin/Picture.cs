/*
 * Picture content type "pic": its gallery is a comma-separated list of attachment ids in Images,
 * which ImageArray turns into image entries once and caches. The title image is an attachment id
 * kept in titleImage, and TitleImageUrl resolves it to a file URL, falling back to the first
 * gallery image. The paging members cut the gallery by the inherited pageSize and PageIndex and
 * share the Length-based PageCount. During collection, SetOriginalValue turns each img tag in the
 * source HTML into a new attachment and appends its id.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Data;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Contents;
using Content = Meta.Contents.Content;
using Math = System.Math;
using Path = System.IO.Path;

namespace Meta.Plugin
{
    public class Picture : Content, ICollectContent
    {

        string images = "";
        string titleImage;
        Attachment tia;

        /// <summary>
        /// Read through ThumbnailIndexOfImages, which turns a negative value into 0; 1 is the first
        /// image, and 0 makes CreateThumbnail do nothing.
        /// </summary>
        int thumbnailIndexOfImages;

        /// <summary>
        /// 图片标题图
        /// </summary>
        public string TitleImage
        {
            // Reading runs CreateThumbnail first, so the id returned may be the one picked from
            // Images.
            get
            {
                CreateThumbnail();
                return titleImage;
            }
            set
            {

                titleImage = value;

            }
        }
        /// <summary>
        /// 图片集合（多个图片为：，号连接字符串）
        /// </summary>
        public string Images
        {
            get
            {
                return images;
            }
            set
            {

                images = value;
            }
        }

        public string TitleImageUrl
        {
            get
            {
                // Reads the field directly, so CreateThumbnail does not run here. The attachment
                // is cached in tia on the first lookup, so later changes to titleImage do not
                // change the URL for the same instance.
                int id = TypeParse.ToInt(titleImage);

                if (id > 0)
                {
                    if (tia == null)
                    {
                        tia = Attachments.GetAttachment(id);
                    }

                    if (tia != null)
                    {

                        return tia.FullName;
                    }
                }

                if (ImageArray.Length > 0)
                {
                    return ImageArray[0].ImageUrl;
                }
                return "";
            }
        }
        public string ImageUrl
        {
            get
            {
                return TitleImageUrl;
            }
        }

        /// <summary>
        /// Gets 或者设置缩略图在图片集中的索引（如：第一张、最后一张）
        /// </summary>
        public int ThumbnailIndexOfImages
        {
            get
            {
                if (thumbnailIndexOfImages >= 0)
                {
                    return thumbnailIndexOfImages;
                }
                return 0;
            }
            set
            {
                thumbnailIndexOfImages = value;

            }
        }
        /// <summary>
        /// Acts only when ThumbnailIndexOfImages is a 1-based position within Length: for Images
        /// "4,8,15" and index 2 the id taken is "8". When titleImage parses to -1, that id becomes
        /// the title image; otherwise the attachment with that id is loaded and updated with its Id
        /// set to the titleImage number.
        /// </summary>
        protected virtual void CreateThumbnail()
        {
            if (ThumbnailIndexOfImages < 1 || ThumbnailIndexOfImages > Length)
            {
                return;
            }

            string[] array = Images.Split(',');



            string tiid = array[ThumbnailIndexOfImages - 1];

            if (TypeParse.ToInt(titleImage) == -1)
            {
                titleImage = tiid;
                return;
            }

            Attachment tia = Attachments.GetAttachment(TypeParse.ToInt(tiid));

            if (tia != null)
            {
                int ititleimg = TypeParse.ToInt(titleImage);
                tia.Id = ititleimg;
                Attachments.AttAccess(tia, ActionType.Update);
            }

        }

        public override string ContentType
        {
            get { return "pic"; }
        }

        #region WebForm

        public override bool AllowExtend
        {
            get { return true; }
        }

        /// <summary>
        /// Filled once from the images field, so later changes to Images, including those made by
        /// SetOriginalValue, are not seen by this instance.
        /// </summary>
        ImageAtt[] imageArray;
        public ImageAtt[] ImageArray
        {
            get
            {
                if (imageArray == null)
                {
                    imageArray = ImageAtt.GetImageArray(images);
                }
                return imageArray;
            }
        }
        public int Length
        {
            get
            {
                // Counts comma parts, so an empty string gives 1 and "3,,5" gives 3; a null Images
                // throws.
                return Images.Split(',').Length;
            }
        }
        public bool HasImages
        {
            get
            {
                return !string.IsNullOrEmpty(Images);
            }
        }

        public override bool HasMorePages
        {
            get
            {
                return PageIndex < PageCount;
            }
        }

        /// <summary>
        /// Splits the gallery into lists of s images each, using 1 when s is not a number. A list
        /// is closed only when the next image arrives, so 5 images with s "2" give lists of 2, 2
        /// and 1, and an empty gallery gives one empty list.
        /// </summary>
        public ArrayList ArrayGroup(string s)
        {
            int len = TypeParse.ToInt(s, 1);

            ArrayList total = new ArrayList();
            int count = 0;
            int curr = 0;

            List<ImageAtt> temp = new List<ImageAtt>();
            while (curr < ImageArray.Length)
            {
                if (count == len)
                {
                    total.Add(temp);
                    temp = new List<ImageAtt>();
                    count = 0;
                }

                temp.Add(ImageArray[curr]);
                count++;
                curr++;
            }
            total.Add(temp);

            return total;
        }

        public ImageAtt[] ImageGroup(string len)
        {
            List<ImageAtt> out_array = new List<ImageAtt>();
            // Returns at most the first len images, or 10 when len is not a number.
            int ilen = TypeParse.ToInt(len, 10);

            for (int i = 0; i < ilen; i++)
            {
                if (i >= ImageArray.Length)
                {
                    break;
                }
                out_array.Add(ImageArray[i]);
            }

            return out_array.ToArray();
        }

        public ImageAtt[] ImagePage
        {
            get
            {

                // Clamps PageIndex itself, so reading this property can move the content to
                // another page.
                if (PageIndex > PageCount)
                {
                    PageIndex = PageCount;
                }

                List<ImageAtt> out_array = new List<ImageAtt>();
                // Example: PageIndex 2 with pageSize 4 takes images 4 to 7, or fewer on the last
                // page.
                int index = (PageIndex - 1) * pageSize;
                for (int i = index; i < index + pageSize; i++)
                {
                    if (i >= ImageArray.Length)
                    {
                        break;
                    }

                    out_array.Add(ImageArray[i]);
                }

                return out_array.ToArray();
            }
        }

        public ImageAtt[] PreArr
        {
            get
            {
                // Returns the page after the current one and wraps to page 1 after the last page:
                // with 3 pages, PageIndex 3 gives page 1.
                int index = PageIndex + 1;
                if (index > PageCount)
                {
                    index = 1;
                }


                List<ImageAtt> out_array = new List<ImageAtt>();
                int seek = (index - 1) * pageSize;
                for (int i = seek; i < seek + pageSize; i++)
                {
                    if (i >= ImageArray.Length)
                    {
                        break;
                    }

                    out_array.Add(ImageArray[i]);
                }

                return out_array.ToArray();
            }
        }
        public ImageAtt[] NextArr
        {
            get
            {

                // Returns the page before the current one and stays on page 1 instead of wrapping.
                int index = PageIndex - 1;
                if (index < 1)
                {
                    index = 1;
                }

                List<ImageAtt> out_array = new List<ImageAtt>();
                int seek = (index - 1) * pageSize;
                for (int i = seek; i < seek + pageSize; i++)
                {
                    if (i >= ImageArray.Length)
                    {
                        break;
                    }

                    out_array.Add(ImageArray[i]);
                }

                return out_array.ToArray();
            }
        }

        public override int PageCount
        {
            get
            {
                int mod;
                // Rounds up: Length 10 with pageSize 4 gives 2 remainder 2, so 3 pages. It counts
                // comma parts, not ImageArray.Length.
                int result = Math.DivRem(Length, pageSize, out mod);
                if (mod > 0)
                {
                    result++;
                }
                return result;
            }
        }

        #endregion

        #region ICollectContent 成员

        public bool SetOriginalValue(string filed, ref string value)
        {
            // Named groups are numbered in order, so \2 is the hhh group and the closing quote
            // must match the opening one or both must be absent; the picture group holds a src
            // ending in a listed image extension.
            string regexstr2 = "<img(?<Attributes1>[\\s\\S]*?)src=(?<hhh>['\"\"]?)(?<picture>[^\\[^>]*?\\.(?:gif|jpg|jpeg|jpe|png|bmp))\\2(?<Attributes2>[\\s\\S]*?)>";
            if (filed == "images")
            {
                //提取图片字段
                Regex r = new Regex(regexstr2, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                Match m;
                for (m = r.Match(value); m.Success; m = m.NextMatch())
                {

                    Attachment att = new Attachment();
                    att.FilePath = m.Groups["picture"].Value;
                    att.FileName = Path.GetFileName(att.FilePath);
                    // Each match stores a new attachment record for the source path with user id 2
                    // and the current time, and its new id is appended to the images field; when
                    // the list was empty, the first id also becomes the title image.
                    att.UserId = 2;
                    att.CreateDate = DateTime.Now;
                    int attid = Attachments.AttAccess(att, ActionType.Insert);
                    string images = attid.ToString();

                    if (!string.IsNullOrEmpty(this.images))
                    {
                        this.images = this.images + "," + images;
                    }
                    else
                    {
                        titleImage = images;
                        this.images = images;
                    }
                }
                // Returns true for the images field even when no img tag matched; value is left
                // unchanged.
                return true;
            }
            return false;
        }

        public bool Validate()
        {
            return true;
        }
        #endregion
    }

}
