/*
 * Holds one approval step: the Role that must approve it, whether the step is completed, and the
 * AppflowData a user recorded for it. The role is fixed when the object is built, while Completed
 * and UserData can be set only from code in the same assembly.
 */
using Meta.Passport;

namespace Meta.Contents
{
    /// <summary>
    /// 审批活动
    /// </summary>
    public class Activity
    {
        Role role;
        bool completed;
        AppflowData userData;

        public Activity(Role ro)
        {
            role = ro;
        }

        /// <summary>
        /// 审批角色
        /// </summary>
        public Role Role
        {
            get { return role; }
        }

        /// <summary>
        /// 是否已完成
        /// </summary>
        public bool Completed
        {
            get { return completed; }
            internal set { completed = value; }
        }

        /// <summary>
        /// 用户审批数据
        /// </summary>
        public AppflowData UserData
        {
            get { return userData; }
            internal set { userData = value; }
        }
    }
}
