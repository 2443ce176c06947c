/*
 * Returns the file for a smiley code from a NameValueCollection kept in the cache. On a miss it
 * asks the data provider and stores the answer, under a lock on the shared collection so
 * concurrent requests do not read and write it at once.
 */
using System.Collections.Specialized;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;

namespace FendeVo
{
    public class Smilies
    {
        public static string GetSmiliesFile(string code)
        {
            NameValueCollection smilies=MCache.Get("smiliesdata") as NameValueCollection;
            if (smilies == null)
            {
                smilies = new NameValueCollection();
                MCache.Max("smiliesdata", smilies);
            }
            string f;
            lock (smilies)
            {
                f = smilies[code];
                // An empty or null result is not remembered, so such codes are queried again on
                // each call.
                if (string.IsNullOrEmpty(f))
                {
                    f = CMSDataProvider.Instance().GetSmiliesFile(code);
                    smilies[code] = f;
                }
            }
            return f;
        }
    }
}
