/*
 * Tag that lists the latest comments of one content item through a script data list. When the page
 * is generated, GetPostPage appends the content id to the request address, taken from the
 * template's current Content or else the contentId attribute, together with the count. When that
 * request arrives, CreateObject reads both values back and returns the first page of that
 * content's comments.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Meta.Generating.Tags;
namespace Meta.Contents.Tags
{
    /// <summary>
    /// 最新评论
    /// </summary>
    public class JRev : Meta.Generating.Tags.ScriptDataList
    {
        public JRev()
            : base("")
        {
        }
        public JRev(string expression)
            : base(expression)
        {
        }
        public JRev(string att, string par)
            : base(att, par)
        {
        }
        protected override string GetPostPage()
        {
            Content cn = this.Template.CurrentData as Content;
            string contentId = "";
            if (cn != null)
                contentId = cn.ContentId.ToString();
            else
                contentId = this.Attributes["contentId"];
            // count defaults to 10 when the attribute is not set.
            int count = this.Attributes.GetInt("count", 10);
            return base.GetPostPage() + "&id=" + contentId + "&c=" + count;
        }
        protected override object CreateObject(HttpRequest request)
        {
            try
            {
                // A missing or malformed id makes the Guid constructor throw; the catch then
                // returns the error text as the data instead of a list.
                Guid contentId = new Guid(request["id"]);
                int pageSize = TypeParse.ToInt(request["c"], 10);
                // A count below 1 falls back to 10.
                if (pageSize < 1)
                    pageSize = 10;
                return Comments.GetComments(contentId, 1, 1, pageSize, false).List;
            }
            catch (Exception ex)
            {
                return "错误：" + ex.Message;
            }
        }
    }

}
