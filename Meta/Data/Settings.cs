/*
 * Exposes the application base directory, cached after the first read, and the connection string
 * stored under the name metasql in the configuration file.
 */
using System;
using System.Configuration;

namespace Meta.Data
{
    public class Settings
    {
        private static string _appPath;

        public static string AppPath
        {
            get
            {
                if (_appPath == null)
                {
                    _appPath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                }
                return _appPath;
            }
        }

        public static string ConnectionString
        {
            get
            {
                // If no metasql entry exists, the indexer returns null and reading
                // ConnectionString throws NullReferenceException.
                return ConfigurationManager.ConnectionStrings["metasql"].ConnectionString;
            }
        }
    }
}
