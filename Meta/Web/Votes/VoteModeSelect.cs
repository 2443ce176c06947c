/*
 * Drop-down that lists the VoteMode enum values, localizes each item's text through
 * MContext.GetString, and exposes the selection through Value as a VoteMode.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;


namespace Meta.Web.Votes
{
    public class VoteModeSelect : EnumDropDownList  , IValue 
    {
        public void SetParam(object o) { }
        protected override System.Type GetEnumType()
        {
            return typeof(VoteMode);
        }
        protected override void InaserItem(ListItem item)
        {
            item.Text = MContext.GetString( item.Text);
            base.InaserItem(item);
        }    
        public VoteMode  SelectType
        {
            get
            {
                // The selected value holds the enum's integer as text, which is parsed back into a
                // VoteMode.
                return (VoteMode)int.Parse(this.SelectedValue);
            }
        }
        public Control GetControl()
        {
            return this;
        }
        public object Value
        {
            get {
                return SelectType;
            }
            set {
                // The setter casts to int and stores the number as text, which matches what
                // SelectType parses.
                this.SelectedValue = ((int)value).ToString();
            }
        }
    }
}
