/*
 * Represents an attachment as content that points at an owning content item by type ID and owner
 * Guid, and loads that owner lazily on first read and keeps it.
 */
using System;

namespace Meta.Contents
{
    /// <summary>
    /// Attache content
    /// </summary>
    public class Attach : Content
    { 
        private int typeId;
        /// <summary>
        /// 得到类型ID
        /// </summary>
        public int TypeId
        {
            get { return typeId; }
            set { typeId = value; }
        }

        Guid ownerId;

        public Guid OwnerId
        {
            get { return ownerId; }
            set { ownerId = value; }
        }

        Content content;
        /// <summary>
        /// 得到内容
        /// </summary>
        public  Content Owner
        {
            get
            {
                // The owner is loaded once and kept, so later changes to TypeId or OwnerId do not
                // reload it.
                if (content == null)
                {
                    string code = ContentConfig.GetCode(typeId);
                    // GetCode returns an empty string for an unknown type ID, so such attachments
                    // fall back to the lookup by Guid alone.
                    if (!string.IsNullOrEmpty(code))
                    {
                        content = Accessor.GetContent(code, OwnerId);
                    }
                    else
                    {
                        content = Accessor.GetContent(OwnerId);
                    }
                }
                return content;
            }

        }

        object member;

        public object Member
        {
            get { return member; }
        }

        /// <summary>
        /// Member has no setter, so this method is the only way to attach the extra object.
        /// </summary>
        public void SetMember(object mb)
        {
            member = mb;
        }

        public override bool AllowExtend
        {
            get { return true; }
        }



        public override string ContentType
        {
            get { return "att"; }
        }
    }
}
