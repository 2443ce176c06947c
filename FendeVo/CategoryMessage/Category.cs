/*
 * Holds one category entry as a Content subtype, with plain fields for sort, body, location and
 * contact details and two values computed on first use. Custom attributes are fetched by ContentId
 * on the first read of Attributes or HasAttributes and copied into the object's indexer. ImageUrl
 * is taken from the first image found in Body on its first read.
 */
using System;
using System.Collections.Generic;
namespace FendeVo.CategoryMessage
{
    public class Category : Content
    {
        private int sortid;
        private string body;
        private int location;
        private string contact;
        private string email;
        private string address;
        /// <summary>
        /// Set once LoadAtts has run, even when ContentId is empty or no attributes are found, so
        /// the lookup happens at most once per instance.
        /// </summary>
        private bool loadAtts;

        public int SortId
        {
            get { return sortid; }
            set { sortid = value; }
        }
        public string Body
        {
            get { return body; }
            set { body = value; }
        }
        /// <summary>
        /// True only when ImageUrl resolves to a non-empty string, which triggers the Body scan if
        /// it has not run yet.
        /// </summary>
        public bool HasImage
        {
            get { return !string.IsNullOrEmpty(ImageUrl); }
        }
        

        public int Location
        {
            get { return location; }
            set { location = value; }
        }
        public string Email
        {
            get { return email; }
            set { email = value; }
        }
        public string Contact
        {
            get { return contact; }
            set { contact = value; }
        }
        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        /// <summary>
        /// A new category starts with its approval state NotSet.
        /// </summary>
        public Category()
        {
            State = Meta.Web.Common.ApproveState.NotSet;
        }

        private void LoadAtts()
        {
            if (ContentId != Guid.Empty)
            {
                Attributes atts = CustomAttributes.GetAttributes(ContentId);
                if (atts != null)
                {
                    hasAttributes = true;
                    attItems = atts.Fields;
                    // Each value is read by its AttributeField and stored under its AttributeName
                    // through the base indexer, so the two names may differ.
                    foreach (AttributeItem item in atts.Fields)                    
                        this[item.AttributeName] = atts[item.AttributeField].ToString();                    
                }
            }
            loadAtts = true;
        }
        private List<AttributeItem> attItems;
        public List<AttributeItem> Attributes
        {
            get
            {
                if (!loadAtts)
                    LoadAtts();
                return attItems;
            }
        }

        private bool hasAttributes = false;
        public bool HasAttributes
        {
            get
            {
                if (!loadAtts)
                    LoadAtts();
                return hasAttributes;
            }
        }
        /// <summary>
        /// Null means not yet computed, and an empty string means Body had no image. The result is
        /// cached, so later changes to Body do not alter it.
        /// </summary>
        private string imageUrl=null;
        public string ImageUrl
        {
            get {
                if (imageUrl == null)
                {
                    string[] imgs = Meta.StringHelper.MatchImg(Body);
                    imageUrl = imgs.Length > 0 ? imgs[0] : "";
                }
                return imageUrl;
            }
        }

        public override string ContentType
        {
            get { return "Category"; }
        }
    }
}
