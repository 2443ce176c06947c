namespace Meta.Passport
{
    /// <summary>
    /// 权限项目ID (Permissions.AccessCheck/Validate 的 permId): 9001 频道, 9002 系统, 9005 模板
    /// </summary>
    public static class PermissionKey
    {
        public const int manager_approvalflow = 9001;
        public const int setting = 9002;
        public const int resource_task = 9002;
        public const int design = 9005;
        public const int resource_templet = 9005;
    }

    /// <summary>
    /// 系统(9002)与模板(9005)权限的操作项: 两者的第一项(站点配置, 模板管理)
    /// </summary>
    public static class PermissionOption
    {
        public const int Access = 1;
        public const int Update = 1;
    }

    /// <summary>
    /// 系统权限(9002)的操作项
    /// </summary>
    public static class Action
    {
        public const int View = 1;
    }

    /// <summary>
    /// 频道内容权限的操作项 (同 Meta.Contents.ContentPermissionType)
    /// </summary>
    public static class AccessPermissions
    {
        public const int Browse = 1;
    }

    /// <summary>
    /// 频道内容权限的操作项 (同 Meta.Contents.ContentPermissionType)
    /// </summary>
    public static class PermissionType
    {
        public const int Visit = 1;
        public const int Reply = 5;
    }
}
