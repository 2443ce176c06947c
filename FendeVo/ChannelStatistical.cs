/*
 * Holds per-channel counters and serves them through a cache. ToCount looks up
 * "ChannelStatistical-{id}", loads the counters from the CMS data provider on a miss and stores
 * the result. The counters are plain read-write properties that start at zero.
 */
using Meta.Web;
using Meta;

namespace FendeVo
{
    public class ChannelStatistical
    {
        int totalDeny = 0;
        int totalAllow = 0;
        int totalNotset = 0;
        
        int totalPost = 0;
        int totalView = 0;
        int totalPoll = 0;
        int totalReply = 0;

        public int TotalDeny
        {
            get { return totalDeny; }
            set { totalDeny = value; }
        }
        public int TotalAllow
        {
            get { return totalAllow; }
            set { totalAllow = value; }
        }

        public int TotalNotset
        {
            get { return totalNotset; }
            set { totalNotset = value; }
        }

        public int TotalPost
        {
            get { return totalPost; }
            set { totalPost = value; }
        }

        public int TotalView
        {
            get { return totalView; }
            set { totalView = value; }
        }

        public int TotalPoll
        {
            get { return totalPoll; }
            set { totalPoll= value; }
        }

        public int TotalReply
        {
            get { return totalReply; }
            set { totalReply = value; }
        }



        public static ChannelStatistical ToCount(int channelID)
        {
            // Cache key example: channel 12 uses "ChannelStatistical-12".
            ChannelStatistical stati = MCache.Get("ChannelStatistical-" + channelID) as ChannelStatistical;
            try
            {
                if (stati == null)
                {
                    stati = CMSDataProvider.Instance().ToCount(channelID);
                    MCache.Insert("ChannelStatistical-" + channelID, stati);
                }
                return stati;
            }
            catch
            {
                // Any exception while loading or caching returns a new all-zero object. That
                // object is not cached, so the next call asks the provider again.
                return new ChannelStatistical();
            }
        }
    }
}
