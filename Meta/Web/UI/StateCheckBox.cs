/*
 * Checkbox that maps to an ApproveState value: checked means Deleted, and unchecked returns the
 * state held in ViewState, which defaults to Normal. Rendering passes Text through
 * ResourceLoader.Replace first.
 */
using System;
using Meta.Controls;
using System.Web;
using Meta.Platform;
using Meta.Web;

namespace Meta.Web.UI
{
    public class StateCheckBox : global::System.Web.UI.WebControls.CheckBox, IValue
    {
        protected override void Render(global::System.Web.UI.HtmlTextWriter writer)
        {
            this.Text = ResourceLoader.Replace(this.Text);
            base.Render(writer);
        }
        #region IPropertyValue ≥…‘±
        public void SetParam(object o)
        {

        }
        public Data.ApproveState State
        {
            get
            {
                object o = this.ViewState["State"];
                if (o != null)
                    return (Data.ApproveState)o;
                else
                    return Data.ApproveState.Normal;
            }
            set
            {
                this.ViewState["State"] = value;
            }
        }

        public object Value
        {
            get
            {
                return this.Checked ? Data.ApproveState.Deleted : this.State;
            }
            set
            {
                // Setting Deleted checks the box and leaves the stored state as it was. Setting
                // any other state unchecks the box and stores that state, which Value returns
                // while unchecked.
                this.Checked = (Data.ApproveState)value == Data.ApproveState.Deleted;
                if (!this.Checked) this.State = (Data.ApproveState)value;
            }
        }
        #endregion
    }
}
