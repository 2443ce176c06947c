/*
 * Holds one child content node of a channel: its ids, code, type, template and path, with the
 * channel, parent and first child loaded from Channels on first use and cached in fields.
 * ContentPath either keeps a normalised path that was set, or builds one on first read from the
 * channel path and the Code of each parent. ContentTypeCode turns the numeric ContentType into a
 * plugin code through ContentConfig. GetParentTypeCode takes that code from the parent, or from
 * the channel when there is no parent.
 */
using System;
using Meta.Passport;
using Meta.Data;

namespace Meta.Contents
{
    /// <summary>
    /// 子内容
    /// </summary>
    public class ChildContent : BaseObject
    {
        /// <summary>
        /// -1 marks "no parent": GetParent looks up a parent only when parentId is greater than -1,
        /// so 0 is a real parent id.
        /// </summary>
        private int parentId = -1;
        private int id;
        [Property(true,true,"")]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        private int channelId;

        public int ChannelId
        {
            get { return channelId; }
            set { channelId = value; }
        }

        public int ParentId
        {
            get { return parentId; }
            set { parentId = value; }
        }

        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string code;

        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        private int contentType;

        public int ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }
        private string template;
        public string Template
        {
            get { return template; }
            set { template = value; }
        }

        private string contentPath;
        /// <summary>
        /// When unset, the path is built as the channel path, then the codes of the parents walking
        /// upward, then this Code. The parent codes are placed outermost first, ending with the
        /// nearest parent.
        /// </summary>
        public string ContentPath
        {
            get {
                // The built path is stored in contentPath and returned from then on, so later
                // changes to Code or ParentId do not rebuild it.
                if (string.IsNullOrEmpty(contentPath) && !string.IsNullOrEmpty(Code))
                {
                    contentPath = Channels.ChannelPath(Channel);

                    ChildContent parent = GetParent;
                    string parentPath = "";
                    while (parent != null)
                    {
                        // Each step puts the parent's code in front of the path so far. With a
                        // nearest parent "b" whose parent is "a", parentPath goes "/b" and then
                        // "/a/b", and Code "c" gives the channel path followed by "/a/b/c".
                        parentPath = "/" + parent.Code + parentPath;
                        parent = parent.GetParent;
                    }
                    contentPath += parentPath + "/" + Code;
                }
                return contentPath;
            }
            set {
                // A null or empty value is ignored and keeps the current path. That also makes the
                // index 0 read below always in range.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                // Turns backslashes into slashes, collapses runs of slashes and forces a leading
                // and trailing slash: "a\\\\b" gives "/a/b/". A built path gets no trailing slash;
                // only a set one does.
                string virtualPath = value.Replace("\\", "/");
                while (virtualPath.IndexOf("//") > -1)
                {
                    virtualPath = virtualPath.Replace("//", "/");
                }
                if (virtualPath[0] != '/')
                {
                    virtualPath = "/" + virtualPath;
                }
                if (!virtualPath.EndsWith("/"))
                {
                    virtualPath = virtualPath + "/";
                }
                contentPath = virtualPath;
            }
        }

         private string description;

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string GetParentTypeCode()
        {
            // Reading GetParent fills the parent field, so the next line can use the field
            // directly.
            if (GetParent != null)
            {
                return parent.ContentTypeCode;
            }
            else
                return Channel.ContentTypeCode;
        }

        /// <summary>
        /// 内容模块CODE
        /// </summary>
        public string ContentTypeCode
        {
            get
            {
                // Returns "" when ContentConfig has no plugin item for this ContentType.
                PluginItem item = ContentConfig.GetConfig().Get(ContentType);
                if (item != null)
                {
                    return item.Code;
                }
                return "";
            }
        }

        public bool HasChild {
            // GetChild looks up by this node's id. A null result is not cached, so each call to
            // HasChild queries again while there is no child.
            get { return GetChild != null; } 
        }

        Channel cn = null;

        public Channel Channel
        {
            get
            {
                // The channel is loaded once. Changing ChannelId afterwards does not replace a
                // channel that is already cached.
                if (cn == null)
                {
                    cn = Channels.GetChannel(channelId);
                }
                return cn;
            }
        }

        ChildContent parent;

        public ChildContent GetParent
        {
            get
            {
                if (parent == null && parentId > -1)
                {
                    parent = Channels.GetChildContent(parentId, false);
                }
                return parent;
            }

        }

        ChildContent child;

        public ChildContent GetChild
        {
            get {
                if (child == null)
                {
                    // Passing true asks Channels for a child of this id, while GetParent passes
                    // false with the parent id; both go through Channels.GetChildContent.
                    child = Channels.GetChildContent(id, true);
                }
                return child; 
            }
        }

    }
}
