/*
 * Renders each top-level item as a definition list: the item link in dt, one dd per child, then
 * one dd for its content template. Templates are instantiated into PlaceHolders during prerender
 * and remembered per item, and RenderContents draws those holders itself at the right place in the
 * markup.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
    /// <summary>
    /// 分组菜单: 每个 FlexItem 一组 (dl), 标题为 dt, 下级项或内容模板为 dd
    /// </summary>
    [ToolboxData("<{0}:FlexMenu runat=server></{0}:FlexMenu>")]
    public class FlexMenu : WebControl
    {
        private FlexItemCollection items = new FlexItemCollection();
        /// <summary>
        /// Maps each item to the PlaceHolder its template went into, so a template is instantiated
        /// only once even if prerender runs again.
        /// </summary>
        private Dictionary<FlexItem, Control> templates = new Dictionary<FlexItem, Control>();

        public FlexItemCollection Items
        {
            get { return items; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>
        /// 内容模板在呈现前放入控件树, 其中的控件 (如 TreeView) 才能完成预呈现
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            foreach (FlexItem item in items)
            {
                if (item.ContentTemplate != null && !templates.ContainsKey(item))
                {
                    PlaceHolder holder = new PlaceHolder();
                    item.ContentTemplate.InstantiateIn(holder);
                    Controls.Add(holder);
                    templates[item] = holder;
                }
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (FlexItem item in items)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Dl);
                writer.RenderBeginTag(HtmlTextWriterTag.Dt);
                RenderLink(writer, item);
                writer.RenderEndTag();
                foreach (FlexItem child in item.ChildItems)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Dd);
                    RenderLink(writer, child);
                    writer.RenderEndTag();
                }
                Control holder;
                // Items without a template get no extra dd; holders are rendered only here, since
                // this override does not call the base child rendering.
                if (templates.TryGetValue(item, out holder))
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Dd);
                    holder.RenderControl(writer);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
        }

        private static void RenderLink(HtmlTextWriter writer, FlexItem item)
        {
            // Without a URL the text is written as plain encoded text, with no anchor.
            if (string.IsNullOrEmpty(item.NavigateUrl))
            {
                writer.WriteEncodedText(item.Text);
                return;
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Href, item.NavigateUrl);
            // The target is added only when set; attributes added before RenderBeginTag attach to
            // the a tag opened next.
            if (!string.IsNullOrEmpty(item.Target))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Target, item.Target);
            }
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteEncodedText(item.Text);
            writer.RenderEndTag();
        }
    }
}
