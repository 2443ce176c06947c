/*
 * Routes plugin calls through one shared dispatcher that keeps, per string key, a list of
 * PlugCallback delegates in a Hashtable. Callers register delegates with RegistCallback, either by
 * raw key or by a type plus method name, and later pass a PlugContext to Call. Call first tries an
 * object found through Assemblies by the context's AssemKey. Only when AssemKey is empty or
 * unknown does it invoke the delegates registered under the context's Key. Each target runs either
 * synchronously or through BeginInvoke, depending on the context's Async flag.
 */
using System;
using System.Collections;

namespace Meta
{
    public class PlugProc
    {
        /// <summary>
        /// Created eagerly, and the constructor is private, so Instance() is the only way to reach
        /// the shared registration table.
        /// </summary>
        private static readonly PlugProc proc = new PlugProc();

        /// <summary>
        /// Creates the list on first lookup, so even an unregistered key looked up from Call leaves
        /// an empty list in the table.
        /// </summary>
        private ArrayList GetCallback(object type)
        {
            if (_callback[type] == null)
                _callback[type] = new ArrayList();
            return _callback[type] as ArrayList;
        }

        /// <summary>
        /// 注册到当前能接收调用的列表
        /// </summary>
        /// <param name="type">需要调用的类型</param>
        /// <param name="fun">需要调用的方法</param>
        /// <param name="callback">委托回调函数，用于接收调用后的返回数据</param>
        public void RegistCallback(Type type, String fun, PlugCallback callback)
        {
            // The two parts are joined with no separator, so type "Meta.Foo" with fun "Run" gives
            // "Meta.FooRun"; data.Key in Call must match that exact string.
            String key = type.FullName + fun;
            this.RegistCallback(key, callback);
        }

        /// <summary>
        /// 将回调函数绑定到类型调用
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="callback">回调函数</param>
        public void RegistCallback(String key, PlugCallback callback)
        {
            // Nothing prevents duplicates, so a delegate registered twice is invoked twice per
            // Call.
            GetCallback(key).Add(callback);
        }

        private Hashtable _callback = new Hashtable();
        private PlugProc()
        {
        }
        public static PlugProc Instance()
        {
            return proc;
        }

        /// <summary>
        /// 调用一个通过注册登记的方法
        /// </summary>
        /// <param name="data">调用上下文</param>
        public void Call(PlugContext data)
        {
            // A known AssemKey takes precedence. If the object found is not an IPlugCallback,
            // nothing runs, and the delegates registered under data.Key are skipped.
            if (!String.IsNullOrEmpty(data.AssemKey) && Assemblies.HasKey(data.AssemKey))
            {
                IPlugCallback plug = Assemblies.GetAssemblie(data.AssemKey) as IPlugCallback;
                if (plug != null)
                {
                    if (data.Async)
                    {
                        PlugCallback pc = new PlugCallback(plug.Callback);
                        // Fire-and-forget: no completion callback is given and the result is never
                        // collected.
                        pc.BeginInvoke(data, null, null);
                    }
                    else
                    {
                        plug.Callback(data);
                    }
                }
            }
            else
            {
                // Delegates run in registration order; with Async each is started separately, so
                // their completion order is not fixed.
                ArrayList cb = GetCallback(data.Key);
                foreach (PlugCallback pluginCallback in cb)
                {
                    if (data.Async)
                    {
                        new PlugCallback(pluginCallback.Invoke).BeginInvoke(data, null, null);
                    }
                    else
                    {
                        pluginCallback.Invoke(data);
                    }
                }
            }
        }


    }
}
