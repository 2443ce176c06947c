/*
 * Serves the smiley list from MCache under a fixed key; on a cache miss it loads the list from
 * CommonDataProvider.Instance() and caches it.
 */
using System.Collections.Generic;

namespace Meta.Web.Common
{
    public class Smilies
    {
        private static readonly string cacheKey = "_____Emoticons";
        public static List<Smiley> GetSmilies()
        {

            object cachedItem = MCache.Get(cacheKey);
            List<Smiley> smilies = cachedItem as List<Smiley>;
            if (smilies == null)
            {
                CommonDataProvider cdp = CommonDataProvider.Instance();
                smilies = cdp.GetSmilies();
                MCache.Insert(cacheKey, smilies, 720);
            }
            return smilies;
        }

        /// <summary>
        /// Scans the cached list in order and returns the first smiley with a matching SmileyID, or
        /// null when none matches.
        /// </summary>
        public static Smiley GetSmiley(int smileyId)
        {
            List<Smiley> smilies = GetSmilies();
            foreach (Smiley s in smilies)
            {
                if (s.SmileyID == smileyId)
                {
                    return s;
                }
            }
            return null;
        }

     
    }
}
