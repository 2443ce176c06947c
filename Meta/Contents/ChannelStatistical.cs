/*
 * Returns a channel's aggregate counters for denied, allowed, unset, posted, viewed, polled and
 * replied items. Each result is cached in MCache per channel id, so the data provider is called
 * only when no cached object of this type exists for that channel.
 */
using Meta.Data;
namespace Meta.Contents
{
    public class ChannelStatistical
    {
        /// <summary>
        /// The backing fields start at zero, so a fresh instance reports zero for every counter.
        /// </summary>
        int totalDeny;
        int totalAllow;
        int totalNotset;
        int totalPost;
        int totalView;
        int totalPoll;
        int totalReply;
        /// <summary>
        /// 总禁止数
        /// </summary>
        public int TotalDeny
        {
            get { return totalDeny; }
            set { totalDeny = value; }
        }
        /// <summary>
        /// 总许可数
        /// </summary>
        public int TotalAllow
        {
            get { return totalAllow; }
            set { totalAllow = value; }
        }
        /// <summary>
        /// 总取消数
        /// </summary>
        public int TotalNotset
        {
            get { return totalNotset; }
            set { totalNotset = value; }
        }
        /// <summary>
        /// 总条数
        /// </summary>
        public int TotalPost
        {
            get { return totalPost; }
            set { totalPost = value; }
        }
        /// <summary>
        /// 总浏览数
        /// </summary>
        public int TotalView
        {
            get { return totalView; }
            set { totalView = value; }
        }
        /// <summary>
        /// 总投票数
        /// </summary>
        public int TotalPoll
        {
            get { return totalPoll; }
            set { totalPoll = value; }
        }
        /// <summary>
        /// 总评论数
        /// </summary>
        public int TotalReply
        {
            get { return totalReply; }
            set { totalReply = value; }
        }


        /// <summary>
        /// 统计当前指定ChannelIndex下属总数
        /// </summary>
        /// <param name="channelID"></param>
        /// <returns></returns>
        public static ChannelStatistical ToCount(int channelID)
        {
            // The key is a fixed prefix plus the channel id, so channel 12 uses
            // "MCACHE_CHANNELSTATISTICAL-12". The `as` cast yields null on a miss or on an entry
            // of another type.
            ChannelStatistical cs = MCache.Get("MCACHE_CHANNELSTATISTICAL-" + channelID) as ChannelStatistical;
            try
            {
                if (cs == null)
                {
                    // On a miss, the provider computes the counts and the object is stored under
                    // the same key, so later calls for this channel reuse it.
                    cs = ContentDataProvider.Instance().ToCount(channelID);
                    MCache.Insert("MCACHE_CHANNELSTATISTICAL-" + channelID, cs);
                }
                return cs;
            }
            catch
            {
                // Any exception from the provider or the cache yields an all-zero instance. That
                // fallback is not cached, so the next call tries the provider again.
                return new ChannelStatistical();
            }
        }
    }
}
