/*
 * Holds the site-wide settings that ConfigManager loads from "general.config" and exposes them as
 * properties, along with helpers for URLs and a name-based lookup. Every setter writes only on a
 * change; CacheFactor alone also pushes the new value to MCache. Charset, AbsolutePath and SiteUrl
 * are read through GeneratConfig rather than stored here. GetValue snapshots every readable
 * property into a cached table tied to the config file. HtmlText reports the product name, version
 * and license edition for statistics display.
 */
using System;
using System.Collections;
using System.Web;
using System.ComponentModel;
using Meta.Data;
using Meta.Licenses;
using Meta.Generating;
using System.Web.Caching;
using System.Reflection;
using System.Text;

namespace Meta.Contents
{
    [Serializable]
    public class SiteConfig : IConfig, IStatistic
    {
        private string siteTitle = "meta web";
        private bool jobsStart = false;
        /// <summary>
        /// Exposed as DefaultRegisteUserGroup; a new instance starts at group 2.
        /// </summary>
        private int defaultGroup = 2;
        
        private int pageSize = 10;
        private string copyright;
        private string icp;
        private string keyWords;
        private string description;
        private string adminEmail;
        private string smiliesPath = "smilies/";
        private string mob;
        private string smtpUserName;
        private string smtpServer;
        private string smtpPassword;
        private int smtpPort = -1;
        private int watermarkstatus = 3;
        private int watermarktype;
        private int watermarktransparency = 5;
        private string watermarktext = "elnorio";
        private string watermarkpic = "watermark.gif";
        private string watermarkfontname = "Tahoma";
        private int watermarkfontsize = 12;
        private string watermarkColor = "#000000";
        private bool createThumbnail;
        private int thumbnailWidth;
        private int thumbnailHeight;
        private int templatetheme = 5;
        private int buildpagesize = 20;

        private string organizationName = "elnorio";
        private string organizationContact = "";
        private string organizationAddress = "";
        private bool registerapprove = false;

        private bool allowregister = true;
        /// <summary>
        /// Default pattern: one or more ASCII letters followed by any characters except angle
        /// brackets. It has no anchors, so a match may lie anywhere in the tested text unless the
        /// caller anchors it.
        /// </summary>
        private string usernameExpression = "[a-zA-Z]+[^\\<\\>]*";
        /// <summary>
        /// Default pattern matches any string, including the empty one.
        /// </summary>
        private string passwordExpression = "(.*)";
        private string homePage = "index.html";
        private string homePageTemplate = "index.html";
        /// <summary>
        /// Exposed as CacheFactor, whose setter forwards each change to MCache.
        /// </summary>
        private int cacheFactor = 5;
        private bool aspxPage = false;
        private string filespath = "~/upload/";
        /// <summary>
        /// Exposed as FilesLink, which falls back to filespath when this is null or empty.
        /// </summary>
        private string fileslink = "~/upload/";
        private string filetypes = "";
        private string databackuppath = "~/data/backup.bak";
        private long taskCallbackInterval = 1;
        private int workerThreads = 10;
        private string synonyms;
        private string wordfilter;
        private bool checkAdminLogin = false;
        private bool commentapprove = false;
        private bool visitlog = false;        
        private bool showTab = false;
        private bool openmainpage = false;

        #region constructor
        
        /// <summary>
        /// Every call goes through ConfigManager with the same file name that GetConfigfile
        /// returns. The two must stay in step, because GetValue's cache dependency watches the file
        /// GetConfigfile names.
        /// </summary>
        public static SiteConfig GetConfig()
        {
            return ConfigManager.GetConfig("general.config", typeof(SiteConfig)) as SiteConfig;
        }
        #endregion

        public int WorkerThreads
        {
            get { return workerThreads; }
            set
            {
                // Setters here assign only when the value differs. For plain fields this changes
                // nothing, but CacheFactor relies on it to call MCache only on a real change.
                if (workerThreads != value)
                {
                    workerThreads = value;
                }

            }
        }

        public string Synonyms
        {

            get { return synonyms; }
            set
            {
                if (synonyms != value)
                {
                    synonyms = value;
                }
            }
        }

        public string Wordfilter
        {

            get { return wordfilter; }
            set
            {
                if (wordfilter != value)
                {
                    wordfilter = value;
                }
            }
        }

        public bool CheckAdminLogin
        {
            get { return checkAdminLogin; }
            set
            {
                if (checkAdminLogin != value)
                {
                    checkAdminLogin = value;
                }
            }
        }

