/*
 * Supplies a data list with the ads of one group, ordered by the desc attribute, resolving the
 * group from its dictionary code when no id is given.
 */
using System;
using System.Collections.Generic;
using Meta.Generating.Tags;
using Meta.Generating;
using Meta.Data;

namespace Meta.Plugin
{
    public class Adg : DataList
    {
        public Adg() : base("") { }
        public Adg(string expression) : base(expression) { }
        public Adg(string att, string par) : base(att, par) { }
        protected override object GetProvider()
        {
            int gid = Attributes.GetInt("gid");
            string gname = Attributes["gname"];
            bool des = Attributes.GetBool("desc");
            // The name lookup runs only when gid is negative. Codes compare case-insensitively and
            // the first match wins. With no match, gid stays negative and is passed on as is.
            if (gid < 0 && !string.IsNullOrEmpty(gname))
            {
                List<EnumItem> list=Dictionarys.GetDDEnums("adgroup");
                foreach (EnumItem item in list)
                {
                    if (item.Code.ToLower() == gname.ToLower())
                    { gid = item.Id; break; }
                }
            }
            return Ads.GetAdsByGroupId(gid,des);
        }
    }
}
