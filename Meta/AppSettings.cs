/*
 * Reads application settings through a cached collection and writes them back to the site's
 * Web.config. GetValue and ConfigPath read through GetSettings. SetValue saves a setting and then
 * clears the cache key that GetSettings fills. SetMachineKey replaces the machineKey keys with
 * random hex strings built by CreateKey.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Specialized;
using System.Configuration;
using System.Text;
using System.Web.Configuration;
using System.Web;

namespace Meta
{
	/// <summary>
	/// 读写Web.config中的应用程序设置 
	/// a.machineKey
	/// </summary>
	public static class AppSettings
	{
		static NameValueCollection GetSettings()
		{
			var ret = MCache.Get("MCACHE_CONFIG_APPSETTINGS") as NameValueCollection;
			// On a cache miss, the live ConfigurationManager.AppSettings collection is read and
			// stored under the same key for later calls.
			if (ret == null)
			{
				ret = ConfigurationManager.AppSettings;
				MCache.Max("MCACHE_CONFIG_APPSETTINGS", ret);
			}
			return ret;
		}
		/// <summary>
		/// 取回设定数值
		/// </summary>
		/// <param name="key">项名</param>
		/// <returns>设定数值或空串</returns>
		public static string GetValue(string key)
		{
			var apps = GetSettings();
			var val = apps[key];
			apps = null;
			// A missing key yields an empty string rather than null, so callers can test the
			// result with string.IsNullOrEmpty.
			if (val != null)
				return val;
			return "";
		}
		/// <summary>
		/// 配置xml文件存放位置,默认为~/configs/
		/// </summary>
		public static string ConfigPath
		{
			get
			{
				var val = GetValue("configPath");
				if (!string.IsNullOrEmpty(val))
				{
					// Appends a trailing slash, so "~/cfg" becomes "~/cfg/" and file names can be
					// added directly.
					if (!val.EndsWith("/")) val += "/";
					return val;
				}
				return "~/configs/";
			}
		}

		/// <summary>
		/// 保存设定值
		/// </summary>
		/// <param name="key">项名</param>
		/// <param name="val">设定数值</param>
		public static void SetValue(string key, string val)
		{
			Configuration webConfig = WebConfigurationManager.OpenWebConfiguration("~");
			KeyValueConfigurationElement set = webConfig.AppSettings.Settings[key];
			// Adds the key when it is absent and overwrites it otherwise, so repeated calls never
			// duplicate an entry.
			if (set == null) webConfig.AppSettings.Settings.Add(key, val);
			else set.Value = val;
			webConfig.Save();
			// Runs after the save, clearing the key that GetSettings caches under.
			MCache.Remove("MCACHE_CONFIG_APPSETTINGS");
		}

		/// <summary>
		/// 保存machineKey 
		/// </summary>
		public static bool SetMachineKey(ref string cfg)
		{
			Configuration configuration = WebConfigurationManager.OpenWebConfiguration("/");
			MachineKeySection machineKey = (MachineKeySection)configuration.GetSection("system.web/machineKey");
			// 64 random bytes give a 128-character hex validation key, and 24 bytes give a
			// 48-character decryption key.
			machineKey.ValidationKey = CreateKey(64);
			machineKey.DecryptionKey = CreateKey(24);
			machineKey.Validation = MachineKeyValidation.SHA1;
			cfg = "";
			// Saves only when the section is unlocked; a locked section returns false and nothing
			// is written.
			if (!machineKey.SectionInformation.IsLocked)
			{
				configuration.Save();
				return true;
			}
			return false;
		}
		static string CreateKey(int numBytes)
		{
			RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
			var buff = new byte[numBytes];
			rng.GetBytes(buff);
			StringBuilder hex = new StringBuilder(64);
			for (int i = 0; i < buff.Length; i++)
			{
				// Each byte becomes two uppercase hex digits, so 10 gives "0A".
				hex.Append(string.Format("{0:X2}", buff[i]));
			}
			return hex.ToString();
		}
	}
}
