/*
 * Registers a content type or a module from an assembly in the site's bin folder. The "t" query
 * value picks which: 0 means content, anything else means module. AttachChildControls must run
 * before the buttons are used, because it finds the skin's text boxes, buttons and dialogs, wires
 * the click handlers and fills the dialogs' URL templates from the matching configuration. On OK,
 * each exported type that implements IRegister supplies a configuration entry. That entry gets the
 * entered controls and pages and is saved to the content or module configuration. Both buttons end
 * by redirecting to the matching registration list.
 */
using System;
using System.Configuration;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Reflection;
using FendeVo.Configuration;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Portal.Channels;
using Meta.Web.Configuration;


namespace FendeVo.Publishing
{
    public class ModuleRegister : BaseTemplateControl
    {

        private TextBox module;
        private TextBox controls;

        private TextBox pages;

        private Button ok, cancel;

        private ModalDialog controldialog;
        private ModalDialog pagedialog;



        public ModuleRegister()
        {
            FileUrl = "skins/ModuleRegister.ascx";
        }

        /// <summary>
        /// Both cancel and a finished OK land here: t=0 goes to the "contentreg" URL, while t=2 or
        /// any other non-zero value goes to "modulereg".
        /// </summary>
        public string RedirectUrl
        {
            get
            {
                if (Type == 0)
                {
                    return Urls.GetUrl("contentreg");
                }
				
                return Urls.GetUrl("modulereg");
            }
        }

        public int Type
        {
            get
            {
                // A missing "t" falls back to 0, so a bare URL registers content types.
                return MContext.Current.GetIntFromQueryString("t", 0);
            }
        }

        protected override void AttachChildControls()
        {
            Validator.Check(ConsolePermissions.ContentAdminHtml, ConsolePermissions.SystemConsole);

            module = FindControl("module") as TextBox;
            ok = FindControl("ok") as Button;
            cancel = FindControl("cancel") as Button;

            controls = FindControl("controls") as TextBox;
            pages = FindControl("pages") as TextBox;

            controldialog = FindControl("controldialog") as ModalDialog;
            pagedialog = FindControl("pagedialog") as ModalDialog;

            ok.Click += ok_Click;
            cancel.Click += cancel_Click;

            if (Type == 0)
            {

                // The dialogs' FormURL is used as a format string, so its placeholder receives the
                // control or page path of the chosen configuration.
                controldialog.FormURL = string.Format(controldialog.FormURL, ContentConfiguration.GetControlPath());
                pagedialog.FormURL = string.Format(pagedialog.FormURL, ContentConfiguration.GetPagePath());

            }
            else
            {
                controldialog.FormURL = string.Format(controldialog.FormURL, ModuleConfiguration.GetControlPath());
                pagedialog.FormURL = string.Format(pagedialog.FormURL, ModuleConfiguration.GetPagePath());
            }

            SiteMap.AddNode(MContext.GetString("title_" + PageHeader.CurrentPageTitle));
        }

        void cancel_Click(object sender, EventArgs e)
        {
            MContext.Current.Redirect(RedirectUrl);
        }


        void ok_Click(object sender, EventArgs e)
        {
            string dll = module.Text;//dll

            if (string.IsNullOrEmpty(dll))
            {
                Messages.RedirectErrorPage("必须上传或指定模块文件!");
            }

            // The entered name is appended to the mapped ~/bin path, so it must be a file name
            // inside bin; for example "X.dll" loads <bin path>\X.dll.
            var assembly = Assembly.LoadFrom(MContext.Current.MapPath("~/bin") + "\\" + dll);

            Type[] types = assembly.GetExportedTypes();

            bool isRegisted = false;//是否已经注册
            foreach (Type type in types)
            {
                try
                {
                    // Looking the interface up by full name and then comparing it with
                    // typeof(IRegister) keeps only types that implement this exact IRegister.
                    Type contentRegisterType = type.GetInterface(typeof(IRegister).FullName);

                    if (contentRegisterType == typeof(IRegister))
                    {
                        var register = type.Assembly.CreateInstance(type.FullName) as IRegister;
                        var config = register.RegisteConfiguration;

                        if (Type == 0)
                        {
                            // The configuration is cast to ContentType here and to Module in the
                            // other branch, and a failed cast is caught below and redirected to
                            // the error page.
                            var ct = (FendeVo.Configuration.ContentType)config;
                            ct.Controls = controls.Text;
                            ct.Pages = pages.Text;
                            var contentConfig = ContentConfiguration.Current;
                            contentConfig.Items.Add(ct);
                            contentConfig.Save();
                        }
                        else
                        {
                            var mod = (FendeVo.Configuration.Module)config;
                            mod.Controls = controls.Text;
                            mod.Pages = pages.Text;
                            ModuleConfiguration moduleConfig = ModuleConfiguration.Current;
                            moduleConfig.Items.Add(mod);
                            moduleConfig.Save();
                        }

                        // Set once per matching type, so an assembly with several registers adds
                        // and saves several entries in one pass.
                        isRegisted = true;
                    }

                }
                catch (Exception ex)
                {
                    Messages.RedirectErrorPage(ex);
                }
            }

            // No type implementing IRegister was found, so nothing was added and the error page
            // reports a missing register.
            if (!isRegisted)
            {
                Messages.RedirectErrorPage("注册失败,可能是以下原因:<br>1:未找到注册器");
            }

            MContext.Current.Redirect(RedirectUrl);

        }
    }
}
