using System;
using FendeVo.Configuration;
using SearchSort = Meta.Contents.SearchSort;

namespace FendeVo
{
    /// <summary>
    /// SearchQuery object model
    /// </summary>
    /// <example>
    /// 按文章搜索所有文章关于Meta的内容：
    /// <code>
    /// SearchQuery query=SearchQuery.TypeSearch("meta",ContentConfiguration.GetContentType(-1));
    /// ResultSet set=Searcher.DoSearch(query);	</code>
    /// </example>
    public class SearchQuery
    {
        #region Properties
        /// <summary>
        /// All filters default to null, 0 or MinValue. Nothing here validates them, and only the
        /// factory methods set paging.
        /// </summary>
        int[] _channelsToSearch;
        string[] _contentsToSearch;
        string _text;
        int _pageSize;
        int _pageIndex;
        int[] _usersToSearch;
        string[] _userNames;
        /// <summary>
        /// Qualify an article in given channels to search
        /// </summary>
        /// <value>An array of integer,-1 to search all channels</value>
        public int[] ChannelsToSearch
        {
            get
            {
                return _channelsToSearch;
            }
            set
            {
                _channelsToSearch = value;
            }
        }

        /// <summary>
        /// Qualify an article in given contents to search
        /// </summary>
        /// <value>An array of content type codes,null to search all contents</value>
        public string[] ContentsToSearch
        {
            get
            {
                return _contentsToSearch;
            }
            set
            {
                _contentsToSearch = value;
            }

        }

        /// <summary>
        /// Qualify an article which posted by given users to search
        /// </summary>
        /// <value>An array of string,null to search all users</value>
        public string[] UserNamesToSearch
        {
            get
            {
                return _userNames;
            }
            set
            {
                _userNames = value;
            }

        }

        /// <value>The query text.</value>
        public string QueryText
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }



        /// <value>The page size to search.</value>
        public int PageSize
        {
            get
            {
                return _pageSize;
            }
            set
            {
                _pageSize = value;
            }
        }

        /// <value>Index of the page to search.</value>
        public int PageIndex
        {
            get
            {
                return _pageIndex;
            }
            set
            {
                _pageIndex = value;
            }
        }

      

        /// <summary>
        /// UserId of person who post articles to search
        /// </summary>
        /// <value>The Array of UserId to limit the search,null to search all users</value>
        public int[] UsersToSearch
        {
            get
            {
                return _usersToSearch;
            }
            set
            {
                _usersToSearch = value;
            }
        }


        /// <summary>
        /// How many characters should be returned for each best match
        /// </summary>
        /// <value>The Size of best match.</value>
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


        #endregion

        #region Constructors
        /// <param name="textToFind">Text to find.</param>
        /// <returns>SearchQuery instance;</returns>
        /// <example>
        /// //search a keyword "meta" in all the channels and shows up to 20 items for the first page
        /// 
        /// SearchQuery q=SearchQuery.FirstPageQuery("meta");
        /// ResultSet rs=Searcher.DoSearch(q);
        /// </example>
        public static SearchQuery FirstPageQuery(string textToFind)
        {
            // Page 0 holding 20 items. Channels, contents and users stay null, so the search is
            // not restricted by them.
            SearchQuery q = new SearchQuery();
            q.PageIndex = 0;
            q.PageSize = 20;
            q.QueryText = textToFind;
            return q;
        }
        /// <param name="textToFind">Text to find.</param>
        /// <param name="type">Search range content type</param>
        /// <returns>SearchQuery instance;</returns>
        /// <example>
        /// //search a keyword "meta" in all article type
        /// 
        /// SearchQuery q=SearchQuery.TypeSearch("meta",ContentConfiguration.GetContentType(-1));
        /// ResultSet rs=Searcher.DoSearch(q);
        /// </example>
        public static SearchQuery TypeSearch(string textToFind,ContentType type)
        {
            // type must not be null. Its code replaces any content filter.
            SearchQuery q=FirstPageQuery(textToFind);
            q.ContentsToSearch = new string[] { type.Code };
            return q;
        }

        #endregion

        /// <summary>
        /// Defaults are 500 characters per best match and relevance ordering.
        /// </summary>
        private int _bestMatchSize = 500;
        SearchSort ss = SearchSort.Relevance;

        public SearchSort SortBy
        {
            get { return ss; }
            set { ss = value; }
        }

        /// <summary>
        /// MinValue means "not set".
        /// </summary>
        DateTime _startDate = DateTime.MinValue;
        DateTime _endDate = DateTime.MinValue;
 

        /// <summary>
        /// Start Date to Search
        /// </summary>
         /// <value>The start date.</value>
        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        /// <summary>
        /// End Date to limit the result set
        /// </summary>
        /// <value>The end date.</value>
        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }
    
         /// <summary>
        /// Determine if this query has DateTime limits
        /// </summary>
        /// <value><c>true</c> if we should search by date; otherwise, <c>false</c>.</value>
        public bool HasDate
        {
            // Both dates are required. Setting only a start or only an end date gives no date
            // limit at all.
            get { return StartDate != DateTime.MinValue && EndDate != DateTime.MinValue; }
        }

        
    }
}
