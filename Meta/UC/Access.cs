/*
 * Gives derived access classes a shared static Context property that returns MContext.Current for
 * the running request.
 */
using System.Web;
using Meta.Web;
using Meta;

namespace Meta.UC
{
    public class Access
    {
        #region Protected Methods
        protected static Web.CurrentContext Context
        {
            get
            {
                return MContext.Current;
            }
        }
        #endregion Protected Methods

    }
}
