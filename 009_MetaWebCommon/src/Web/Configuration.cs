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
        public static string GetValue(string key)
        {
            SiteConfig config = SiteConfig.GetConfig();
            PropertyInfo pi = config.GetType().GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            object value = pi == null ? null : pi.GetValue(config, null);
            return value == null ? null : value.ToString();
        }

        public static int GetIntFromSettings(string key)
        {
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
            return string.IsNullOrEmpty(theme) ? "~" : "~/themes/" + theme;
        }
    }

    /// <summary>
    /// 旧版的提供者登记: 名称在 meta.config 的 assemblies 中登记类型 (Meta.Assemblies), 每次新建一个实例
    /// </summary>
    public static class ProviderManager
    {
        public static object Instance(string name)
        {
            Type type = Assemblies.GetAssemblieType(name);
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
