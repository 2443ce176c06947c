/*
 * Edit page for a special or one of its classes, built on the object-editor base class. OnLoad
 * stores the referrer on the first request. CreateObject then loads the special named by sid, or
 * prepares a new one, optionally under the parent given by pid, and chooses the return URL. The
 * editMode flag set in CreateObject decides in Update whether the special is updated or added.
 */
using System;
using System.Web;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Controls;
using Meta.Contents;
using Special = Meta.Contents.Special;
using Meta.Data;
using Meta.Passport;

namespace Meta.Web.UI
{    
    public class SpecialEditor :ObjectEditorControl
    {   
        bool editMode;
        public SpecialEditor()
        {
            this.FileUrl = UIUtils.ResolveControlUrl("specialEditor.ascx");  
        }       

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!Page.IsPostBack && this.Page.Request.UrlReferrer != null)
            {
                // Kept in ViewState so the return target still points at the opening page after
                // postbacks change the referrer.
                this.ViewState["refurl"] = this.Page.Request.UrlReferrer.AbsoluteUri;
            }
        }
        protected override object CreateObject()
        {            
            Permissions.AccessCheck(9001, 2);
            editMode = false;
            Special s=null;
            int id = MContext.GetIntFromQueryString("sid");
            if (id > -1)
            {
                editMode = true;
                s = Specials.GetSpecial(id);
                if (s == null)
                {
                   DivDialog.ShowDialog(this.GetLang("Data not exist"));
                   return null;
                }
                Literal content = this.FindControl("content") as Literal;
                // A special with a parent is a class: its channel is locked and the link leads to
                // its contents. A top-level special links instead to the list of its classes.
                if (s.ParentId > -1)
                {
                    (this.FindControl("channelid") as WebControl).Enabled = false;
                    content.Text = "<li><a href='"
                    + this.ResolveUrl(Urls.FormatUrl("specialindexs", s.SpecialId))
                    + "'>" + this.GetLang("Manage", " contents") + "</a></li>";
                }
                else
                {
                    content.Text =  "<li><a href='" + this.ResolveUrl(Urls.GetUrl("speciallist"))
                        + "?pid="+s.SpecialId+"'>" + this.GetLang("Manage", " class") + "</a></li>";
                    
                }
            }
            else
            {
                s = new Special();
                int parentId = MContext.GetIntFromQueryString("pid");
                // These defaults mark a new top-level special with no channel; a parent that is
                // found overrides both and locks the channel choice.
                s.ChannelId = -1;
                s.ParentId = -1;
                if (parentId > -1)
                {
                    Special pSpecial = Specials.GetSpecial(parentId);
                    if (pSpecial != null)
                    {
                        s.ChannelId = pSpecial.ChannelId;
                        s.ParentId = parentId;
                        (this.FindControl("channelid") as WebControl).Enabled = false;
                    }
                }
            }
            // The return URL is chosen in this order: the ret query value, then the stored
            // referrer, then the special list for id.
            this.RedirectUrl = MContext.GetQueryString("ret");
            if (string.IsNullOrEmpty(this.RedirectUrl))
            {
                object o = this.ViewState["refurl"];
                this.RedirectUrl = o == null ? Urls.FormatUrl("speciallist", id) : o.ToString();
            }
            else
            {
                // ret carries '^' in place of '&', so "list.aspx?a=1^b=2" becomes
                // "list.aspx?a=1&b=2".
                this.RedirectUrl = this.RedirectUrl.Replace("^", "&");
            }

            SiteMap.AddNode(this.GetLang("Manage", " special"), this.RedirectUrl);
            if (id > -1)
            {
                // id above -1 means edit mode here, so s is the loaded special.
                SiteMap.AddNode(s.SpecialName);
            }
            else
            {
                SiteMap.AddNode(this.GetLang("New", " special"));
            }
            return s;
        }

        protected override void Update(object data)
        {
            Specials.SpecialAltering((Special)data, editMode ? ActionType.Update : ActionType.Add);
        }
    }
}
