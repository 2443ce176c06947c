/*
 * Marker attributes for tags and applications. Their constructors accept a name, text, order or
 * key but store none of these as members, so code reading an attribute instance gets only the fact
 * that the attribute is present.
 */
using System;

namespace Meta.Plugin
{
    /// <summary>
    /// 标明标签的名称
    /// </summary>
    public class TagNameAttribute : Attribute
    {
        public TagNameAttribute(string name)
        {
        }
    }

    /// <summary>
    /// 标明所属的应用：名称、说明、排序
    /// </summary>
    public class ApplicationNameAttribute : Attribute
    {
        public ApplicationNameAttribute(string name, string text, int order)
        {
        }
    }

    /// <summary>
    /// 标明应用的选项：键、说明
    /// </summary>
    public class ApplicationOptionAttribute : Attribute
    {
        public ApplicationOptionAttribute(string key, string text)
        {
        }
    }
}
