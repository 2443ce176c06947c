/*
 * Builds one HTML summary line with each enabled content plugin's name, its total count and its
 * count waiting for approval, then caches the line for ten minutes. Title gives the localized
 * heading that goes with it.
 */
namespace Meta.Contents
{
    /// <summary>
    /// 统计内容: 每种已启用内容类型的总数和待审数
    /// </summary>
    public class ContentStatistic : IStatistic
    {
        #region IStatistic 成员

        public string HtmlText()
        {
            string key = "___cntentStatistic";
            string item = MCache.Get(key) as string;
            // An empty string counts as a miss, so with no enabled plugin the line is rebuilt on
            // every call.
            if (string.IsNullOrEmpty(item))
            {
                foreach (PluginItem t in ContentConfig.GetConfig().Items)
                {
                    // Each part looks like "Name:12(3 Unsettled)" with the localized word, and the
                    // parts are separated by non-breaking spaces.
                    if (t.Enabled)
                        item = item + ResourceLoader.Replace(t.Name) + ":" + Accessor.GetTotal(t.Code, -1) + "(" + Accessor.GetTotal(t.Code, (int)Meta.Data.ApproveState.WaitForApprove) + ResourceLoader.GetString("Unsettled") + ")&nbsp;&nbsp;&nbsp;";
                }
                MCache.Insert(key, item, MCache.Minute * 10);
            }
            return item;
        }

        public string Title()
        {
            return ResourceLoader.GetString("Contents");
        }

        #endregion
    }
}
