/*
 * Represents a content item whose Images value is a comma-separated list of attachment ids,
 * resolved on demand into parallel arrays of file names and descriptions. Reading ImageArray or
 * CommentArray calls IntiArray when that array's backing field is still null. Both arrays are
 * filled from the same loop, so they stay equal in length and index-aligned. ImageLength counts
 * resolved attachments, while HasImages only checks the raw string.
 */
using System;
using System.Collections.Generic;
using Meta.Contents;
using Meta.Data;
using Meta.Web;
namespace Meta.Plugin
{
    public class Brand : Content
    {
        
        private string homepage;
        private string logofile;
        private string images;
        private string[] imageArray;
        private string[] commentArray;
       
        public string HomePage
        {
            get
            {
                return homepage;
            }
            set
            {
                homepage = value;
            }
        }
        public string Logofile
        {
            get
            {
                return logofile;
            }
            set
            {
                logofile = value;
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
                images = value;
            }
        }
        /// <summary>
        /// Tokens that fail to parse become -1 and are dropped together with zero and negative ids,
        /// so for "3,x,0,7" only ids 3 and 7 are fetched. With a null or empty Images both arrays
        /// end up empty rather than null, so the lazy checks in the getters do not run it again.
        /// </summary>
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

        /// <summary>
        /// True for any non-empty string, even "x", which resolves to no attachments, so it can be
        /// true while ImageLength is 0.
        /// </summary>
        public bool HasImages
        {
            get
            {
                return !string.IsNullOrEmpty(Images);
            }
        }
        
        private void SetImages()
        {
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
                return "brand";
            }
        }
    }
}
