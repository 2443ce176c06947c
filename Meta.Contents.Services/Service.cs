/*
 * Base class for the content services. It copies values between objects with matching property
 * names and reads the calling user from the remoting logical call context.
 */
using System;

namespace Meta.Contents.Services
{
	public class Service
	{
		/// <summary>
		/// 将具有相同成员的对象数据复制
		/// </summary>
		/// <param name="src"></param>
		/// <param name="o"></param>
		public void Copy(object src, object o)
		{			
			System.Type type = o.GetType();
			System.Reflection.PropertyInfo[] ps = type.GetProperties();
			System.Type type1 = src.GetType();
			foreach (System.Reflection.PropertyInfo p in ps)
			{
				// Properties match by exact name. Target properties with no source counterpart or
				// no setter are left unchanged.
				System.Reflection.PropertyInfo pp = type1.GetProperty(p.Name);
				if (pp != null && p.CanWrite)
				{
					p.SetValue(o, pp.GetValue(src, null), null);
				}
			}
		}
		/// <summary>
		/// 当前用户
		/// </summary>
		public Meta.Passport.User CurrentUser
		{
			get
			{
				// The UserToken travels in the logical call context. With no token or a NULL
				// token, the property returns null.
				Meta.Contents.Common.UserToken u = System.Runtime.Remoting.Messaging.CallContext.LogicalGetData("UserToken")as Meta.Contents.Common.UserToken;
				if (u != null && !u.IsNULL)
					return Meta.Passport.BasePassportDataProvider.Instance.GetUser(-1, u.UserName);
				return null;
			}
		}
	}
}
