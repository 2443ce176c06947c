/*
 * Renders one table row of back-office shortcuts for the signed-in user: a change-password link, a
 * "my contents" link, a pending-approval count, messages from approval-capable plugins, and a
 * pending-comment link. Each link points either at a plain URL or, when the site config's ShowTab
 * is on, at a javascript call that opens that URL in a tab of the top frame. Counts come from the
 * Approvals and Comments services. Plugin messages come from each enabled content or plugin config
 * item whose type implements IApproves.
 */
namespace Meta.Web.UI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Meta;
    using Meta.Data;
    using Meta.Passport;
    using Meta.Controls;
    using Meta.Contents;

    public class Backlog : Table
    {
        /// <summary>
        /// The header cell holds the "manage" text. Every link and message is written into a single
        /// data cell, which is closed at the end.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<tr><th>" + ResourceLoader.GetString("manage") + "</th><td>");

            HyperLink link = new HyperLink();
            link.NavigateUrl = Urls.GetUrl("changepassword");
            if (SiteConfig.GetConfig().ShowTab)
            {
                link.NavigateUrl = "javascript:top.createtab('设置密码','" + this.ResolveUrl(link.NavigateUrl) + "')";
            }
            link.Text = ResourceLoader.GetString("change", " password");
            link.RenderControl(writer);

            link = new HyperLink();
            link.Text = ResourceLoader.GetString("My", " contents");
            List<PluginItem> items = ContentConfig.GetConfig().Items;

            // The "my contents" link points at the first content type that Validator.PostInType
            // accepts, and the loop stops at that match. If no type matches, the link is still
            // rendered but has no NavigateUrl.
            foreach (PluginItem item in items)
            {
                if (Validator.PostInType(item.ID))
                {
                    link.NavigateUrl = this.ResolveUrl(Urls.FormatUrl("mycontents", item.ID, 1));
                    if (SiteConfig.GetConfig().ShowTab)
                    {
                        link.NavigateUrl = "javascript:top.createtab('我的内容','" + this.ResolveUrl(link.NavigateUrl) + "')";
                    }
                    break;
                }
            }
            link.RenderControl(writer);

            //后面两个判断,2014-12-29添加的
            int approves = GetApproves();
            // The pending-approval link appears only when GetApproves returns a positive count,
            // which is shown in brackets after the text, for example "[3]".
            if (approves > 0)
            {
                link = new HyperLink();
                link.Text = ResourceLoader.GetString("Wait", " approve") + "[" + approves + "]";
                link.NavigateUrl = Urls.FormatUrl("mycontents", -1, -1);
                if (SiteConfig.GetConfig().ShowTab)
                {
                    link.NavigateUrl = "javascript:top.createtab('审核内容','" + this.ResolveUrl(link.NavigateUrl) + "')";
                }
                link.RenderControl(writer);
            }
            {
                // Content items and plugin items are merged so that both configs are scanned in a
                // single pass.
                List<PluginItem> pitems = new List<PluginItem>();
                pitems.AddRange(items);
                pitems.AddRange(PluginConfig.GetConfig().Items);

                //避免提示多个相同的插件审核，类似评论审核使用一种
                ArrayList alreadyList = new ArrayList();

                #region 获取指定相同插件

                foreach (PluginItem item in pitems)
                {
                    if (item.Enabled)
                    {
                        try
                        {
                            // A type is recorded before the interface check. A type listed in both
                            // configs, or more than once, is therefore processed only once,
                            // whether or not it implements IApproves.
                            if (alreadyList.Contains(item.Type)) continue; //已经显示了下一个
                            alreadyList.Add(item.Type);

                            // GetInterface looks the interface up by its name. Comparing the
                            // result with typeof(IApproves) keeps only the exact interface type
                            // before the cast.
                            Type t = item.Type.GetInterface(typeof(IApproves).FullName);
                            if (t == typeof(IApproves))
                            {
                                IApproves plug = item.CreateInstance() as IApproves;
                                string message = "";
                                // The plugin fills message and returns true when it has something
                                // to show, and the message is written as-is into the cell. Any
                                // exception from a plugin is swallowed, and the loop moves on to
                                // the next item.
                                if (plug.GetApproves(ref message))
                                {
                                    writer.Write(message);
                                }
                            }
                        }
                        catch { }
                    }
                }
                #endregion

                #region 2014-12-29添加的
                //判断并为评论审核添加相应的评论数
                if (Permissions.Validate(9003, 2))
                {
                    ObjectSet cmArg = Comments.GetComments(Guid.Empty, 0, 1, 1, true);
                    // The comment link is written only when the query returns data, and it shows
                    // cmArg.TotalCount.
                    if (cmArg.HasData)
                    {
                        string cmurl = this.ResolveUrl(Urls.GetUrl("commentlist"));
                        if (SiteConfig.GetConfig().ShowTab) cmurl = "javascript:top.createtab(\"评论管理\",\"" + cmurl + "\")";

                        writer.Write("<a href='" + cmurl + "'>评论" + cmArg.TotalCount + "等待审核</a>");
                    }
                }
                #endregion
            }
            writer.Write("</td></tr>");
        }

        /// <summary>
        /// 查询待审核数.2014-12-29添加的
        /// </summary>
        private int GetApproves()
        {
            // Any failure while querying approvals yields 0, which hides the pending-approval link
            // rather than breaking the row.
            try
            {
                ObjectSet set = Approvals.GetAppflowInfoByUserId(1, 1);
                return set.TotalCount;
            }
            catch { return 0; }
        }
    }

}
