/*
 * Holds one channel node as a serializable set of plain get/set properties with no validation or
 * logic of their own. ChannelId and ParentId start at -1 rather than 0, so a freshly constructed
 * node reports -1 for both until a caller assigns them.
 */
using System;

namespace Meta.Contents.Common
{
    /// <summary>
    /// 频道节点
    /// </summary>
    [Serializable]
    public class ChannelData
    {
        /// <summary>
        /// Both ids default to -1, unlike the other int fields, which start at 0, so any test for
        /// an unassigned id here must compare with -1 and not 0.
        /// </summary>
        private int channelId=-1;
        private int parentId=-1;
        private string channelCode;		//频道标识
        private string channelName;		//频道名称
        private bool onlyIndex;
        private int contentType;		//接收转换器
        private int pageId;		//模块主页
        private int extendId;		//属性字段ID
        private int perm;//模块或频道的级别

        public int ChannelId
        {
            get { return channelId; }
            set { channelId = value; }
        }
        public int ParentId
        {
            get { return parentId; }
            set { parentId = value; }
        }
        public string ChannelCode
        {
            get { return channelCode; }
            set { channelCode = value; }
        }
        public string ChannelName
        {
            get { return channelName; }
            set { channelName = value; }
        }
        public bool OnlyIndex
        {
            get { return onlyIndex; }
            set { onlyIndex = value; }
        }
        public int ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }
        public int PageId
        {
            get { return pageId; }
            set { pageId = value; }
        }
        public int ExtendId
        {
            get { return extendId; }
            set { extendId = value; }
        }
        public int Perm
        {
            get { return perm; }
            set { perm = value; }
        }
    }
}
