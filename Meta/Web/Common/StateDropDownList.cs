/*
 * A drop-down list offering the three ApproveState values with localized captions, where each
 * item's value is the numeric enum value. The selection is read and written either as that number
 * (SelectedId, Value) or as the enum itself.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using Meta.Web.Controls;
using Meta.Controls;

namespace Meta.Web.Common
{
    /// <summary>
    /// StateDropDownList
    /// </summary>
    public class StateDropDownList : DropDownList, IValue
    {
        public void SetParam(object o) { }
        #region Page Event
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Items are built only on the first request; postbacks restore them from view state.
            if (!this.Page.IsPostBack)
            {
                DataBind();
            }
        }

        public override void DataBind()
        {
            ApproveState[] states = null;
            states = new ApproveState[] { ApproveState.NotSet, ApproveState.Allow, ApproveState.Deny };

            string[] names = null;
            names = new string[] { MContext.GetString("state_notset"), MContext.GetString("state_allow"), MContext.GetString("state_deny") };
            // The current selection is saved before the items are cleared. It is restored only if
            // the rebuilt list still has that value, so rebinding keeps the user's choice.
            string selected = this.SelectedValue;
            this.Items.Clear();
            for (int i = 0; i < states.Length; i++)
            {
                ApproveState state = states[i];
                // Names and states are paired by index, so both arrays must keep the same order.
                ListItem item = new ListItem(names[i], ((int)state).ToString());
                this.Items.Add(item);
            }
            if (this.Items.FindByValue(selected) != null)
            {
                this.SelectedValue = selected;
            }
        }
        #endregion

        public int SelectedId
        {
            get
            {
                // Parses SelectedValue, which holds one of the enum integers written as item
                // values in DataBind.
                return int.Parse(SelectedValue);
            }
            set
            {
                SelectedValue = value.ToString();
            }
        }

        public ApproveState SelectedState
        {
            get
            {
                return (ApproveState)SelectedId;
            }
            set
            {
                SelectedId = (int)value;
            }
        }

        #region IValue ≥…‘±
        public System.Web.UI.Control GetControl()
        {
            return this;
        }

        public object Value
        {
            get
            {
                return SelectedId;
            }
            set
            {
                SelectedId = (int)value;
            }
        }
        #endregion
    }
}
