/*
 * Holds the API key, remote application URL and secret that LORMETIA uses to call the other site's
 * api.ashx. GetConfig loads an instance through ConfigManager from the same file name that
 * GetConfigfile reports.
 */
using System;
using Meta;
using System.Xml.Serialization;

namespace Meta.Contents
{
    [Serializable]
    public class CMSConfig : IConfig
    {
        private string apiKey;
        private string cmsurl;
        private string secret;

        public string ApiKey
        {
            get {
                return apiKey;
            }
            set {
                if (apiKey != value)
                {
                    apiKey = value;
                }
            }
        }

        /// <summary>
        /// Stored in cmsurl. Callers append "/api.ashx" directly, so a value ending in a slash
        /// gives a doubled slash.
        /// </summary>
        public string AppUrl
        {
            get
            {
                return cmsurl;
            }
            set
            {
                if (cmsurl!= value)
                {
                    cmsurl = value;
                }
            }
        }

        public string Secret
        {
            get
            {
                return secret;
            }
            set
            {
                if (secret != value)
                {
                    secret = value;
                }
            }
        }


        static public CMSConfig GetConfig()
        {
            // The `as` cast yields null if the manager returns nothing or another type.
            return ConfigManager.GetConfig("lormetia.config", typeof(CMSConfig)) as CMSConfig;
        }

        #region IConfig Members

        /// <summary>
        /// config配置文件
        /// </summary>
        /// <returns></returns>
        public string GetConfigfile()
        {
            // Must stay equal to the name passed in GetConfig, or the two disagree about the
            // source file.
            return "lormetia.config";
        }

        #endregion
    }
}
