/*
 * Lists members on the server from the tag's attributes. All attributes are passed to
 * ProfileAccess.Search as filters, and the total is written to the template. When pagin is on, the
 * page index follows the template and the page count is computed for paging.
 */
using System.Collections.Generic;

using Meta.Generating.Tags;
using System.Collections.Specialized;

using Meta.Passport;

namespace Meta.Member.Tags
{
    public class Mbs : DataList
    {
        public Mbs(string expression)
            : base(expression)
        {

        }
        public Mbs(string att, string par)
            : base(att, par)
        {

        }

        protected override object GetProvider()
        {
            int pagesize = Attributes.GetInt("pagesize");
            int pageIndex = Attributes.GetInt("pageIndex", 1);
            int type = Attributes.GetInt("type");

            int RoleID = Attributes.GetInt("r");
            int RoleID_e = Attributes.GetInt("re");
            bool pagin = Attributes.GetBool("pagin");
            // With pagination on, the template's page index takes precedence over the pageIndex
            // attribute.
            if (pagin)
                pageIndex = Template.PageIndex;

            NameValueCollection nameValue = new NameValueCollection();
            foreach (string str in Attributes.Keys)
            {
                nameValue.Add(str, Attributes[str]);
            }

            var list = ProfileAccess.Search("", 2, type, nameValue, RoleID, RoleID_e, pageIndex, pagesize, new string[0]);
            Template.Attributes["total"] = list.TotalCount.ToString();

            if (pagin)
            {
                // Integer division, plus one when there is a remainder, rounds up: 101 members at
                // 50 a page give 2 + 1 = 3 pages.
                int PageCount = list.TotalCount / pagesize;
                if (list.TotalCount % pagesize > 0)
                    PageCount++;
                Template.Attributes["pageall"] = PageCount.ToString();
                if (PageCount > 1 && PageCount > Template.PageIndex)
                {
                    Template.HasMorePages = true;
                }
                Template.Attributes["pagecount"] = PageCount.ToString();
                // Paging stops offering more pages beyond page 100.
                if (Template.PageIndex > 100)
                    Template.HasMorePages = false;

            }

            return list.List;
        }
    }
}
