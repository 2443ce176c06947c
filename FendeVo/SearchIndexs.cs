/*
 * Converts search queries to and from URL query strings and passes queries to the data provider.
 * It also builds the word index for a content item. Indexing strips HTML and splits text into
 * words, then counts each word per location in a Hashtable keyed by the hash of its lower-case
 * form, leaving out words found in a cached ignore table. Each word's weight is then set and the
 * table is handed to the data provider for storage. Both query-string methods use the same keys: q
 * for text, u for user ids, c for channel ids, t for content types, o for sort, and sd and ed for
 * dates.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Web;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;
using Meta.WordSeg;
using Word = Meta.Contents.Word;
using SearchSort = Meta.Contents.SearchSort;

namespace FendeVo
{
    public class SearchIndexs
    {

        public SearchIndexs()
        {

        }

        /// <summary>
        /// 得到查询字符串,包含参数作者、正文、时间、范围、排序方式
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static string SearchQueryString(SearchQuery query)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Each part is added only when set, and "&" is added only when something comes before
            // it. A query with just text and channels 3 and 5 gives "q=...&c=3,5", with no leading
            // or trailing separator.
            if (!string.IsNullOrEmpty(query.QueryText))
            {
                sb.Append("q=");
                sb.Append(HttpUtility.UrlEncode(query.QueryText));
            }

            if ((query.UserNamesToSearch != null && query.UserNamesToSearch.Length > 0)
                || (query.UsersToSearch != null && query.UsersToSearch.Length > 0))
            {
                if (sb.Length > 0)
                    sb.Append("&");
                sb.Append("u=");
                // Shared by both loops, so names and direct ids form one comma list with no
                // leading comma.
                bool first = true;
                // User names are turned into ids here, so the string only carries numeric ids. A
                // name whose lookup throws is skipped silently, and only users with a UserId above
                // -1 are written.
                if (query.UserNamesToSearch != null && query.UserNamesToSearch.Length > 0)
                {
                    for (int i = 0; i < query.UserNamesToSearch.Length; i++)
                    {
                        try
                        {
                            User user = Users.GetUser(query.UserNamesToSearch[i].TrimStart(' ').TrimEnd(' '));
                            if (user.UserId > -1)
                            {
                                if (first)
                                    first = false;
                                else
                                    sb.Append(",");
                                sb.Append(user.UserId.ToString());
                            }
                        }
                        catch { }
                    }
                }
                if (query.UsersToSearch != null && query.UsersToSearch.Length > 0)
                {
                    for (int i = 0; i < query.UsersToSearch.Length; i++)
                    {
                        if (first)
                            first = false;
                        else
                            sb.Append(",");
                        sb.Append(query.UsersToSearch[i].ToString());
                    }
                }
            }
            if (query.ChannelsToSearch != null && query.ChannelsToSearch.Length > 0)
            {
                if (sb.Length > 0)
                    sb.Append("&");
                sb.Append("c=");
                for (int i = 0; i < query.ChannelsToSearch.Length; i++)
                {
                    if (i > 0)
                        sb.Append(",");
                    sb.Append(query.ChannelsToSearch[i].ToString());
                }
            }
            if (query.ContentsToSearch != null && query.ContentsToSearch.Length > 0)
            {
                if (sb.Length > 0)
                    sb.Append("&");
                sb.Append("t=");
                for (int i = 0; i < query.ContentsToSearch.Length; i++)
                {
                    if (i > 0)
                        sb.Append(",");
                    sb.Append(query.ContentsToSearch[i].ToString());
                }
            }
            // Relevance is what the parser assumes when "o" is absent, so it is left out of the
            // string.
            if (query.SortBy != SearchSort.Relevance)
            {
                if (sb.Length > 0)
                    sb.Append("&");
                sb.Append("o=");
                sb.Append(HttpUtility.UrlEncode(query.SortBy.ToString()));
            }
            if (query.StartDate != DateTime.MinValue)
            {
                if (sb.Length > 0)
                    sb.Append("&");
                sb.Append("sd=");
                // Dates are written in the current culture's short date format and read back with
                // DateTime.Parse, which also uses the current culture.
                sb.Append(HttpUtility.UrlEncode(query.StartDate.ToShortDateString()));
            }
            if (query.EndDate != DateTime.MinValue)
            {
                if (sb.Length > 0)
                    sb.Append("&");
                sb.Append("ed=");
                sb.Append(HttpUtility.UrlEncode(query.EndDate.ToShortDateString()));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 得到查询对象,从查询字符串
        /// </summary>
        /// <param name="queryString"></param>
        /// <returns></returns>
        public static SearchQuery GetSearchQueryFromQueryString(NameValueCollection queryString)
        {
            string queryText = queryString["q"] == null ? string.Empty : queryString["q"];
            string rawAuthorIds = queryString["u"] == null ? string.Empty : queryString["u"];
            string rawChannelIds = queryString["c"] == null ? string.Empty : queryString["c"];
            string rawContents = queryString["t"] == null ? string.Empty : queryString["t"];

            // Missing or empty keys get defaults. A malformed date, sort name or id makes the
            // Parse calls throw, and nothing here catches it.
            DateTime startDate = string.IsNullOrEmpty(queryString["sd"]) ? DateTime.MinValue : DateTime.Parse(queryString["sd"]);
            DateTime endDate = string.IsNullOrEmpty(queryString["ed"]) ? DateTime.MinValue : DateTime.Parse(queryString["ed"]);

            SearchSort sortDirection = string.IsNullOrEmpty(queryString["o"]) ? SearchSort.Relevance : (SearchSort)Enum.Parse(typeof(SearchSort), queryString["o"]);

            SearchQuery query = new SearchQuery();
            query.QueryText = queryText;
            if (!string.IsNullOrEmpty(rawAuthorIds))
            {
                string[] sAuthorIds = rawAuthorIds.Split(',');
                int[] authorIds = new int[sAuthorIds.Length];
                for (int i = 0; i < sAuthorIds.Length; i++)
                {
                    authorIds[i] = int.Parse(sAuthorIds[i]);
                }
                query.UsersToSearch = authorIds;
            }
            ArrayList aUuids = new ArrayList();

            if (!string.IsNullOrEmpty(rawChannelIds))
            {
                string[] sUuids = rawChannelIds.Split(',');
                foreach (string s in sUuids)
                {
                    aUuids.Add(int.Parse(s));
                }
            }
            if (aUuids.Count > 0)
            {
                // The ArrayList holds boxed ints, so ToArray(typeof(int)) yields an int[]. With no
                // channels the property is left unset.
                query.ChannelsToSearch = (int[])aUuids.ToArray(typeof(int)); ;
            }
            if (!string.IsNullOrEmpty(rawContents))
            {
                query.ContentsToSearch = rawContents.Split(',');
            }
            // An end date is used only together with a start date. "sd" alone sets both dates to
            // the same day, and "ed" without "sd" is ignored.
            if (startDate != DateTime.MinValue)
            {
                query.StartDate = startDate;
                if (endDate != DateTime.MinValue)
                    query.EndDate = endDate;
                else
                    query.EndDate = startDate;
            }
            query.SortBy = sortDirection;
            return query;
        }

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static ObjectSet Search(SearchQuery query)
        {
            CMSDataProvider provider = CMSDataProvider.Instance();
            return provider.Search(query);
        }

        /// <summary>
        /// 为内容建立索引
        /// </summary>
        /// <param name="content"></param>
        public static void IndexContent(Content content)
        {
            Hashtable words = new Hashtable();
            // Tags are split on commas and indexed as given, with no HTML stripping or word
            // splitting; the other fields go through the text overload.
            words = Index(content.Tags.Split(','), words, WordLocation.Tag);
            int totalBodyWords;
            words = Index(content.Author, words, WordLocation.Author, out totalBodyWords);
            words = Index(content.Subject, words, WordLocation.Subject, out totalBodyWords);
            words = Index(content.Description, words, WordLocation.Description, out totalBodyWords);
            InsertIntoSearch(words, content, totalBodyWords);
        }

        /// <summary>
        /// 插入索引
        /// </summary>
        /// <param name="words"></param>
        /// <param name="content"></param>
        /// <param name="totalBodyWords">标题和正文</param>
        public static void InsertIntoSearch(Hashtable words, Content content, int totalBodyWords)
        {
            foreach (int key in words.Keys)
            {
                Word word = words[key] as Word;
                // Weights are set in place on the Word objects, so the table passed to the
                // provider carries them.
                word.Weight = CalculateWordRank(word, content, totalBodyWords);

            }
            CMSDataProvider dataProvider = CMSDataProvider.Instance();
            dataProvider.InsertIntoSearch(words, content);

        }

        protected static double CalculateWordRank(Word word, Content content, int totalBodyWords)
        {
            int occurencerate = 0;                               // no more than 20% of total (each occurence is 2%)
            double densityRate = 0;
            double matchingTermsRate = 0;
            int recencyRate = 0;
            double locationRate = 0;
            int ratingRate = 0;
            int contentTypeRate = 0;

            // Each occurrence is worth 2 points, up to a cap of 20: 3 occurrences give 6, and 15
            // give 30, capped to 20. The sum with OccurenceWeight is divided by 100, so 6 plus a
            // weight of 10 yields 0.16.
            occurencerate = word.Occurence * 2;
            if (occurencerate > 20)
                occurencerate = 20;

            return (occurencerate + densityRate + word.OccurenceWeight + locationRate + ratingRate + contentTypeRate + recencyRate + matchingTermsRate) / 100;
        }

        protected static Hashtable Index(string contentToIndex, Hashtable words, WordLocation wordLocation, out int totalWords)
        {
            string plainText = StringHelper.ClearHtml(contentToIndex);
            string[] wordsToIndex = new Seger().SegText(plainText);
            // totalWords counts every segment, including the short and ignored ones skipped later.
            totalWords = wordsToIndex.Length;
            return Index(wordsToIndex, words, wordLocation);
        }

        protected static Hashtable Index(string[] wordsToIndex, Hashtable words, WordLocation wordLocation)
        {
            if (wordsToIndex.Length == 0)
            {
                return words;
            }
            Hashtable ignoreWords = GetIgnoreWords();
            foreach (string word in wordsToIndex)
            {
                // Words shorter than two characters are never indexed.
                if (word != null && word.Length >= 2)
                {
                    // Keys are the hash of the lower-cased word, so "News" and "news" share one
                    // entry. The ignore table must be keyed the same way for its words to match.
                    int key = word.ToLower().GetHashCode();

                    if (!ignoreWords.ContainsKey(key))
                    {
                        if (!words.Contains(key))
                        {
                            // The first sighting creates the Word for this location, and repeats
                            // add to its count for the location now being indexed. The cast to the
                            // library's enum relies on the two enums sharing numeric values.
                            words.Add(key, new Word(word, (Meta.Contents.WordLocation)wordLocation));
                        }
                        else
                        {
                            ((Word)words[key]).IncrementOccurence((Meta.Contents.WordLocation)wordLocation);
                        }

                    }
                }
            }
            return words;
        }

        private static Hashtable GetIgnoreWords()
        {
            string key = "SearchIgnoreWordsTable";

            Hashtable hashtable = MCache.Get(key) as Hashtable;
            if (hashtable == null)
            {
                hashtable = CMSDataProvider.Instance().GetSearchIgnoreWords();
                // Loaded from the provider once and kept in the cache, so changes to the ignore
                // list only appear after the entry is dropped.
                MCache.Max(key, hashtable);
            }
            return hashtable;
        }
    }
}
