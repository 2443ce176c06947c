using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Web.Common
{
    /// <summary>
    /// Three radio buttons in a fixed order: 0 allow, 1 deny, 2 not set. Every property indexes
    /// them by that order.
    /// </summary>
    public class StateOption : WebControl,INamingContainer,Meta.Controls.IValue
    {
        public void SetParam(object o) { }
        public StateOption()
        {
            // Built in the constructor so that CheckList exists before any property setter runs.
            // View state is still empty at that point, so Allow reads false and Deny starts
            // selected.
            CreateChildControls();
        }

        RadioButtonList CheckList;

        protected override void CreateChildControls()
        {
            Controls.Clear();
            ClearChildViewState();

            CheckList = new RadioButtonList();
            CheckList.RepeatDirection = RepeatDirection.Horizontal;
            CheckList.Items.Add(MContext.GetString("p_allow"));
            CheckList.Items.Add(MContext.GetString("p_deny"));
            CheckList.Items.Add(MContext.GetString("p_notset"));

            if (Allow)
            {
                CheckList.Items[0].Selected = true;
            }
            else
            {
                CheckList.Items[1].Selected = true;
            }
            Controls.Add(CheckList);
        }

        /// <summary>
        /// Reads view state, not the radio buttons. Use Sate or AccessControlEntry to read what the
        /// user chose.
        /// </summary>
        public bool Allow
        {
            get
            {
                object obj = ViewState["Allow"];
                if (obj != null)
                {
                    return (bool)obj;
                }
                return false;
            }
            // Setters only mark an item as selected and never clear the others. The getters test
            // items 0, 1 and 2 in order, so an earlier item wins when several are marked.
            set
            {
                ViewState["Allow"] = value;
                if (value)
                {
                    CheckList.Items[0].Selected = true;
                }
                else
                {
                    CheckList.Items[1].Selected = true;
                }
            }
        }

        public ApproveState Sate
        {
            get
            {
                if (CheckList.Items[0].Selected)
                {
                    return ApproveState.Allow;
                }
                if (CheckList.Items[1].Selected)
                {
                    return ApproveState.Deny;
                }
                return ApproveState.NotSet;
            }
            set
            {
                // ApproveState.None matches no case and leaves the selection unchanged.
                switch (value)
                {
                    case ApproveState.Allow:
                        CheckList.Items[0].Selected = true;
                        break;
                    case ApproveState.Deny:
                        CheckList.Items[1].Selected = true;
                        break;
                    case ApproveState.NotSet:
                        CheckList.Items[2].Selected = true;
                        break;
                    default:
                        break;
                }
            }
        }

        public Security.AccessControlEntry AccessControlEntry
        {
            get
            {
                if (CheckList.Items[0].Selected)
                {
                    return Security.AccessControlEntry.Allow;
                }
                if (CheckList.Items[1].Selected)
                {
                    return Security.AccessControlEntry.Deny;
                }
                return Security.AccessControlEntry.NotSet;
            }
            set
            {
                // Uses the same index mapping as Sate, but with the AccessControlEntry values.
                switch (value)
                {
                    case Security.AccessControlEntry.Allow:
                        CheckList.Items[0].Selected = true;
                        break;
                    case Security.AccessControlEntry.Deny:
                        CheckList.Items[1].Selected = true;
                        break;
                    case Security.AccessControlEntry.NotSet:
                        CheckList.Items[2].Selected = true;
                        break;
                    default:
                        break;
                }
            }
        }


        #region IValue 成员

        public System.Web.UI.Control GetControl()
        {
            return this;
        }

        public object Value
        {
            get
            {
                return Sate;
            }
            set
            {
                // A null value, or a boxed value that is not an ApproveState, throws here.
                Sate = (ApproveState)value;
            }
        }

        #endregion
    }
}
