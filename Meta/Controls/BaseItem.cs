/*
 * Each item owns a StateBag created with it, which derived item properties read and write through
 * ViewState.
 */
using System.Web.UI;

namespace Meta.Controls
{
    /// <summary>
    /// 控件子项的基类, 属性值存于 ViewState
    /// </summary>
    public class BaseItem
    {
        private StateBag viewState = new StateBag();

        protected StateBag ViewState
        {
            get { return viewState; }
        }
    }
}
