using System.Web;
using Meta.Web;
using Meta;

namespace Meta.UC
{
    /// <summary>
    /// Base class that gives the Access helpers a shared Context, used as a keyed store for loaded
    /// objects.
    /// </summary>
    public class Access
    {
        #region Private Members
        private static Web.CurrentContext _context = null;
        #endregion Private Members

        #region Protected Methods
        protected static Web.CurrentContext Context
        {
            get
            {
                if (_context == null)
                {
                    _context = MContext.Current;
                }
                return _context;
            }
        }
        #endregion Protected Methods

    }
}
