/*
 * Holds one extension key/value pair for a channel. ChannelId links it to the channel it belongs
 * to, and ParamId identifies the record. Each property only reads and writes its backing field,
 * with no checks.
 */
using Meta.Data;

namespace Meta.Contents
{
    public class ChannelParameter : BaseObject
    {
        private int paramId;

        public int ParamId
        {
            get { return paramId; }
            set { paramId = value; }
        }
        private int channelId;
        /// <summary>
        /// 所属栏目
        /// </summary>
        public int ChannelId
        {
            get { return channelId; }
            set { channelId = value; }
        }

        private string paramCode;
        /// <summary>
        /// 扩展参数键
        /// </summary>
        public string ParamCode
        {
            get { return paramCode; }
            set { paramCode = value; }
        }
        private string paramValue;
        /// <summary>
        /// 扩展参数值
        /// </summary>
        public string ParamValue
        {
            get { return paramValue; }
            set { paramValue = value; }
        }
    }
}
