/*
 * Displays one object through a callback. During page rendering, SetAttributes posts the tag's
 * inner text as the format. When the callback arrives, Export calls CreateObject and renders that
 * format with a DataView, which pulls the object back through GetObject. Subclasses override
 * CreateObject to supply the object; the base version sets an error message, so a tag that does
 * not override it always answers with an alert.
 */
using System;
using Meta.Diagnostics;

namespace Meta.Generating.Tags
{
    /// <summary>
    /// 回调时显示一个对象的动态标签: CreateObject 取得对象, 以发回的 format 显示
    /// </summary>
    public class DynamicDataView : DynamicTag, IObjectProvider
    {
        private object data;

        public DynamicDataView() : base() { }

        public DynamicDataView(string expression) : base(expression) { }

        public DynamicDataView(string att, string par) : base(att, par) { }

        protected override void SetAttributes()
        {
            PostData.Add("format", Attributes.GetDefaultAttribute);
        }

        protected override string Export(DynamicQuery query)
        {
            string errMsg = "";
            // The object is kept in the field because the view fetches it through
            // IObjectProvider.GetObject, so CreateObject must run before Render.
            data = CreateObject(query, ref errMsg);
            if (!string.IsNullOrEmpty(errMsg))
                return "lormetia_fun:alert('" + errMsg + "')";
            try
            {
                // The indexer decodes the format value that was encoded when the page rendered.
                DataView view = new DataView("", query["format"]);
                view.ObjectProvider = this;
                return view.Render();
            }
            catch (Exception ex)
            {
                // Render failures are logged whatever the trace level and leave the element empty.
                Log.WriteErrorX(ex.ToString());
                return "";
            }
        }

        protected virtual object CreateObject(DynamicQuery query, ref string errMsg)
        {
            errMsg = "未处理数据";
            return null;
        }

        public object GetObject()
        {
            return data;
        }
    }
}
