/*
 * Builds mail messages from an XML template node and sends them over SMTP using settings read from
 * GeneralConfig. CreateMail reads the subject, body and from child elements and runs each through
 * the supplied TextFormatting before assigning it. SendEmail then delivers the message and reports
 * the outcome only as a bool.
 */
using System.Xml;
using System.Net.Mail;
using System.Net;
using System.Text;
using System.Web;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;

namespace Meta.UC
{
    public class Emails
    {
        /// <summary>
        /// 创建邮件
        /// </summary>
        /// <param name="node">XmlNode</param>
        /// <param name="format">替换规则</param>
        /// <returns></returns>
        public static MailMessage CreateMail(XmlNode node, Meta.Formatting.TextFormatting format)
        {
            MailMessage message = new MailMessage();
            // SelectSingleNode returns null when a child element is missing, and reading InnerText
            // on that null throws. The node must therefore contain subject, body and from
            // elements.
            message.Subject = format.Format(node.SelectSingleNode("subject").InnerText);
            message.Body = format.Format(node.SelectSingleNode("body").InnerText);
            message.From = new MailAddress(format.Format(node.SelectSingleNode("from").InnerText));
            message.BodyEncoding = Encoding.Default;
            return message;
        }
        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="mail">邮件</param>
        /// <returns></returns>
        public static bool SendEmail(MailMessage mail)
        {
            try
            {
                string smtpServer = GeneralConfig.GetValue("SmtpServer");
                int smtpPort = GeneralConfig.GetIntFromSettings("smtpport");
                string smtpUser = GeneralConfig.GetValue("SmtpUserName");
                string smtpPass = GeneralConfig.GetValue("SmtpPassword");
                SmtpClient client = new SmtpClient(smtpServer);
                
                // Only values above -1 are applied to the client, e.g. smtpport 25 sets Port to
                // 25, while -1 leaves the client's default port in place.
                if (smtpPort > -1)
                {
                    client.Port = smtpPort;
                }
                client.EnableSsl = false;
                client.UseDefaultCredentials = true;
                client.Credentials = new NetworkCredential(smtpUser, smtpPass);
                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                client.Send(mail);

                return true;
            }
            catch
            {
                // Any exception from reading the settings, setting up the client or calling Send
                // ends here as false, so callers get no error detail.
                return false;
            }
        }
    }
}
