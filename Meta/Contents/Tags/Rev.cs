/*
 * Comment list tag whose data is loaded in the browser. At generation time, GetPostPage builds the
 * request address with a page placeholder p, the page size, content id, sort order and type.
 * SetAttributes posts the format, pager and paging function, and registers getclist(1) to run on
 * body load. When the request arrives, CreateObject resolves the content id, falling back to the
 * content of the newest comment. It then fills pageIndex, pageCount and totalCount for the pager
 * and returns the list.
 */
using System;
using System.Collections.Generic;
using Meta.Data;
using Meta.Generating.Tags;

namespace Meta.Contents.Tags
{
    /// <summary>
    /// 评论
    /// </summary>
    public class Rev : DynamicDataList
    {
        private string format;
        public Rev()
            : base()
        {
        }
        public Rev(string expression)
            : base(expression)
        {
        }
        public Rev(string att, string par)
            : base(att, par)
        {
            // Only this constructor stores a format; with the other constructors, format is null
            // when SetAttributes runs.
            this.format = par;
        }

        protected override string GetPostPage()
        {
            int pageSize = TypeParse.ToInt(Attributes["pagesize"], 10);
            string contentId = "";
            Content cn = this.Template.CurrentData as Content;
            if (cn != null)
                contentId = cn.ContentId.ToString();
            else
                contentId = this.Attributes["contentId"];
            if (string.IsNullOrEmpty(contentId))
                contentId = "'+___GetQuery('id')+'";
            int desc = Attributes.GetBool("desc") ? 1 : 0;
            int type = Attributes.GetInt("type", 0);
            // Example: page size 5 with desc set gives ?p='+p+'&s=5&id=<content id>&desc=1&type=0
            // after the base address.
            return base.GetPostPage() + "?p='+p+'&s=" + pageSize + "&id=" + contentId + "&desc=" + desc + "&type=" + type;
        }

        protected override string GetClientElement()
        {
            return Attributes["client"];
        }

        protected override Generating.Script CreateFunction()
        {
            return new Generating.Script("getclist", "p");
        }
        protected override void SetAttributes()
        {
            string pager = Attributes["Pager"];
            format = Generating.Contexts.Replace(format, this.Template);
            pager = Generating.Contexts.Replace(pager, this.Template);
            string fun = Attributes["fun"];
            if (string.IsNullOrEmpty(fun))
                fun = "getclist({0})";
            PostData.Add("format", format);
            PostData.Add("pager", pager);
            PostData.Add("fun", fun);
            this.Template.Script.RegisterBodyOnLoad("getlist", "getclist(1)");
        }
        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            int pageSize = TypeParse.ToInt(query.CurrentRequest["s"], 10);//每页数量
            if (pageSize < 1)
                pageSize = 10;
            pageIndex = TypeParse.ToInt(query.CurrentRequest["p"], 1);//当前页
            // The posted function becomes the pager's link format, e.g. javascript:getclist({0}).
            pageUrlFormat = "javascript:" + query["fun"];
            string contentId = query["contentid"];
            if (string.IsNullOrEmpty(contentId))
                contentId = query.CurrentRequest["id"];
            // An empty Guid is treated like a missing id, and the referring page's id is tried
            // instead.
            if (string.IsNullOrEmpty(contentId) || contentId == Guid.Empty.ToString())
            {
                contentId = query.RefRequest["id"];
            }
            if (string.IsNullOrEmpty(contentId))
            {
                contentId = Guid.Empty.ToString();
            }
            int desc = TypeParse.ToInt(query.CurrentRequest["desc"], 0);//排序方式,0:按发表时间，1：按热门程度、
            int type = TypeParse.ToInt(query.CurrentRequest["type"], 0);//评论类型
            try
            {
                Guid cid = new Guid(contentId);
                // Without a specific content item, the newest comment (fetched as a one-item page)
                // supplies the content whose comments are listed; with no comments at all, cid
                // stays empty.
                if (cid == Guid.Empty)
                {
                    //如果文章编号为空，加载最新评论
                    //获取最新评论的文章编号
                    ObjectSet es = Comments.GetComments(Guid.Empty, 1, 1, desc == 1);
                    if (es.List.Count > 0)
                    {
                        cid = ((Comment)es.List[0]).ContentId;
                    }
                }
                ObjectSet set = Comments.GetComments(cid, new int[] { type }, 1, pageIndex, pageSize, desc == 1);
                // pageCount rounds up: 21 comments at 10 per page give 20 / 10 + 1 = 3, and 0
                // comments give -1 / 10 + 1 = 1, because integer division truncates toward zero.
                pageCount = ((set.TotalCount - 1) / pageSize) + 1;
                totalCount = set.TotalCount;
                return set.List;
            }
            catch
            {
            }
            return null;
        }
    }
}
