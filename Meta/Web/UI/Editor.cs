/*
 * Edits one record of the entity type named by query "t". The constructor finds the type's entity
 * configuration and the plugin .ascx that renders its fields. CreateObject loads the record given
 * by "id" or creates a new one filled from the query string, works out the return URL, checks
 * permission and adds breadcrumbs. Update checks permission again, saves, and reports an alter or
 * insert to DataHelper according to the editMode flag that CreateObject set.
 */
namespace Meta.Web.UI
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;

    using Meta.Controls;
    using Meta.Data;

    public class Editor : ObjectEditorControl
    {
        public Editor()
        {

            this.typeCode = MContext.GetQueryString("t");

            this.entity = EntityConfig.GetConfig().FindNode(this.typeCode);

            this.FileUrl = UIUtils.ResolveControlUrl("plugin/" + entity.Control + ".ascx");
        }

        private bool editMode = false;
        private string typeCode;
        private int id = 0;
        private Entity entity = null;

        protected override object CreateObject()
        {
            // The referrer of the first request is kept in view state, so it survives postbacks as
            // the fallback return URL.
            if (!Page.IsPostBack && Page.Request.UrlReferrer != null)
            {
                this.ViewState["returl"] = Page.Request.UrlReferrer.AbsoluteUri;
            }

            this.editMode = false;
            BaseObject data = null;

            // -1 means no id was given and a new object is created.
            this.id = MContext.GetIntFromQueryString("id", -1);
            if (this.id != -1)
            {
                this.editMode = true;
                data = DataHelper.Get(this.typeCode, this.id) as BaseObject;
                if (data == null)
                {
                    DivDialog.ShowDialog(GetLang("Data not exist"));
                    return null;
                }
            }
            else
            {
                data = entity.CreateInstance() as BaseObject;
                data.SetParams(Page.Request.QueryString);
            }

            this.RedirectUrl = MContext.GetQueryString("ret");
            if (!string.IsNullOrEmpty(this.RedirectUrl))
            {
                // "ret" carries '&' as '^' so it fits in one query value: "list.aspx?a=1^b=2"
                // becomes "list.aspx?a=1&b=2". A URL that IsLocalUrl refuses is dropped.
                this.RedirectUrl = this.RedirectUrl.Replace("^", "&");
                if (!this.IsLocalUrl(this.RedirectUrl))
                {
                    this.RedirectUrl = null;
                }
            }
            if (string.IsNullOrEmpty(this.RedirectUrl))
            {
                object savedUrl = ViewState["returl"];
                if (savedUrl != null)
                {
                    this.RedirectUrl = savedUrl.ToString();
                }
            }

            if (!Page.IsPostBack)
            {
                // Permission is checked here only on the first request.
                if (!data.Valiadate())
                {
                    DivDialog.ShowDialog(GetLang("You do not have permission to operate"));
                }
            }

            SiteMap.AddNode(ResourceLoader.Replace(this.entity.Name));
            if (this.editMode)
            {
                SiteMap.AddNode(GetLang("Alter"));
            }
            else
            {
                SiteMap.AddNode(GetLang("New"));
            }

            return data;
        }

        /// <summary>
        /// An absolute URL passes only with http or https and the current request's host, compared
        /// case-insensitively. A value starting with two slashes or backslashes, such as
        /// "//otherhost/x", is read by browsers as another host and is refused. Anything else must
        /// parse as a relative URI.
        /// </summary>
        private bool IsLocalUrl(string url)
        {
            string value = url.Trim();
            Uri uri;
            // Mono reads a rooted path such as "/admin/x.aspx" as an absolute file URI: that one is a relative URL
            if (Uri.TryCreate(value, UriKind.Absolute, out uri) && !uri.IsFile)
            {
                return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    && string.Equals(uri.Host, Page.Request.Url.Host, StringComparison.OrdinalIgnoreCase);
            }
            if (value.Length > 1 && (value[0] == '/' || value[0] == '\\') && (value[1] == '/' || value[1] == '\\'))
            {
                return false;
            }
            return Uri.TryCreate(value, UriKind.Relative, out uri);
        }

        protected override void Update(object data)
        {
            BaseObject t = data as BaseObject;
            if (!t.Valiadate())
            {
                DivDialog.ShowDialog(GetLang("You do not have permission to operate"));
                return;
            }
            // DataHelper is told of the change only when the object's own Update returns true.
            if (t.Update())
            {
                DataHelper.Execute(this.typeCode, t, this.editMode ? ActionType.Alter : ActionType.Insert);
            }
        }

    }
}