        public bool CommentApprove
        {
            get { return commentapprove; }
            set
            {
                if (commentapprove != value)
                {
                    commentapprove = value;
                }
            }
        }

        public bool AspxPage
        {
            get { return aspxPage; }
            set
            {
                if (aspxPage != value)
                {
                    aspxPage = value;
                }
            }
        }

        public bool ShowTab
        {
            get { return showTab; }

            set
            {
                if (showTab != value)
                {
                    showTab = value;
                }
            }
        }

        public bool Openmainpage
        {
            get { return openmainpage; }
            set
            {
                if (openmainpage != value)
                {
                    openmainpage = value;
                }
            }
        }

        /// <summary>
        /// The property name differs from the field, and GetValue keys by property name, so its
        /// lookup key is "uploadfilespath".
        /// </summary>
        public string UploadfilesPath
        {
            get
            {
                return filespath;
            }
            set
            {
                if (filespath != value)
                {
                    filespath = value;
                }
            }
        }

        public string FilesLink
        {
            get
            {
                // An empty link falls back to the upload path, e.g. fileslink "" with filespath
                // "~/upload/" returns "~/upload/".
                if (!string.IsNullOrEmpty(fileslink))
                {
                    return fileslink;
                }

                return filespath;
            }
            set
            {
                if (fileslink != value)
                {
                    fileslink = value;
                }

            }
        }

        public string Filetypes
        {
            get
            {
                return filetypes;
            }
            set
            {
                if (filetypes != value)
                {
                    filetypes = value;
                }
            }
        }

        /// <summary>
        /// Computed on every read by GetSitePath, so it follows GeneratConfig rather than any field
        /// of this class.
        /// </summary>
        public string SiteUrl
        {
            get
            {
                return GetSitePath();
            }
        }

        public string Charset
        {
            get
            {
                // Read from GeneratConfig on each access. This class stores no copy and offers no
                // setter for it.
                return GeneratConfig.GetConfig().Charset;
            }
        }

        public bool AbsolutePath
        {
            get
            {
                return GeneratConfig.GetConfig().AbsolutePath;
            }
        }

        public string DataBackupPath
        {
            get { return databackuppath; }
            set
            {
                if (databackuppath != value)
                {
                    databackuppath = value;
                }
            }
        }

        public long TaskCallbackInterval
        {
            set
            {
                if (taskCallbackInterval != value)
                {
                    taskCallbackInterval = value;
                }
            }
            get
            {
                return taskCallbackInterval;
            }
        }

        public int CacheFactor
        {
            get { return cacheFactor; }
            set
            {
                if (cacheFactor != value)
                {
                    cacheFactor = value;
                    // Reached only on a real change, handing the new factor to MCache.
                    MCache.ResetFactor(cacheFactor);
                }
            }
        }

        public bool AllowRegister
        {
            get { return allowregister; }
            set
            {
                if (allowregister != value)
                {
                    allowregister = value;
                }
            }
        }

        public bool RegisterApprove
        {
            get { return registerapprove; }
            set
            {
                if (registerapprove != value)
                {
                    registerapprove = value;
                }
            }
        }

        public string UsernameExpression
        {
            get
            {
                return usernameExpression;
            }
            set
            {
                if (usernameExpression != value)
                {
                    usernameExpression = value;
                }
            }
        }

        public string PasswordExpression
        {
            get
            {
                return passwordExpression;
            }
            set
            {
                if (passwordExpression != value)
                {
                    passwordExpression = value;
                }
            }
        }

        public string HomePage
        {
            get
            {
                return homePage;
            }
            set
            {
                if (homePage != value)
                {
                    homePage = value;
                }
            }
        }

        public string HomePageTemplate
        {
            get
            {
                return homePageTemplate;
            }
            set
            {
                if (homePageTemplate != value)
                {
                    homePageTemplate = value;
                }
            }
        }

        public bool JobsStart
        {
            get { return jobsStart; }
            set
            {
                if (jobsStart != value)
                {
                    jobsStart = value;
                }
            }
        }

        public string SiteTitle
        {
            get { return siteTitle; }
            set
            {
                if (siteTitle != value)
                {
                    siteTitle = value;
                }
            }
        }

        /// <summary>
        /// The property name differs from the field; GetValue keys it as "defaultregisteusergroup".
        /// </summary>
        public int DefaultRegisteUserGroup
        {
            get { return defaultGroup; }
            set
            {
                if (defaultGroup != value)
                {
                    defaultGroup = value;
                }
            }
        }

