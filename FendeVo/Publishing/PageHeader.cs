/*
 * Header control for the administration pages. On load, unless LoginCheck is set to false, a user
 * who is not a logged-in admin is passed to Permissions.RedirectOrExcpetion. Then, for main pages
 * only, it builds the HTML title from a resource keyed by the page name. It also stores that name
 * in a static field exposed as CurrentPageTitle, which SiteInfo and SortAttributes read for their
 * breadcrumb text.
 */
using System;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Configuration;
using Meta;
using System.IO;

namespace FendeVo.Publishing
{
    public class PageHeader : HtmlHeader
    {
        public static string CurrentPageTitle
        {
            get
            {
                return currentPage;
            }
        }

        /// <summary>
        /// 是否需要登录检查
        /// </summary>
        public bool LoginCheck
        {
            get
            {
                object value = ViewState["LoginCheck"];
                // Defaults to true: only an explicit false in view state turns the check off.
                return !(value != null && false == (bool)value);
            }
            set
            {
                ViewState["LoginCheck"] = value;
            }
        }

        public bool MainPage
        {
            get
            {
                object value = ViewState["MainPage"];

                // Defaults to false when nothing is stored, so a title is set only on pages that
                // opt in.
                if (value == null || false == (bool)value)
                {
                    return false;
                }
                return true;
            }
            set
            {
                ViewState["MainPage"] = value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            if (LoginCheck)
            {
                if (!(Validator.IsLoginAdminUser()))
                {
                    Meta.Passport.Permissions.RedirectOrExcpetion();
                }
            }
            setMain();
            base.OnLoad(e);
        }

        public void setMain()
        {
            if (MainPage == false) return;
            string name = Meta.MContext.Current.PageName;
            // Drops the extension, so "channellist.aspx" becomes "channellist" and the resource
            // key becomes "title_channellist".
            name = name.Replace(Path.GetExtension(name), "");

            string title = Meta.MContext.GetString("title_" + name);
            currentPage = name;
            string administrationCenter = Meta.MContext.GetString("administrationcenter");
            // The default page gets just the site title and the administration centre name,
            // without a page part.
            if (name != "default")
            {
                
                HtmlTitle.SetTitle(title + " - " + GeneralConfig.SiteTitle + " - " + administrationCenter);
            }
            else
            {
                HtmlTitle.SetTitle(GeneralConfig.SiteTitle + " - " + administrationCenter);
            }

        }

        /// <summary>
        /// Static, so one value is shared by every request in the application rather than kept per
        /// page.
        /// </summary>
        static string currentPage;
    }
}
