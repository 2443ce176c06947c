/*
 * Renders the channels the current user may view as a TreeView and caches it in session. On
 * PreRender, CreateTree returns the session copy or builds a new one. FillTree recurses through
 * each channel's children, giving branches a client-side toggle link and leaves a link to their
 * content page. ResetTree drops the cached copy so the next render rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using FendeVo.Configuration;
using Meta.Portal.Channels;

namespace FendeVo.Publishing
{
    /// <summary>
    /// 栏目树
    /// </summary>
    public class ChannelTree : WebControl
    {
        private static string Channel_Tree_Key = "__my_channel_tree";
        public static void ResetTree()
        {
            // Clearing the entry makes the next CreateTree call build and cache a fresh tree.
            HttpContext.Current.Session[Channel_Tree_Key] = null;
        }
        /// <summary>
        /// Counts nodes in the order FillTree adds them; it is reset only when a tree is built, so
        /// a cached tree keeps its numbering.
        /// </summary>
        private int nodeIndex = 0;
        private TreeView CreateTree(int cnId)
        {
            TreeView tree = this.Context.Session[Channel_Tree_Key] as TreeView;
            if (tree == null)
            {
                tree = new TreeView();
                nodeIndex = 0;
                tree.ID = UniqueID + "_channel_tree";


                tree.ExpandImageUrl = "~/themes/default/images/expand.gif";
                tree.CollapseImageUrl = "~/themes/default/images/collapse.gif";
                tree.NoExpandImageUrl = "~/themes/default/images/html.gif";
                tree.NodeStyle.NodeSpacing = 2;
                tree.NodeStyle.CssClass = "treenode";

                // The tree is filled fully from the top-level channels (parent -1) before it is
                // cached, so later requests reuse it unchanged.
                FillTree(tree.Nodes, Meta.Portal.Channels.ChannelManager.GetChannels(cnId));
                this.Context.Session[Channel_Tree_Key] = tree;
            }
            return tree;

        }
        private void FillTree(TreeNodeCollection nodes, List<Channel> cns)
        {
            string uniqueId = UniqueID + "_channel_tree";
            foreach (Channel cn in cns)
            {
                // A channel that fails the View check is skipped along with its whole subtree and
                // takes no index.
                if (Validator.ChannelValidate(Meta.Web.Security.PermissionAccess.View, cn.ChannelId))
                {
                    TreeNode node = new TreeNode();

                    node.Text = cn.ChannelName;
                    // The index is taken before children are added, so numbering is depth-first:
                    // root A is 0, its children B and C are 1 and 2, and A's sibling D is 3.
                    int index = nodeIndex;

                    nodes.Add(node);

                    nodeIndex++;

                    List<Channel> childs = Meta.Portal.Channels.ChannelManager.GetChannels(cn.ChannelId);

                    if (childs.Count > 0)
                    {
                        // Branch nodes call the TreeView client toggle script with ids built from
                        // the tree id and this node's index.
                        node.NavigateUrl = "javascript:TreeView_ToggleNode("
                            + uniqueId + "_Data," + index + "," + uniqueId + "n" + index + ",' ',"
                            + uniqueId + "n" + index + "Nodes)";
                        FillTree(node.ChildNodes, childs);
                    }
                    else if (cn.ContentType != -1)
                    {
                        ContentType ct = ContentConfiguration.Current.Get(cn.ContentType);
                        if (ct != null)
                        {
                            // A leaf links to its content type's own Url if one is set, and
                            // otherwise to the "contentlist" URL for this channel and the type's
                            // code.
                            if (String.IsNullOrEmpty(ct.Url))
                                node.NavigateUrl = Meta.Web.Configuration.Urls.FormatUrl("contentlist", cn.ChannelId, ct.Code);
                            else
                                node.NavigateUrl = ct.Url;
                        }
                        else
                        {
                            node.ImageUrl = "~/themes/default/images/nohtml.gif";
                            node.ImageToolTip = Meta.Web.MContext.GetString("notsetcontenttype");
                        }
                    }
                    else
                    {
                        // A leaf whose content type is -1 or not in the configuration gets no
                        // link, only a marker image and a tooltip.
                        node.ImageUrl = "~/themes/default/images/nohtml.gif";
                        node.ImageToolTip = Meta.Web.MContext.GetString("notsetcontenttype");
                    }
                    node.CollapseAll();
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // -1 is passed as the root id. The tree is added during PreRender, so it takes part
            // in that step and base.Render writes it.
            TreeView tree = CreateTree(-1);
            Controls.Add(tree);
            base.OnPreRender(e);
        }
    }
}
