/*
 * Shows one object as text: DataBind formats DataSource with FormatString through
 * TypeFormatting.Format and stores the result, and rendering writes that stored text as is.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Formatting;

namespace Meta.Controls
{
    /// <summary>
    /// 按 FormatString 显示一个对象 (MetaDataList 的单个对象版)
    /// </summary>
    [ToolboxData("<{0}:MetaDataView runat=server></{0}:MetaDataView>")]
    public class MetaDataView : WebControl
    {
        /// <summary>
        /// Set only by DataBind and not kept in view state, so a request that does not call
        /// DataBind renders nothing.
        /// </summary>
        private string text;
        private object dataSrc;

        public object DataSource
        {
            get { return dataSrc; }
            set { dataSrc = value; }
        }

        [DefaultValue(null)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [MergableProperty(false)]
        [Category("Appearance")]
        public string FormatString
        {
            get
            {
                object viewState = this.ViewState["FormatString"];
                if (viewState != null)
                {
                    return (string)viewState;
                }
                // An unset FormatString reads as an empty string.
                return "";
            }
            set
            {
                this.ViewState["FormatString"] = value;
            }
        }

        internal string Format()
        {
            return TypeFormatting.Format(dataSrc, FormatString);
        }

        public override void DataBind()
        {
            text = Format();
            base.DataBind();
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(text);
        }
    }
}
