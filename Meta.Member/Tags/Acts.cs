/*
 * A template tag that shows a paged list of member interactions loaded on the client.
 * SetAttributes registers an onload call to a generated load<type><ID>(1) function, and
 * GetPostPage builds the request URL from page size, type and user id. CreateObject serves each
 * request by fetching the page, numbering its items and setting the paging counts.
 */
using System.Collections.Generic;
using Meta.Data;
using Meta.Passport;
using Meta.Generating;
using Meta.Generating.Tags;

namespace Meta.Member.Tags
{
    /// <summary>
    /// 标签：会员互动数据列表
    /// </summary>
    public class Acts : DynamicDataList
    {
        string format;

        #region 构造

        public Acts()
            : base("")
        {
        }

        public Acts(string expression)
            : base(expression)
        {
        }

        public Acts(string att, string par)
            : base(att, par)
        {
            // Only this constructor keeps a format; the others leave the "format" post value null.
            format = par;
        }

        #endregion

        protected override string GetClientElement()
        {
            return Attributes["client"];
        }

        protected override void SetAttributes()
        {
            PostData.Add("format", format);
            // The {0} placeholder stays in the string; CreateObject turns it into pageUrlFormat
            // for the page links.
            PostData.Add("fun", "loaddata" + this.ID + "({0})");
            PostData.Add("pager", Attributes["Pager"]);

            this.Template.Script.RegisterBodyOnLoad("load" + Attributes["type"] + this.ID, "load" + Attributes["type"] + this.ID + "(1)");
        }

        protected override string GetPostPage()
        {
            int pageSize = TypeParse.ToInt(Attributes["pagesize"], 10);
            string type = Attributes["type"];
            int uid = TypeParse.ToInt(Attributes["uid"]);

            string url = base.GetPostPage() + "?s=" + pageSize + "&t=" + type;

            // The u parameter is appended only when uid is 0 or more.
            if (uid > -1)
            {
                url += "&u=" + uid;
            }

            return url;
        }

        protected override Script CreateFunction()
        {
            string name = "load" + Attributes["type"] + this.ID;

            return new Script(name, new string[] { "p" });
        }

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            int pageSize = TypeParse.ToInt(query.CurrentRequest["s"], 10);
            pageIndex = TypeParse.ToInt(query.CurrentRequest["p"], 1);
            pageUrlFormat = "javascript:" + query["fun"];

            int uid = TypeParse.ToInt(query.Get("u"));
            string type = query.Get("t");

            // A negative u falls back to the signed-in user; anonymous requests keep the negative
            // id.
            if (uid < 0 && Authentication.IsAuthenticated)
            {
                uid = Users.CurrentUser.UserId;
            }

            ObjectSet os = Interactions.GetDataByOwnerId(type, uid, pageIndex, pageSize);

            // Rows are numbered across pages: page 3 with size 10 starts at 21.
            int index = (pageIndex - 1) * pageSize + 1;
            foreach (Interaction item in os.List)
            {
                item["listindex"] = index.ToString();
                index++;
            }

            // Ceiling division: 25 items at size 10 give 24/10+1 = 3 pages, and zero items give 1
            // page.
            pageCount = (os.TotalCount - 1) / pageSize + 1;
            totalCount = os.TotalCount;

            return os.List;
        }
    }
}
