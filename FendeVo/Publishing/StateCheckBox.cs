using System.Web.UI.WebControls;
using System.Web.UI;

namespace FendeVo.Publishing
{
    /// <summary>
    /// Check box whose Value is an approval state.
    /// </summary>
    public class StateCheckBox : CheckBox, Web.Controls.IValue
    {
        Web.Common.ApproveState state;

        #region IValue 成员

        public Control GetControl()
        {
            return this;
        }

        public object Value
        {
            get
            {
                // Checked yields Approved. Unchecked yields the last assigned state other than Approved,
                // or the enum's default if none was set. Setting Value checks the box only for Approved.
                return this.Checked ? Web.Common.ApproveState.Approved : state;
            }
            set
            {
                Web.Common.ApproveState newState = (Web.Common.ApproveState)value;
                this.Checked = newState == Web.Common.ApproveState.Approved;
                if (!this.Checked) state = newState;
            }
        }

        #endregion
    }
}
