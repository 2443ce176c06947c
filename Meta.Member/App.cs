/*
 * Static helpers for the member area: resolved URLs for the member path, its theme folder and the
 * application root, plus GetMyView, which walks a channel tree and returns the leaf channels the
 * current user may update.
 */
using System.Collections.Generic;
using Meta;
using Meta.Passport;
using Meta.Data;
using Meta.Contents;

namespace Meta.Member
{
    public class App
    {
        public static string Path
        {
            get { return Urls.ResolveUrl("~/[memberpath]/"); }
        }

        public static string Theme
        {
            get
            {
                string theme = AppConfig.GetConfig().Theme;
                 
                return Urls.ResolveUrl("~/[memberpath]/styles/" + theme);
            }
        }

        public static string Root
        {
            get { return MContext.ApplicationPath; }
        }
 
        public static List<Channel> GetMyView(int channelId)
        {
            // Ids above Channels.ContentChannelFactor are brought back into the plain channel
            // range by subtracting the factor once.
            if (channelId > Channels.ContentChannelFactor)
            {
                channelId -= Channels.ContentChannelFactor;
            } 

            List<Channel> result = new List<Channel>();

            Channel group = Channels.GetChannel(channelId);
            List<Channel> cns = Channels.GetChannels(channelId); //重找一组栏目

            // When the channel has no sub-channels, the channel itself is checked instead.
            if (cns.Count == 0)
            {
                cns.Add(group);
            }

            SetMyView( cns, result);

            cns.Clear(); //清除内存

            return result;
        }

        /// <summary>
        /// Walks depth-first: a channel with children is never added itself, only its descendants
        /// are, and each leaf is kept when Permissions.Validate grants Update on it; results build
        /// up in rets in tree order.
        /// </summary>
        static void SetMyView(List<Channel> cns, List<Channel> rets)
        {
            foreach (Channel c in cns)
            {
                if (c.Childs.Count > 0)
                {
                    SetMyView(c.Childs, rets);
                }
                else
                {
                    if (Permissions.Validate(c.ChannelId, (int)ActionType.Update))
                    {
                        rets.Add(c);
                    }
                } 
            } 
        }
    }
}
