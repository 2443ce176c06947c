/*
 * Supplies a data list with approved contents of one type, paged by the pageindex and pagesize
 * attributes. The contents are chosen either by the pid Guid or, when pid is empty, by the cid
 * integer.
 */
using System; 
using System.IO.Compression;
using System.Data;
using System.Web;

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
    /// 内容数据
    /// </summary>
    public class Cts : DataList
    {
        public Cts(string expression) : base(expression) { }
        public Cts(string att, string par) : base(att, par) { }
        
        protected override object GetProvider()
        {
            int cid = Attributes.GetInt("cid");
            Guid pid = Attributes.GetGuid("pid");

            string type = Attributes["type"];

            int pageindex = Attributes.GetInt("pageindex");
            if (pageindex < 1) pageindex = 1;
            int pagesize = Attributes.GetInt("pagesize");
            // A missing or non-positive pagesize defaults to 100, not 1.
            if (pagesize < 1) pagesize = 100;

            ObjectSet set = null;
            // A non-empty pid takes precedence, and cid is then ignored.
            if (pid != Guid.Empty)
            {
                set = Accessor.GetContents(type, pid, ApproveState.Yes, pageindex, pagesize);
            }
            else
            {
                set = Accessor.GetContents(type, cid, ApproveState.Yes, pageindex, pagesize);
            }

            // Only the list is returned. The set's total count is dropped, so this tag offers no
            // pager data.
            return set.List;

        }
    }

}
