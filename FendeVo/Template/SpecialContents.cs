/*
 * Lists one page of contents of the tag's content type for a special, found from the tag's
 * specialId or, when that is -1, from the template's. The special's comma-separated SpecialCode
 * values go to Contents.GetContents together with the special id, page and sort order. When no
 * special is found, the provider is an empty string rather than a list.
 */
using System;
using System.Collections.Generic;
using FendeVo.Configuration;
using Meta.Portal.Channels;
using Meta.Portal.Tags;
using Meta.Web.Common;

namespace FendeVo.Template
{
    public class SpecialContents : DataList
    {
        public SpecialContents(string expression)
            : base(expression)
        { }
        public SpecialContents(string att, string par)
            : base(att, par)
        { }

        protected override object GetProvider()
        {
            int specialId = Attributes.GetInt("specialId");
            if (specialId == -1)
            {
                specialId = Template.Attributes.GetInt("specialId");
            }
            Special s = SpecialManager.GetSpecial(specialId);
            if (s == null)
            {
                return "";
            }
            string contentType = Attributes["contenttype"];
            SortOrder so = new SortOrder();

            string sortorder = Attributes["sortorder"];
            if (!string.IsNullOrEmpty(sortorder))
            {
                string[] pros = sortorder.Split(',');
                foreach (string item in pros)
                {
                    // An item such as "hitsdesc" becomes property hits sorted descending; other
                    // items get no explicit order.
                    if (item.ToLower().EndsWith("desc"))
                    {
                        so.AddProperty(item.Substring(0, item.Length - 4), SortOrderType.Descending);
                    }
                    else
                    {
                        so.AddProperty(item);
                    }
                }
            }

            int pageindex = Attributes.GetInt("pageindex");
            // Page index and page size below 1 are raised to 1.
            if (pageindex < 1)
            {
                pageindex = 1;
            }
            int pagesize = Attributes.GetInt("pagesize");
            if (pagesize < 1)
            {
                pagesize = 1;
            }
            //-------- get contents -------
            ObjectSet os = Contents.GetContents(contentType, specialId, s.SpecialCode.Split(','), pageindex, pagesize, so);
            return os.List;
        }
    } 
}
