/*
 * A form tag that accepts a member review posted through a callback. It builds a Tagged record for
 * the target member from the request and appends it through Interactions. It then returns a script
 * that sends the browser back to the referring page with a thank-you alert, or on any error the
 * script from GetBackScript with the message.
 */
using System;
using System.Web;

using Meta.Data;
using System.Web.UI.WebControls;
using Meta.Passport;
using Meta.Contents;
using Meta.Generating;
using Meta.Generating.Tags;

namespace Meta.Member.Tags
{
    /// <summary>
    /// 标签：会员点评发表表单标签
    /// </summary>
    public class TagPost : FormTag
    {
        #region 构造

        public TagPost()
            : base("")
        {
        }

        public TagPost(string expression)
            : base(expression)
        {
        }

        public TagPost(string att, string par)
            : base(att, par)
        {
        }

        #endregion

        /// <summary>
        /// 获取回调结果
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public override string GetCallbackResult(HttpRequest request)
        {
            try
            {
                DynamicQuery query = DynamicQuery.CreateQuery(request);
                int oid = TypeParse.ToInt(request["userid"]);
                // The target member id is taken from the "userid" request value, then the query's
                // "uid", then the raw "uid" request value; the first non-negative one is used.
                if (oid < 0)
                {
                    oid = TypeParse.ToInt(query.Get( "uid"));
                }

                if (oid < 0)
                {
                    oid = TypeParse.ToInt(request["uid"]);
                }
                if (oid < 0)
                {
                    return GetBackScript("未指明要点评的会员！");
                }

                Tagged tag = new Tagged();
                tag.OwnerId = oid;
                tag.UserId = Users.CurrentUser.UserId;
                tag.UserName = Users.CurrentUser.UserName;
                tag.CreateDate = DateTime.Now;
                tag.IPAddress = MContext.GetUserIP();
                // The body is URL-decoded first and then HTML-encoded, so any markup is stored as
                // text.
                tag.Body = HttpUtility.HtmlEncode(HttpUtility.UrlDecode(request["body"]));
                tag.Grade = TypeParse.ToInt(request["grade"]);

                Interactions.Access( Tagged.EntityCode,tag, ActionType.Append);
            }
            catch (Exception ex)
            {
                // Any failure, including one from Interactions.Access, goes back to the client as
                // the encoded exception message.
                return GetBackScript(HttpUtility.JavaScriptStringEncode(ex.Message));
            }

            // The referrer URL is JavaScript-encoded because it is placed inside a quoted script
            // string.
            return "<script>window.location.href='" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.UrlReferrer.ToString()) + "';alert('提交成功,感谢您的参与！');</script>";

        }
    }
}
