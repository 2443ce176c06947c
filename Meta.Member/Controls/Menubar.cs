/*
 * Renders the top menu as a ul of links, one per entry of AppConfig.MyMenus, each posting back
 * with its index. The postback stores the index in view state and in a cookie, then redirects to
 * the entry's Url. On the next first-time load, LoadStateCookie restores the index so the chosen
 * tab stays highlighted. AppMenu reads the same cookie through CurrentMenuIndex. OnLoad also sends
 * anonymous users to the login page and records the login time once per session.
 */
using System;
using Meta.Web.UI;
using System.Web.UI;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using System.Web;

using Meta.Passport;

namespace Meta.Member.Controls
{
    public class Menubar : WebControl, IPostBackDataHandler, IPostBackEventHandler
    {
        /// <summary>
        /// This cookie carries the selected menu index between requests, and from this control to
        /// AppMenu.
        /// </summary>
        private static string StateCookieName = "____CurrentIndex";
        private List<MenuItem> items;

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Ul;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Page.ClientScript.RegisterClientScriptResource(typeof(AdminCheck), "Meta.Web.UI.Resources.track.js");
            if (Users.CurrentUser.IsAnonymousUser)
            {
                Page.Response.Redirect("~/login.aspx");

            }
            // The previous LastLoginDate is kept in the session before it is overwritten with the
            // current time, so the session holds the login before this one. The null check makes
            // this block run once per session.
            if (Page.Session["logintime"] == null)
            {
                User us = Users.GetUser(Users.CurrentUser.UserId);
                Page.Session["logintime"] = us.LastLoginDate;
                Users.ChangeProperty(Users.CurrentUser, "lastLoginDate", System.DateTime.Now);
                Users.ChangeProperty(Users.CurrentUser, "lastloginIP", MContext.GetUserIP());
            }
            // On postback the index comes from view state or the posted event, so the cookie is
            // read only on the first load.
            if (!Page.IsPostBack)
                LoadStateCookie();
        }

        public virtual int CurrentIndex
        {
            get
            {
               object obj = this.ViewState["CurrentIndex"];
                if (obj != null)
                    return (int)obj;
                return 0;
            }
            set
            {
                this.ViewState["CurrentIndex"] = value;
            }
        }

        public string HoverCss
        {
            get
            {
                object obj = this.ViewState["HoverCss"];
                if (obj != null)
                    return (string)obj;
                return "menuon";
            }
            set
            {
                this.ViewState["HoverCss"] = value;
            }
        }

        /// <summary>
        /// The menus are loaded lazily from AppConfig.MyMenus and cached in this instance for the
        /// rest of the request.
        /// </summary>
        public List<MenuItem> Items
        {
            get
            {
                if (items == null)
                {
                    items = AppConfig.MyMenus;
                }
                return items;
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (DesignMode)
            {
                base.RenderContents(writer);
                return;
            }

            int i = 0;
            foreach (var item in Items)
            {
                HyperLink link = new HyperLink();
                // The link's postback argument is the item's position, which RaisePostBackEvent
                // parses back into CurrentIndex; the first item posts "0".
                link.NavigateUrl = Page.ClientScript.GetPostBackClientHyperlink(this, i.ToString());
                link.Text = item.Name;

                if (i == this.CurrentIndex)
                {
                    writer.Write("<li class='" + HoverCss + "'>");
                }
                else
                {
                    writer.Write("<li>");
                }

                link.RenderControl(writer);

                writer.Write("</li>");
                i++;
            }
        }

        /// <summary>
        /// The property is static so AppMenu can read the selection without an instance. A missing
        /// cookie or an unparsable value gives 0.
        /// </summary>
        public static int CurrentMenuIndex
        {
            get
            {

                HttpCookie hc = HttpContext.Current.Request.Cookies[StateCookieName];
                if (hc != null)
                {
                    return TypeParse.ToInt(hc.Value, 0);
                }
                else
                    return 0;


            }
        }

        protected virtual void LoadStateCookie()
        {
            HttpCookie hc = Page.Request.Cookies[StateCookieName];

            if (hc != null)
            {
                CurrentIndex = TypeParse.ToInt(hc.Value, 0);
                // An index above Items.Count falls back to the first menu.
                if (CurrentIndex > Items.Count)
                {
                    CurrentIndex = 0;
                }
            }

        }

        /// <summary>
        /// Reuses the request's cookie object when there is one and adds it to the response with
        /// the new value, which sends it back to the browser.
        /// </summary>
        protected internal virtual void SaveStateCookie()
        {
            HttpCookie hc = Page.Request.Cookies[StateCookieName];

            if (hc == null)
            {
                hc = new HttpCookie(StateCookieName);
            }

            hc.Value = CurrentIndex.ToString();

            Page.Response.Cookies.Add(hc);
        }

        #region IPostBackDataHandler
        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string value = postCollection[UniqueID];

            CurrentIndex = TypeParse.ToInt(value, 0);

            SaveStateCookie();

            // Returning false means ASP.NET never calls RaisePostDataChangedEvent, which is why
            // that method is empty.
            return false;
        }



        public void RaisePostDataChangedEvent()
        {

        }
        #endregion

        #region IPostBackEventHandler Members

        /// <summary>
        /// Handles the links rendered above. The argument is the menu index, which is stored and
        /// written to the cookie before the redirect, so the next page shows the same tab selected.
        /// </summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            CurrentIndex = TypeParse.ToInt(eventArgument, 0);

            SaveStateCookie();

            var menu = Items[CurrentIndex];
            var url = menu.Url;

            // Relative urls, such as ~/ paths, are resolved against this control before the
            // redirect.
            if (!StringHelper.IsAbsoluteUrl(url))
            {
                url = this.ResolveUrl(url);
            }

            Page.Response.Redirect(url);

        }

        #endregion
    }
}
