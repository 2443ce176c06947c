using System;

namespace Meta.Generating.Tags
{
    /// <summary>
    /// Calls the method named by "Method" on the provider named by "Provider" (an Assemblies key or a
    /// type name) through reflection. Each argument comes from the attribute that has the parameter's name.
    /// </summary>
    public class ObjectInfo : IObjectProvider
    {
        object _provider;
        Attributes _attributes;
        public ObjectInfo(Attributes att)
        {
            _attributes = att;
            _provider = Assemblies.GetAssemblie(this.Provider);
        }
        string provider;
        public string Provider
        {
            get
            {
                if (provider == null)
                {
                    provider = _attributes["Provider"];
                }
                return provider;
            }
            set
            {
                provider = value;
            }
        }

        string method;
        public string Method
        {
            get
            {
                if (method == null)
                {
                    method = _attributes["Method"];
                }
                return method;
            }
            set
            {
                method = value;
            }
        }
        public object GetObject()
        {
            Type type = _provider.GetType();
            System.Reflection.MethodInfo method = null;
            foreach (System.Reflection.MethodInfo m in type.GetMethods())
            {
                if (m.Name.ToLower() == this.Method.ToLower())
                {
                    method = m;
                    break;
                }
            }
            if (method == null) throw new Exception("未找到方法:" + this.Method);
            System.Reflection.ParameterInfo[] parameters = method.GetParameters();
            object[] o = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                System.Reflection.ParameterInfo pm = parameters[i];
                string s = _attributes[pm.Name];
                if (pm.ParameterType.Equals(typeof(int)))
                {
                    o[i] = String.IsNullOrEmpty(s) ? -1 : Int32.Parse(s);
                }
                else if (pm.ParameterType.Equals(typeof(DateTime)))
                {
                    o[i] = String.IsNullOrEmpty(s) ? DateTime.Today : DateTime.Parse(s);
                }
                else
                {
                    o[i] = String.IsNullOrEmpty(s) ? "" : s;
                }
            }
            if (method.IsStatic)
            {
                return method.Invoke(null, o);
            }
            return method.Invoke(type.Assembly.CreateInstance(type.FullName), o);
        }
    }
}
