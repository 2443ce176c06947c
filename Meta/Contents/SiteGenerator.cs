/*
 * Scheduled task that regenerates the static site in a fixed order: content pages channel by
 * channel, then every channel page, then static template pages, then side pages, and the index
 * page last. Each item is generated inside its own try block, so one failure is logged and skipped
 * while the rest continue. Any other exception ends the run at the outer catch and is logged
 * there. Progress messages go to Log as each stage finishes.
 */
using System;
using Meta.Data;
using Meta.Tasking;
using Meta.Diagnostics;

namespace Meta.Contents
{
	/// <summary>
	/// Summary description for SiteGenerator.
	/// </summary>
	public class SiteGenerator:ITask
	{
		#region ITask Members
		/// <summary>
		/// No settings are read; the comments string is ignored.
		/// </summary>
		public void Deserialize(string comments)
		{
		}

		/// <summary>
		/// The Task argument is not read; the work depends only on site configuration and stored
		/// content.
		/// </summary>
		public void Execute(Task t)
		{
            try
            {
                //获取全部栏目
                var channels = Channels.GetChannels(-1);
                Log.WriteInfo(DateTime.Now.ToString() + "开始生成全站内容");
                //进行全栏目内容静态化
                foreach (Channel ch in channels)
                {
                    if (ch == null) continue;
                    // A negative ContentType has no type code to resolve, so the channel is logged
                    // and skipped.
                    if (ch.ContentType < 0) { Log.WriteError(DateTime.Now + " 执行计划任务整站生成在[" + ch.ChannelName + "]栏目下内容时,无法识别内容类型,被忽略!"); continue; }
                    // Only the first page is generated for each channel, holding up to
                    // BuildPageSize items from the site configuration.
                    var rs = Accessor.GetContents(ContentConfig.GetCode(ch.ContentType), ch.ChannelId, -1, 1, SiteConfig.GetConfig().BuildPageSize, new SortOrder());
                    foreach (Content item in rs.List)
                    {
                        // The channel is looked up for each item, because an item's ChannelId may
                        // differ from the channel being walked.
                        var itemChannel = Channels.GetChannel(item.ChannelId);
                        try
                        {
                            GeneratHtml.GeneratContent(item, itemChannel);
                        }
                        catch (Exception ex)
                        {
                            Meta.Diagnostics.Log.WriteError(DateTime.Now + "  执行计划任务整站生成 " + item.Subject + "时发生错误\r\n" + ex.ToString());
                        }
                    }
                    // The count logged is the number of items fetched for the channel, failed ones
                    // included.
                    Log.WriteInfo(DateTime.Now.ToString() + "已生成内容-" + ch.ChannelName + rs.List.Count + "页;");
                }
                //生成栏目页一次。因为内容列表可能存在具体指定栏目的情况。故此将全栏目进行生成
                channels = Channels.GetChannels();
                foreach (Channel ch in channels)
                {
                    if (ch == null) continue;
                    try
                    {
                        GeneratHtml.GeneratChannelPage(ch);
                    }
                    catch (Exception ex)
                    {
                        Meta.Diagnostics.Log.WriteError(DateTime.Now + "   执行计划任务整站生成 " + ch.ChannelName + "时发生错误\r\n" + ex.ToString());
                    }
                    Log.WriteInfo(DateTime.Now.ToString() + "已生成栏目:" + ch.ChannelName);
                }

                //生成其他页面
                int theme = SiteConfig.GetConfig().TemplateTheme;
                var pages = Templates.GetTemplatePages(theme, true);
                foreach (var item in pages)
                {
                    // Only pages flagged IsStaticPage are written; the count logged below still
                    // includes the skipped ones.
                    if (!item.IsStaticPage) continue;
                    try
                    {
                        GeneratHtml.GeneratStaticPage(item);
                    }
                    catch (Exception ex)
                    {
                        Meta.Diagnostics.Log.WriteError(DateTime.Now + "  执行计划任务整站生成 " + item.Name + "时发生错误\r\n" + ex.ToString());
                    }
                }
                Log.WriteInfo(DateTime.Now.ToString() + "已生成公共页" + pages.Count + "页;");

                try
                {
                    Log.WriteInfo(DateTime.Now.ToString() + "生成单页");
                    //生成单页
                    var sidepages = Channels.GetSidepages();
                    var contents = new System.Collections.Generic.List<Content>();
                    foreach (var item in sidepages)
                    {
                        var paging = item.GetParamList();
                        // A side page without a parameter list yields one content item; otherwise
                        // it yields one item per parameter value.
                        if (paging == null || paging.Length == 0)
                        {
                            var content = item.GetContent();
                            contents.Add(content);
                        }
                        else
                        {
                            int i = 0;
                            var url = item.FileName;
                            foreach (string val in paging)
                            {
                                var content = item.GetContent();
                                // Each copy gets its value under "tempvalue", and copies after the
                                // first get a numbered URL: FileName "about.html" gives
                                // "about_1.html", then "about_2.html".
                                content["tempvalue"] = val;
                                if (i > 0)
                                {
                                    content.PageUrl = url.Replace(".", "_" + i + ".");
                                }
                                contents.Add(content);
                                i++;
                            }
                        }
                    }
                    foreach (Content content in contents)
                    {
                        try
                        {
                            // Side pages are written through Generator, and only while AspxPage is
                            // off in the site configuration.
                            if (!SiteConfig.GetConfig().AspxPage)
                                Generator.GeneratContentPage(content);
                        }
                        catch (Exception ex)
                        {
                            Meta.Diagnostics.Log.WriteError(DateTime.Now + "  执行计划任务整站生成单页 " + content.Subject + "时发生错误\r\n" + ex.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    Meta.Diagnostics.Log.WriteError(DateTime.Now + "\r\n" + ex.ToString());

                }
                //生成首页
                GeneratHtml.GeneratIndexPage();
                Log.WriteInfo(DateTime.Now.ToString() + "已生成首页,全站生成任务结束;");
            }
            catch (Exception ex)
            {
                Meta.Diagnostics.Log.WriteError(DateTime.Now + "\r\n" + ex.ToString());
            }
		}
		#endregion
	}
}
