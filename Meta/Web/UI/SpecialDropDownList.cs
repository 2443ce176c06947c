/*
 * Drop-down for choosing a special (topic). On the first request it loads up to TopCount specials.
 * After each one it lists, indented, up to 100 entries from a second query keyed by that special's
 * id, giving two levels. Postbacks keep the items through view state. SelectedId and Value expose
 * the chosen special id as an int, with -1 when nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta;
using Meta.Contents;



namespace Meta.Web.UI
{
    /// <summary>
    /// 专题选择控件 
    /// </summary>
    public class SpecialDropDownList : DropDownList, Meta.Controls.IValue
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!Page.IsPostBack)
            {
                Meta.Data.ObjectSet list = Specials.GetSpecials(-1, 1, TopCount);
                InsertItem(list.List);
            }
        }

        /// <summary>
        /// 最多记录数
        /// </summary>
        public int TopCount
        {
            get
            {
                object s = ViewState["TopCount"];
                if (s != null)
                {
                    return (int)s;
                }
                // Defaults to 10 top-level specials.
                return 10;
            }
            set
            {
                ViewState["TopCount"] = value;
            }
        }




        private void InsertItem(List<object> sps)
        {
            foreach (Special item in sps)
            {
                Items.Add(new ListItem(item.SpecialName, item.SpecialId.ToString()));
                Meta.Data.ObjectSet ps = Specials.GetSpecials(item.SpecialId, 1, 100);


                foreach (Special s in ps.List)
                {
                    // HtmlDecode turns the entities into three non-breaking space characters. The
                    // list HTML-encodes item text, so the literal "&nbsp;" would otherwise show as
                    // text.
                    Items.Add(new ListItem(System.Web.HttpUtility.HtmlDecode("&nbsp;&nbsp;&nbsp;")  + s.SpecialName, s.SpecialId.ToString()));
                }

            }
        }




        /// <summary>
        /// 获取或设置所选栏目
        /// </summary>
        public int SelectedId
        {
            get
            {
                string t = SelectedValue;
                if (!string.IsNullOrEmpty(t))
                {
                    // int.Parse throws if the value is not a whole number. Values here are always
                    // special ids.
                    return int.Parse(t);
                }
                return -1;
            }
            set
            {
                SelectedValue = value.ToString();
            }
        }

        public void SetParam(object o)
        {

        }

        #region IValue 成员

        public object Value
        {
            get
            {
                return SelectedId;
            }
            set
            {
                // The cast needs a boxed int, and other types throw.
                SelectedId = (int)value;
            }
        }

        #endregion
    }
}
