/*
 * Carries the parameters of a content search: text, paging, channel, content type, user and date
 * filters, sort order and a best-match size. The factory methods build a first-page query, which
 * can be limited to one content type. When segmentation is on, QueryWords splits the text into
 * words, and FormatResult uses those words or the whole text to wrap matches in a format string
 * for display. UpdateHits records short query texts through the data provider.
 */
using System;
using System.Collections.Generic;

namespace Meta.Contents
{
    public class SearchQuery
    {

        private int[] _channelsToSearch;
        private int[] _contentsToSearch;
        private string _text;
        private int _pageSize;
        private int _pageIndex;
        private int[] _usersToSearch;
        private string[] _userNames;
        private DateTime _startDate;
        private DateTime _endDate;
        private int _bestMatchSize = 500;
        bool segWord = false;

        /// <summary>
        /// Starts at page index 0 with 20 results per page, and every filter stays unset.
        /// </summary>
        public static SearchQuery FirstPageQuery(string textToFind)
        {
            SearchQuery sq = new SearchQuery();
            sq.PageIndex = 0;
            sq.PageSize = 20;
            sq.QueryText = textToFind;
            return sq;
        }

        /// <summary>
        /// Restricts the first-page query to the single content type whose ID is taken from type.
        /// </summary>
        public static SearchQuery TypeSearch(string textToFind, PluginItem type)
        {
            SearchQuery query = FirstPageQuery(textToFind);
            query.ContentsToSearch = new int[] { type.ID };
            return query;
        }


        /// <summary>
        /// Results are sorted by relevance unless SortBy is set.
        /// </summary>
        SearchSort ss = SearchSort.Relevance;
        public SearchSort SortBy
        {
            get { return ss; }
            set { ss = value; }
        }

        public int[] ChannelsToSearch
        {
            get { return _channelsToSearch; }
            set { _channelsToSearch = value; }
        }

        public int[] ContentsToSearch
        {
            get { return _contentsToSearch; }
            set { _contentsToSearch = value; }
        }

        public string[] UserNamesToSearch
        {
            get { return _userNames; }
            set { _userNames = value; }
        }

        /// <summary>
        /// 要查找的内容
        /// </summary>
        public string QueryText
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        /// 是否分词查询
        /// 查询结果将同时包含原关键字，如果没有发现
        /// 使用原关键字查询
        /// </summary>
        public bool SegWord
        {
            get { return segWord; }
            set { segWord = value; }
        }

        /// <summary>
        /// 设置或获取查询数组
        /// </summary>
        public string[] QueryWords
        {
            get
            {
                double weight = 0;
                // Without segmentation, or when segmentation gives one word or only one-character
                // words, the result is just the original text.
                if (segWord)
                {
                    string[] words = WordSeger.SegText(QueryText, out weight);
                    if (words.Length > 1)
                    {
                        List<string> arr = new List<string>();
                        foreach (string word in words)
                        {
                            // One-character words are dropped and the original text is appended
                            // last, so the segments "ab", "c" and "de" become "ab", "de" and the
                            // full text.
                            if (word.Length > 1)
                            {
                                arr.Add(word);
                            }
                        }
                        if (arr.Count > 0)
                        {
                            arr.Add(QueryText);
                            return arr.ToArray();
                        }
                    }
                }
                return new string[] { QueryText };
            }
        }

        /// <summary>
        /// 每页数量
        /// </summary>
        public int PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        /// <summary>
        /// 当前页索引
        /// </summary>
        public int PageIndex
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
        }

        public int[] UsersToSearch
        {
            get { return _usersToSearch; }
            set { _usersToSearch = value; }
        }

        /// <summary>
        /// 最佳匹配字节数
        /// </summary>
        public int BestMatchSize
        {
            get
            {
                return _bestMatchSize;
            }
            set
            {
                _bestMatchSize = value;
            }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }

        /// <summary>
        /// 是否存在日期范围
        /// </summary>
        public bool HasDate
        {
            get
            {
                // Both dates must be set, and a default DateTime counts as unset, so a start date
                // alone gives false.
                return StartDate != DateTime.MinValue && EndDate != DateTime.MinValue;
            }
        }
              

        public string FormatResult(string text, string format)
        {
            // When segmentation is off or the full text occurs, only the full text is wrapped;
            // format needs a {0} placeholder, as in "[{0}]".
            if (!SegWord || text.IndexOf(QueryText) > -1)
            {
                return text.Replace(QueryText, string.Format(format, QueryText));
            }
            else
            {
                string result = text;
                // Otherwise each query word is wrapped in turn, in QueryWords order, with the full
                // text replaced last.
                foreach (string word in QueryWords)
                {
                    result = result.Replace(word, string.Format(format, word));
                }
                return result;
            }
        }


        #region Misc

        /// <summary>
        /// 更新热词
        /// </summary>
        public void UpdateHits()
        {
            // Only non-empty texts shorter than five characters are recorded, so "news" counts but
            // "newsletter" does not.
            if (!string.IsNullOrEmpty(QueryText) && QueryText.Length < 5)
            {
                ContentDataProvider dal = ContentDataProvider.Instance();
                dal.UpdateHits(QueryText);
            }
        }

        #endregion
    }
}
