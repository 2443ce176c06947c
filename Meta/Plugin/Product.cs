/*
 * Product content, type "prd", holding price, weight, unit, a body, a thumbnail attachment id and
 * a comma-separated list of image attachment ids. The image and thumbnail attachments are loaded
 * when first read and kept for that instance. For unsaved products, Body uploads the images found
 * in its HTML the first time it is read.
 */
using System;
using System.Collections.Generic;
using Meta.Contents;
using Meta.Data;
using Meta.Generating;
using System.Globalization;

namespace Meta.Plugin
{
    public class Product : Content
    {
        private decimal price = 0;
        private decimal weight = 0;
        private string unit;
        private string images;
        private int thumbnail;
        private string body;
        private bool uploadImageInHtml = true;
        private bool uploaded = false;
        private string srcPrefix = "";
		private Attachment tia;
        private ImageAtt[] imageArray;

        public decimal NfPrice
        {
            get
            {
                // A negative stored price is set to 0 in the field itself, not only in the
                // returned value.
                if (price < 0)
                    price = 0.00M;
                NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
                numberFormatInfo = new CultureInfo("en-US", false).NumberFormat;
                // The price is formatted with "N" in en-US and parsed back, which rounds it to two
                // decimals. For example, 1.006 becomes "1.01", giving 1.01, and 1234.5 becomes
                // "1,234.50", giving 1234.50.
                return Decimal.Parse(price.ToString("N", numberFormatInfo), numberFormatInfo);
            }
        }

        public decimal Price
        {
            get
            {
                return price;
            }
            set
            {
                price = value;
            }
        }

        public string Images
        {
            get {
                return images;
            }
            set {
                images= value;
            }
        }

        public decimal Weight
        {
            get
            {
                return weight;
            }
            set
            {
                weight = value;
            }
        }

        public int Thumbnail
        {
            get { return thumbnail; }
            set
            {
                thumbnail = value;
            }
        }

        public string Unit
        {
            get
            {
                return unit;
            }
            set
            {
                unit = value;
            }
        }

        public string Body
        {
            get {
                // The upload runs only for content with a negative Id, only once per instance, and
                // only while UploadImageInHtml is true. It rewrites body through ref, using
                // SrcPrefix.
                if (Id < 0 && !uploaded && UploadImageInHtml)
                {
                    HtmlAttachments.UploadImageInHtml(ref body, SrcPrefix);
                    uploaded = true;
                }
                return body;
            }
            set {
                body = value;
            }
        }

        public bool UploadImageInHtml
        {
            get { return uploadImageInHtml; }
            set { uploadImageInHtml = value; }
        }


        public string SrcPrefix
        {
            get { return srcPrefix; }
            set { srcPrefix = value; }
        }

        public string ThumbnailUrl
        {
            get 
            {
                // The thumbnail attachment is fetched once and kept in tia. A lookup that finds
                // nothing leaves tia null, so it is tried again on the next read.
                if (Thumbnail > 0)
                {
                    if (tia == null)
                        tia = Attachments.GetAttachment(Thumbnail);
                    if (tia != null)
                        return tia.FullName;
                }
                // Without a thumbnail, the first image's URL is used; it is an empty string when
                // there are no images.
                return ImageUrl;
            }
        }

        public string ImageUrl
        {
            get{
                if (!HasImages)
                    return "";
                return ImageArray[0].ImageUrl;
            }
        }


        public ImageAtt[] ImageArray
        {
            get
            {
                // The list is built once per instance. Ids that are not numbers, or are 0 or less,
                // are dropped; for example, "5,x,0,8" queries attachments 5 and 8.
                if (imageArray == null)
                {
                    string[] arr = Images.Split(',');
                    List<int> ids = new List<int>();
                    foreach (string s in arr)
                    {
                        int id = TypeParse.ToInt(s, -1);
                        if (id > 0)
                            ids.Add(id);
                    }
                    List<ImageAtt> lst = new List<ImageAtt>();
                    if (ids.Count > 0)
                    {
                        List<Attachment> atts = Attachments.GetAttachments(ids.ToArray());
                        foreach (Attachment p in atts)
                        {
                            lst.Add(new ImageAtt(p.Description, p.FullName));
                        }
                    }
                    imageArray = lst.ToArray();
                }
                return imageArray;
            }
        }

        public int ImageLength
        {
            get
            {
                // This counts the raw comma parts, invalid ones included, so it can differ from
                // ImageArray.Length; for example, "5,x" gives 2.
                return Images.Split(',').Length;
            }
        }

        public bool HasImages
        {
            // Images is checked for null or empty first, so ImageArray is not built from it in
            // that case.
            get { return !string.IsNullOrEmpty(Images) && ImageArray.Length > 0; }
        }

        public override bool AllowExtend
        {
            get { return true; }
        }

        public override string ContentType
        {
            get
            {
                return "prd";
            }
        }
    }
}
