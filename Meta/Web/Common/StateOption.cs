/*
 * A three-way radio choice of allow, deny or not set, exposed as the bool Allow, as an
 * ApproveState through Sate and Value, and as a Security.AccessControlEntry. Every property reads
 * or moves the selection of one RadioButtonList, whose items sit at fixed indexes: 0 allow, 1 deny
 * and 2 not set.
 */
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Web.Common
{
    public class StateOption : WebControl,INamingContainer,Meta.Controls.IValue
    {
        public void SetParam(object o) { }
        public StateOption()
        {
            // Building the children in the constructor means CheckList exists before any property
            // setter runs, and ChildControlsCreated stops ASP.NET from calling CreateChildControls
            // again and replacing the list.
            CreateChildControls();
            ChildControlsCreated = true;
        }

        RadioButtonList CheckList;

        protected override void CreateChildControls()
        {
            Controls.Clear();
            // Clears any saved view state for the old children along with the controls before the
            // new list is added.
            ClearChildViewState();

            CheckList = new RadioButtonList();
            CheckList.RepeatDirection = RepeatDirection.Horizontal;
            CheckList.Items.Add(MContext.GetString("p_allow"));
            CheckList.Items.Add(MContext.GetString("p_deny"));
            CheckList.Items.Add(MContext.GetString("p_notset"));

            // Allow comes from ViewState, which is empty during construction, so a new control
            // starts with Deny selected.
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

        public bool Allow
        {
            get
            {
                // Allow returns the last value set through this property, not the current radio
                // selection.
                object obj = ViewState["Allow"];
                if (obj != null)
                {
                    return (bool)obj;
                }
                return false;
            }
            set
            {
                ViewState["Allow"] = value;
                if (value)
                {
                    CheckList.SelectedIndex = 0;
                }
                else
                {
                    CheckList.SelectedIndex = 1;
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
                // Checks the radios in index order and returns the first one selected; with
                // nothing selected the result is NotSet.
                return ApproveState.NotSet;
            }
            set
            {
                switch (value)
                {
                    case ApproveState.Allow:
                        CheckList.SelectedIndex = 0;
                        break;
                    case ApproveState.Deny:
                        CheckList.SelectedIndex = 1;
                        break;
                    case ApproveState.NotSet:
                        CheckList.SelectedIndex = 2;
                        break;
                    // ApproveState.None, or any other value, leaves the selection unchanged.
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
                switch (value)
                {
                    case Security.AccessControlEntry.Allow:
                        CheckList.SelectedIndex = 0;
                        break;
                    case Security.AccessControlEntry.Deny:
                        CheckList.SelectedIndex = 1;
                        break;
                    case Security.AccessControlEntry.NotSet:
                        CheckList.SelectedIndex = 2;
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
                // The value is cast to ApproveState, so callers pass an ApproveState such as the
                // one the getter returns.
                Sate = (ApproveState)value;
            }
        }

        #endregion
    }
}
