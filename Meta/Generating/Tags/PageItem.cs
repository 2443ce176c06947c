/*
 * Holds a page index and a page URL as plain strings, with no checks on either value.
 */
namespace Meta.Generating.Tags
{
    public class PageItem
    {
        private string pageIndex;
        public string PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }
        private string pageUrl;
        public string PageUrl
        {
            get { return pageUrl; }
            set { pageUrl = value; }
        }
    }
}
