/*
 * Stores a comment built from request values when the control loads, and renders nothing itself.
 * Values come from "contentid", "contenttype", "body", "subject" and "ano"; any exception, such as
 * new Guid rejecting a missing or malformed contentid, is caught and its message written to the
 * response instead.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Common;
namespace FendeVo.Controls
{
    /// <summary>
    /// 提交评论时的入口
    /// </summary>
    public class CommentHandler : WebControl
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Meta.Web.CurrentContext ctx = MContext.Current;
            HttpRequest req = Page.Request;
            try
            {
                Comment comment = new Comment();
                comment.ContentId = new Guid(req["contentid"]);
                comment.Dateline = DateTime.Now;
                comment.ContentType = req["contenttype"];
                // The body is HTML-encoded before it is stored, so markup in it stays text.
                comment.Content = HttpUtility.HtmlEncode(req["body"]);
                comment.UserIP = req.UserHostAddress;
                // "ano" equal to "1" or an unauthenticated request gives the anonymous name;
                // otherwise the user's nickname is used.
                comment.UserName = req["ano"] == "1" || !ctx.IsAuthenticated ? "匿名" : ctx.User.NickName;
                comment.Subject = req["subject"];
                Comments.Access(comment, ObjectAction.Create);
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("<div>" + ex.Message + "</div>");
            }
        }

        private string GetPostData()
        {
            byte[] buffer = new byte[Page.Request.InputStream.Length];
            Page.Request.InputStream.Read(buffer, 0, (int)Page.Request.InputStream.Length);
            return Encoding.Default.GetString(buffer);
        }

        /// <summary>
        /// Left empty so the control adds no markup to the page.
        /// </summary>
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
        }
        

    }
}
