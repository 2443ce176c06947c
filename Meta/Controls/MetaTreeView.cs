using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
	public class MetaTreeView : TreeView
	{
		/// <summary>
		/// Named 'MetaTreeNode', it is The user Inherit class.
		/// </summary>
		protected override TreeNode CreateNode()
		{
			// Every node the tree builds, including those it rebuilds from view state, is a
			// MetaTreeNode.
			return new MetaTreeNode();
		}
	}
}
