using System;
using System.Reflection;

namespace Meta.Contents.Common
{
    /// <summary>
    /// 版本信息
    /// 使用规则：
    /// AssemblyVersionInfo的版本号依次用 主版本号.副版本号.内部版本号.修正号
    /// 主版本号：3.0.0.00001：3是应用系统名称；0.0.00001是组件系统版本；
    /// 组件系统版本：主版本号从0开始
    /// 副版本号：开发团队第几次发布正式组件系统，0时正处于一个开发周期中；
    /// 内部版本号：00001 为 2007年0月0日第 1 个版本；
    /// 修正号：从0061101开始每天递进+1；
    /// </summary>
    /// <example>3.0.0.00523：表示组件系统0.0.0于061101底发布的</example>
    /// <example>3.0.2.00005：表示组件系统0.2.0于06年0月0日第 5 个版本</example>
    public class VersionInfo
    {
        public const string AssemblyVersionInfo = "3.0.0.00520";
        public const string Copyright = "Copyright (C) 2008-2010 LORMETIA. All rights reserved.";
        public const string Company = "LORMETIA";
        public const string Configuration = "";

        /// <summary>
        /// 返回当前程序集版本
        /// </summary>
        public static string GetVersion()
        {
            // GetExecutingAssembly is the assembly containing this class, so callers in other
            // assemblies still get this library's version. Each of the four parts is printed as a
            // plain integer.
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            return string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
        }

        /// <summary>
        /// 返回当前程序集产品版本
        /// </summary>
        public static string GetVersionInfo()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            // Keeps only Major.Minor, followed by a space and the Configuration constant.
            return string.Format(@"{0}.{1} {2}", version.Major, version.Minor, Configuration);
        }
    }
}
