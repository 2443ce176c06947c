/*
 * Holds the site-wide settings stored in general.config, and the rest of the site reads its values
 * through Instance, which asks ConfigManager for the loaded object. A property setter stores a new
 * value and raises the changed flag only when that value differs from the current one, and the
 * flag is reported through the IConfig.Changed methods. CacheFactor also pushes its value to
 * MCache at once. RewritePath and DefaultRewritePath turn the theme setting into template folders,
 * while GetVersion and the IStatistic members build a short status line.
 */
using System;
using System.Data.SqlTypes;
using System.Web;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using IConfig = Meta.Web.Configuration.IConfig;
using IStatistic = Meta.Contents.IStatistic;
using Meta.Web.Common;
using Meta.Portal;
using System.ComponentModel;

namespace FendeVo
{
    /// <summary>
    /// 站点设置
    /// </summary>
    [Serializable]
	public class SiteConfig : IConfig, IStatistic
	{
        /// <summary>
        /// The file name here must match GetConfigfile; because of the as cast, the result is null
        /// if ConfigManager returns an object of some other type.
        /// </summary>
        public static SiteConfig Instance()
        {
            return ConfigManager.GetConfig("general.config", typeof(SiteConfig)) as SiteConfig;
        }

        /// <summary>
        /// 获取配置
        /// </summary>
        /// <returns></returns>
        public static SiteConfig GetConfig()
        {
            // Returns the same object as Instance; it only forwards the call.
            return Instance();
        }


        /// <summary>
        /// 重写的相关的模板
        /// </summary>
        public string RewritePath
        {
            get
            {
                string filepath = "~/template/";
                // A negative theme, or one with no enumeration item, resolves to
                // ~/template/default/; otherwise an item with code "blue" gives ~/template/blue/.
                // Unlike Templates.GetTemplate, this neither checks that files exist nor reads the
                // templatepath setting.
                if (TemplateTheme > -1)
                {
                    EnumItem item = Enumerations.GetEnumItem(TemplateTheme);
                    if (item != null)
                    {
                        filepath = filepath + item.Code + "/";
                    }
                    else
                        filepath += "default/";
                }
                else
                    filepath += "default/";
                return filepath;
            }
        }
        /// <summary>
        /// 默认的相关的模板
        /// </summary>
        public string DefaultRewritePath
        {
            get
            {
                // Always the default folder, whatever TemplateTheme holds.
                string filepath = "~/template/";

                filepath += "default/";
                return filepath;
            }
        }


        bool absoluteUrl;
        /// <summary>
        /// 强制变为绝对路径路径
        /// </summary>
        public bool AbsoluteUrl
        {
            get { return absoluteUrl; }
            // Setters of this form change the field and raise changed only on a real difference,
            // so assigning the current value leaves the config unmarked.
            set
            {
                if (absoluteUrl != value)
                {
                    absoluteUrl = value;
                    changed = true;
                }
            }
            
        }

