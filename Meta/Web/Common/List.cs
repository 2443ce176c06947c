/*
 * A generic entity list page in which the query-string "code" selects the grid contents, the
 * permission checked, the create link and the site-map title. AttachChildControls binds the grid,
 * requires Read access and sets the create and find links. The find link opens a popup whose
 * Search callback posts back to this control with the query text. RaisePostBackEvent then adds
 * that text to the grid's query and rebinds.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Specialized;

using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;



namespace Meta.Web.Common
{
    public class List : BaseTemplateControl, IPostBackEventHandler, IPostBackDataHandler
    {
        public List()
        {
            this.FileUrl = "skins/list.ascx";
        }

        /// <summary>
        /// The default create URL carries the current code, and a value in view state overrides it.
        /// </summary>
        public string CreateUrl
        {

            get
            {
                object o = this.ViewState["CreateUrl"];
                string _qc = MContext.Current.GetQueryString("code");
                string url = "~/admin/edit.aspx?code=" + _qc;
                if (o != null)
                {
                    return (string)o;
                }
                return url;
            }
            set
            {
                this.ViewState["CreateUrl"] = value;
            }
        }

        public string FindDialogUrl
        {
            get
            {
                object o = this.ViewState["FindDialogUrl"];
                if (o != null)
                {
                    return (string)o;
                }
                // The trailing "?" lets AttachChildControls append "code=..." directly, so a
                // custom value must end with "?" or "&".
                return this.ResolveUrl("~/utility/find.aspx?");
            }
            set
            {
                this.ViewState["FindDialogUrl"] = value;
            }
        }

        protected override void AttachChildControls()
        {
            
            MGridView gv = this.FindControl("gridView") as MGridView;
            gv.Bing();
            string _qc = MContext.Current.GetQueryString("code");
            // The code must name a configured entity, because its PermissionId is read directly.
            // Read access is required to show the list.
            Permissions.AccessCheck(EntityConfig.GetConfig.FindNode(_qc).PermissionId, PermissionAccess.Read);
           
            HyperLink c = FindControl("create") as HyperLink;
            c.NavigateUrl = this.CreateUrl;
            HyperLink f = FindControl("find") as HyperLink;
            // The URL sits inside a javascript: link, whose text is percent-decoded once before it
            // runs, so each "%" is doubled as "%25" to survive. For example, a code containing "/"
            // is encoded as "%2f", written as "%252f", and arrives as "%2f".
            f.NavigateUrl = string.Format("javascript:showPopWin('{0}', {1}, {2}, 'eeee');", HttpUtility.JavaScriptStringEncode(this.FindDialogUrl + "code=" + HttpUtility.UrlEncode(_qc)).Replace("%", "%25"), 400, 300);
            Entity en = EntityConfig.GetConfig.FindNode(_qc);
            if (en != null)
            {
                SiteMap.AddNode(en.Name);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string _qc = MContext.Current.GetQueryString("code");
            string s = @"
            <script type='text/javascript'>
            function Search(ret)
            {                  
                    if ( ret)
                      __doPostBack('" + this.ClientID.Replace("_", "$") + @"',ret);

                   hidePopWin(false);
            }

             </script>

              ";
            // The key is fixed per type, so the script is emitted once per page.
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "ddddddd", s);
            Button btn = new Button();
            btn.Visible = false;
            // Asking for a postback reference makes the page emit __doPostBack, which Search
            // calls. The returned string is not needed.
            this.Page.ClientScript.GetPostBackEventReference(new PostBackOptions(btn));
        }



        #region IPostBackDataHandler 成员

        /// <summary>
        /// Returning false means RaisePostDataChangedEvent is never requested.
        /// </summary>
        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            return false;
        }

        public void RaisePostDataChangedEvent()
        {


        }

        #endregion

        #region IPostBackEventHandler 成员

        public void RaisePostBackEvent(string eventArgument)
        {
            // An empty argument, such as from a cancelled popup, changes nothing.
            if (!string.IsNullOrEmpty(eventArgument))
            {
                MGridView gv = this.FindControl("gridView") as MGridView;
                // _Query is rebuilt on each request, so the appended filter affects only this
                // bind.
                gv._Query.AppedQuery(eventArgument);
                gv.Bing();
            }
        }

        #endregion
    }
}
