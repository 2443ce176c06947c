/*
 * A dynamic tag that adds its cid attribute to the posted data and then defers to the base dynamic
 * rendering, so the callback made by the client script carries the cid.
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
    /// 内容树
    /// </summary>
	public class Ctree : DynamicTag
	{
        public Ctree():base("") { }
        public Ctree(string expression) : base(expression) { }
        public Ctree(string att, string par) : base(att, par) { }

        /// <summary>
        /// 解析标签内容,生成客户端用于回调的脚本
        /// </summary>
        /// <returns>客户端脚本</returns>
        public override string RenderContents()
        {
            string cid = Attributes["cid"];
            // The cid has to be in PostData before base.RenderContents runs, because the base
            // rendering builds the client callback from it.
            PostData.Add("cid", cid);
            return base.RenderContents();
        }

	}
}
