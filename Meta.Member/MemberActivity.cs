/*
 * Defines the lifecycle states of a member activity and the activity content type. Status derives
 * the state from stored dates and the ActState flag, and Group shows the linked group's name
 * unless it is a system group. The activity also owns serial/password vouchers: CreateVouch stores
 * a new pair that expires when the activity ends. SendEmsg queues a pair for email delivery and
 * marks it as sent.
 */
using System;
using System.Data.Common;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Web;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

using Meta;
using Meta.Data;
using Meta.Passport;
using Meta.Contents;
using Meta.Controls;
using Meta.Diagnostics;

namespace Meta.Member {
    public enum ActivityStatus
    {
        /// <summary>
        /// 等待中,未报名
        /// </summary>
        Waiting=0,
        /// <summary>
        /// 可报名
        /// </summary>
        Join=1,
        /// <summary>
        /// 开始
        /// </summary>
        Begin=2,
        /// <summary>
        /// 过期
        /// </summary>
        End=3,
        /// <summary>
        /// 作废
        /// </summary>
        Abrogated=4
    }

    public class Activity : Content, IVouch {
        private string titleimage;
        private string body;
        private DateTime actdate;
        private DateTime actedate;
        private DateTime regedate;
        private string address;
        private int sortid;
        private int actstate;
        private bool approve;
        private int number;
        private int groupid;
        public string TitleImage { get { return this.titleimage; } set { this.titleimage = value; } }
        public string Body { get { return this.body; } set { this.body = value; } }
        public string Address { get { return this.address; } set { this.address = value; } }
        public DateTime Actdate { get { return this.actdate; } set { this.actdate = value; } }
        public DateTime Actedate { get { return this.actedate; } set { this.actedate = value; } }
        public DateTime Regsdate { get { return this.regedate; } set { this.regedate = value; } }
        public int SortId { get { return this.sortid; } set { this.sortid = value; } }
        public int ActState { get { return this.actstate; } set { this.actstate = value; } }
        public bool Approve { get { return this.approve; } set { this.approve = value; } }
        public int Number { get { return this.number; } set { this.number = value; } }
        public int Groupid { get { return this.groupid; } set { this.groupid = value; } }

        /// <summary>
        /// Defaults: registration deadline and start are two days out, and the end is three days
        /// out.
        /// </summary>
        public Activity() {
            this.actdate = DateTime.Now.AddDays(2.0);
            this.actedate = DateTime.Now.AddDays(3.0);
            this.regedate = DateTime.Now.AddDays(2.0);
        }

        public string Group
        {
            get
            {
                // Returns an empty string when there is no group id, when the group is not found,
                // or when it is a System group.
                if (this.groupid < 1) return "";
                UserGroup group = UserGroups.GetGroup(this.groupid);
                if (group != null) {
                    UserGroupType groupType = group.GroupType;
                    if (groupType != UserGroupType.System) return group.GroupName;
                    return "";
                }
                return "";
            }
        }
        /// <summary>
        /// 活动状态
        /// 过期、作废、
        /// </summary>
        public ActivityStatus Status
        {
            get
            {
                // Checks run in a fixed order. ActState 1 or a passed end time gives End, ActState
                // 2 gives Abrogated, and before the registration deadline gives Join. Past the
                // start time gives Begin, and otherwise Waiting. With the constructor defaults, a
                // new activity reports Join.
                DateTime nowtime = DateTime.Now;
                if (ActState == 1 || nowtime > actedate)
                    return ActivityStatus.End;
                if (actstate == 2)
                    return ActivityStatus.Abrogated;
                if (nowtime < regedate)
                    return ActivityStatus.Join;
                if (nowtime > actdate)
                    return ActivityStatus.Begin;
                return ActivityStatus.Waiting;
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
                return "act";
            }
        }

        /// <summary>
        /// 活动的序列号以活动的 ContentId 为所有者
        /// </summary>
        public Guid VouchId
        {
            get { return ContentId; }
        }

        /// <summary>
        /// 生成一个序列号和密码, 有效至活动结束
        /// </summary>
        public string CreateVouch()
        {
            // The returned serial is the first 12 hex chars of a new GUID. The password, taken
            // from 8 chars of a second GUID, is only stored with the voucher and not returned.
            string key = Guid.NewGuid().ToString("N").Substring(0, 12);
            VouchCode.Create(ContentId, Subject, key, Guid.NewGuid().ToString("N").Substring(0, 8), 0, 0, Actedate);
            return key;
        }

        public void AccessCheck()
        {
            // Delegates entirely to the administrator check in the web validator.
            Meta.Web.UI.Validator.AdminCheck();
        }

        /// <summary>
        /// 序列号和密码放入消息队列, 发给序列号的会员 (没有时发给活动的发布者)
        /// </summary>
        public void SendEmsg(VouchCode vc)
        {
            // Sends to the voucher's member when one is set, otherwise to the activity's
            // publisher. If no user is found, a null address is passed to the queue.
            User user = Users.GetUser(vc.UserId > 0 ? vc.UserId : UserId);
            Emsg.Enqq(Subject, "序列号:" + vc.Skey + " 密码:" + vc.Password + " 有效期至:" + vc.Exptime, user == null ? null : user.Email, null, 5);
            // The sent flag is persisted through VouchCode.Set only after the message is queued.
            vc.Sended = true;
            VouchCode.Set(vc);
        }
    }
}
