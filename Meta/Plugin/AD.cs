/*
 * Renders an advert through a script callback. At generation time it appends the tag's gid and
 * gname attributes to the callback address. On callback it reads them back as id and name, and if
 * the id is negative it looks the name up among the "adgroup" dictionary codes. It then loads that
 * advert and returns its markup inside a document.write statement.
 */
using Meta.Web;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Contents;
using Meta.Data;
using System.Collections.Generic;

namespace Meta.Plugin
{
    public class AD : ScriptTag
    {
        public AD()
            : base("")
        {

        }

        public AD(string expression)
            : base(expression)
        {

        }

        public AD(string att, string par)
            : base(att, par)
        {

        }

        protected override string GetPostPage()
        {
            int gid = Attributes.GetInt("gid");
            string gname = Attributes["gname"];
            // The keys id and name must match the ones GetCallbackResult reads from the request.
            return base.GetPostPage() + "&id=" + gid + "&name=" + gname;
        }

        public override string GetCallbackResult(System.Web.HttpRequest request)
        {
            int id = TypeParse.ToInt(request["id"]);
            string result = "";
            string name = request["name"];
            // The name is matched only when no usable id came in, and the match ignores case. For
            // example, id -1 with name "Top" picks the id of the entry whose code is "top".
            if (id < 0 && !string.IsNullOrEmpty(name))
            {
                List<EnumItem> lst = Dictionarys.GetDDEnums("adgroup");
                foreach (EnumItem e in lst)
                {
                    if (e.Code.ToLower() == name.ToLower())
                    {
                        id = e.Id;
                        break;
                    }
                }
            }
            // An id of 0 still loads an advert. A negative id, such as an unmatched name, returns
            // an empty string rather than a document.write call.
            if (id > -1)
            {
                Advert ad = Ads.GetAd(id);
                if (ad != null)
                {
                    // A missing advert leaves result empty, so the script writes nothing.
                    result = ad.Content;
                    if (!string.IsNullOrEmpty(ad.NavigateUrl))
                    {
                        result = "<a href='" + ad.NavigateUrl + "' target='_blank'>" + result + "</a>";
                    }
                }
            }else
                return "";
            // Line breaks are removed so the markup fits on one JavaScript line; backslashes and
            // double quotes inside it are escaped.
            return "document.write(\"" + result.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "") + "\")";
        }
    }
}
