/*
 * Data view that supplies one advert to the template. It uses the gid attribute, or, when that is
 * negative and gname is set, the id of the "adgroup" dictionary entry whose code matches gname
 * ignoring case.
 */
using Meta.Generating;
using Meta.Contents;
using Meta.Generating.Tags;
using Meta.Data;

namespace Meta.Plugin
{
    public class SAD : DataView
    {
        public SAD()
            : base("")
        {

        }

        public SAD(string expression)
            : base(expression)
        {

        }

        public SAD(string att, string par)
            : base(att, par)
        {

        }

        protected override object GetProvider()
        {
            int gid = Attributes.GetInt("gid");
            string gname = Attributes["gname"];
            if (gid < 0 && !string.IsNullOrEmpty(gname))
            {
                System.Collections.Generic.List<EnumItem> lst = Dictionarys.GetDDEnums("adgroup");
                foreach (EnumItem e in lst)
                {
                    if (e.Code.ToLower() == gname.ToLower())
                    {
                        gid = e.Id;
                        break;
                    }
                }
            }
            // Unlike the AD callback, an unmatched name still passes the negative id to Ads.GetAd.
            return Ads.GetAd(gid);
        }
    }
}
