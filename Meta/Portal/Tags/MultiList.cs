/*
 * Renders grouped lists as HTML. GetProvider supplies the groups as object arrays holding a group
 * value and its items. For each group, ToHtmlText writes the begin tag, then each item through
 * ItemFormat or the alternating format, then the end tag, with the separator format between
 * groups. Formats come from tag attributes unless they are set, and [@...] variables in item
 * formats are resolved by Variables.Replace.
 */
using System;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using System.Collections;
using Meta.Portal;
using Meta.Web.Controls;
using Meta.Controls;

namespace Meta.Portal.Tags
{
	public class MultiList : Tag
	{
		private string alte;
		private string format;
		private string separator;

		public MultiList(string expression)
			: base(expression)
		{
 
		}
		public MultiList(string expression,string inner)
			: base(expression,inner)
		{
 
		}

		/// <summary>
		/// The base returns null, which makes ToHtmlText output ItemFormat alone. Subclasses return
		/// the groups.
		/// </summary>
		protected virtual object[] GetProvider()
		{
			return null;
		}

		/// <summary>
		/// 备用样式
		/// </summary>
		public string AlternatingItemFormat
		{
			get {
				if (alte == null)
				{
					alte = _attributes["AlternatingItemFormat"];
				}
				if (alte != null)
					return alte;
				return "";
			}
			set { alte = value; }
		}

		/// <summary>
		/// 只支持单一format
		/// </summary>
		public string ItemFormat
		{
			get {
				if (format == null)
				{
					format = _attributes["ItemFormat"];
				}
				// A missing or empty ItemFormat falls back to the tag's default attribute.
				if (String.IsNullOrEmpty(format))
				{
					format = _attributes.GetDefaultAttribute;
				}
				if (format != null)
					return format;
				return "";
			}
			set { format = value; }
		}
		/// <summary>
		/// 分割样式
		/// </summary>
		public string SeparatorFormat
		{
			get {
				if (separator == null)
				{
					separator = _attributes["SeparatorFormat"];
				}
				if (String.IsNullOrEmpty(separator))
				{
					// SepFormat is read when SeparatorFormat is missing or empty.
					separator = _attributes["SepFormat"];
				}
				if (separator != null)
					return separator;
				return "";
			}
			set { separator = value; }
		}


		/// <summary>
		/// 获得IEnumerable
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		private IList GetSource(object o)
		{
			// A null source throws here.
			Type type = o.GetType();
			if (type.GetInterface("IList") != null)
			{
				return (IList)o;
			}
			else if (type.GetInterface("IListSource") != null)
			{
				System.ComponentModel.IListSource list = (System.ComponentModel.IListSource)o;
				// When the list source contains lists, the first one is taken. With an ITypedList,
				// the first property of the first row is read; otherwise the first element is cast
				// to IList. An empty outer list throws.
				if (list.ContainsListCollection)
				{
					//取出第一个列表
					IList ilist = list.GetList();
					if (ilist.Count == 0)
					{
						throw new Exception("datasource is null");
					}
					System.ComponentModel.ITypedList tl = ilist as System.ComponentModel.ITypedList;
					if (tl != null)
					{
						return (IList)tl.GetItemProperties(new System.ComponentModel.PropertyDescriptor[0])[0].GetValue(ilist[0]);
					}
					return (IList)ilist[0];
				}
				else
				{
					return list.GetList();
				}
			}
			throw new Exception("not IList or IListSource");

		}
		/// <summary>
		/// 输出 不支持XML标签
		/// </summary>
		/// <returns></returns>
		public override string ToHtmlText()
		{
			try
			{
				object[] arr = GetProvider();
				if (arr == null)
				{
					return this.ItemFormat;
				}

				string text = "";
				//array group
				bool fs = true;
				foreach (object g in arr)
				{
					object[] os = (object[])g;
					// A group array with fewer than two elements renders only a separator plus
					// ItemFormat, and none before the first group.
					if (os.Length < 2)
					{
						if (!fs)
							text = text + this.SeparatorFormat + this.ItemFormat;
						fs = false;
						continue;
					}
					Object group = os[0];
					if (!fs)
					{
						text += Formatting.TypeFormatting.Format(group, this.SeparatorFormat);
					}
					IList items = GetSource(os[1]);
					// Toggles on each item, so items 0, 2 and 4 use ItemFormat, and items 1, 3 and
					// 5 use AlternatingItemFormat when it is non-empty.
					bool bt = false;
					text += Formatting.TypeFormatting.Format(group, BeginTag);
					for (int i = 0; i < items.Count; i++)
					{
						Object o = items[i];
						string format = ItemFormat;
						if (bt)
						{
							if (!String.IsNullOrEmpty(AlternatingItemFormat))
								format = AlternatingItemFormat;
							bt = false;
						}
						else
						{
							bt = true;
						}
						format = Variables.Replace(format, this.Attributes);
						text += Formatting.TypeFormatting.Format(o, format);
					}
					text += Formatting.TypeFormatting.Format(group, EndTag);
					fs = false;
				}
				return text;
			}
			catch (Exception ex)
			{
				// Any failure returns the exception text in place of the HTML.
				return ex.ToString();
			}
		}
	}
}
