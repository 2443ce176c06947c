/*
 * Popup page for choosing a special from a dropdown; only admins may load it. On OK, the chosen id
 * is passed to top.popback along with the c query-string value. If the id is not found, or the
 * item has a negative ParentId, a message is shown in the info literal instead.
 */
using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Contents;
using Meta.Controls;

namespace Meta.Web.UI
{
    /// <summary>
    /// 专题选择
    /// </summary>
    public class SpecialSelector : FormPage
    {
        protected SpecialDropDownList selector;

        protected Button ok;

        protected Literal info;

        #region args
        /// <summary>
        /// AdminCheck runs before base.OnLoad. The click handler is attached on every load so the
        /// postback reaches ok_Click.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Validator.AdminCheck();
            base.OnLoad(e);

            ok.Click += new EventHandler(ok_Click);
        }
        #endregion

        void ok_Click(object sender, EventArgs e)
        {
            int id = selector.SelectedId;

            Special item = Specials.GetSpecial(id);

            if (item != null)
            {
                // An item with a negative ParentId is not returned; the user is asked to choose a
                // class instead.
                if (item.ParentId < 0)
                {
                    info.Text = ResourceLoader.GetString("please select a", " class");
                }
                else
                {
                    // The c value is JavaScript-encoded before it goes into the script string; id
                    // is an int.
                    Page.Response.Write("<script>top.popback('" + HttpUtility.JavaScriptStringEncode(MContext.GetQueryString("c")) + "','" + id + "');</script>");
                }
                return;
            }

            info.Text = ResourceLoader.GetString("data not exist");
        }
    }
}
