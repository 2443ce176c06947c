/*
 * Lists the shops the current user may manage and, when one is clicked, signs in as that shop's
 * administrator and redirects to the shop space page. The list combines approved shops the user
 * owns with shops granted through Authorize records. Each link posts back to this control with the
 * shop id as its argument. RaisePostBackEvent rechecks that id against the same two sources before
 * signing in, because the argument arrives from the client.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Data;
using Meta.Passport;
using Meta.Contents;
using Meta.Controls;

namespace Meta.Member.Controls
{
   public class Shops:WebControl, IPostBackEventHandler
    {
      
       protected override HtmlTextWriterTag TagKey
       {
           get
           {
               return HtmlTextWriterTag.Div;
           }
       }
       protected override void RenderContents(HtmlTextWriter writer)
       {
           if (DesignMode)
           {
               base.RenderContents(writer);
               return;
           }
           // Selects approved shop content owned by the current user, page 1 with page size 100
           // and the default sort, so shops beyond the first 100 are not listed.
           ObjectSet shops = Accessor.GetContents("shop", Users.CurrentUser.UserId, -1, ApproveState.Approved, "", 1, 100, new SortOrder());
           foreach(Shop sp in shops.List)
           {
               HyperLink lnk = new HyperLink();
               lnk.Text = sp.Subject;
               lnk.NavigateUrl = this.Page.ClientScript.GetPostBackClientHyperlink(this, sp.Id.ToString());
               lnk.RenderControl(writer);
           }
           List<object> list = Authorize.GetOrizeByUser("shop");
           foreach (Authorize auth in list)
           {
               // Authorize.TypeId is looked up as a shop id; grants whose shop does not load are
               // skipped.
               Shop shop = Accessor.GetContent("shop", auth.TypeId) as Shop;
               if (shop == null)
                   continue;
               HyperLink lnk = new HyperLink();
               lnk.Text = shop.Subject;
               lnk.NavigateUrl = this.Page.ClientScript.GetPostBackClientHyperlink(this, shop.Id.ToString());
               lnk.RenderControl(writer);
           }
       }
       void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
       {
           // Arguments that do not parse become -1, which matches no listed shop, so the postback
           // does nothing.
           int id = TypeParse.ToInt(eventArgument, -1);
           if (!IsListedShop(id))
           {
               return;
           }
           Authentication.AdminLogin(id);
           Page.Response.Redirect("~/space-app-shop.aspx");
       }

       /// <summary>
       /// Repeats the queries RenderContents uses, so an id is accepted only if that shop would
       /// have been rendered as a link; ids are compared as strings.
       /// </summary>
       private bool IsListedShop(int id)
       {
           string key = id.ToString();
           ObjectSet shops = Accessor.GetContents("shop", Users.CurrentUser.UserId, -1, ApproveState.Approved, "", 1, 100, new SortOrder());
           foreach (Shop sp in shops.List)
           {
               if (sp.Id.ToString() == key)
                   return true;
           }
           List<object> list = Authorize.GetOrizeByUser("shop");
           foreach (Authorize auth in list)
           {
               Shop shop = Accessor.GetContent("shop", auth.TypeId) as Shop;
               if (shop != null && shop.Id.ToString() == key)
                   return true;
           }
           return false;
       }
    }
}
