/*
 * Holds one comment on a content item, which is found by the ContentType string and the ContentId
 * Guid. The parent comment, the referenced comment, the child list, the user and the owning
 * content are each fetched on first access and kept in a private field. Body turns "[em:name]"
 * tags into smiley image tags, and Text turns them into an ellipsis. Pv reads one value from the
 * comma-separated Poll string. IPMask and UserOrIP give a display name that hides the last part of
 * the IP address.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data.Common;
using System.Text.RegularExpressions;
using Meta.Data;
using Meta.Passport;
using Meta.Diagnostics;

namespace Meta.Contents
{
    public class Comment :BaseObject
    {
        #region private
        /// <summary>
        /// 评论编号
        /// </summary>
        private int id;
        /// <summary>
        /// 内容编号
        /// </summary>
        private System.Guid contentId;
        /// <summary>
        /// 所属评论
        /// </summary>
        private int parentid;
        /// <summary>
        /// 用户编号
        /// </summary>
        private int userid;
        /// <summary>
        /// 用户名称
        /// </summary>
        private String username;
        /// <summary>
        /// IP
        /// </summary>
        private string userip;
        /// <summary>
        /// 表情
        /// </summary>
        private int emoticonId;
        /// <summary>
        /// 标题
        /// </summary>
        private string subject;
        /// <summary>
        /// 内容
        /// </summary>
        private string content;
        /// <summary>
        /// 评论应用程序类型
        /// </summary>
        private string type;

        /// <summary>
        /// 评论控制信息
        /// </summary>
        private string poll;

        private int commentType;

        private int state;

        private int groupId;

        /// <summary>
        /// Id of a comment this one refers to. Ref loads it only when the value is above 0.
        /// </summary>
        private int refid;

        #endregion

        #region propertys
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public Guid ContentId
        {
            get { return contentId; }
            set { contentId = value; }
        }

        public int ParentId
        {
            get { return parentid; }
            set { parentid = value; }
        }

        public int UserId
        {
            get { return userid; }
            set { userid = value; }
        }

        public int State
        {
            get { return state; }
            set { state = value; }
        }
        /// <summary>
        /// 用户名称
        /// </summary>
        public String UserName
        {
            get { return username; }
            set { username = value; }
        }

        /// <summary>
        /// IP
        /// </summary>
        public string UserIP
        {
            get { return userip; }
            set { userip = value; }
        }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime Dateline
        {
            get { return dateline; }
            set { dateline = value; }
        }

        /// <summary>
        /// 表情
        /// </summary>
        public int EmoticonId
        {
            get { return emoticonId; }
            set { emoticonId = value; }
        }

        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        public string Content
        {
            get { return content; }
            set { content = value; }
        }
        /// <summary>
        /// 评论应用程序类型
        /// </summary>
        public string ContentType
        {
            get { return type; }
            set { type = value; }
        }


        /// <summary>
        /// 评论控制信息
        /// </summary>
        public string Poll
        {
            get { return poll; }
            set { poll = value; }
        }



        public int CommentType
        {
            get { return commentType; }
            set { commentType = value; }
        }

        public int GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        public int RefId
        {
            get { return refid; }
            set { refid = value; }
        }

        #endregion

        #region

        public string Pv(string idx)
        {
            // idx is 1-based: it is converted to an int and then lowered by one to give an array
            // index.
            int idt = TypeParse.ToInt(idx, 1);
            idt--;

            // Empty entries are dropped before indexing, so positions shift. With poll "3,,5,2"
            // the list is ["3","5","2"], so Pv("2") gives "5" and Pv("4") gives "0".
            string[] pollValues = poll.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (idt >= pollValues.Length)
            {
                return "0";
            }
            return pollValues[idt];
        }

        /// <summary>
        /// A new comment is stamped with the time it was constructed until Dateline is set.
        /// </summary>
        private DateTime dateline = DateTime.Now;

        private List<Comment> childs;

        public List<Comment> Childs
        {
            get
            {
                // Loaded once from Comments.GetChilds with this id and kept for later reads.
                if (childs == null)
                    childs = Comments.GetChilds(id);
                return childs;
            }
        }

        public string Body
        {
            get
            {
                if (!String.IsNullOrEmpty(content))
                {
                    // Matches "[em:" followed by one or more characters up to the first "]". For
                    // example "hi [em:smile]" becomes "hi " followed by an image tag whose source
                    // is the smilies path plus "smile.gif".
                    string compile = "\\[em:(?<em>[^\\]]+?)\\]";
                    return Regex.Replace(content, compile, new MatchEvaluator(EmReplace), RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);
                }
                return "";
            }
        }

        private string EmReplace(Match match)
        {
            string em = match.Groups["em"].Value;
            if (!String.IsNullOrEmpty(em))
            {
                // The resolved smilies folder, the name and ".gif" are joined first and then
                // attribute-encoded as one URL.
                return "<img src=\"" + HttpUtility.HtmlAttributeEncode(Urls.ResolveUrl(SiteConfig.GetSmiliesPath()) + em + ".gif") + "\"/>";
            }
            return "";
        }

        public string Text
        {
            get
            {
                if (!String.IsNullOrEmpty(content))
                {
                    string compile = "\\[em:(?<em>[^\\]]+?)\\]";
                    // Uses the same pattern as Body, but each tag becomes a single ellipsis
                    // character, for plain-text output.
                    return Regex.Replace(content, compile, "…", RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);
                }
                return "";
            }
        }

        public string IPMask
        {
            get
            {
                int h = UserIP.LastIndexOf(".");
                if (h > 0)
                {
                    return UserIP.Substring(0, h);
                }
                return UserIP;
            }
        }

        public string UserOrIP
        {
            get
            {
                // A missing or anonymous user shows the masked IP. A known user shows the stored
                // username field, not a name read from the User object.
                if (User == null || User.IsAnonymousUser)
                {
                    return IPMask;
                }
                else
                    return username;
            }
        }

        private User u;

        public User User
        {
            get
            {
                if (u == null)
                {
                    // A null result from Users.GetUser is not cached, so the lookup repeats on
                    // each access.
                    u = Users.GetUser(userid);

                }
                return u;
            }
        }

        private Comment comment;

        public Comment Parent
        {
            get
            {
                // Parent comment lookup runs only for a parentid above 0. A top-level comment
                // returns null.
                if (comment == null && parentid > 0)
                {
                    comment = Comments.GetComment(parentid);
                }
                return comment;
            }
        }

        private Comment refc;

        public Comment Ref
        {
            get
            {
                if (refc == null && refid > 0)
                {
                    refc = Comments.GetComment(refid);
                }
                return refc;
            }
        }

        public string PageUrl
        {
            get
            {
                if (Owner != null)
                {
                    // Falls back to "" when the owning content cannot be found.
                    return Owner.PageUrlB;
                }
                return "";
            }
        }

        private Content _content;
        public Contents.Content Owner
        {
            get
            {
                if (_content == null)
                {
                    // The owner is found by the content type string together with the Guid,
                    // through Accessor.
                    _content = Accessor.GetContent(ContentType, ContentId);
                }
                return _content;
            }
        }

        #endregion
    }
}
