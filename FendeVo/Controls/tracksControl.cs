/*
 * Data list bound on every load, postbacks included, to a Tracks collection built with Size.
 */
using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Web.Controls;
using Meta.Controls;
using Meta.Portal.Channels;
using Meta.Web;
using Meta;
using FendeVo.Products;

namespace FendeVo.Controls
{
    public class TracksControl:MetaDataList
    {
        /// <summary>
        /// Stored in ViewState under "PageSize"; defaults to 1 when unset.
        /// </summary>
        public int Size
        {
            get {
                object o = this.ViewState["PageSize"];
                if (o != null) return (int)o;
                return 1;
            }
            set {
                this.ViewState["PageSize"] = value;
            }
        }
        protected override void  OnLoad(EventArgs e)
        {
 	        	base.OnLoad(e);
                Tracks tracks = new Tracks(Size);
                DataSource = tracks;
                DataBind();
        }
    }
}