        public int PageSize
        {
            get { return pageSize; }
            set
            {
                if (pageSize != value)
                {
                    pageSize = value;
                }
            }
        }

        public string Copyright
        {
            get
            {
                return copyright;
            }
            set
            {
                if (copyright != value)
                {
                    copyright = value;
                }
            }
        }

        public string ICP
        {
            get
            {
                return icp;
            }
            set
            {
                if (icp != value)
                {
                    icp = value;
                }
            }
        }

        public string KeyWords
        {
            get
            {
                return keyWords;
            }
            set
            {
                if (keyWords != value)
                {
                    keyWords = value;
                }
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                if (description != value)
                {
                    description = value;
                }
            }
        }

        public string AdminEmail
        {
            get
            {
                return adminEmail;
            }
            set
            {
                if (adminEmail != value)
                {
                    adminEmail = value;
                }
            }
        }

        public string SmiliesPath
        {
            get
            {
                return smiliesPath;
            }
            set
            {
                if (smiliesPath != value)
                {
                    smiliesPath = value;
                }
            }
        }

        public string SmtpUserName
        {
            get { return smtpUserName; }
            set
            {
                if (smtpUserName != value)
                {
                    smtpUserName = value;
                }
            }
        }

        public string SmtpServer
        {
            get { return smtpServer; }
            set
            {
                if (smtpServer != value)
                {
                    smtpServer = value;
                }
            }
        }

        public string SmtpPassword
        {
            get { return smtpPassword; }
            set
            {
                if (smtpPassword != value)
                {
                    smtpPassword = value;
                }
            }
        }

        /// <summary>
        /// Backed by the field mob; GetValue keys it as "adminmob".
        /// </summary>
        public string AdminMob
        {
            get { return mob; }
            set
            {
                if (mob != value)
                {
                    mob = value;
                }
            }
        }

        public int SmtpPort
        {
            get { return smtpPort; }
            set
            {
                if (smtpPort != value)
                {
                    smtpPort = value;
                }
            }
        }

        public int WatermarkStatus
        {
            get { return watermarkstatus; }
            set
            {
                if (watermarkstatus != value)
                {
                    watermarkstatus = value;
                }
            }
        }

        public int WatermarkType
        {
            get { return watermarktype; }
            set
            {
                if (watermarktype != value)
                {
                    watermarktype = value;
                }
            }
        }

