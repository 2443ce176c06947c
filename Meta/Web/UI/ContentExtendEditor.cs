/*
 * Edits the extension record attached to a content item. The extension's entity type comes from
 * the t query value and the content id from gid. The constructor picks the entity and its plugin
 * .ascx. CreateObject loads the existing record or builds a new one, and works out where to go
 * after saving. Update validates and saves the record, then logs the action as Add or Update
 * depending on whether CreateObject found an existing record.
 */
namespace Meta.Web.UI
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Meta.Contents;
    using Meta.Controls;
    using Meta.Data;
    using Meta.Passport;

    public class ContentExtendEditor : ObjectEditorControl
    {
        // Fields
        private bool editMode;
        /// <summary>
        /// Entity type code from the t query string. It is set in the constructor and used by both
        /// CreateObject and Update.
        /// </summary>
        private string typeCode;
        private Guid id;
        private Entity entity;
        // Methods
        public ContentExtendEditor()
        {
            this.typeCode = MContext.GetQueryString("t");
            this.entity = EntityConfig.GetConfig().FindNode(this.typeCode);
            // The editor's form is the plugin control named by the entity, loaded from
            // plugin/<Control>.ascx.
            base.FileUrl = UIUtils.ResolveControlUrl("plugin/" + this.entity.Control + ".ascx");
        }

        protected override object CreateObject()
        {
            if (!this.Page.IsPostBack && this.Page.Request.UrlReferrer != null)
            {
                // The referrer is saved only on first load, so it survives postbacks as the
                // fallback return address.
                this.ViewState["returl"] = this.Page.Request.UrlReferrer.AbsoluteUri;
            }
            this.editMode = false;
            BaseObject data = null;
            this.id = MContext.GetGuidFromQueryString("gid");
            data = Accessor.GetExtendContent(this.typeCode, this.id) as BaseObject;
            this.editMode = (null != data);
            if (null == data)
            {
                // A new record gets its ContentId set to gid by reflection, then takes its
                // remaining fields from the query string.
                data = this.entity.CreateInstance() as BaseObject;

                data.GetType().GetProperty("ContentId").SetValue(data, this.id, null);

                data.SetParams(this.Page.Request.QueryString);
            }
            string ret = MContext.GetQueryString("ret");
            if (!string.IsNullOrEmpty(ret))
            {
                // The ret value uses ^ in place of &, so "list.aspx?a=1^b=2" becomes
                // "list.aspx?a=1&b=2".
                ret = ret.Replace("^", "&");
                if (!this.IsLocalUrl(ret))
                {
                    ret = string.Empty;
                }
            }
            base.RedirectUrl = ret;
            if (string.IsNullOrEmpty(base.RedirectUrl))
            {
                object savedUrl = this.ViewState["returl"];
                if (savedUrl != null)
                {
                    base.RedirectUrl = savedUrl.ToString();
                }
            }
            // The permission check here runs only on first load and only shows a dialog; it does not
            // stop the method from returning data. Update repeats the check before saving.
            if (!this.Page.IsPostBack && !data.Valiadate())
            {
                DivDialog.ShowDialog(this.GetLang("You do not have permission to operate"));
            }
            SiteMap.AddNode(ResourceLoader.Replace(this.entity.Name));
            return data;
        }

        private bool IsLocalUrl(string url)
        {
            // A plain relative path resolves against the current page and so keeps its scheme,
            // host and port. An absolute URL is kept only when these match the current page's,
            // compared without case. Input that Uri.TryCreate cannot parse is rejected.
            Uri current = this.Page.Request.Url;
            Uri target;
            if (!Uri.TryCreate(current, url, out target))
            {
                return false;
            }
            return string.Equals(target.GetLeftPart(UriPartial.Authority), current.GetLeftPart(UriPartial.Authority), StringComparison.OrdinalIgnoreCase);
        }

        protected override void Update(object data)
        {
            BaseObject extension = data as BaseObject;

            // Evaluation short-circuits: extension.Update runs only after Valiadate passes, and
            // DataHelper.Execute runs only after Update returns true.
            if (extension.Valiadate() && extension.Update())
            {
                // editMode is true when the extension already existed, so its save is reported as Update.
                DataHelper.Execute(this.typeCode, extension, this.editMode ? ActionType.Update : ActionType.Add);

            }
        }
    }
}
