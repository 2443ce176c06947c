using System;
using System.Reflection;
using System.Web;
using Meta.Licenses;

/// <summary>
/// Product version info class.
/// </summary>
/// <remarks>
/// The public members in this class contain information about the 
/// ELNORIO product MAIN version. 
/// </remarks>
public class VersionInfo
{
    #region Assembly utilities 

    /// <summary>
    /// Determines the version of the main executing assembly.
    /// </summary>
    /// <returns>A string built upon the returned value from the 
    /// System.Reflection.Assembly.GetName method. The General Format being :
    /// "Major.Minor.Build.Revision".</returns>
    public static string GetVersion()
    {
        // Version of the assembly containing this class, not the entry application.
        Version v = Assembly.GetExecutingAssembly().GetName().Version;
        return string.Format("{0}.{1}.{2}.{3}", v.Major, v.Minor, v.Build, v.Revision);
    }
    /// <summary>
    /// Determines the version info of the main executing assembly.
    /// </summary>
    /// <returns>A string containing the Major, Minor version number of the 
    /// product.</returns>
    public static string GetVersionInfo()
    {
        Version v = Assembly.GetExecutingAssembly().GetName().Version;
        // Major and minor only, followed by a trailing space.
        return string.Format("{0}.{1} {2}", v.Major, v.Minor, "");
    }
    #endregion


    #region Version Info Properties

    /// <summary>
    /// Assembly version.
    /// </summary>
    public const string AssemblyVersionInfo = "5.0.0.20510";

    /// <summary>
    /// Copyright information.
    /// </summary>
    public const string Copyright = "Copyright (C) 2008-2012 ELNORIO. All rights reserved.";
    /// <summary>
    /// Company information.
    /// </summary>
    public const string Company = "ELNORIO";

    /// <summary>
    /// Configuration
    /// </summary>
    public const string Configuration = "";

    /// <summary>
    /// Product information.
    /// </summary>
    static ProductInfo productInfo;

    /// <summary>
    /// Product textual information definition.
    /// </summary>
    public class ProductInfo
    {
        string name = "ELNORIO";
        string siteurl = "http://www.elnorio.example";
        string supporturl = "http://support.elnorio.example";
        string copyright = "ELNORIO";

        public string Name
        {
            get { return name; }
            internal set { name = value; }
        }

        public string SiteUrl
        {
            get { return siteurl; }
            internal set { siteurl = value; }
        }
        public string SupportUrl
        {
            get { return supporturl; }
            internal set { supporturl = value; }
        }
        public string Copyright
        {
            get { return copyright; }
            internal set { copyright = value; }
        }
    }
    #endregion

    #region public product definitions


    /// <summary>
    /// Entrance of the inner product info class.
    /// Returns a ProductInfo class instance describing the product.
    /// </summary>
    public static ProductInfo Product
    {
        get
        {
            // Built lazily on first access without a lock, so concurrent first calls may each
            // create an instance. The last one assigned wins.
            if (VersionInfo.productInfo == null)
            {
                VersionInfo.productInfo = new ProductInfo();

                string prodinfo = MetaLicenseProvider.Product;
                if (prodinfo != "")
                {
                    string[] infos = prodinfo.Split('|');

                    VersionInfo.productInfo.Name = infos[0];
                    if (infos.Length > 1)
                    {
                        VersionInfo.productInfo.SiteUrl = infos[1];
                        if (infos.Length > 2)
                        {
                            VersionInfo.productInfo.SupportUrl = infos[2];
                            if (infos.Length > 3)
                            {
                                VersionInfo.productInfo.Copyright = infos[3];
                            }
                        }
                    }
                }
            }

            return VersionInfo.productInfo;
        }
    }

    #endregion
}
