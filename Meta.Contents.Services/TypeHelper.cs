/*
 * Resolves service objects by short type name and invokes their methods by name through
 * reflection, caching one instance per key in a static Hashtable.
 */
using System;
using System.Collections;
using System.Reflection;

namespace Meta.Contents.Services
{
	public class TypeHelper
	{
		private static Hashtable types;
		/// <summary>
		/// 获得一个类
		/// </summary>
		public static object Get(string key)
		{
			if (types == null)
			{
				types = new Hashtable();
			}
			object type = types[key];
			if (type == null)
			{
				// The key is resolved case-insensitively within Meta.Contents.Services. A miss
				// caches null, so every later lookup of an unknown key repeats the search.
				Type ty = Type.GetType("Meta.Contents.Services." + key+",Meta.Contents.Services",false,true);
				if (ty != null)
				{					
					type = System.Activator.CreateInstance(ty);
				}
				Set(key, type);
			}
			return type;
		}
		/// <summary>
		/// 设置一个类实例
		/// </summary>
		public static void Set(string key, object o)
		{
			if (types == null)
			{
				types = new Hashtable();
			}
			types[key] = o;
		}
		/// <summary>
		/// 调用方法
		/// </summary>
		public static object InvokeMethd(string typeKey,string method,params object[] args)
		{
			try
			{
				object o = Get(typeKey);
				if (o == null)
					return null;
				// Method lookup ignores case and considers only public instance methods. An
				// unresolvable type key returns null instead of throwing.
				return o.GetType().InvokeMember(method, BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase, null,
					o, args);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
}
