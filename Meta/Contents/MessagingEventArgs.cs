/*
 * Carries one system message to event handlers as a numeric type, whose values correspond to
 * MessagingType such as AttachmentCreated (payload: the Attachment), plus an untyped payload
 * object.
 */
using System;

namespace Meta.Contents
{
    /// <summary>
    /// 系统消息类型
    /// </summary>
    public enum MessagingType
    {
        /// <summary>
        /// 附件已创建, 参数为 Attachment
        /// </summary>
        AttachmentCreated = 1000
    }

    /// <summary>
    /// 系统消息参数: 消息类型(MessagingType)和消息对象
    /// </summary>
    public class MessagingEventArgs : EventArgs
    {
        private int messageType;
        private object args;

        /// <summary>
        /// The type is kept as an int, so callers convert MessagingType values when constructing
        /// the arguments and when comparing.
        /// </summary>
        public MessagingEventArgs(int messageType, object args)
        {
            this.messageType = messageType;
            this.args = args;
        }

        public int MessageType
        {
            get { return messageType; }
        }

        public object Args
        {
            get { return args; }
        }
    }
}