        public int WatermarkTransparency
        {
            get { return watermarktransparency; }
            set
            {
                if (watermarktransparency != value)
                {
                    watermarktransparency = value;
                }
            }
        }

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
                }
            }
        }

        public string WatermarkPic
        {
            get
            {
                return watermarkpic;
            }
            set
            {
                if (watermarkpic != value)
                {
                    watermarkpic = value;
                }
            }
        }

        public string WatermarkFontName
        {
            get
            {
                return watermarkfontname;
            }
            set
            {
                if (watermarkfontname != value)
                {
                    watermarkfontname = value;
                }
            }
        }

        public string WatermarkText
        {
            get
            {
                return watermarktext;
            }
            set
            {
                if (watermarktext != value)
                {
                    watermarktext = value;
                }
            }
        }

        public string WatermarkColor
        {
            get
            {
                return watermarkColor;
            }
            set
            {
                if (watermarkColor != value)
                {
                    watermarkColor = value;
                }
            }
        }

        public bool CreateThumbnail
        {
            get
            {
                return createThumbnail;
            }
            set
            {
                if (createThumbnail != value)
                {
                    createThumbnail = value;
                }
            }
        }

        public int ThumbnailWidth
        {
            get
            {
                return thumbnailWidth;
            }
            set
            {
                if (thumbnailWidth != value)
                {
                    thumbnailWidth = value;
                }
            }
        }

        public int ThumbnailHeight
        {
            get
            {
                return thumbnailHeight;
            }
            set
            {
                if (thumbnailHeight != value)
                {
                    thumbnailHeight = value;
                }
            }
        }

        public int TemplateTheme
        {
            get
            {
                return templatetheme;
            }
            set
            {
                if (templatetheme != value)
                {
                    templatetheme = value;
                }
            }
        }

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
                }
            }
        }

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
                }
            }
        }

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
                }
            }
        }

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
                }

            }
        }

        public bool Visitlog
        {
            get
            {
                return visitlog;
            }
            set
            {
                if (visitlog != value)
                {
                    visitlog = value;
                }
            }
        }

        #region IConfig 成员

        /// <summary>
        /// Must name the same file that GetConfig loads, since GetValue builds its cache dependency
        /// from this value.
        /// </summary>
        public string GetConfigfile()
        {
            return "general.config";
        }

        #endregion


        #region function


        /// <summary>
        /// Builds the smilies URL from the SmiliesPath setting and GeneratConfig.TemplatePath.
        /// </summary>
        public static string GetSmiliesPath()
        {


            SiteConfig config = SiteConfig.GetConfig();
            GeneratConfig gc = GeneratConfig.GetConfig();

            string path = config.SmiliesPath;

            if (!string.IsNullOrEmpty(path))
            {
                // Rooted values, starting with "/" or "~", are resolved as application URLs.
                // Others are taken relative to the template path, e.g. "faces/" becomes
                // TemplatePath + "faces/".
                if (path.StartsWith("/") || path.StartsWith("~"))
                {
                    return Urls.ResolveUrl(path);
                }

                return gc.TemplatePath + path;

            }

            // A null or empty setting falls back to the smilies/ folder under the template path.
            return gc.TemplatePath + "smilies/";


        }

        public static string GetSitePath()
        {
            GeneratConfig gc = GeneratConfig.GetConfig();
            // With AbsolutePath on, the configured absolute site URL is returned; otherwise the
            // application's virtual path is returned.
            if (gc.AbsolutePath)
            {
                return gc.SiteUrl;
            }

            return MContext.ApplicationPath;
        }

        /// <summary>
        /// Looks up a setting by property name from a table cached in MCache and shared by all
        /// callers until evicted.
        /// </summary>
        public static object GetValue(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                // An empty key returns an empty string, whereas an unknown key returns null from
                // the Hashtable indexer.
                return "";
            }
            Hashtable setvalues = MCache.Get("MCACHE_SITESETTINGS") as Hashtable;

            if (setvalues == null)
            {
                setvalues = new Hashtable();

                SiteConfig config = SiteConfig.GetConfig();

                // GetProperties lists every public property, so each new public getter becomes a
                // lookup key. Hashtable.Add throws if two names collide after lowercasing.
                PropertyInfo[] infos = typeof(SiteConfig).GetProperties();
                foreach (PropertyInfo info in infos)
                {
                    if (info.CanRead)
                    {
                        // Lowercasing here and on the key below makes lookups case-insensitive,
                        // e.g. "SiteTitle" and "sitetitle" both find "sitetitle". All getters run
                        // now, so derived values such as SiteUrl and Charset are frozen into the
                        // snapshot as well.
                        setvalues.Add(info.Name.ToLower(), info.GetValue(config, null));
                    }
                }

                // The entry depends on the config file on disk, so editing that file evicts the
                // snapshot and the next call rebuilds it.
                CacheDependency cd = new CacheDependency(MContext.MapPath(AppSettings.ConfigPath) + config.GetConfigfile());

                MCache.Max("MCACHE_SITESETTINGS", setvalues, cd);
            }

            object ret = setvalues[key.ToLower()];

            setvalues = null;

            return ret;
        }

        #endregion

        #region IStatistic 成员

        public string HtmlText()
        {
            License license;
            // The label starts as the free edition and changes only for a valid license of
            // Standard, Business or Enterprise type. Any other license type keeps the free label.
            bool valid = LicenseManager.IsValid(typeof(MetaLicense), this, out license);
            MetaLicense metalicense = license as MetaLicense;
            String productFlag = ResourceLoader.GetString("Free");
            if (valid)
            {
                if (metalicense.LicenseType == LicenseType.Standard)
                {
                    productFlag = ResourceLoader.GetString("Standard");
                }
                else if (metalicense.LicenseType == LicenseType.Business)
                {
                    productFlag = ResourceLoader.GetString("Business");
                }
                else if (metalicense.LicenseType == LicenseType.Enterprise)
                {
                    productFlag = ResourceLoader.GetString("Enterprise");
                }
            }
            // Links the product name plus the executing assembly's version to the product site
            // URL, then appends the edition label.
            return "<a href='" + global::VersionInfo.Product.SiteUrl
                      + "' target='_blank'>" + global::VersionInfo.Product.Name + global::VersionInfo.GetVersion() + "</a> &nbsp;&nbsp; " + productFlag;
        }

        /// <summary>
        /// Heading that goes with HtmlText, taken from the "Version" resource.
        /// </summary>
        public string Title()
        {
            return ResourceLoader.GetString("Version");
        }
        #endregion
    }
}
