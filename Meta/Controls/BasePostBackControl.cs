/*
 * Gives WebControl-based controls a shared base for ASP.NET postback handling. The explicit
 * IPostBackDataHandler and IPostBackEventHandler members forward to protected virtual methods, so
 * a subclass overrides those instead of reimplementing the interfaces. The defaults do nothing and
 * report no data change.
 */
using System.Collections.Specialized;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace Meta.Controls
{
    public abstract class BasePostBackControl : WebControl, IPostBackEventHandler, IPostBackDataHandler
    {
        protected virtual bool ProcessData(string szData)
        {
            return false;
        }
        /// <summary>
        /// Child controls are built first so an override can find them while reading posted data;
        /// returning false tells the page not to call RaisePostDataChangedEvent.
        /// </summary>
        protected virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            this.EnsureChildControls();
            return false;
        }
        protected virtual void RaisePostDataChangedEvent()
        {
        }
        protected virtual void RaisePostBackEvent(string eventArgument)
        {
        }

        #region IPostBackDataHandler 成员

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            return this.LoadPostData(postDataKey, postCollection);
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            this.RaisePostDataChangedEvent();
        }

        #endregion

        #region IPostBackEventHandler 成员

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            this.RaisePostBackEvent(eventArgument);
        }

        #endregion
    }
}
