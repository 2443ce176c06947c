/*
 * Renders a form tag whose post target carries the group id from the gid attribute, and handles
 * the posted form by building a link record and inserting it through LinkAccess. Every outcome,
 * including validation failure and exceptions, answers with a script that sends the browser back
 * to the referring page and shows an alert.
 */
using System;
using Meta.Generating.Tags;
using Meta.Passport;
using System.Web;
using Meta.Controls;
using Meta.Data;

namespace Meta.Plugin
{
    public class AddLink : FormTag
    {
        public AddLink() : base("") { }
        public AddLink(string expression) : base(expression) { }
        public AddLink(string att, string par) : base(att, par) { }

        protected override string GetPostPage()
        {
            // The gid value appended here is what GetCallbackResult later reads back through
            // request["gid"] to set the link's group.
            return base.GetPostPage()+"?gid="+Attributes.GetInt("gid");
        }

        public override string GetCallbackResult(HttpRequest request)
        {
            Link o = new Link();
            try
            {
                o.Title = request["title"];
                o.Url = request.Form["url"] ?? request.QueryString["url"]; // request["url"] would fall back on the server variable URL
                o.ImageUrl = request["imageurl"];
                o.Description = request["des"];
                o.Traffic = 0;
                o.SortOrder = -2;
                o.GroupId = TypeParse.ToInt(request["gid"]);
                o.Enable = false;
                // Title and Url are checked only after the object is filled; if either is empty,
                // the method returns before LinkAccess is called, so nothing is saved.
                if (string.IsNullOrEmpty(o.Title) || string.IsNullOrEmpty(o.Url))
                {
                    return "<script>window.location.href='" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.UrlReferrer.ToString()) + "';alert('必须填写网站名称和地址!');</script>";
                }
                LinkAccess.Access(o, ActionType.Add);
            }
            catch (Exception ex)
            {
                // Any exception thrown while filling or saving becomes the alert text, escaped for
                // a JavaScript string, instead of reaching the page.
                return "<script>window.location.href='" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.UrlReferrer.ToString()) + "';alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "!');</script>";
            }
            return "<script>window.location.href='" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.UrlReferrer.ToString()) + "';alert('提交成功！');</script>";
        }
    }
}
