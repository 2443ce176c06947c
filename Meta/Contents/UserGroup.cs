/*
 * Holds a user group's id, name, description and type, with a Property attribute on each property,
 * allows validation only for callers who pass the member-admin user check, and clears the cached
 * group list before each save.
 */
using System;
using Meta.Data;
using Meta.Passport;

namespace Meta.Contents
{
    /// <summary>
    /// 用户组
    /// </summary>
    public class UserGroup : BaseObject
    {
        #region 属性
        private int groupid;
        /// <summary>
        /// ID
        /// </summary>
        [Property(true,true,"ID")]
        public int GroupId { get { return groupid; } set { groupid = value; } }

        private string groupname;

        /// <summary>
        /// 名称
        /// </summary>
        [Property("$Name", false, "", 100)]
        public string GroupName { get { return groupname; } set { groupname = value; } }

        private string description;

        /// <summary>
        /// 描述
        /// </summary>
        [Property("$Description", false, "", 0)]
        public string Description { get { return description; } set { description = value; } }

        private UserGroupType type;

        [Property("$Type", false, "", 80)]
        public UserGroupType GroupType
        {
            get { return type; }
            set { type = value; }
        }
        #endregion

        /// <summary>
        /// Editing a group requires operation 1 on permission 9004.
        /// </summary>
        public override bool Valiadate()
        {
            return Permissions.Validate(PermissionDefine.MemberAdmin, MemberPermissionType.UserAdmin);
        }

        public override bool Update()
        {
            // The cached group list is removed before the base save, so the next read rebuilds it
            // from storage. It is removed even when base.Update returns false.
            MCache.Remove("MCACHE_USERGROUPS");
            return base.Update();
        }

    }
}
