/*
 * Turns query-string values into a SearchQuery, runs searches, and keeps the search index through
 * the content data provider. IndexContent collects tags and the segmented, HTML-stripped subject
 * and description into one table of Word entries, keyed by the hash of each trimmed, lowercased
 * word. Occurrences are counted per location, each word gets a weight, and the whole table is
 * handed to the provider. Words in the ignore list are left out; that list is loaded from the
 * provider once and then served from MCache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Meta.Data;

namespace Meta.Contents
{
    /// <summary>
    /// 搜索索引: 由查询字符串得到查询, 搜索, 为内容建立分词索引
    /// </summary>
    public class SearchIndexs
    {
        /// <summary>
        /// 得到查询对象,从查询字符串 (q 文本, u 用户id, c 栏目id, t 内容类型id, o 排序, sd/ed 日期)
        /// </summary>
        public static SearchQuery GetSearchQueryFromQueryString(NameValueCollection queryString)
        {
            // A missing q gives empty query text.
            string text = queryString["q"] == null ? string.Empty : queryString["q"];
            SearchQuery query = new SearchQuery();
            query.QueryText = text;
            if (!string.IsNullOrEmpty(queryString["u"]))
                query.UsersToSearch = ToInts(queryString["u"]);
            if (!string.IsNullOrEmpty(queryString["c"]))
                query.ChannelsToSearch = ToInts(queryString["c"]);
            if (!string.IsNullOrEmpty(queryString["t"]))
                query.ContentsToSearch = ToInts(queryString["t"]);
            // 只有结束日期时不限日期, 只有开始日期时为当天
            if (!string.IsNullOrEmpty(queryString["sd"]))
            {
                // DateTime.Parse throws on an unreadable date, as Enum.Parse does below on an
                // unknown sort name; neither exception is handled here.
                query.StartDate = DateTime.Parse(queryString["sd"]);
                query.EndDate = string.IsNullOrEmpty(queryString["ed"]) ? query.StartDate : DateTime.Parse(queryString["ed"]);
            }
            // o must name a SearchSort member (or give its number), and names are matched
            // case-sensitively.
            query.SortBy = string.IsNullOrEmpty(queryString["o"]) ? SearchSort.Relevance : (SearchSort)Enum.Parse(typeof(SearchSort), queryString["o"]);
            return query;
        }

        static int[] ToInts(string ids)
        {
            string[] items = ids.Split(',');
            int[] values = new int[items.Length];
            for (int i = 0; i < items.Length; i++)
                values[i] = TypeParse.IsNumeric(items[i]) ? int.Parse(items[i]) : ContentConfig.GetConfig().Get(items[i]).ID;
            return values;
        }

        /// <summary>
        /// 搜索
        /// </summary>
        public static ObjectSet Search(SearchQuery query)
        {
            return ContentDataProvider.Instance().Search(query);
        }

        /// <summary>
        /// 内容页生成后更新索引中的页面地址
        /// </summary>
        public static void SetIndexPageUrl(Guid contentId, string pageUrl)
        {
            ContentDataProvider.Instance().SetIndexPageUrl(contentId, pageUrl);
        }

        /// <summary>
        /// 为内容建立索引: 标签、标题和导言分词后按词计权写入
        /// </summary>
        public static void IndexContent(Content content)
        {
            // One table is shared by the three Index calls, so a word found in both the tags and
            // the subject accumulates occurrences from both locations.
            Hashtable words = new Hashtable();
            Index(content.TagArray, words, WordLocation.Tag);
            double segTime;
            // The segmentation time is discarded. A null subject or description is treated as
            // empty text before HTML is removed.
            Index(WordSeger.SegText(StringHelper.ClearHtml(content.Subject ?? ""), out segTime), words, WordLocation.Subject);
            Index(WordSeger.SegText(StringHelper.ClearHtml(content.Description ?? ""), out segTime), words, WordLocation.Description);
            // Example: a word seen 3 times with an OccurenceWeight of 15 gets (6 + 15) / 100 =
            // 0.21; from 10 occurrences on, the count part stays at 20.
            foreach (Word word in words.Values)
            {
                // 每出现一次计2分, 最多20分, 加上位置权重, 以百分比计
                word.Weight = (Math.Min(word.Occurence * 2, 20) + word.OccurenceWeight) / 100.0;
            }
            ContentDataProvider.Instance().InsertIntoSearch(words, content);
        }

        static void Index(string[] wordsToIndex, Hashtable words, WordLocation location)
        {
            // A null or empty word list adds nothing and never loads the ignore table.
            if (wordsToIndex == null || wordsToIndex.Length == 0)
                return;
            Hashtable ignoreWords = GetIgnoreWords();
            foreach (string str in wordsToIndex)
            {
                // 忽略单字; 以小写词的散列值为键, 与忽略词表一致
                if (str == null || str.Trim().Length < 2)
                    continue;
                // The entry keeps the trimmed spelling of the word's first occurrence, and later
                // forms that differ only in case count toward it.
                int key = str.Trim().ToLower().GetHashCode();
                if (ignoreWords.ContainsKey(key))
                    continue;
                if (words.ContainsKey(key))
                    ((Word)words[key]).IncrementOccurence(location);
                else
                    words.Add(key, new Word(str.Trim(), location));
            }
        }

        static Hashtable GetIgnoreWords()
        {
            string key = "SearchIgnoreWordsTable";
            Hashtable hashtable = MCache.Get(key) as Hashtable;
            // The ignore table is loaded from the provider only when the cache has no entry; until
            // that cache entry is removed, later calls reuse the cached table.
            if (hashtable == null)
            {
                hashtable = ContentDataProvider.Instance().GetSearchIgnoreWords();
                MCache.Max(key, hashtable);
            }
            return hashtable;
        }
    }
}
