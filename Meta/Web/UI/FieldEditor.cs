/*
 * Edit page control for one extension field definition, loaded from field.ascx. CreateObject
 * checks the schema privilege and decides where to return afterwards. It then either loads the
 * field named by the "id" query value or creates a new one for extension "eid". Update inserts or
 * updates according to the editMode that CreateObject set, so CreateObject must run first.
 */
using Meta.Controls;
using Meta.Data;
using Meta.Platform;
using Meta.Passport;
using Meta.Web;

namespace Meta.Web.UI
{
    public class FieldEditor : ObjectEditorControl
    {
        private bool editMode;
        public FieldEditor()
        {       
            this.FileUrl =UIUtils.ResolveControlUrl("field.ascx");
        }


        protected override object CreateObject()
        {
            Permissions.AccessCheck(Privilege.SCHEMA);
            // The referrer is captured once, on the first request, and kept in view state. On a
            // postback the referrer would be this page itself.
            if (!this.Page.IsPostBack && this.Page.Request.UrlReferrer != null)
            {
                this.ViewState["returl"] = this.Page.Request.UrlReferrer.AbsoluteUri;
            }
            editMode = false;
            Meta.Data.ExtendField data = null;

            int id = MContext.GetIntFromQueryString("id");
            // An id of -1 or below means a new field is being created.
            if (id > -1)
            {
                editMode = true;
                data = Meta.Data.DataExtend.GetField(id);
                if (data == null)
                {
                    PageHelper.RedirectErrorPage(GetLang("data not exist"));
                }

            }
            else
            {
                data = new ExtendField();
                data.DataType = MContext.GetIntFromQueryString("eid");
            }

            this.RedirectUrl = MContext.GetQueryString("ret");
            if(string.IsNullOrEmpty(this.RedirectUrl))
            {
                object url = this.ViewState["returl"];
                if (url != null)
                    this.RedirectUrl =url.ToString();            
            }
            else
            {
               // The "ret" value carries "^" in place of "&". For example "list.aspx?a=1^b=2"
               // becomes "list.aspx?a=1&b=2".
               this.RedirectUrl = this.RedirectUrl.Replace("^", "&");
            }

            SiteMap.AddNode(GetLang("expand"));
            SiteMap.AddNode(GetLang("Expand"," setting"));
            return data;
        }

        protected override void Update(object data)
        {
            Meta.Data.DataExtend.CreateOrUpdateField((ExtendField)data, editMode ? ActionType.Update : ActionType.Insert);
        }



    }
}
