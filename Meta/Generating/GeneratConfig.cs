/*
 * Holds generation settings stored under the file name "generat.config" and loaded through
 * ConfigManager. The field initializers give the defaults for any value the file does not set.
 * GetConfig and GetConfigfile name the same file. Charset feeds request and response encoding in
 * TagHandler, and AbsolutePath with SiteUrl decides the form action in FormTag.
 */
using System;


namespace Meta.Generating
{
    /// <summary>
    /// 自动生成参数配置
    /// </summary>
    [Serializable]
    public class GeneratConfig : IConfig
    {
        private string templatepath = "~/templets/default/";
        /// <summary>
        /// Passed directly to Encoding.GetEncoding, so it must be an encoding name that .NET
        /// recognises.
        /// </summary>
        private string charset = "gb2312";
        private bool absolutepath = true;
        private bool optimize = true;
        private string scriptfile;
        private string hostPath;
        private bool allowXSS;


        /// <summary>
        /// 得到配置
        /// </summary>
        public static GeneratConfig GetConfig()
        {
            // The as cast yields null if the manager returns something other than a GeneratConfig.
            return ConfigManager.GetConfig("generat.config", typeof(GeneratConfig)) as GeneratConfig;
        }

        /// <summary>
        /// 模板路径
        /// </summary>
        public string TemplatePath
        {
            get 
            { 
                return templatepath; 
            }
            set
            {
                templatepath = value;
            }
        }

        /// <summary>
        /// 字符集
        /// </summary>
        public string Charset
        {
            get
            {
                return charset;
            }
            set
            {
                charset = value;
            }
        }

        /// <summary>
        /// 绝对路径
        /// </summary>
        public bool AbsolutePath
        {
            get 
            { 
                return absolutepath; 
            }
            set
            {
                absolutepath = value;
            }

        }

        public string Scriptfile
        {
            get { return scriptfile; }
            set { scriptfile = value; }
        }

        /// <summary>
        /// 主机
        /// </summary>
        public string Hostpath
        {
            get
            {
                return hostPath;

            }
            set
            {
                hostPath = value;
            }
        }

        /// <summary>
        /// 是否允许xss
        /// </summary>
        public bool AllowXSS
        {
            get { return allowXSS; }
            set { allowXSS = value; }
        }

        /// <summary>
        /// 优化
        /// </summary>
        public bool Optimize
        {
            get { return optimize; }
            set { optimize = value; }
        }

        /// <summary>
        /// 站点路径
        /// </summary>
        public string SiteUrl
        {
            get
            {

                // Concatenated with no separator, so Hostpath should not end with a slash when
                // ApplicationPath starts with one. A null Hostpath leaves just the application
                // path.
                return Hostpath + MContext.ApplicationPath;

            }
        }

        #region IConfig 成员

        /// <summary>
        /// 配置文件名
        /// </summary>
        public string GetConfigfile()
        {
            // Must stay equal to the name used in GetConfig.
            return "generat.config";
        }

        #endregion
    }

}
