/*
 * Template tag listing the current user's favorites of a given type, one page at a time,
 * defaulting to 10 per page and page 1. It writes total into the template attributes. With pagin
 * set, it also writes pageall and pagecount, both holding the computed page count.
 */
using System;
using System.Collections.Generic;
using Meta.Generating.Tags;
using Meta.Data;

namespace Meta.Member.Tags
{
    /// <summary>
    /// 用户收藏
    /// </summary>
    public class Fav : DataList
    {
        public Fav() : base("") { }
        public Fav(string expression) : base(expression) { }
        public Fav(string att, string par) : base(att, par) { }
        protected override Object GetProvider()
        {
            int pageSize = 10;
            pageSize=this.Attributes.GetInt("pagesize",10);
            int pageIndex = 0;
            pageIndex = this.Attributes.GetInt("pageIndex", 1);
            int type = this.Attributes.GetInt("type");
            bool pagin = this.Attributes.GetBool("pagin");
            // With pagin set, the template's own page index replaces the pageIndex attribute.
            if (pagin)
                pageIndex = this.Template.PageIndex;
            int userId = Meta.Passport.Users.CurrentUser.UserId;
            ObjectSet os=ProfileAccess.GetFavorites(userId,type,pageIndex,pageSize);
            this.Template.Attributes["total"] = os.TotalCount.ToString();
            if (pagin)
            {
                // Example: 21 favorites at 10 per page give 3 pages, and HasMorePages is set while
                // the template page is below 3.
                int pcount=os.TotalCount/pageSize;
                if(os.TotalCount%pageSize>0)
                    pcount++;
                this.Template.Attributes["pageall"] = pcount.ToString();
                if (pcount > 1 && pcount > this.Template.PageIndex)
                    this.Template.HasMorePages=true;
                this.Template.Attributes["pagecount"] = pcount.ToString();
                // Past page 100, no further pages are reported.
                if(this.Template.PageIndex>100){
                    this.Template.HasMorePages=false;
                }
            }
            return os.List;
        }
    }
}
