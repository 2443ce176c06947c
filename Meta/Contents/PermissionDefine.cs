using Meta.Passport;

namespace Meta.Contents
{
    /// <summary>
    /// Fixed permission ids; EnumFactor is the offset for enum-derived ids.
    /// </summary>
    public class PermissionDefine
    {
        /// <summary>
        /// 频道管理
        /// </summary>
        public const int ChannelAdmin = 9001;

        /// <summary>
        /// 系统管理
        /// </summary>
        public const int SystemAdmin = 9002;

        /// <summary>
        /// 内容管理
        /// </summary>
        public const int ContentAdmin = 9003;

        /// <summary>
        /// 会员管理
        /// </summary>
        public const int MemberAdmin = 9004;

        /// <summary>
        /// 模板管理
        /// </summary>
        public const int TemplateAdmin = 9005;

        /// <summary>
        /// 插件管理
        /// </summary>
        public const int PulginAdmin = 9006;

        /// <summary>
        /// 枚举管理权限因子
        /// </summary>
        public const int EnumFactor = 20000;
    }
}
