/*
 * Product list control that fetches a page of "product" contents for ChannelID and Recommend and
 * binds it on every load, postbacks included. All four settings live in view state. ChannelID and
 * Recommend default to -1, and PageIndex and PageSize default to 1.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;
using Meta.Portal;
using Meta.Portal.Channels;
using FendeVo.Products;
using FendeVo;

namespace FendeVo.Controls
{
    public class ProductListView : MetaDataList
    {
        public int PageIndex
        {
            get
            {
                Object o = ViewState["PageIndex"];
                if (o != null)
                    return (int)o;

                return 1;
            }
            set
            {
                ViewState["PageIndex"] = value;
            }
        }

        public int PageSize
        {
            get
            {
                Object o = ViewState["PageSize"];
                if (o != null)
                    return (int)o;

                return 1;
            }
            set
            {
                ViewState["PageSize"] = value;
            }
        }

        public int ChannelID
        {
            get
            {
                Object o = ViewState["ChannelID"];
                if (o != null)
                    return (int)o;

                return -1;
            }
            set
            {
                ViewState["ChannelID"] = value;
            }
        }
        public int Recommend
        {
            get
            {
                Object o = ViewState["Recommend"];
                if (o != null)
                    return (int)o;

                return -1;
            }
            set
            {
                ViewState["Recommend"] = value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // ChannelID and Recommend are passed unchanged, so their -1 defaults reach the query
            // as -1. A default SortOrder is used.
            ObjectSet os = Contents.GetContents("product", ChannelID, Recommend, PageIndex, PageSize, new Meta.Web.Common.SortOrder());

            DataSource = os.List;

            // Binding here, right after the data source is set, runs on every request.
            DataBind();
        }
    }
}
