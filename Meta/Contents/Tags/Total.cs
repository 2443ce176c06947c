/*
 * Renders a script tag that sends its get and id attributes with its callback. On the callback, it
 * loads the channel's statistics for that id and formats the requested field from them as the
 * script result.
 */
using System.Data.Common;
using System.Web;
using System.Web.UI;

using Meta;
using Meta.Data;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Formatting;
using Meta.Passport;
using Meta.Tasking;
using Meta.Security;



namespace Meta.Contents.Tags
{
    /// <summary>
    /// 内容统计
    /// </summary>
    public class Total : ScriptTag
    {
        public Total() : base("") { }
        public Total(string expression) : base(expression) { }
        public Total(string att, string par) : base(att, par) { }

        /// <summary>
        /// 解析标签内容,生成客户端用于回调的脚本
        /// </summary>
        /// <returns>客户端脚本</returns>
        public override string RenderContents()
        {
            // These keys match the request["get"] and request["id"] reads in GetCallbackResult.
            PostData.Add("get", Attributes["get"]);
            PostData.Add("id", Attributes["id"]);
            return base.RenderContents();
        }

        private ChannelStatistical cs;
        /// <summary>
        /// 根据回调请求返回要在客户端执行的脚本
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns>客户端脚本</returns>
        public override string GetCallbackResult(HttpRequest request)
        {
            int id = TypeParse.ToInt(request["id"]);
            string get = request["get"];
            // A missing or unparsable id, which gives -1 here, or an empty get yields an empty
            // result.
            if (id == -1 || string.IsNullOrEmpty(get)) return "";

            cs = ChannelStatistical.ToCount(id);
            // The get value becomes a format placeholder, so get=view gives "{view}", which is
            // filled from the statistics object.
            return TypeFormatting.Format(cs, "{" + get + "}");
        }
    }
}
