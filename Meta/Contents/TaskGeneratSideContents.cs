/*
 * Runs as an asynchronous task that writes static HTML for each given content item. When gpage is
 * true, it then writes every static template page of the current theme. Progress reports the item
 * currently being generated and ends with the completion text. A failure on one item or page is
 * logged and skipped, so the rest of the batch still runs.
 */
using System;
using System.Collections.Generic;
using Meta.Tasking;
using Meta.Diagnostics;

namespace Meta.Contents
{
    public class TaskGeneratSideContents : IAsyncTask
    {
        List<Content> _contents;
        /// <summary>
        /// The single-argument constructor leaves this on, so template pages are regenerated after
        /// the items.
        /// </summary>
        bool gpage = true;
        public TaskGeneratSideContents(List<Content> contents)
        {
            _contents = contents;
        }
        public TaskGeneratSideContents(List<Content> contents, bool gp)
        {
            _contents = contents;
            gpage = gp;
        }
        string progress = "";
        /// <summary>
        /// 进度
        /// </summary>
        /// <returns></returns>
        public string Progress()
        {
            return progress;
        }
        /// <summary>
        /// 目标实现
        /// </summary>
        public void Target()
        {
            foreach (Content content in _contents)
            {
                // Set before each generation step, so a reader of Progress sees the item now in
                // work.
                progress = "生成" + content.ChannelName + "-" + content.Subject + "...";
                try
                {
                    GeneratHtml.GeneratContent(content, content.Channel);
                }
                catch (Exception ex)
                {
                    // The exception is only logged; the loop moves on to the next item.
                    Log.WriteError(DateTime.Now + " 生成[" + content.ChannelName + "-" + content.Subject + "] 时," + ex.Message);
                }
            }
            if (gpage)
            {
                List<TemplatePage> pages = Templates.GetTemplatePages(SiteConfig.GetConfig().TemplateTheme, true);
                foreach (TemplatePage page in pages)
                {
                    // Only pages marked static are written; other template pages are skipped.
                    if (page.IsStaticPage)
                    {
                        try
                        {
                            GeneratHtml.GeneratStaticPage(page);
                        }
                        catch (Exception ex)
                        {
                            Log.WriteError(DateTime.Now + " 生成[" + page.Name + "-" + page.StaticPage + "] 时," + ex.Message);
                        }
                    }
                }
            }
            progress = "任务已完成";
        }
    }
}
