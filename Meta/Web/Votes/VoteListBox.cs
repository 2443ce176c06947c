/*
 * Multi-line text box whose Value swaps carriage returns for | on read and back again on write, so
 * each line is one pipe-separated entry.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;

namespace Meta.Web.Votes
{
    public class VoteListBox : TextBox , IValue  
    {
        public void SetParam(object o) { }
        public VoteListBox()
        {
            this.TextMode = TextBoxMode.MultiLine;
        }
        public System.Web.UI.Control GetControl()
        {
            return this;
        }
        public object Value
        {
            get {
                return this.Text.Replace("\r", "|");
            }
            set {
                // A null value leaves the current text unchanged.
                if (value != null)  this.Text = value.ToString().Replace("|", "\r");
            }
        }
    }
}
