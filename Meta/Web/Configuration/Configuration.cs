/*
 * Gives static access to site settings, theme paths and provider instances, plus a configuration
 * interface with a change flag. Every setting read calls SiteConfig.GetConfig again.
 */
using System;
using System.Reflection;
using Meta.Contents;

namespace Meta.Web.Configuration
{
    /// <summary>
    /// 旧版的站点设置 (general.config): 按名称(不分大小写)读 Meta.Contents.SiteConfig 的属性
    /// </summary>
    public static class GeneralConfig
    {
        /// <summary>
        /// Returns null when no public instance property has that name or when the property's value
        /// is null; otherwise it returns the value's ToString text.
        /// </summary>
        public static string GetValue(string key)
        {
            SiteConfig config = SiteConfig.GetConfig();
            PropertyInfo pi = config.GetType().GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            object value = pi == null ? null : pi.GetValue(config, null);
            return value == null ? null : value.ToString();
        }

        public static int GetIntFromSettings(string key)
        {
            // A missing or unconvertible setting becomes 0 here, and false in GetBoolFromSettings.
            return TypeParse.ToInt(GetValue(key), 0);
        }

        public static bool GetBoolFromSettings(string key)
        {
            return TypeParse.ToBoolean(GetValue(key), false);
        }

        public static string Charset { get { return SiteConfig.GetConfig().Charset; } }
        public static string FileUrl { get { return SiteConfig.GetConfig().FilesLink; } }
        public static string SiteTitle { get { return SiteConfig.GetConfig().SiteTitle; } }
        public static string Theme { get { return GetValue("Theme"); } }
    }

    /// <summary>
    /// 主题目录: ~/themes/{theme}, 未设主题时为站点根
    /// </summary>
    public static class Themes
    {
        public static string GetThemePath(string theme)
        {
            // For a theme named blue the path is ~/themes/blue; the name is appended without any
            // check.
            return string.IsNullOrEmpty(theme) ? "~" : "~/themes/" + theme;
        }
    }

    /// <summary>
    /// 旧版的提供者登记: 名称先在 meta.config 的 providers 节 (旧版各提供者, 如 013 的 SQL 提供者) 中找,
    /// 再在 assemblies 中找 (Meta.Assemblies), 每次新建一个实例
    /// </summary>
    public static class ProviderManager
    {
        public static object Instance(string name)
        {
            NameValueCollectionConfig providers = MetaConfig.GetSection("providers");
            string typeName = providers == null ? null : providers.Get(name);
            // Type.GetType is told not to throw and to ignore case, so an unknown type name yields
            // null. Creating the instance needs a public parameterless constructor.
            Type type = string.IsNullOrEmpty(typeName) ? Assemblies.GetAssemblieType(name) : Type.GetType(typeName, false, true);
            return type == null ? null : Activator.CreateInstance(type);
        }
    }
}

namespace Meta.Web.Configuration
{
    /// <summary>
    /// 旧版的配置接口: Meta.IConfig 加上修改标记
    /// </summary>
    public interface IConfig : Meta.IConfig
    {
        void Changed(bool changed);
        bool Changed();
    }
}
