/*
 * Carries one plugin call: a key built from a type's full name and a method name, an async flag,
 * owner data and a per-call Hashtable of state. AssemKey always returns the same value as Key.
 */
using System;
using System.Collections;

namespace Meta
{
    /// <summary>
    /// 插件调用上下文: Key 为类型全名加方法名, 与 PlugProc.RegistCallback 登记的键相同
    /// </summary>
    public class PlugContext
    {
        private readonly string key;
        private readonly Hashtable state = new Hashtable();

        public PlugContext(Type type, string fun)
        {
            // No separator is inserted, so type "A.B" with fun "Run" gives the key "A.BRun".
            key = type.FullName + fun;
        }

        public string Key
        {
            get { return key; }
        }

        /// <summary>
        /// 程序集容器中登记的插件名, 默认同 Key
        /// </summary>
        public string AssemKey
        {
            get { return key; }
        }

        public bool Async { get; set; }

        public object OwnerData { get; set; }

        public Hashtable State
        {
            get { return state; }
        }
    }
}
