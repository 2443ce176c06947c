namespace Meta.Contents
{
    /// <summary>
    /// 栏目内容的浏览和阅读权限编号 (ContentPermissionType 的操作)
    /// </summary>
    public static class RoleSuffix
    {
        /// <summary>
        /// 浏览列表
        /// </summary>
        public const int Browse = ContentPermissionType.List;

        /// <summary>
        /// 阅读内容
        /// </summary>
        public const int Read = ContentPermissionType.View;
    }
}
