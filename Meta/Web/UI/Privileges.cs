using Meta.Contents;

namespace Meta.Web.UI
{
    /// <summary>
    /// 权限项目ID: 9001 栏目, 9002 系统, 9003 内容, 9004 会员, 9005 模板 (见 PermissionDefine)
    /// </summary>
    public enum Codes
    {
        PageAdmin = 9001,
        ExtendAdmin = 9001,
        GlobalSetting = 9002,
        TaskAdmin = 9002
    }

    /// <summary>
    /// 操作项: 系统(9002) 1 站点配置, 2 扩展管理; 栏目(9001) 1 栏目, 3 单页; 栏目内容 2 编辑, 3 发布, 6 管理
    /// </summary>
    public enum Accesstypes
    {
        View = 1,
        Create = 2,
        Edit = 3,
        Manage = 6
    }

    public static class AccessTypes
    {
        public const int Visit = 1;
    }

    public static class ConstIds
    {
        public const int Category = 9001;
        public const int Global = 9002;
        public const int Comment = 9003;
        public const int User = 9004;
        public const int Role = 9005;
    }

    /// <summary>
    /// 操作项: 系统(9002) 1 站点配置, 2 扩展(积分/任务/支付), 3 数据; 栏目(9001) 1 栏目, 2 专题, 3 单页
    /// </summary>
    public static class OID
    {
        public const int Base = 1;
        public const int Business = 2;
        public const int Manage = 3;
    }

    public static class OpCodes
    {
        public const int Update = 2;
    }

    /// <summary>
    /// 操作项: 栏目内容 2 编辑, 4 删除; 9001 的 2 专题; 9003/9004 的 1
    /// </summary>
    public static class Operations
    {
        public const int Enter = 1;
        public const int Build = 2;
        public const int Add = 2;
        public const int Delete = 4;
    }

    public static class ModuleId
    {
        public const int Content = 9001;
    }

    public static class Authority
    {
        public const int Edit = 1;
    }

    /// <summary>
    /// 操作项: 栏目内容 2 编辑, 3 发布, 6 管理; 9001 的 3 单页
    /// </summary>
    public static class Actions
    {
        public const int Update = 2;
        public const int Create = 3;
        public const int Approve = 6;
    }

    public static class PermissionItem
    {
        public const int SelectChannel = ContentPermissionType.View;
        public const int FileUpload = 9002;
    }

    public static class PresetPrivileges
    {
        public const int View = 2;
    }

    public static class Privilege
    {
        public const int SCHEMA = 9001;
    }

    /// <summary>
    /// 用户状态 (User.State): 1 正常, 0 审核, 2 禁用
    /// </summary>
    public enum UserState
    {
        Normal = 1,
        NotApproved = 0,
        Deny = 2
    }

    public enum UserStatus
    {
        Verified = 1
    }

    /// <summary>
    /// 选择栏目时要求的权限 (栏目内容 3 发布)
    /// </summary>
    public enum TreeViewCheckType
    {
        OnlyLeafCheckable = 3
    }

    public static class TitleStyleHelper
    {
        public const short FontBold = (short)TitleStyle.FontBold;
        public const short UnderLine = (short)TitleStyle.UnderLine;
        public const short Italic = (short)TitleStyle.Italic;
    }
}

namespace Meta.Common
{
    public static class PermissionValue
    {
        public const int Edit = 2;
    }
}
