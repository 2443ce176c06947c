using System.Collections.Generic;

namespace Meta.Contents {

    /// <summary>
    /// Values follow the sitemap changefreq words, stored as 0 to 6.
    /// </summary>
    public enum ChangefreqType
    {
        always = 0,
        hourly = 1,
        daily = 2,
        weekly = 3,
        monthly = 4,
        yearly = 5,
        never = 6
    }

	/// <summary>
	/// 只有当一个Content的类型为ImgVoice才有效
	/// </summary>
	public enum DisplayStyle {
		/// <summary>
		/// Only applies when a content item is of type ImgVoice.
		/// </summary>
		None = 0,
		Visible = 1, //已显示
		Hidden = 2, //已隐藏
		// 调用者使用的同义名称
		All = None, ALL = None, Manage = None, Style = None,
		DISPLAY = Visible, CnView = Visible, Node = Visible, Special = Visible, Recommend = Visible
	}
    /// <summary>
    /// Flags can be combined, for example Bold|Italic is 0x0006. Regular is 0x0001, not zero, so a
    /// default of 0 means no flag at all.
    /// </summary>
    [System.Flags]
    public enum TitleStyle : short
    {
        /// <summary>
        /// 默认样式
        /// </summary>
        Regular = 0x0001,

        /// <summary>
        /// 粗体
        /// </summary>
        Bold = 0x0002,

        /// <summary>
        /// 斜体
        /// </summary>
        Italic = 0x0004,

        /// <summary>
        /// 带删除线
        /// </summary>
        Strikeout = 0x0008,

        /// <summary>
        /// 带下划线
        /// </summary>
        Underline = 0x0010,
        // 调用者使用的同义名称
        Normal = Regular, FontBold = Bold, UnderLine = Underline, Strikethrough = Strikeout, Strike = Strikeout, DeleteLine = Strikeout
    }

    /// <summary>
    /// 帐号类型
    /// </summary>
    public enum UserGroupType
    {
        /// <summary>
        /// 管理员
        /// </summary>
        Administrator,
        /// <summary>
        /// 普通用户
        /// </summary>
        Normal,
        /// <summary>
        /// 匿名用户
        /// </summary>
        Anonymous,
        /// <summary>
        /// 企业账户
        /// </summary>
        Enterprise,
        // 调用者使用的同义名称
        Administrators = Administrator, Admin = Administrator, System = Administrator, Three = Enterprise

    }
    /// <summary>
    /// 积分事件类型
    /// </summary>
    public enum ScoreType
    {
        /// <summary>
        /// 发布内容
        /// </summary>
        Post = 0,
        /// <summary>
        /// 发表评论
        /// </summary>
        Comment = 1,
        /// <summary>
        /// 参与投票
        /// </summary>
        Poll = 2
    }
    /// <summary>
    /// None is -1 so an unset action differs from Gain, which is 0.
    /// </summary>
    public enum ScoreAction
    {        
        /// <summary>
        /// 未知
        /// </summary>
        None=-1,

        /// <summary>
        /// 获取积分
        /// </summary>
       Gain = 0,

        /// <summary>
        /// 消费积分
        /// </summary>
       Consume=1,

        /// <summary>
        /// 兑换积分
        /// </summary>
       Exchange = 2,
       // 调用者使用的同义名称
       All = None, Get = Gain, Income = Gain, Out = Consume

    }
}

//------------------------以上是类型声明 以下是接口声明-----------------


namespace Meta.Contents {

    /// <summary>
    /// The msg reference carries the reason back to the caller when the result is false.
    /// </summary>
    public interface IApproves {

        /// <summary>
        /// 审核状态  true-通过 false-不通过
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        bool GetApproves(ref string msg); 
    }

    /// <summary>
    /// Stored as numbers 0 to 4, so existing values must not be renumbered.
    /// </summary>
    public enum WordLocation
    {
        /// <summary>
        /// 关键词和标签
        /// </summary>
        Tag = 0,
        /// <summary>
        /// 标题
        /// </summary>
        Subject = 1,
        /// <summary>
        /// 导言
        /// </summary>
        Description = 2,
        /// <summary>
        /// 内容
        /// </summary>
        Body = 3,
        /// <summary>
        /// 作者
        /// </summary>
        Author = 4
    }
	/// <summary>
	/// 栏目接口
	/// </summary>
	public interface IChannel {
		int ChannelId { get; }
		string ChannelName { get; }
		string Template { get; }
		string IndexPage { get; }
		List<IChannel> GetChilds { get; }
		List<ChannelParameter> Params { get; }
	}

    public interface IGeneratContent
    {
        string Template { get; }

        object Instance(string args);
    }

}
