/*
 * Edits or creates one record of the entity type named by the t query value, loading that entity's
 * .ascx control as the form. CreateObject loads the record when an id is given, or builds a new
 * instance from the query string. It then checks the record with Valiadate and works out where to
 * return afterwards. Update saves the record as an insert or an update, depending on the mode that
 * CreateObject set in the same request.
 */
using System;
using System.Web.UI;
using Meta.Controls;
using Meta.Data;
using System.Web;

namespace Meta.Member.Controls
{
    public class EEditor : ObjectEditorControl
    {
        private bool editMode;
        private string typeCode;
        private int id;
        private Entity entity;
        public EEditor()
        {
            typeCode = MContext.GetQueryString("t");
            entity = EntityConfig.GetConfig().FindNode(typeCode);
            FileUrl = Urls.ResolveUrl("~/[memberpath]/controls/" + entity.Control+".ascx");

        }

        protected override object CreateObject()
        {
            // The referrer is kept only on the first request, because on a postback the referrer
            // would be this page itself.
            if (!this.Page.IsPostBack && Page.Request.UrlReferrer != null)
                ViewState["returl"] = Page.Request.UrlReferrer.AbsoluteUri;

            editMode = false;
            BaseObject data = null;
            id = MContext.GetIntFromQueryString("id", -1);
            // An id of -1, which is also the value used when the query has none, means a new
            // record.
            if (id != -1)
            {
                editMode = true;
                data = DataHelper.Get(typeCode, id) as BaseObject;
                if (data == null)
                {
                    PageHelper.RedirectErrorPage(GetLang("Data not exist"));
                }
                if (!data.Valiadate())
                {
                    PageHelper.RedirectErrorPage("没权限查看内容！");
                }
            }
            else
            {
                data = entity.CreateInstance() as BaseObject;
                data.SetParams(Page.Request.QueryString);
            }
            // A ret query value wins over the stored referrer. Its ^ characters stand for & so
            // that it can travel inside the query.
            RedirectUrl = MContext.GetQueryString("ret");

            if (string.IsNullOrEmpty(RedirectUrl))
            {
                object obj = ViewState["returl"];
                if (obj != null)
                    RedirectUrl = obj.ToString();
            }
            else
                RedirectUrl = RedirectUrl.Replace("^", "&");

            if (!this.Page.IsPostBack && !data.Valiadate())
            {
                PageHelper.RedirectErrorPage(GetLang("You do not have permission to operate"));
            }
            return data;
        }

        protected override void Update(object data)
        {
            BaseObject eto = data as BaseObject;
            if (eto.Update())
            {
                DataHelper.Execute(typeCode, eto, editMode ? ActionType.Update : ActionType.Insert);
            }
            return;
        }

    }
}
