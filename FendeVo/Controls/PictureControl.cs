/*
 * Displays one picture content item. The content id comes from view state when it has been set;
 * otherwise it is read from the query string under QueryKey, which defaults to "contentid".
 * DataBind loads the "Picture" content for that id, binds it and passes its description and
 * keywords to the page header. Render calls DataBind itself, so the page never has to.
 */
using System;
using System.ComponentModel;
using System.Web.UI;

using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using FendeVo.Pictures;

namespace FendeVo.Controls
{
    public class PictureControl : MetaDataView
    {

        #region 绑定
        /// <summary>
        /// QueryKey
        /// </summary>
        public string QueryKey
        {
            get
            {
                Object o = ViewState["QueryKey"];
                if (o != null)
                {
                    return (string)o;
                }
                return "contentid";
            }
            set
            {
                ViewState["QueryKey"] = value;
            }
        }

        /// <summary>
        /// ContentId
        /// </summary>
        public Guid ContentId
        {
            get
            {
                object o = ViewState["contentId"];
                if (o != null)
                {
                    return (Guid)o;
                }
                // Nothing is stored here, so each read goes back to the query string; setting
                // ContentId pins the value for later postbacks.
                return GetGuidFromQueryString(QueryKey);
            }
            set
            {
                ViewState["contentId"] = value;
            }
        }

        /// <summary>
        /// GetGuidFromQueryString
        /// </summary>
        public Guid GetGuidFromQueryString(string key)
        {
            // Any exception from the context lookup yields Guid.Empty instead of propagating, so a
            // missing or malformed key never breaks rendering.
            try
            {
                Meta.Web.CurrentContext mc = MContext.Current;
                return mc.GetGuidFromQueryString(key);
            }
            catch
            {
                return Guid.Empty;
            }
        }
        public override void DataBind()
        {
            Picture set =
                (Picture)Contents.GetContent("Picture", ContentId);

            this.DataSource = set;

            // A null result is still bound as the data source, but the header is only touched when
            // content was found.
            if (set != null)
            {
                SiteHeader.SetDesAndKeyWords(set.Description, set.PageKeyWord);
            }
            base.DataBind();
        }
        #endregion

        #region Render
        protected override void Render(HtmlTextWriter writer)
        {
            this.DataBind();
            base.Render(writer);
      }
        #endregion
    }

}
