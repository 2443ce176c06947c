/*
 * Shows the details of one brand. The brand id comes from view state when it has been set, and
 * otherwise from the query string under a configurable key. On every render the control loads that
 * brand and binds it as its data source, so the page never has to call DataBind itself.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using FendeVo;
using FendeVo.Products;
using Meta.Web.Controls;
using Meta.Controls;
namespace FendeVo.Controls
{
    /// <summary>
    /// 品牌详细信息显示.
    /// </summary>
    [ToolboxData("<{0}:View runat=server></{0}:Viw>")]
    public class BrandView:MetaDataView
    {

        #region 属性
        public string QueryKey
        {
            get
            {
                if (this.ViewState["QueryKey"] != null)
                    return (string)this.ViewState["QueryKey"];
                return "b";
            }
            set
            {
                this.ViewState["QueryKey"] = value;
            }
        }
        public int BrandId
        {
            get
            {
                if (this.ViewState["BrandId"] != null)
                    return (int)this.ViewState["BrandId"];
                // Falls back to the query-string parameter named by QueryKey, which is "b" unless
                // changed, so a URL with ?b=7 shows brand 7.
                return MContext.Current.GetIntFromQueryString(QueryKey);
            }
            set
            {
                this.ViewState["BrandId"] = value;
            }
        }
        #endregion
        public override void DataBind()
        {
            Brand ctx = Brands.GetBrand(BrandId);
            this.DataSource = ctx;
            base.DataBind();
        }
        protected override void Render(HtmlTextWriter writer)
        {
            DataBind();
            base.Render(writer);
        }
    }
}