        /// <summary>
        /// TemplatePage reads and writes template files with the encoding named here, so changing
        /// this changes how existing files are decoded.
        /// </summary>
        private string charset = "gb2312";
        /// <summary>
        /// 编码
        /// </summary>
        public string Charset
        {
            get { return charset; }
            set
            {
                if (charset != value)
                {
                    charset = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// The backup location is kept as the path string given; nothing in this class maps or
        /// checks it.
        /// </summary>
        private string databackuppath = "/data/backup.bak";
        /// <summary>
        /// 数据备份位置
        /// </summary>
        public string DataBackupPath
        {
            get
            {
                return databackuppath;
            }
            set
            {
                if(databackuppath!=value)
                {
                    databackuppath = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// Stored as given; this class enforces no unit or range on it.
        /// </summary>
        private long taskCallbackInterval = 1L;
        /// <summary>
        /// 任务回调时间间隔值
        /// </summary>
        public long TaskCallbackInterval
        {
            get
            {
                return this.taskCallbackInterval;
            }
            set
            {
                if (this.taskCallbackInterval != value)
                {
                    this.taskCallbackInterval = value;
                    this.changed = true;
                }
            }
        }

        private string fileUrl = "/upload/";
        /// <summary>
        /// 文件目录
        /// </summary>
        public string FileUrl
        {
            get { return fileUrl; }
            set
            {
                if (fileUrl != value)
                {
                    fileUrl = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// Theme is a string setting, separate from the numeric TemplateTheme that RewritePath and
        /// Templates.GetTemplate use to pick template folders.
        /// </summary>
        private string theme = "default";
        
        /// <summary>
        /// 网站外观
        /// </summary>
        public string Theme
        {
            get { return theme; }
            set
            {
                if (theme != value)
                {
                    theme = value;
                    changed = true;
                }
            }
        }

		/// <summary>
		/// The culture name is stored as given, with no check that it names a real culture.
		/// </summary>
		private string language = "ZH-cn";
		/// <summary>
		/// 网站语言
		/// </summary>
		public string Language
		{
			get{return language;}
			set
			{
				if(language != value)
				{
					language = value;
					changed = true;
				}
			}
		}

        private string protectImage = "";
        /// <summary>
        /// 水印图片
        /// </summary>
        public string ProtectImage
        {
            // An empty or null stored value falls back to ~/images/meta_logo.gif on read; the
            // field keeps whatever was set, so clearing it brings the fallback back.
            get 
            {
                if (!string.IsNullOrEmpty(protectImage))
                    return protectImage;
                return "~/images/meta_logo.gif"; 
            }
            set 
            {
                if (protectImage != value)
                {
                    protectImage = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// FolderProtect and FileProtect are plain strings with empty defaults; nothing in this
        /// class parses them.
        /// </summary>
        private string folderProtect = "";
        /// <summary>
        /// 保护目录-只允许其中的文件被加密连接
        /// </summary>
        public string FolderProtect
        {
            get { return folderProtect; }
            set
            {
                if (folderProtect != value)
                {
                    folderProtect = value;
                    changed = true;
                }
            }
        }

        private string fileProtect = "";
        /// <summary>
        /// 保护文件
        /// </summary>
        public string FileProtect
        {
            get { return fileProtect; }
            set
            {
                if (fileProtect != value)
                {
                    fileProtect = value;
                    changed = true;
                }
            }
        }


        /// <summary>
        /// Cache sizing value that is handed to MCache.ResetFactor whenever it changes.
        /// </summary>
        private int cacheFactor = 5;

        /// <summary>
        /// 缓存容量设置
        /// </summary>
        public int CacheFactor
        {
            get
            {
                return cacheFactor;
            }
            set
            {
                if (cacheFactor != value)
                {
                    cacheFactor = value;
                    changed = true;
                    // Setting 5 when it is already 5 does nothing, while setting 8 stores 8, marks
                    // the config changed and calls MCache.ResetFactor(8), so the cache picks up
                    // the new value without the config being reloaded.
                    MCache.ResetFactor(cacheFactor);
                }
            }
        }

        /// <summary>
        /// This is only a stored flag; unlike CacheFactor, its setter does not start or stop
        /// anything.
        /// </summary>
        private bool jobsStart;
        /// <summary>
        /// 系统级Job是否自动启动
        /// </summary>
        public bool JobsStart
        {
            get
            {
                return jobsStart;
            }
            set
            {
                if (jobsStart != value)
                {
                    jobsStart = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// 站点标题
        /// </summary>
        public string SiteTitle
        {
            get { return siteTitle; }
            set
            {
                if (siteTitle != value)
                {
                    siteTitle = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// Field initializers run before any constructor body wherever they sit, so this default
        /// holds even though the field follows its property.
        /// </summary>
        private string siteTitle = "meta web";

        private int onlineTimeWindow = 20;
        /// <summary>
        /// 会话保持时间
        /// </summary>
        public int UserIsOnlineTimeWindow
        {
            get
            {
                return onlineTimeWindow;
            }
            set
            {
                if (onlineTimeWindow != value)
                {
                    onlineTimeWindow = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// AllowRegister defaults to true and RegisterApprove to false; both are plain flags in
        /// this class.
        /// </summary>
        private bool allowregister = true;
        /// <summary>
        /// 允许注册
        /// </summary>
        public bool AllowRegister
        {
            get
            {
                return allowregister;
            }

            set
            {
                if (allowregister != value)
                {
                    allowregister = value;
                    changed = true;
                }
            }
        }

        private string defaultGroup = "registered";
        /// <summary>
        /// 默认用户组
        /// </summary>
        public string DefaultRegisteUserGroup
        {
            get { return defaultGroup; }
            set
            {
                if (defaultGroup != value)
                {
                    defaultGroup = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// All admin groups are held in one string; nothing in this class splits or checks it.
        /// </summary>
        private string adminGroups = "administrators";
        /// <summary>
        /// 管理员组的集合
        /// </summary>
        public string AdminUserGroups
        {
            get { return adminGroups; }
            set
            {
                if (adminGroups != value)
                {
                    adminGroups = value;
                    changed = true;
                }
            }
        }

        private int pageSize = 10;
        /// <summary>
        /// 分页大小
        /// </summary>
        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                if (pageSize != value)
                {
                    pageSize = value;
                    changed = true;
                }
            }
        }

        string copyright;
        /// <summary>
        /// 版权信息
        /// </summary>
        public string Copyright
        {
            get { return copyright; }
            set
            {
                if (copyright != value)
                {
                    copyright = value;
                    changed = true;
                }
            }
        }

        string icp;
        /// <summary>
        /// ICP证号
        /// </summary>
        public string ICP
        {
            get { return icp; }
            set
            {
                if (icp != value)
                {
                    icp = value;
                    changed = true;
                }
            }
        }

        string logo;
        /// <summary>
        /// 站点Logo
        /// </summary>
        public string Logo
        {
            get { return logo; }
            set
            {
                if (logo != value)
                {
                    logo = value;
                    changed = true;
                }
            }
        }
        string metaKeyWords;
        /// <summary>
        /// 站点Meta标签
        /// </summary>
        public string MetaKeyWords
        {
            get { return metaKeyWords; }
            set
            {
                if (metaKeyWords != value)
                {
                    metaKeyWords = value;
                    changed = true;
                }
            }
        }

        string metaDescription;
        /// <summary>
        /// 站点Meta描述
        /// </summary>
        public string MetaDescription
        {
            get { return metaDescription; }
            set
            {
                if (metaDescription != value)
                {
                    metaDescription = value;
                    changed = true;
                }
            }
        }

        string adminEmail;
        /// <summary>
        /// 管理员邮件
        /// </summary>
        public string AdminEmail
        {
            get { return adminEmail; }
            set
            {
                if (adminEmail != value)
                {
                    adminEmail = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// HomePage and HomePageTemplate both default to index.html but are stored separately, so
        /// either can change without the other.
        /// </summary>
        private string homePage = "index.html";
        /// <summary>
        /// 首页
        /// </summary>
        public string HomePage
        {
            get { return homePage; }

            set
            {
                if (homePage != value)
                {
                    homePage = value;
                    changed = true;
                }
            }
        }

        private string homePageTemplate = "index.html";
        /// <summary>
        /// 首页模板
        /// </summary>
        public string HomePageTemplate
        {
            get { return homePageTemplate; }

            set
            {
                if (homePageTemplate != value)
                {
                    homePageTemplate = value;
                    changed = true;
                }
            }
        }


        /// <summary>
        /// Kept as regular-expression text; nothing in this class compiles or applies it.
        /// </summary>
        private string usernameExpression = @"[a-zA-Z]+[^\<\>]*";
        /// <summary>
        /// 用户名规则
        /// </summary>
        public string UsernameExpression
        {
            get { return usernameExpression; }

            set
            {
                if (usernameExpression != value)
                {
                    usernameExpression = value;
                    changed = true;
                }
            }
        }


        /// <summary>
        /// The default "(.*)" matches every string, including an empty one, so it imposes no
        /// password rule.
        /// </summary>
        private string passwordExpression = "(.*)";
        /// <summary>
        /// 密码规则
        /// </summary>
        public string PasswordExpression
        {
            get { return passwordExpression; }

            set
            {
                if (passwordExpression != value)
                {
                    passwordExpression = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// Comments.GetSmiliesUrl appends a slash when this lacks one, so either form works there.
        /// </summary>
        string smiliesPath = "/images/smilies/";
        /// <summary>
        /// 表情库
        /// </summary>
        public string SmiliesPath
        {
            get { return smiliesPath; }
            set
            {
                if (smiliesPath != value)
                {
                    smiliesPath = value;
                    changed = true;
                }
            }
        }

        
        /// <summary>
        /// The SMTP settings, the password included, are kept as plain strings; this class applies
        /// no encoding to them.
        /// </summary>
        string smtpUserName;
        /// <summary>
        /// SMTP用户名
        /// </summary>
        public string SmtpUserName
        {
            get { return smtpUserName; }
            set
            {
                if (smtpUserName != value)
                {
                    smtpUserName = value;
                    changed = true;
                }
            }
        }

        string smtpServer;
        /// <summary>
        /// SMTP服务器
        /// </summary>
        public string SmtpServer
        {
            get { return smtpServer; }
            set
            {
                if (smtpServer != value)
                {
                    smtpServer = value;
                    changed = true;
                }
            }
        }

        string smtpPassword;
        /// <summary>
        /// SMTP密码
        /// </summary>
        public string SmtpPassword
        {
            get { return smtpPassword; }
            set
            {
                if (smtpPassword != value)
                {
                    smtpPassword = value;
                    changed = true;
                }
            }
        }

        private int smtpPort = -1;
        /// <summary>
        /// SMTP端口
        /// </summary>
        public int SmtpPort
        {
            get
            {
                return smtpPort;
            }
            set
            {
                if (smtpPort != value)
                {
                    smtpPort = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// The watermark settings are stored as given; no range is enforced on any of them,
        /// position and transparency included.
        /// </summary>
        private int watermarkstatus = 3;
        /// <summary>
        /// 水印点位置
        /// </summary>
        public int WatermarkStatus
        {
            get
            {
                return watermarkstatus;
            }
            set
            {
                if (watermarkstatus != value)
                {
                    watermarkstatus = value;
                    changed = true;
                }
            }
        }

        int watermarktype = 0;
        /// <summary>
        /// 水印类型
        /// </summary>
        public int WatermarkType
        {
            get { return watermarktype; }
            set
            {
                if (watermarktype != value)
                {
                    watermarktype = value;
                    changed = true;
                }
            }
        }

        private int watermarktransparency = 5;
        /// <summary>
        /// 水印透明度
        /// </summary>
        public int WatermarkTransparency
        {
            get
            {
                return watermarktransparency;
            }
            set
            {
                if (watermarktransparency != value)
                {
                    watermarktransparency = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// Backs WatermarkText, which is declared further down.
        /// </summary>
        private string watermarktext = "FendeVo";

        private int watermarkfontsize = 12;
        /// <summary>
        /// 水印字体大小
        /// </summary>
        public int WatermarkFontSize
        {
            get
            {
                return watermarkfontsize;
            }
            set
            {
                if (watermarkfontsize != value)
                {
                    watermarkfontsize = value;
                    changed = true;
                }
            }
        }

        private string watermarkpic = "watermark.gif";
        /// <summary>
        /// 水印图片路径
        /// </summary>
        public string WatermarkPic
        {
            get { return watermarkpic; }
            set
            {
                if (watermarkpic != value)
                {
                    watermarkpic = value;
                    changed = true;
                }
            }
        }

        private string watermarkfontname = "Tahoma";
        /// <summary>
        /// 水印字体
        /// </summary>
        public string WatermarkFontName
        {
            get { return watermarkfontname; }
            set
            {
                if (watermarkfontname != value)
                {
                    watermarkfontname = value;
                    changed = true;
                }
            }
        }
        /// <summary>
        /// 水印文本
        /// </summary>
        public string WatermarkText
        {
            get { return watermarktext; }
            set
            {
                if (watermarktext != value)
                {
                    watermarktext = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// Used by RewritePath and Templates.GetTemplate; BuildSite reads its theme from the
        /// "templatetheme" general setting instead of this property.
        /// </summary>
        private int templatetheme = 5;
        /// <summary>
        /// 模板主题
        /// </summary>
        public int TemplateTheme
        {
            get { return templatetheme; }
            set
            {
                if (templatetheme != value)
                {
                    templatetheme = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// Stored as given; this class does not fix the unit.
        /// </summary>
        private int anonymousCookieExpiration = 20;
        /// <summary>
        /// 匿名Cookie过期时间
        /// </summary>
        public int AnonymousCookieExpiration
        {
            get
            {
                return anonymousCookieExpiration;
            }
            set
            {
                if (anonymousCookieExpiration != value)
                {
                    anonymousCookieExpiration = value;
                    changed = true;
                }
            }
        }

        bool registerapprove;
        /// <summary>
        /// 是否需要注册审核
        /// </summary>
        public bool RegisterApprove
        {
            get { return registerapprove; }
            set
            {
                if (registerapprove != value)
                {
                    registerapprove = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// BuildSite fetches at most this many contents per channel in its single batch.
        /// </summary>
        int buildpagesize = 20;
        /// <summary>
        /// 生成静态页的每批次生成页大小
        /// </summary>
        public int BuildPageSize
        {
            get
            {
                return buildpagesize;
            }
            set
            {
                if (buildpagesize != value)
                {
                    buildpagesize = value;
                    changed = true;
                }
            }
        }


        /// <summary>
        /// The organization details default to this name and to empty strings; they are plain
        /// values with no checks.
        /// </summary>
        private string organizationName = "思想内容管理系统";
        /// <summary>
        /// 组织名称
        /// </summary>
        public string OrganizationName
        {
            get
            {
                return organizationName;
            }
            set
            {
                if (organizationName != value)
                {
                    organizationName = value;
                    changed = true;
                }
            }
        }

        private string organizationContact = "";
        /// <summary>
        /// 组织联系方式
        /// </summary>
        public string OrganizationContact
        {
            get
            {
                return organizationContact;
            }
            set
            {
                if (organizationContact != value)
                {
                    organizationContact = value;
                    changed = true;
                }
            }
        }

        private string organizationAddress = "";
        /// <summary>
        /// 组织地址
        /// </summary>
        public string OrganizationAddress
        {
            get
            {
                return organizationAddress;
            }
            set
            {
                if (organizationAddress != value)
                {
                    organizationAddress = value;
                    changed = true;
                }
            }
        }

        #region IConfig 成员

        /// <summary>
        /// Lets the holder of this object set or clear the flag directly, bypassing the comparison
        /// in the setters.
        /// </summary>
        void IConfig.Changed(bool _changed)
        {
            changed = _changed;
        }

        bool IConfig.Changed()
        {
            return changed;
        }

        /// <summary>
        /// Marked NonSerialized, so a freshly loaded instance starts with changed false until a
        /// setter or IConfig.Changed(true) raises it.
        /// </summary>
        [NonSerialized]
        bool changed;

        /// <summary>
        /// 获取配置文件名
        /// </summary>
        /// <returns></returns>
        public string GetConfigfile()
        {
            // Must agree with the name that Instance passes to ConfigManager.
            return "general.config";
        }

        #endregion

        /// <summary>
        /// 获取程序版本
        /// </summary>
        /// <returns></returns>
        public static string GetVersion()
        {
            // Reads the file version of the assembly file that contains this code, not its
            // assembly version.
            System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Diagnostics.FileVersionInfo fileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(executingAssembly.Location);
            // Keeps the major, minor and build parts and drops the private part, so a four-part
            // file version a.b.c.d gives "a.b.c".
            return String.Format("{0}.{1}.{2}", fileVersion.FileMajorPart, fileVersion.FileMinorPart, fileVersion.FileBuildPart);
        }

        #region IStatistic 成员

        /// <summary>
        /// Html文本描叙的状态
        /// </summary>
        /// <returns></returns>
        public string HtmlText()
        {
            License license;
            // Asks System.ComponentModel.LicenseManager whether a valid license exists for
            // Meta.Portal.Template, with this object as the instance.
            bool isLicensed = LicenseManager.IsValid(typeof(Meta.Portal.Template), this, out license);
            // The text contains an HTML non-breaking-space entity, so it is meant to be rendered
            // as HTML; the license label is 证书 when the check passes and 免费 otherwise.
            return "版本: " + SiteConfig.GetVersion() + " &nbsp;&nbsp;授权: " + (isLicensed ? "证书" : "免费");
        }

        /// <summary>
        /// 标题
        /// </summary>
        /// <returns></returns>
        public string Title()
        {
            return "系统";
        }
        #endregion
    }
}
