/*
 * Renders a channel tree for the admin pages as an ASP.NET TreeView that is built from the channel
 * hierarchy and cached in session state. On pre-render, CreateTree either returns the session's
 * cached tree or builds a new one by walking channels recursively from id -1, and the tree is
 * added as a child control. Only channels that pass the Admin permission check get nodes. Parent
 * nodes expand or collapse through client script, while leaf nodes link to a content list or to
 * their content type's own URL. ResetTree clears the cache so the next render rebuilds the tree.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Portal.Channels;
using Meta.UC;
using FendeVo;
using FendeVo.Configuration;
using Meta.Web.Configuration;

namespace FendeVo.Publishing
{
    public class FChannelTree : WebControl
    {
        /// <summary>
        /// Session key for the cached tree, shared by ResetTree and CreateTree.
        /// </summary>
        private static string Channel_Tree_Key = "__my_channel_tree";

        public static void ResetTree()
        {
            // With the entry set to null, the next CreateTree call in this session rebuilds the
            // tree through ChannelManager.
            HttpContext.Current.Session[Channel_Tree_Key] = null;
        }

        /// <summary>
        /// Window or frame name given to leaf links that open the generic content list; it reads as
        /// an empty string when never set.
        /// </summary>
        public string Target
        {
            get
            {
                object obj = ViewState["Target"];
                return obj != null ? (string)obj : "";
            }
            set
            {
                ViewState["Target"] = value;
            }
        }

        /// <summary>
        /// A tree cached in the session is returned as it is, so cnId only matters for the first
        /// build in a session; otherwise a new TreeView is configured, filled from the channels
        /// under cnId and stored in the session.
        /// </summary>
        private TreeView CreateTree(int cnId)
        {
            TreeView tree = Context.Session[Channel_Tree_Key] as TreeView;
            if (tree == null)
            {
                tree = new TreeView();
                // nodeIndex numbers the nodes depth-first across the whole tree, and FillTree
                // writes these numbers into the toggle script, so the count must restart at zero
                // for each build.
                nodeIndex = 0;
                // FillTree builds the same base name from UniqueID to refer to this tree's
                // client-side objects.
                tree.ID = this.UniqueID + "_channel_tree";

                tree.ExpandImageUrl = "~/themes/default/images/expand.gif";
                tree.CollapseImageUrl = "~/themes/default/images/collapse.gif";
                tree.NoExpandImageUrl = "~/themes/default/images/html.gif";

                tree.NodeStyle.NodeSpacing = 2;
                tree.NodeStyle.CssClass = "treenode";

                tree.CssClass = "treeview";

                FillTree(tree.Nodes, ChannelManager.GetChannels(cnId));

                Context.Session[Channel_Tree_Key] = tree;
            }

            return tree;
        }

        private int nodeIndex;

        /// <summary>
        /// Adds a node for each channel in cns that the user may administer, then recurses into
        /// that channel's children; a channel that fails the check is skipped together with its
        /// whole subtree.
        /// </summary>
        private void FillTree(TreeNodeCollection nodes, List<Channel> cns)
        {
            string baseName = this.UniqueID + "_channel_tree";
            foreach (Channel channel in cns)
            {
                if (Validator.ChannelValidate(PermissionAccess.Admin, channel.ChannelId))
                {
                    TreeNode node = new TreeNode();
                    node.Text = channel.ChannelName;
                    // The index is captured before the increment because the recursion below
                    // advances nodeIndex for every descendant: the first root gets 0, its two
                    // children get 1 and 2, and the next root gets 3.
                    int nIndex = nodeIndex;
                    nodes.Add(node);
                    nodeIndex++;

                    List<Channel> childs = ChannelManager.GetChannels(channel.ChannelId);
                    if (childs.Count > 0)
                    {
                        // A parent's text links to TreeView_ToggleNode with the tree's data
                        // object, this node's index and its element names, so clicking it expands
                        // or collapses the node instead of navigating.
                        node.NavigateUrl = "javascript:TreeView_ToggleNode(" + baseName + "_Data," + nIndex + "," + baseName + "n" + nIndex + ",' '," + baseName + "n" + nIndex + "Nodes)";
                        FillTree(node.ChildNodes, childs);
                    }
                    else
                    {
                        // A content type of -1 and a type code the configuration does not know are
                        // handled the same way: the nohtml icon and the notsetcontenttype tooltip.
                        if (channel.ContentType != -1)
                        {
                            ContentType ctype = ContentConfiguration.Current.Get(channel.ContentType);

                            if (ctype != null)
                            {
                                // With no custom URL, the leaf links to the content list for this
                                // channel and type code and opens in Target; a custom URL is used
                                // unchanged and gets no Target.
                                if (string.IsNullOrEmpty(ctype.Url))
                                {
                                    node.NavigateUrl = Urls.FormatUrl("contentlist", channel.ChannelId, ctype.Code);
                                    node.Target = Target;
                                }
                                else
                                {
                                    node.NavigateUrl = ctype.Url;
                                }
                            }
                            else
                            {
                                node.ImageUrl = "~/themes/default/images/nohtml.gif";
                                node.ImageToolTip = MContext.GetString("notsetcontenttype");
                            }
                        }
                        else
                        {
                            node.ImageUrl = "~/themes/default/images/nohtml.gif";
                            node.ImageToolTip = MContext.GetString("notsetcontenttype");
                        }
                    }

                    // Each node starts collapsed, so the tree first shows only the top level.
                    node.CollapseAll();
                }
            }
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            TreeView tree = CreateTree(-1);
            // The tree is added during pre-render on every request, whether it was just built or
            // taken from the session.
            Controls.Add(tree);
            base.OnPreRender(e);
        }
    }
}
