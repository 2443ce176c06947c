namespace Meta.Web.Security
{
    /// <summary>
    /// 权限位的取值: 允许, 拒绝, 未设置
    /// </summary>
    public enum AccessControlEntry { NotSet, Allow, Deny }

    /// <summary>
    /// 旧版的权限操作项; 值为 Meta.Passport.Permissions.Validate 的操作项 (同 Meta.Contents.ContentPermissionType)
    /// </summary>
    public enum PermissionAccess
    {
        Read = 1, Modify = 2, Add = 3, Delete = 4, Admin = 6
    }
}
