/*
 * Shows the name of the category given by the sortid query value and keeps its id as the control's
 * value in ViewState. OnLoad sends the user to an error page, with a link back to the channel's
 * content list, when the id is -1 or the category has children. Only a leaf category is kept.
 * OnPreRender looks up the stored id and writes its text.
 */
namespace FendeVo.Controls {
    /// <summary>
    /// 分类浏览器
    /// </summary>
    public class SortView : System.Web.UI.WebControls.Literal, Meta.Controls.IValue {
        public void SetParam(object o) { }
        /// <summary>
        /// OnLoad
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(System.EventArgs e) {
            string code = Meta.MContext.Current.QueryString["code"];
            int channelId = Meta.MContext.Current.GetIntFromQueryString("channelId");
            // The error page's return link points to the content list of the current channel and
            // code.
            string url = this.ResolveUrl(Meta.Urls.FormatUrl("contentlist", channelId, code));
            // A missing sortid reads as -2 and is stored like any other id. Only -1 is refused
            // here.
            int sortId = Meta.MContext.Current.GetIntFromQueryString("sortid", -2);
            if (sortId == -1) {
                Meta.Web.Messages.RedirectErrorPage(Meta.MContext.GetString("msg_uncheckedsort"), url);
            }
            else {
                this.Value = sortId;
            }
            // A category with child items is refused, so only a category without children can be
            // chosen.
            System.Collections.Generic.List<Meta.Web.Common.EnumItem> childs = Meta.Web.Common.Enumerations.GetEnumChilds(sortId);
            if (childs.Count > 0) {
                Meta.Web.Messages.RedirectErrorPage(Meta.MContext.GetString("msg_uncheckedsort"), url);
            }

	        base.OnLoad(e);
        }

        /// <summary>
        /// OnPreRender
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(System.EventArgs e) {
            try {
                // Value is cast to int and its enum item's text is displayed. An unset Value makes
                // the cast fail, and the text stays as it was.
                int value = (int)this.Value;
                Meta.Web.Common.EnumItem item = Meta.Web.Common.Enumerations.GetEnumItem(value);
                this.Text = item.Text;
            }
            catch {
            }
            base.OnPreRender(e);
        }

        #region IValue 成员

        public System.Web.UI.Control GetControl() {
            return this;
        }

	    /// <summary>
	    /// 值
	    /// </summary>
        public object Value {
            get {
                return this.ViewState["sortvalue"];
            }
            set {
                this.ViewState["sortvalue"] = value;
            }
        }

	    #endregion
    }
}
