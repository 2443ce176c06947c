/*
 * Base for tags whose content is built during a callback. Export asks the subclass for data
 * through CreateObject, renders that data with a DataList using the query's "format", and appends
 * a DPager when "pager" is given. It finishes with an optional callback marker. Subclasses
 * override CreateObject, SetDataList and GetTagTypeForChildObject.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using Meta.Diagnostics;

namespace Meta.Generating.Tags
{
	/// <summary>
	/// 动态数据列表
	/// </summary>
	public class DynamicDataList : DynamicTag,IObjectProvider
	{
		public DynamicDataList()
			: base()
		{

		}

		public DynamicDataList(string expression)
			: base(expression)
		{

		}

		public DynamicDataList(string att, string par)
			: base(att, par)
		{

		}

		protected virtual void SetDataList(DataList dl)
		{

		}

		/// <summary>
		/// Copied into DPager after CreateObject runs, so subclasses set these paging fields inside
		/// CreateObject.
		/// </summary>
		protected int pageIndex = 0;

		protected int pageCount = 0;

		protected int totalCount = 0;

		protected string pageUrlFormat = null;



		NameValueCollection postData = new NameValueCollection();

		protected override string Export(DynamicQuery query)
		{
		    string errMsg = "";
		    data = CreateObject(query, ref errMsg);
			// The default CreateObject always reports an error, so a subclass must override it and
			// leave errMsg empty to get any output.
			if (!string.IsNullOrEmpty(errMsg))
				return "lormetia_fun:alert('" + errMsg + "')";
			try
			{
				string format = query["format"];

				DataList dl = new DataList("", format);

				Type type = GetTagTypeForChildObject();
				if (type != null)
				{
					dl._ChildType = type;
				}


				SetDataList(dl);

				dl.CurrentData = data;

				string ShowBody = dl.Render();

                string pager = query["pager"];
				if(!string.IsNullOrEmpty(pager))
                {

                    DPager page = new DPager("", pager);
                    page.PageUrlFormat = pageUrlFormat;
                    page.TotalCount = totalCount;
                    page.PageIndex = pageIndex;
                    page.PageCount = pageCount;

					string ShowPager = page.Render();

					ShowBody += ShowPager;
                }

				// "call" must be a dotted identifier; it is appended as "#lormetia_fun#name()"
				// after the body.
				string fun = query.CurrentRequest["call"];

				if (!string.IsNullOrEmpty(fun)
					&& Regex.IsMatch(fun, @"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*$"))
					ShowBody += "#lormetia_fun#" + fun + "()";
				
                return ShowBody;

			}
			catch (Exception ex)
			{
                // Any rendering failure is logged and yields "".
                Log.WriteErrorX(ex.ToString());
				return "";

			}

		}


		protected virtual Type GetTagTypeForChildObject()
		{

			return null;
		}



		protected virtual object CreateObject(DynamicQuery query, ref string errMsg)
		{
			errMsg = "未处理数据";
			return null;

		}
		/// <summary>
		/// Kept after Export, so GetObject returns the last result, or null before any export.
		/// </summary>
		object data;

        public object GetObject()
        {
            return data;
        }
	}

}
