/*
 * Renders the visitor's browsing history through a client callback. At render time the tag posts
 * its format and registers loadhislist() on body load. The callback URL carries the page size and
 * content type. On the callback, CreateObject reads the browsing_history cookie, takes the
 * comma-separated ids stored under that type, and loads up to s contents in cookie order.
 */
using System; 
using System.Collections.Generic;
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
    /// 历史记录
    /// </summary>
    public class HisList : DynamicDataList
    {
        public HisList() : base("") { }
        public HisList(string expression) : base(expression) { }
        public HisList(string att, string par) : base(att, par) 
        {
            // The par text is kept as the item format and resolved against the template in
            // SetAttributes.
            this.format = par;
        }

        private string format;
        protected override string GetClientElement()
        {
            return Attributes["client"];
        }

        protected override void SetAttributes()
        {
            this.format = Contexts.Replace(this.format, this.Template);
            PostData.Add("format", this.format);

            // The history loads on every page view, because loadhislist() runs on body load.
            Template.Script.RegisterBodyOnLoad("loadhislist", "loadhislist()");
        }

        protected override string GetPostPage()
        {
            string type = Attributes["type"];
            int pagesize = TypeParse.ToInt(Attributes["pagesize"], 20);
            // The type is written to the URL as t; CreateObject uses it both as the cookie sub-key
            // and as the content type.
            return base.GetPostPage() + "?s=" + pagesize + "&t=" + type;
        }

        protected override Script CreateFunction()
        {
            return new Script("loadhislist");
        }

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            int size = TypeParse.ToInt(query.CurrentRequest["s"], 20);
            string type = query.CurrentRequest["t"];
            HttpCookie ck_cts = HttpContext.Current.Request.Cookies["browsing_history"];
            List<Content> list = new List<Content>();
            if (ck_cts != null)
            {
                // The cookie keeps one comma-separated id list per content type, stored under the
                // type name.
                string ids = ck_cts.Values[type];
                if (!string.IsNullOrEmpty(ids))
                {
                    string[] allids = ids.Split(',');
                    // At most size ids are used, in cookie order. With size 20 and ids "5,9,12",
                    // only the three indices 0 to 2 are loaded. Ids whose content no longer exists
                    // are skipped, so the list can be shorter.
                    for (int i = 0; i < size; i++)
                    {
                        if (i < allids.Length)
                        {
                            Content cts = Accessor.GetContent(type, TypeParse.ToInt(allids[i]));
                            if (cts != null)
                            {
                                list.Add(cts);
                            }
                        }
                    }
                }
            }
            // With no cookie, or nothing stored for the type, an empty list is returned rather
            // than null.
            return list;
        }

    }

}
