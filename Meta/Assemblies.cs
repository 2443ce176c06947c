/*
 * Resolves names to types through the assemblies config section and keeps one instance per name,
 * made with the parameterless constructor on first request and shared by every later caller.
 */
using System;
using System.Collections;

namespace Meta
{
    /// <summary>
    /// 程序集容器: meta.config assemblies 节把名称映射到 "类型,程序集", 实例按名称缓存
    /// </summary>
    public static class Assemblies
    {
        private static readonly Hashtable instances = Hashtable.Synchronized(new Hashtable());

        public static bool HasKey(string key)
        {
            NameValueCollectionConfig section = MetaConfig.GetSection("assemblies");
            // A missing section or an empty entry counts as unregistered.
            return section != null && !string.IsNullOrEmpty(section.Get(key));
        }

        /// <summary>
        /// 名称已登记时取登记的类型, 否则把名称当作类型名
        /// </summary>
        public static Type GetAssemblieType(string key)
        {
            if (string.IsNullOrEmpty(key)) return null;
            string typeName = HasKey(key) ? MetaConfig.GetSection("assemblies").Get(key) : key;
            // The lookup ignores case and returns null instead of throwing when the type cannot be
            // found.
            return Type.GetType(typeName, false, true);
        }

        public static object GetAssemblie(string key)
        {
            if (string.IsNullOrEmpty(key)) return null;
            object instance = instances[key];
            if (instance == null)
            {
                Type type = GetAssemblieType(key);
                // Unresolvable names are not cached, so they are looked up again on each call.
                if (type == null) return null;
                instance = Activator.CreateInstance(type);
                instances[key] = instance;
            }
            return instance;
        }
    }
}
