/*
 * Editor control for a template page. CreateObject checks permission, loads the page named by the
 * Id query value or builds a new one, then chooses a return URL and adds site-map nodes. Update
 * saves the page as an edit or an add, depending on the mode that CreateObject set.
 */
using System;
using Meta.Contents;
using Meta.Controls;
using Meta.Data;
using Meta.Passport;

namespace Meta.Web.UI
{
    public class TempletEditor
        : ObjectEditorControl
    {
        /// <summary>
        /// Set by CreateObject and read by Update, so CreateObject must run first.
        /// </summary>
        bool editMode;
        TemplatePage page;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!Page.IsPostBack && Page.Request.UrlReferrer != null)
            {
                // Stored only on the first request, so later postbacks keep the first referrer.
                ViewState["refurl"] = Page.Request.UrlReferrer.AbsoluteUri;
            }
        }
        public TempletEditor()
            : base()
        {
            FileUrl = UIUtils.ResolveControlUrl("templeteditor.ascx");
        }

        protected override object CreateObject()
        {
            Permissions.AccessCheck(9005, 1);
            editMode = false;

#region 编辑数据
            int id = MContext.GetIntFromQueryString("Id");

            // Any Id of -1 or below takes the new-page branch.
            if (id > -1)
            {
                editMode = true;
                page = Templates.GetTemplatePage(id);
                if (page == null)
                {
                    DivDialog.ShowDialog(GetLang("data not exist"));
                }
            }
            else
            {
                page = new TemplatePage();
                page.CreateDate = DateTime.Now;
                // The theme comes from the t query value, falling back to the site's configured
                // theme.
                int t = MContext.GetIntFromQueryString("t", SiteConfig.GetConfig().TemplateTheme);
                page.ThemeId = t;
            }
#endregion

#region 页面操作
            RedirectUrl = MContext.GetQueryString("ret");
            if (!string.IsNullOrEmpty(RedirectUrl))
            {
                // In ret, "^" stands for "&": "list.aspx?a=1^b=2" becomes "list.aspx?a=1&b=2".
                RedirectUrl = RedirectUrl.Replace("^", "&");
                if (!IsLocalUrl(RedirectUrl))
                {
                    RedirectUrl = null;
                }
            }
            if (string.IsNullOrEmpty(RedirectUrl))
            {
                RedirectUrl = Urls.FormatUrl("templets", page.ThemeId);
                
            }

            SiteMap.AddNode(GetLang("manage", " templets"),RedirectUrl);
            SiteMap.AddNode(GetLang("file", " edit"));
#endregion

            return page;
        }
        private bool IsLocalUrl(string url)
        {
            string u = url.Trim();
            // Rejects protocol-relative and backslash-led forms such as "//host/x".
            if (u.StartsWith("//") || u.StartsWith("/\\") || u.StartsWith("\\"))
            {
                return false;
            }
            Uri uri;
            // An absolute URL passes only with http or https and the current request's host,
            // compared case-insensitively.
            if (Uri.TryCreate(u, UriKind.Absolute, out uri))
            {
                return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    && string.Equals(uri.Host, Page.Request.Url.Host, StringComparison.OrdinalIgnoreCase);
            }
            // A relative URL passes if it has no colon, or if a '/', '?' or '#' comes before the
            // first colon: "a/b:c" passes, "x:y" fails.
            return u.IndexOf(':') < 0 || u.IndexOf(':') > u.IndexOfAny(new char[] { '/', '?', '#' }) && u.IndexOfAny(new char[] { '/', '?', '#' }) >= 0;
        }
        protected override void Update(object data)
        {
            Templates.Access((TemplatePage)DataSource, editMode ?
                ActionType.Edit : ActionType.Add);
        }
    }
}
