/*
 * Holds one FlexMenu entry: text, link and target live in the item's own StateBag and read back as
 * empty strings when unset, while child items and the content template are plain members that
 * FlexMenu renders.
 */
using System.Web.UI;

namespace Meta.Controls
{
    /// <summary>
    /// FlexMenu 的菜单项: 标题链接, 下级菜单项, 或以模板 (如频道树) 作内容
    /// </summary>
    public class FlexItem : BaseItem
    {
        /// <summary>
        /// Created with the item and not stored in ViewState; FlexMenu renders only this one level
        /// below the item.
        /// </summary>
        private FlexItemCollection childItems = new FlexItemCollection();

        public string Text
        {
            get
            {
                object o = ViewState["Text"];
                return o == null ? string.Empty : (string)o;
            }
            set { ViewState["Text"] = value; }
        }

        public string NavigateUrl
        {
            get
            {
                object o = ViewState["NavigateUrl"];
                return o == null ? string.Empty : (string)o;
            }
            set { ViewState["NavigateUrl"] = value; }
        }

        public string Target
        {
            get
            {
                object o = ViewState["Target"];
                return o == null ? string.Empty : (string)o;
            }
            set { ViewState["Target"] = value; }
        }

        public FlexItemCollection ChildItems
        {
            get { return childItems; }
        }

        public ITemplate ContentTemplate { get; set; }
    }
}
