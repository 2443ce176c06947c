/*
 * MsgView is a dynamic data view that shows the message named by the id parameter in the referring
 * page's query string, loaded through MessageAccess. When there is no referrer, no positive id or
 * no such message, it sets an error text and returns null.
 */
using Meta.Generating.Tags;
using Meta.Data;
namespace Meta.Plugin
{
    	/// <summary>
    	/// MsgView 的摘要说明
    	/// </summary>
    	public class MsgView:DynamicDataView
    	{
            public MsgView()
                : base("")
            { }
            public MsgView(string expression)
                : base(expression)
            { }
            public MsgView(string att, string par)
                : base(att, par)
            { }
            protected override object CreateObject(DynamicQuery query, ref string errMsg)
            {
                var referrer = query.CurrentRequest.UrlReferrer;
                var urlref = referrer != null ? referrer.Query : "";
                if( urlref.Length > 0)
                {
                    // Uri.Query starts with '?', which is dropped before parsing, so ?id=12&p=2
                    // yields id 12.
                    urlref =  urlref.Substring(1);
                    UrlParams ups = new UrlParams(urlref);
                    int id = TypeParse.ToInt(ups["id"]);
                    if(id > 0)
                    {
                        Message msg =  MessageAccess.GetMessage(id, true);
                        if (msg != null)
                            return msg;
                    }
                }
                errMsg = "数据不存在！";
                return null;
            }
    	}
}
