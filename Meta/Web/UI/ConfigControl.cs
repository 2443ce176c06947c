/*
 * Loads a configuration object chosen by the query string so the text editor base class can edit
 * it, and saves the edited object back. The query value name picks the entry, and t picks where it
 * comes from: pass reads it from the passport list, pay reads it from the payment list, and any
 * other value is resolved as a type and loaded through ConfigManager. Update receives the edited
 * object and stores it as an IConfig.
 */
using System;
using System.Text;
using Meta.Controls;
using Meta.Contents;
using Meta.Generating;

namespace Meta.Web.UI
{
    /// <summary>
    /// 显示系统的组件属性
    /// </summary>
    public class ConfigControl : TextEditorControl
    {


        protected override object CreateObject()
        {

            // All three sources need the entry name, so a missing name goes to the error page
            // before t is examined.
            string name = MContext.GetQueryString("name");
            if (string.IsNullOrEmpty(name))
            {
                PageHelper.RedirectErrorPage(ResourceLoader.GetString("did not find configuration types"));
            }
            // Any t value other than pass or pay, including an absent one, is treated as a type
            // name further down.
            string type = MContext.GetQueryString("t");
            if (type == "pass")
            {
                IPassport ipass;
                PassportConfig plist = PassportConfig.GetConfig();
                Meta.Contents.Passport pass = plist.Get(name);
                if (pass == null)
                    PageHelper.RedirectErrorPage(ResourceLoader.GetString("did not find configuration types"));
                ipass = pass.GetAssembly;
                if (ipass == null)
                {
                    PageHelper.RedirectErrorPage(ResourceLoader.GetString("did not find configuration types"));
                }
                // The editor is given the configuration exposed by the passport's loaded assembly,
                // not the passport list entry itself.
                return ipass.GetConfig;
            }
            if (type == "pay")
            {
                IPayment ipay;
                PaymentConfig ct = PaymentConfig.GetConfig();
                Payment pat = ct[name];
                if (pat == null)
                    PageHelper.RedirectErrorPage(ResourceLoader.GetString("did not find configuration types"));
                ipay = pat.GetAssembly;
                if (ipay == null)
                {
                    PageHelper.RedirectErrorPage(ResourceLoader.GetString("did not find configuration types"));
                }
                return ipay.GetConfig;
            }
            Type objType;
            // If the type name cannot be resolved, control falls through to the error page at the
            // end.
            objType = Assemblies.GetAssemblieType(type);
            if (objType != null)
            {
                return ConfigManager.GetConfig(name, objType);
            }

            PageHelper.RedirectErrorPage(ResourceLoader.GetString("did not find configuration types"));
            return null;
        }
        protected override void Update(object data)
        {
            IConfig con = data as IConfig;
            ConfigManager.SaveConfig(con);
            DivDialog.ShowDialog("设置成功!", 100);
        }

    }
}
