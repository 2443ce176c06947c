/*
 * Exposes the name/value pairs of the defined configuration section. It reads the section on every
 * access and returns a new empty collection when the section is absent, so callers never get null.
 */
using System.Collections.Specialized;

namespace Meta.Generating
{
    /// <summary>
    /// 模板预定义值: meta.config 的 defined 节, 每个模板都带有这些属性
    /// </summary>
    public static class Defined
    {
        public static NameValueCollection DefinedSet
        {
            get
            {
                NameValueCollectionConfig section = MetaConfig.GetSection("defined");
                return section == null ? new NameValueCollection() : section.Collection;
            }
        }
    }
}
