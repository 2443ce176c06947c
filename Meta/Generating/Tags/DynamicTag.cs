/*
 * Renders a placeholder whose content is fetched later through a client callback. RenderContents
 * runs SetAttributes, encodes each PostData value, and registers a script with the template that
 * posts the encoded type name and data to the callback page, which places the answer into the
 * target element. When the callback arrives, GetCallbackResult wraps the request in a DynamicQuery
 * and passes it to Export. Subclasses fill PostData in SetAttributes and override Export; the base
 * Export returns empty content.
 */
using System;
using System.Collections.Specialized;
using System.Web;

namespace Meta.Generating.Tags
{
    /// <summary>
    /// 由客户端回调 tag.ashx 取得内容的标签: 页面中写出调用脚本(PostData 加密后随请求发回),
    /// 回调时由 Export 生成内容, 放入 GetClientElement 所指的元素
    /// </summary>
    public class DynamicTag : Tag, ICallback
    {
        /// <summary>
        /// Filled by SetAttributes just before encoding, so values added after RenderContents are
        /// not sent.
        /// </summary>
        private NameValueCollection postData = new NameValueCollection();
        private string element;

        public DynamicTag() : base("") { }

        public DynamicTag(string expression) : base(expression) { }

        public DynamicTag(string att, string par) : base(att, par) { }

        public NameValueCollection PostData
        {
            get { return postData; }
        }

        protected virtual void SetAttributes() { }

        /// <summary>
        /// 回调地址 tag.ashx, 子类在其后加查询参数
        /// </summary>
        protected virtual string GetPostPage()
        {
            GeneratConfig g = GeneratConfig.GetConfig();
            // With AbsolutePath set, the URL starts from the configured site address; otherwise it
            // starts from the application path.
            return (g.AbsolutePath ? g.SiteUrl : MContext.ApplicationPath) + "/tag.ashx";
        }

        /// <summary>
        /// 调用回调的脚本函数; 默认在页面载入时执行
        /// </summary>
        protected virtual Script CreateFunction()
        {
            // The element id is part of the function name, so several tags on one page get
            // distinct functions.
            Script function = new Script("___dyn_" + GetElement());
            function.Startup = true;
            return function;
        }

        /// <summary>
        /// 接收内容的页面元素(属性 client); 没有时为标签自己写出的元素
        /// </summary>
        protected virtual string GetClientElement()
        {
            return Attributes["client"];
        }

        private string GetElement()
        {
            if (element == null)
            {
                // Computed once and cached, so the function name and the span id agree. Without an
                // ID, a new GUID in 32-digit form is used.
                element = string.IsNullOrEmpty(ID) ? "dyn" + Guid.NewGuid().ToString("N") : ID;
            }
            return element;
        }

        public override string RenderContents()
        {
            SetAttributes();
            string data = "";
            foreach (string key in postData.Keys)
            {
                if (data.Length > 0) data += "&";
                // Keys are sent as written and only values are encoded; a null value is sent as an
                // encoded empty string.
                data += key + "=" + DynamicCreater.DESEncode(postData[key] ?? "");
            }
            string client = GetClientElement();
            bool own = string.IsNullOrEmpty(client);
            if (own) client = GetElement();
            Script function = CreateFunction();
            function.PostUrl = GetPostPage();
            function.ReceiveElement = client;
            function.Add(DynamicCreater.DESEncode(GetType().AssemblyQualifiedName), data);
            this.Template.Track.Add(function);
            // A span is written only when no client attribute names an existing element.
            return own ? "<span id='" + client + "'></span>" : "";
        }

        protected virtual string Export(DynamicQuery query)
        {
            return "";
        }

        public string GetCallbackResult(HttpRequest request)
        {
            return Export(new DynamicQuery(request));
        }
    }
}
