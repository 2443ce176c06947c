/*
 * Reflection helpers for tag design. They list a method's parameter names and description, list
 * the browsable properties of a method's return type (or of a generic List's element type) with
 * their descriptions, and test whether an object is a list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using System.Collections;

namespace Meta.Generating
{
	public class TypeInfo
	{
		/// <summary>
		/// The method must exist under that name with a single overload.
		/// </summary>
		public static string[] GetParameters(Type otype,string method,ref string description){
			MethodInfo m=otype.GetMethod(method);
			Attribute[] aries=Attribute.GetCustomAttributes(m,false);
			foreach(Attribute a in aries)
			{
				if(a.GetType()==typeof(DescriptionAttribute))
				{
					description= ((DescriptionAttribute)a).Description;
					break;
				}
			}
			ParameterInfo[] parameters=m.GetParameters();
			string[] result=new string[parameters.Length];
			for(int i=0;i<parameters.Length;i++){
				result[i]=parameters[i].Name;
			}
			return result;
		}


		public static string[] GetProperties(Type otype, string method, ref string[] description)
		{
			MethodInfo m = otype.GetMethod(method);
			Type type = m.ReturnType;
			// A List<T> return type is reduced to T by stripping its full name. Example:
			// 'System.Collections.Generic.List`1[[Ns.Item, Asm]]' becomes 'Ns.Item, Asm', which
			// Type.GetType resolves.
			if (type.FullName.Length > 31 && type.FullName.Substring(0, 31) == "System.Collections.Generic.List") {
				string name = type.FullName;
				name = name.Replace("System.Collections.Generic.List`1[[", "");
				name = name.Replace("]]", "");
				type = Type.GetType(name);
			}
			List<string> ps = new List<string>();
			PropertyInfo[] properties = type.GetProperties();
		
			List<string> pd = new List<string>();
			foreach (PropertyInfo pri in properties)
			{
				bool isbrowse = true;
				string desp = "";

				Attribute[] aries = Attribute.GetCustomAttributes(pri, false);
				foreach (Attribute a in aries)
				{					
					if (a.GetType() == typeof(BrowsableAttribute))				
						isbrowse = ((BrowsableAttribute)a).Browsable;				
					else if (a.GetType() == typeof(DescriptionAttribute))					
						desp = ((DescriptionAttribute)a).Description;					
				}
				// Properties without a BrowsableAttribute are included, with an empty description
				// when none is declared.
				if (isbrowse)
				{
					ps.Add(pri.Name);
					pd.Add(desp);
				}
				properties = null;

			}			
			description = pd.ToArray();
			return ps.ToArray();
		}

		public static bool IsList(object o)
		{
			Type type = o.GetType();
			return type.GetInterface("IList") != null || type.GetInterface("IListSource") != null;
		}
	}
}
