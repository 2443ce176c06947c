/*
 * Builds a one-line text of content counts for each enabled content type and caches it for ten
 * minutes, so the figures shown can lag behind new content by up to that long.
 */
#region Using
using System.Text;
using FendeVo.Configuration;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using IStatistic = Meta.Contents.IStatistic;
#endregion

namespace FendeVo
{
    /// <summary>
    /// 统计内容
    /// </summary>
    public class ContentStatistic : IStatistic
    {
        #region IStatistic 成员
        //统计
        public string HtmlText()
        {
            string key = "___cntentStatistic";
            string item = MCache.Get(key) as string;
            if (string.IsNullOrEmpty(item))
            {
                ContentTypeCollection types = ContentConfiguration.GetConfig.Items;
                foreach (ContentType t in types)
                {
                    // Each enabled type adds "name:figure(figure label)". The first figure is the
                    // provider total for state -1. The bracketed one is the total for state 0,
                    // followed by the text looked up for key "state_NotSet".
                    if (t.Enable)
                        item = item + t.GetCultureName + ":" + Contents.GetTotal(t.Code, -1) + "(" + Contents.GetTotal(t.Code, 0) + MContext.GetString("state_" + ApproveState.NotSet.ToString()) + ")&nbsp;&nbsp;&nbsp;";
                }
                MCache.Insert(key, item, MCache.Minute * 10);
            }
            return item;
        }

        public string Title()
        {
            return "内容";
        }
        #endregion
    }
}
