using System;

namespace Meta.Contents
{
    /// <summary>
    /// 系统消息: 如附件创建时通知订阅者 (MessagingEventArgs)
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// 系统消息事件
        /// </summary>
        public static event EventHandler Messaging;

        /// <summary>
        /// 发出系统消息
        /// </summary>
        public static void OnMessaging(object sender, EventArgs e)
        {
            EventHandler handler = Messaging;
            if (handler != null)
                handler(sender, e);
        }
    }
}
