/*
 * Supplies the rows of a cascading content selector: GetList returns the list that contains a
 * selected content, and GetChildList returns the contents under it. Values come in as guid
 * strings; Convert turns bad input into Guid.Empty, which both methods treat as "no selection".
 * Every non-empty list gets a leading placeholder entry with Id -1 whose subject is NoneText. The
 * channel given by ChannelId is looked up once and cached.
 */
using System;
using System.Collections.Generic;
using Meta.Contents;
using Meta.Data;
using Meta.Controls;

namespace Meta.Web.UI
{
    public class ContentDataSource : ILinkageDataSource
    {
        /// <summary>
        /// Child content id at which the cascade stops; GetChildList returns an empty list for a
        /// content with this ChildId.
        /// </summary>
        int childid;

        string none = "请选择";

        public string NoneText
        {
            get
            {
                return none;
            }
            set
            {
                none = value;
            }
        }

        int cid = -1;

        public int ChannelId
        {
            get
            {
                return cid;
            }
            set
            {
                cid = value;
            }
        }

        public int EndChildId
        {
            get
            {
                return childid;
            }
            set
            {
                childid = value;
            }
        }

        internal string ControlID;

        Channel cn;
        /// <summary>
        /// Loads the channel on the first call and caches it; setting ChannelId afterwards does not
        /// refresh the cached channel.
        /// </summary>
        public Channel GetChannel()
        {
            if( cn == null )
            {
                cn = Channels.GetChannel( cid );
            }
            return cn;
        }
       
        /// <summary>
        /// Copies into a new typed list, so inserting the placeholder never changes the list the
        /// accessor returned; any item that is not a Content throws InvalidCastException.
        /// </summary>
        List<Content> Copy(List<object> list)
        {
            List<Content> newlist= new List<Content>();
            foreach (Content c in list)
            {
             newlist.Add(c);
        }
            return newlist;
        }


        /// <summary>
        /// Any string that is not a guid, null included, gives Guid.Empty instead of an exception.
        /// </summary>
        public static Guid Convert(string str)
        {
            try
            {
                return new Guid(str);
            }
            catch
            {
                return Guid.Empty;
            }
        }

        public object GetChildList(string val)
        {
            Guid g = Convert(val);
            if (g == Guid.Empty)
            {
                return new List<object>();
            }
            Content content = Accessor.GetContent(g);
           
            if (content != null)
            {
                // Reaching the configured end child means there is no further level, so an empty
                // list is returned.
                if (content.ChildId == childid)
                {
                    return new List<object>();
                }

                ChildContent child = null;
                // A ChildId above -1 names the child content directly; otherwise the channel's own
                // child content is used.
                if (content.ChildId > -1)
                {
                    child = Channels.GetChildContent(content.ChildId, true);
                }
                else
                {
                    child = content.Channel.GetChildContent();
                }
                
                if (child != null)
                {
                    // Lists up to 1000 approved contents whose parent is the selected content.
                    List<Content> list = Copy(Accessor.GetContents(child.ContentTypeCode, content.ContentId, ApproveState.Approved, 1, 1000).List);
                    // The placeholder is added only when there are real rows, so an empty level
                    // stays empty.
                    if (list.Count > 0)
                    {
                        Prototype p = new Prototype();
                        p.Id = -1;
                        p.Subject = NoneText;
                        list.Insert(0, p);
                    }
                    return list;
                }
                return new List<object>();
            }
            return new List<object>();
        }

        /// <summary>
        /// Returns the list the selected content belongs to, so a selector can be redrawn with the
        /// current value in it.
        /// </summary>
        public object GetList(string val)
        {
            Guid g = Convert(val);

            List<Content> list = null;
            Channel cn = GetChannel();
            // Without a valid selection the channel's top-level contents are returned; at this
            // point GetChannel must find a channel.
            if (g == Guid.Empty)
            {               
                list = Copy(Accessor.GetContents(cn.ContentTypeCode, ChannelId, ApproveState.Approved, 1, 1000).List);
            }
            else
            {
                Content content = Accessor.GetContent(g);
                if (content == null)
                {
                    return new List<object>();
                }
                if (content.ChannelId == ChannelId)
                {
                    list = Copy(Accessor.GetContents(cn.ContentTypeCode, ChannelId, ApproveState.Approved, 1, 1000).List);
                }
                else
                {
                    // A content from a deeper level is listed with its siblings, that is, the
                    // contents sharing its ParentId and type.
                    list = Copy(Accessor.GetContents(content.ContentType, content.ParentId, ApproveState.Approved, 1, 1000).List);
                }
            }

            if (list.Count > 0)
            {
                Prototype p = new Prototype();
                p.Id = -1;
                p.Subject = NoneText;
                list.Insert(0, p);
            }

            return list;
        }
    }
}
