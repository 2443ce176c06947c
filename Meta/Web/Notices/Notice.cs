/*
 * Holds one notice as a data object: subject, title color, body, a begin/end window, view count,
 * approval state, author and target user group. NoticeId and Id read and write the same field, so
 * code using either name sees one identity. IsUserNotice decides whether a given user receives the
 * notice, and HtmlTile turns subject and color into encoded HTML. Update stamps a new notice with
 * the current user, clears the notice cache and then hands the save to the base class.
 */
using System;
using System.Web;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.Web.Notices
{
    public class Notice : Meta.Data.BaseObject
    {
        private int noticeid;
        private string subject;
        private string color;
        /// <summary>
        /// A new notice is valid from the moment the object is created until ten years later,
        /// unless other dates are set.
        /// </summary>
        private DateTime begindate = DateTime.Now;
        private DateTime enddate = DateTime.Now.AddYears(10);
        private string body;
        private DateTime createdate;
        private int totalView;
        private ApproveState state;
        private int userid;
        private string username;
        private int groupId;

        /// <summary>
        /// 公告的ID
        /// </summary>
        public int NoticeId
        {
            get { return noticeid; }
            set { noticeid = value; }
        }
        /// <summary>
        /// 公告的ID (新版表 notice 的列 Id)
        /// </summary>
        public int Id
        {
            // Alias of NoticeId over the same field; setting Id to 0 also makes NoticeId 0, which
            // Update treats as an unsaved notice.
            get { return noticeid; }
            set { noticeid = value; }
        }
        /// <summary>
        /// 接收公告的用户组, 0 为所有用户
        /// </summary>
        public int GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }
        /// <summary>
        /// 公告是否发给该用户
        /// </summary>
        public bool IsUserNotice(User user)
        {
            // A GroupId of 0 matches everyone, even a null user; otherwise the user must be
            // present and in that exact group, so GroupId 5 matches a user with GroupId 5 and
            // rejects null.
            return GroupId == 0 || (user != null && user.GroupId == GroupId);
        }
        /// <summary>
        /// 标题
        /// </summary>
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }
        /// <summary>
        /// 标题的颜色
        /// </summary>
        public string Color
        {
            get { return color; }
            set { color = value; }
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime BeginDate
        {
            get { return begindate; }
            set { begindate = value; }
        }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndDate
        {
            get { return enddate; }
            set { enddate = value; }
        }
        /// <summary>
        /// 内容
        /// </summary>
        public string Body
        {
            get { return body; }
            set { body = value; }
        }
        /// <summary>
        /// 状态
        /// </summary>
        public ApproveState State
        {
            get { return state; }
            set { state = value; }
        }
        /// <summary>
        /// 总浏览次数
        /// </summary>
        public int TotalView
        {
            get { return totalView; }
            set { totalView = value; }
        }
        /// <summary>
        /// 用户id
        /// </summary>
        public int UserId
        {
            get { return userid; }
            set { userid = value; }
        }
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            get { return username; }
            set { username = value; }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate
        {
            get { return createdate; }
            set { createdate = value; }
        }

        public string HtmlTile
        {
            get
            {
                // An empty or null color yields only the encoded subject; otherwise both color and
                // subject are HTML-encoded before being wrapped in a font tag.
                if (!string.IsNullOrEmpty(Color))
                {
                    return "<font color='" + HttpUtility.HtmlEncode(Color) + "'>" + HttpUtility.HtmlEncode(Subject) + "</font>";
                }
                return HttpUtility.HtmlEncode(Subject);
            }
        }
        /// <summary>
        /// Saved by the entity editor: a new notice is stamped as NoticeEditor does, and the cached notices are cleared as NoticeAccess.Access does.
        /// </summary>
        public override bool Update()
        {
            // Id 0 marks a notice not yet stored, so only then are creation time and author taken
            // from the current user; stored notices keep their stamp.
            if (Id == 0)
            {
                User user = Users.CurrentUser;
                CreateDate = DateTime.Now;
                UserId = user.UserId;
                UserName = user.UserName;
            }
            // The cache is cleared before the save, so it is cleared even when base.Update returns
            // false.
            MCache.RemoveByPattern("notices.");
            return base.Update();
        }
        /// <summary>
        /// 默认权限
        /// </summary>
        public static int PermissionID = 11003;

    }
}
