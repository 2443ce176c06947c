/*
 * Represents a priced content item with a code, unit, brand id and expiry date, plus the same
 * comma-separated attachment-id Images list used to build paired image and comment arrays.
 * Assigning Images immediately rebuilds both arrays and copies them into the content's string
 * indexer as numbered image and comment entries. Price and VipPrice clamp negatives to zero and
 * round to two decimals on every read.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using Meta.Contents;
using Meta.Data;
namespace Meta.Plugin
{
    public class Good : Content
    {
        decimal price;
        decimal vipPrice = 0.00m;
        string code;
        string images;
        string unit;
        int brandId; 
        string[] imageArray; 
        string[] commentArray; 

        /// <summary>
        /// Defaults to one year after the object is constructed, using local time from
        /// DateTime.Now.
        /// </summary>
        DateTime expiryDate = DateTime.Now.AddYears(1);
        public decimal Price
        {
            get
            {
                // A negative stored price is reset to zero in the field itself, so the clamp
                // persists beyond this read.
                if (price<0) price=0.00m;
                NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo(); 
                nfi = new System.Globalization.CultureInfo("en-US", false).NumberFormat; 
                
                // Round-trips through the "N" format in a fixed en-US culture, which rounds the
                // value to two decimals whatever the thread culture is: 1234.5678 formats as
                // "1,234.57" and parses back to 1234.57.
                return decimal.Parse(price.ToString("N", nfi), nfi) ;
            }
            set
            {
                price = value;
            }
        }

        public decimal VipPrice
        {
            get
            {
                // Same clamp-and-round as Price, so a stored -5 reads as 0 and 9.999 reads as
                // 10.00.
                if (vipPrice < 0) vipPrice = 0.00m;
                NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
                nfi = new System.Globalization.CultureInfo("en-US", false).NumberFormat;

                return decimal.Parse(vipPrice.ToString("N", nfi), nfi);
            }
            set
            {
                vipPrice =value;
            }
        }
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }
        public string Images
        {
            get
            {
                return images;
            }
            set
            {
                // The field must be assigned first because IntiArray reads it through the Images
                // getter; SetImages then walks the freshly built arrays.
                images = value;
                IntiArray();
                SetImages();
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
        public DateTime ExpiryDate
        {
            get 
            {
                return expiryDate;
            }
            set
            {
                expiryDate = value;
            }
        }
        public int BrandId
        {
            get 
            {
                return brandId;
            }
            set
            {
                brandId = value;
            }
        }
        private void IntiArray()
        {
            List<string> _u = new List<string>();
            List<string> _c = new List<string>();
            if (!string.IsNullOrEmpty(Images))
            {
                string[] _ids = Images.Split(',');
                List<int> _imgs = new List<int>();
                foreach (string s in _ids)
                {
                    // Non-numeric and empty tokens become -1 and, along with zero and negatives,
                    // are skipped, so "4,,9" fetches attachments 4 and 9.
                    int i = TypeParse.ToInt(s, -1);
                    if (i > 0) _imgs.Add(i);
                }
                List<Attachment> attachs = Attachments.GetAttachments(_imgs.ToArray());
                foreach (Attachment item in attachs)
                {
                    _u.Add(item.FullName);
                    _c.Add(item.Description);
               }
            }
            imageArray = _u.ToArray();
            commentArray = _c.ToArray();
        }
        /// <summary>
        /// Built on first read and then kept. Setting Images rebuilds it.
        /// </summary>
        public string[] ImageArray
        {
            get
            {
                if (imageArray == null) IntiArray();
                return imageArray;
            }
        }
        public string[] CommentArray
        {
            get
            {
                if (commentArray == null) IntiArray();
                return commentArray;
            }
        }

        public int ImageLength
        {
            get
            {
                return ImageArray.Length;
            }
        }

        public bool HasImages
        {
            get
            {
                return !string.IsNullOrEmpty(Images);
            }
        }
        
        private void SetImages()
        {
            // Keys are 1-based, giving image1/comment1, image2/comment2 and so on; CommentArray[ig
            // - 1] stays in range because both arrays come from the same loop in IntiArray.
            int ig = 1;
            foreach (string s in ImageArray)
            {
                this["image" + ig.ToString()] = s;
                this["comment" + ig.ToString()] = CommentArray[ig - 1];
                ig ++;
            }
        }
        public override bool AllowExtend
        {
            get
            {
                return false;
            }
        }

        public override string ContentType
        {
            get 
            {
                return "good";
            }
        }
    }
    
}
