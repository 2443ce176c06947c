/*
 * A scheduled task that sends queued messages. Each Emsg in the batch from Emsg.Emsgqq(20) is
 * emailed to every comma-separated address, from the site's admin address. When Sms.HasSmapi is
 * true, the message body is also sent to every comma-separated mobile number. The message is then
 * marked sent through Emsg.Sended.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Meta.Tasking;
using System.Net.Mail;
using System.Web;
using Meta.Diagnostics;
namespace Meta.Contents
{
    /// <summary>
    /// 消息发送任务
    /// </summary>
    public class EsmgSender : ITask
    {
        #region ITask 成员

        /// <summary>
        /// 序列化
        /// </summary>
        /// <param name="comments"></param>
        public void Deserialize(string comments)
        {
            
        }

        public void Execute(Task t)
        {
            List<object> msgs = Emsg.Emsgqq(20);
            // The items come back as objects and are cast to Emsg by the foreach, so an element of
            // another type throws InvalidCastException.
            foreach (Emsg msg in msgs)
            {
                if (!string.IsNullOrEmpty(msg.Email))
                {
                    string[] tos = msg.Email.Split(',');
                    foreach (string to in tos)
                    {
                        // Each recipient has its own try block, so one bad address or send failure
                        // does not stop the others. Failures are dropped without a log entry.
                        try
                        {
                            Emails.SendEmail(new MailMessage()
                            {
                                Subject = msg.Subject,
                                Body = msg.Body,
                                From = new MailAddress(SiteConfig.GetConfig().AdminEmail),
                                BodyEncoding = System.Text.Encoding.Default,
                                To = { to }
                            });
                        }
                        catch
                        {
                        }
                    }
                }
                if (Sms.HasSmapi)
                {
                    if(!string.IsNullOrEmpty(msg.Mob)){
                        Meta.Contents.ISMS sms = Sms.GetSms();
                        // A null result from Sms.GetSms skips the SMS step for this message.
                        if (sms != null)
                        {
                            string[] mobs = msg.Mob.Split(',');
                            foreach (string mob in mobs)
                            {
                                try
                                {
                                    string err="";
                                    // Only the message body goes by SMS, sent now and with an
                                    // empty parameter collection.
                                    sms.Send(msg.Body, mob, DateTime.Now, new System.Collections.Specialized.NameValueCollection(), ref err);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                // Runs whether or not any email or SMS send succeeded.
                Emsg.Sended(msg);
            }
        }
        #endregion
    }
}
