/*
 * Wraps a Channel as a permission entry: its id is the channel id and its name is the channel's
 * full ancestor path. The path is built on the first read of Name and then kept, so a later rename
 * or move is not seen by that instance. ToPermission makes one entry per channel, in list order.
 */
using System;
using System.Collections.Generic;
using Meta.Portal.Channels;

namespace FendeVo
{
    /// <summary>
    /// 表示栏目访问权限
    /// </summary>
    public class ChannelPermission : IPermission
    {

        /// <summary>
        /// The wrapped channel; both Name and PermId read from it.
        /// </summary>
        Channel channel;

        /// <summary>
        /// Cached path text; null until Name is first read.
        /// </summary>
        string name;
        /// <summary>
        /// 构造一个实例
        /// </summary>
        /// <param name="cn"></param>
        public ChannelPermission(Channel cn)
        {
            channel = cn;
        }

        /// <summary>
        /// 获取栏目名称
        /// </summary>
        public string Name
        {
            get
            {
                if (name == null)
                {
                    // Ancestors come first, in the order GetParentList returns them, and the
                    // channel's own name goes last: parents "A", "B" and channel "C" give "A > B >
                    // C". A channel with no parents gives just its own name.
                    Channel[] pnts = ChannelManager.GetParentList(channel);
                    string[] arrTmp = new string[pnts.Length + 1];
                    for (int i = 0; i < arrTmp.Length - 1; i++)
                    {
                        arrTmp[i] = pnts[i].ChannelName;
                    }
                    arrTmp[arrTmp.Length - 1] = channel.ChannelName;
                    name = String.Join(" > ", arrTmp);
                }
                return name;
            }
        }

        /// <summary>
        /// 获取栏目ID
        /// </summary>
        public int PermId
        {
            get { return channel.ChannelId; }
        }

        /// <summary>
        /// 将几个栏目信息转换为栏目访问许可
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<ChannelPermission> ToPermission(List<Channel> list)
        {
            List<ChannelPermission> cps = new List<ChannelPermission>();
            foreach (Channel cp in list)
            {
                cps.Add(new ChannelPermission(cp));
            }
            return cps;
        }
    }
}
