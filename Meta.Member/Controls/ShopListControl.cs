/*
 * Lists the shops tied to the current user and lets the browser enter one through an ASP.NET
 * client callback. OnLoad binds the user's own approved shops (first page, PageSize items, default
 * 10), followed by each shop that Authorize.GetOrizeByUser returns for "shop". OnPreRender emits
 * the _login and _redirect script with the callback reference filled in. Calling _login(id) sends
 * the id to RaiseCallbackEvent, and GetCallbackResult then returns the stored result to _redirect.
 */
using System;
using System.Web.UI; 

using Meta;
using Meta.Data;
using Meta.Passport;
using Meta.Controls;
using Meta.Contents;

namespace Meta.Member.Controls
{
    public class ShopListControl : MetaDataList, ICallbackEventHandler
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            MContext.GetIntFromQueryString("g");

            ObjectSet myobj = Accessor.GetContents("shop", Users.CurrentUser.UserId, -1, ApproveState.Approved, "", 1, this.PageSize, new SortOrder());

            System.Collections.Generic.List<object> authobj = Authorize.GetOrizeByUser("shop");

            Shop shop;
            foreach (Authorize el in authobj)
            {
                shop = Accessor.GetContent("shop", el.TypeId) as Shop; 
                // Authorized shops are appended after the owned ones, so PageSize limits only the
                // owned part of the list.
                myobj.List.Add(shop);
            }

            this.DataSource = myobj.List;
            this.ItemFormatString = ResourceLoader.Replace(this.ItemFormatString);
            this.DataBind();
        }
    
        public int PageSize
        {
            get { 
                object obj = this.ViewState["PageSize"];
                if (obj != null)
                {
                    return (int)obj;
                }
                return 10;
            }
            set { this.ViewState["PageSize"] = value; }
        }


        #region
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The [DoCallback] marker is replaced by the generated callback call, which sends the
            // script's id argument and routes the reply to _redirect.
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "_login",
                js.Replace("[DoCallback]",Page.ClientScript.GetCallbackEventReference(this, "id", "_redirect",null)));
        }

        private string js = @"
<script type='text/javascript'>
function _login(id){   
    [DoCallback];
}
function _redirect(s,c)
{  
    if ( s.length> 0)
        location.href=s;
    else
       alert('没权限管理！');
}
</script>";

        /// <summary>
        /// Stays empty unless RaiseCallbackEvent grants access; an empty reply makes _redirect show
        /// the no-permission alert instead of navigating.
        /// </summary>
        string result = "";
        public string GetCallbackResult()
        {
            return result;
        }
        public void RaiseCallbackEvent(string eventArgument)
        {
            // TypeParse.ToInt is given -1 as the fallback for an argument it cannot convert.
            int shopId = TypeParse.ToInt(eventArgument,-1);

            Shop shop = Accessor.GetContent("shop", shopId) as Shop;
            if (shop != null)
            {
                // Access is granted to the shop's owner or to a user that Authorize.Validate
                // accepts for this shop; only then is the redirect URL set and
                // Authentication.AdminLogin called with the shop id.
                if (shop.UserId == Users.CurrentUser.UserId || Authorize.Validate("shop",shopId))
                {
                    result = Urls.ResolveUrl("~/space-app-shop.aspx");
 
                    Authentication.AdminLogin(shopId);
                }
            }  
        }
        #endregion
    }
}
