/*
 * Creates and sends mail from site settings. The template overload looks up a named template and
 * fills its placeholders with site and user values. CreateMail then formats the subject and body
 * and sets the admin sender. The MailMessage overload sends through the configured SMTP server and
 * reports success as a bool instead of throwing.
 */
using System;
using System.Net;
using System.Net.Configuration;
using System.Net.Mail;
using System.Text;
using Meta.Formatting;
using Meta.Passport;

namespace Meta.Contents
{
    /// <summary>
    /// 邮件: 由 template.config 的模板创建, 用站点设置的 SMTP 发送
    /// </summary>
    public static class Emails
    {
        /// <summary>
        /// 创建邮件, 主题和正文经 format 替换, 发件人为管理员邮箱
        /// </summary>
        public static MailMessage CreateMail(TemplateItem item, TextFormatting format)
        {
            MailMessage message = new MailMessage();
            message.Subject = format.Format(item.Subject);
            message.Body = format.Format(item.Body);
            message.From = new MailAddress(SiteConfig.GetConfig().AdminEmail);
            // Encoding.Default is the machine's default encoding, not a fixed UTF-8.
            message.BodyEncoding = Encoding.Default;
            return message;
        }

        /// <summary>
        /// 用名为 name 的已启用模板给用户发邮件, 模板中可用 [SiteName] [username] [nickname] [password] [email] [datetime]
        /// </summary>
        public static bool SendEmail(string name, User user, string email)
        {
            TemplateItem item = TemplateSettings.Get(name);
            // A missing or disabled template returns false and nothing is sent.
            if (item == null || !item.Enabled)
                return false;
            TextFormatting format = new TextFormatting();
            format.Add("SiteName", SiteConfig.GetConfig().SiteTitle);
            format.Add("username", user.UserName);
            format.Add("nickname", user.NickName);
            format.Add("password", user.Password);
            format.Add("email", email);
            format.Add("datetime", DateTime.Now.ToString());
            MailMessage mail = CreateMail(item, format);
            // The recipient is the email argument, which also fills [email], and not an address
            // read from the user.
            mail.To.Add(email);
            return SendEmail(mail);
        }

        /// <summary>
        /// 发送邮件, 失败返回false
        /// </summary>
        public static bool SendEmail(MailMessage mail)
        {
            try
            {
                SiteConfig config = SiteConfig.GetConfig();
                SmtpClient client = new SmtpClient(config.SmtpServer);
                // A port of zero or less keeps SmtpClient's default port.
                if (config.SmtpPort > 0)
                    client.Port = config.SmtpPort;
                client.Credentials = new NetworkCredential(config.SmtpUserName, config.SmtpPassword);
                // web.config 的 system.net/mailSettings/smtp 可把邮件投到站点下的拣取目录
                SmtpSection smtp = System.Configuration.ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection;
                // In pickup-directory mode the configured path is mapped under the site and
                // created if missing, so the message is written there as a file.
                if (smtp != null && smtp.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                {
                    client.DeliveryMethod = smtp.DeliveryMethod;
                    client.PickupDirectoryLocation = System.IO.Directory.CreateDirectory(MContext.MapPath(smtp.SpecifiedPickupDirectory.PickupDirectoryLocation)).FullName;
                }
                client.Send(mail);
                return true;
            }
            catch
            {
                // Any exception, from reading config, mapping the path or sending, becomes false.
                return false;
            }
        }
    }
}
