using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace Meta.Controls
{
    public class MetaTreeNode : TreeNode, INamingContainer
    {
        /// <summary>
        /// Child controls live in this placeholder rather than in the tree node, because a tree
        /// node is not itself a control.
        /// </summary>
        PlaceHolder ph = new PlaceHolder();
        /// <summary>
        /// Initializes a new instance of the <see cref="MetaTreeNode" /> class.
        /// </summary>
        public MetaTreeNode()
        {
            ph.EnableViewState = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MetaTreeNode" /> class, specifying the text displayed for the node.
        /// </summary>
        /// <param name="text">The text displayed for the tree node. </param>
        public MetaTreeNode(string text) : base(text)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MetaTreeNode" /> class, specifying the text and value displayed for the node.
        /// </summary>
        /// <param name="text">The text displayed for the tree node.</param>
        /// <param name="value">An associated value displayed when this node is shown. </param>
        public MetaTreeNode(string text, string value) : base(text, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MetaTreeNode" /> class, flagging whether the tree node is the root node of the <see cref="T:System.Web.UI.WebControls.TreeView"></see> control.
        /// </summary>
        /// <param name="owner">A reference to the <see cref="T:System.Web.UI.WebControls.TreeView"></see> control that owns the tree node.</param>
        /// <param name="isRoot">true if the tree node is the root node of the <see cref="T:System.Web.UI.WebControls.TreeView"></see> control; otherwise, false.</param>
        public MetaTreeNode(TreeView owner, bool isRoot) : base(owner, isRoot)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MetaTreeNode" /> class, specifying the text, value, and icon displayed for the node.
        /// </summary>
        /// <param name="text">The text displayed for the tree node.</param>
        /// <param name="value">An associated value displayed when this node is shown. </param>
        /// <param name="imageUrl">The URL to the image for the node.</param>
        public MetaTreeNode(string text, string value, string imageUrl)
            : base(text, value, imageUrl)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MetaTreeNode" /> class, specifying the text, value, target, and icon displayed for the node.
        /// </summary>
        /// <param name="text">The text displayed for the tree node.</param>
        /// <param name="value">An associated value displayed when this node is shown. </param>
        /// <param name="imageUrl">The URL to the image for the node.</param>
        /// <param name="navigateUrl">The URL to navigate to when the node is selected.</param>
        /// <param name="target">The target window or frame to load the Web page linked to when the node is selected.</param>
        public MetaTreeNode(string text, string value, string imageUrl, string navigateUrl, string target)
            : base(text, value, imageUrl, navigateUrl, target)
        {
        }

        protected override void RenderPostText(HtmlTextWriter writer)
        {
            base.RenderPostText(writer);
            // Children are rendered right after the node's own text.
            foreach (Control c in ph.Controls)
            {
                c.RenderControl(writer);
            }
        }
        /// <summary>
        /// Hides nothing from the base type, which has no control collection; exposes the
        /// placeholder's children.
        /// </summary>
        public ControlCollection Controls
        {
            get
            {
                return ph.Controls;
            }
        }
        protected override object SaveViewState()
        {
            // Slot 0 holds the node's own state; slot i+1 holds the value of child i as a string.
            object[] state = new object[Controls.Count + 1];
            state[0] = base.SaveViewState();
            for (int i = 0; i < Controls.Count; i++)
            {
                IValue iv = Controls[i] as IValue;
                // Children without IValue still take a slot, holding an empty string, so positions
                // stay matched when loading.
                string value = iv == null ? "" : iv.Value.ToString();
                // E.g. two children, a checked check box and a plain label, save as [base, "True",
                // ""].
                state[i + 1] = value;
            }
            return state;
        }

        protected override void LoadViewState(object savedState)
        {
            object[] states = savedState as object[];
            // Assumes the state was saved by SaveViewState above, as an object array.
            base.LoadViewState(states[0]);
            for (int i = 1; i < states.Length; i++)
            {
                // Children are matched by position; saved values past the current child count are
                // dropped.
                if (Controls.Count > i - 1)
                {
                    IValue iv = Controls[i - 1] as IValue;
                    if (iv != null)
                    {
                        // Values come back as strings, so each IValue setter must accept text,
                        // e.g. "True" or "3".
                        iv.Value = states[i].ToString();
                    }
                }
            }
        }
    }
}
