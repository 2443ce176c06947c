/*
 * Renders a tree of the "sys_template" enumeration for the current theme. Branch nodes post back
 * to toggle their expansion, and leaf nodes link to the template list for that theme and item. The
 * tree is kept in session state between requests: RaisePostBackEvent toggles a node in the stored
 * tree, and Render then draws that stored tree instead of building a new one.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Collections.Specialized;

namespace FendeVo.Publishing
{
    public class TemplateTree : WebControl, IPostBackEventHandler, IPostBackDataHandler
    {
        /// <summary>
        /// The key is static, so all instances in a session share one stored tree.
        /// </summary>
        static string Template_Tree_Key = "__my_template_tree";

        /// <summary>
        /// -2 marks the theme as not yet read; themeID fills it on first use.
        /// </summary>
        private int theme = -2;

        private int themeID
        {
            get
            {
                if (theme == -2)
                {
                    theme = Meta.MContext.Current.GetIntFromQueryString("theme");
                    // A theme query value of -1 falls back to the configured default template
                    // theme.
                    if (theme == -1) theme = Meta.Web.Configuration.GeneralConfig.GetIntFromSettings("templatetheme");
                }
                return theme;
            }
        }

        public string Target
        {
            get
            {
                object o = ViewState["Target"];
                if (o != null) return (string)o;
                return "";
            }
            set { ViewState["Target"] = value; }
        }

        private TreeView CreateTree()
        {
            TreeView tree = new TreeView();
            tree.ID = UniqueID + "_theme_tree";
            tree.ExpandImageUrl = "~/themes/default/images/expand.gif";
            tree.CollapseImageUrl = "~/themes/default/images/collapse.gif";
            tree.NoExpandImageUrl = "~/themes/default/images/html.gif";
            tree.NodeStyle.NodeSpacing = 2;
            tree.NodeStyle.CssClass = "treenode";
            // Every node starts collapsed; expansion changes only through postbacks.
            FillTree(tree.Nodes, Meta.Web.Common.Enumerations.GetEnums("sys_template"));
            return tree;
        }

        private void FillTree(TreeNodeCollection nodes, List<Meta.Web.Common.EnumItem> items)
        {
            TreeNode node;
            List<Meta.Web.Common.EnumItem> _items;
            foreach (Meta.Web.Common.EnumItem item in items)
            {
                node = new TreeNode();
                node.Text = item.Text;
                nodes.Add(node);
                _items = Meta.Web.Common.Enumerations.GetEnumChilds(item.Id);
                if (_items.Count > 0)
                {
                    // ValuePath is read after the node is added, so it includes the values of its
                    // ancestors; with no Value set, each node's value is its Text.
                    // RaisePostBackEvent looks the node up by this path.
                    node.NavigateUrl = Page.ClientScript.GetPostBackClientHyperlink(this, node.ValuePath);
                    FillTree(node.ChildNodes, _items);
                }
                else
                {
                    // Leaf nodes link to the template list for the current theme and this item,
                    // and open in Target.
                    node.NavigateUrl = Meta.Urls.FormatUrl("managetemplate", themeID, item.Id);
                    node.Target = Target;
                }
                node.CollapseAll();
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The tree is rebuilt from the enums on a first load; a postback renders the stored
            // tree, whose node RaisePostBackEvent has toggled.
            TreeView tree = Page.IsPostBack ? this.Context.Session[Template_Tree_Key] as TreeView : null;
            // Whatever is drawn is stored back in the session, so the next postback toggles this
            // same tree; the stored tree keeps the leaf links of the theme it was built with.
            if (tree == null) tree = CreateTree();
            this.Context.Session[Template_Tree_Key] = tree;
            Controls.Add(tree);
            base.Render(writer);
        }

        #region IPostBackEventHandler 成员

        /// <summary>
        /// Postback events run before rendering, so Render draws the node in its new state. A
        /// missing tree or unknown path changes nothing.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            TreeView tree = this.Context.Session[Template_Tree_Key] as TreeView;
            TreeNode node = tree == null ? null : tree.FindNode(eventArgument);
            if (node != null)
            {
                node.ToggleExpandState();
            }
        }

        #endregion

        #region IPostBackDataHandler 成员

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // Always reports no change, so RaisePostDataChangedEvent is never called for this
            // control.
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        #endregion
    }
}
