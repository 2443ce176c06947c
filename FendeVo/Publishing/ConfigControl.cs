/*
 * Loads the configuration object of the passport named in the name query string into a text
 * editor, and saves edits through ConfigManager. CreateObject URL-decodes the name, finds the
 * passport in PassportConfiguration, creates an instance of its type and returns that instance's
 * GetConfig. A missing name, an unknown passport or a type that is not an IPassport each redirects
 * to the error page.
 */
using System;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta;
using Meta.UC;
using Meta.Web;
namespace FendeVo.Publishing
{
    public class ConfigControl : TextEditorControl
    {
        protected override object CreateObject()
        {
            string uid = MContext.Current.GetQueryString("name");
            if (string.IsNullOrEmpty(uid))
            {
                Meta.Web.Messages.RedirectErrorPage(uid + ":" + new MetaException(ExceptionType.ParameterError).Message);
            }

            PassportConfiguration passConfig = PassportConfiguration.GetConfig;

            uid = Page.Server.UrlDecode(uid);
            Passport passport = passConfig.Get(uid);

            if (passport == null)
            {
                Meta.Web.Messages.RedirectErrorPage("Passport:"+new MetaException(ExceptionType.ParameterError).Message);
            }
            System.Type type = passport.GetPassportType;

            // The instance is created from the type's own assembly, and the as-cast yields null
            // when the type does not implement IPassport.
            Meta.UC.IPassport ip = type.Assembly.CreateInstance(type.FullName) as Meta.UC.IPassport;
            if (ip == null)
            {
                Meta.Web.Messages.RedirectErrorPage("IPassport:"+new MetaException(ExceptionType.ParameterError).Message);
            }
            return ip.GetConfig;
        }

        protected override void Update(object data)
        {
            IConfig config = data as IConfig;
            ConfigManager.SaveConfig(config);
        }
    }
}
