/*
 * Multi-line text box that stores one option per line as a single '|'-separated string, and turns
 * that string back into lines for editing.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

using Meta;
using Meta.Data;
using Meta.Controls;
using Meta.Web.UI;

namespace Meta.Plugin
{
    public class VoteListBox : TextBox, IValue
    {
        public VoteListBox()
        {
            this.TextMode = TextBoxMode.MultiLine;//设置本控件为多行文本框
        }

        #region IValue 成员

        public void SetParam(Object o)
        {
        }

        public object Value
        {
            // "A\r\nB" becomes "A|B". A line ending that is only "\n" is dropped, which joins the
            // two lines.
            get { return this.Text.Replace("\r","|").Replace("\n",""); }
            set {
                if (value != null)
                    this.Text = value.ToString().Replace("|", "\r\n");
            }
        }
        #endregion
    }
}
