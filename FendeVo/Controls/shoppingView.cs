/*
 * Purchase panel for one product page; the product is chosen by the "id" query string.
 * AttachChildControls looks up the child controls and loads the product. It binds an optional suit
 * grid found on the parent, fills the score (coupon) list and writes attribute selects as raw
 * HTML. The fields it sets (product, quantity, score, atts, suit) are then used by the two click
 * handlers. toCart_Click checks the coupon balance and puts this product plus any suit items into
 * the cart. toCollect_Click saves the current page URL as a favorite for the logged-in user.
 */
using System;

using System.Collections.Generic;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;
using FendeVo.Configuration;
using FendeVo.Products;
using Meta.Web.Common;

namespace FendeVo.Controls
{
    public class ShoppingView:BaseTemplateControl
    {
        ImageButton toCart;
        ImageButton toCollect;
        Product product;
        /// <summary>
        /// Stored in ViewState, with "suit" as the default when unset.
        /// </summary>
        public string SuitProductGrid
        {
            get {
                object o = ViewState["SuitProductGrid"];
                if(o!=null) return (string)o;
                return "suit";
            }
            set {
                ViewState["SuitProductGrid"] = value;
            }
        }
        protected override void AttachChildControls()
        {
            toCart = this.FindControl("toCart") as ImageButton;
            toCollect = this.FindControl("toCollect") as ImageButton;
            toCart.Click += new ImageClickEventHandler(toCart_Click);
            toCollect.Click += new ImageClickEventHandler(toCollect_Click);

            quantity = this.FindControl("quantity") as DropDownList;
            score = this.FindControl("score") as DropDownList;
            Guid pid = MContext.Current.GetGuidFromQueryString("id");
            product = Contents.GetContent("product",pid) as Product;
            atts = this.FindControl("atts") as Literal;

            // The suit grid is looked up on the parent container, not inside this control, and is
            // bound to the current product's id.
            suit = this.Parent.FindControl("suit") as SuitProductGrid;
            if (suit != null)
            {
                suit.ProductID = product.ContentId.ToString();
                suit.Bind();
            }

            // Index 0 is always the "none" entry; toCart_Click treats SelectedIndex 0 as "no
            // coupon".
            score.Items.Add(new ListItem("不使用", "none"));
            // When the product does not accept coupons or the visitor is anonymous, the list keeps
            // only "none" and is disabled.
            if (!product.UseCoupon || !MContext.Current.IsAuthenticated)
            {
                score.Enabled = false;
            }
            else
            {
                Scoreset items = Scoreset.GetConfig;
                foreach (Score item in items.Items)
                {
                    // A score item is offered only when the product price reaches the item's Price
                    // threshold. For example, with price 120 and thresholds 100 and 200, only the
                    // first item appears.
                    if (product.Price >= item.Price)
                    {
                        score.Items.Add(new ListItem(item.Name, item.ExtendName));
                    }
                }
            }

            // If building the attribute markup throws, the encoded exception message is shown in
            // the literal and the page keeps rendering.
            try
            {
                if (product.HasAttributes)
                {
                    foreach (AttributeItem att in product.Attributes)
                    {
                        string field = HttpUtility.HtmlEncode(att.AttributeField);
                        atts.Text += "<div style='float:left'><h3>" + HttpUtility.HtmlEncode(att.AttributeName) + "</h3><select id='" + field + "' name='" + field + "'>";
                        // The product's value under the attribute name is a comma-separated option
                        // list. The select's name is the encoded AttributeField, and toCart_Click
                        // reads the choice back from Request.Form under that name.
                        string[] pa = product[att.AttributeName].Split(',');
                        foreach (string v in pa)
                        {
                            string ev = HttpUtility.HtmlEncode(v);
                            atts.Text += "<option value='" + ev + "'>" + ev + "</option>";
                        }
                        atts.Text += "</select></div>";
                    }
                }
            }
            catch (Exception e) {
                atts.Text += HttpUtility.HtmlEncode(e.Message);
            }
        }

        #region "收藏"
        void toCollect_Click(object sender, ImageClickEventArgs e)
        {
            if (!MContext.Current.IsAuthenticated)
            {
                Messages.ShowDialog("你还没有登录！");
                return;
            }
            Meta.UC.Favorite fv = new Meta.UC.Favorite();
            fv.Subject = product.Subject;
            fv.Url = Page.Request.Url.PathAndQuery;
            fv.UserId = MContext.Current.User.UserId;
            Meta.UC.FavoriteAccess.AccessOperate(fv, ObjectAction.Create);
            Messages.ShowDialog("已加入到个人收藏！");
        }
        #endregion

        #region "购物"
        DropDownList quantity;
        Literal atts;
        DropDownList score;
        SuitProductGrid suit;
        void toCart_Click(object sender, ImageClickEventArgs e)
        {
            // The balance check runs only when a real coupon item is selected.
            if (score.SelectedIndex > 0)
            {
                if (!MContext.Current.IsAuthenticated)
                {
                    Messages.ShowDialog("你还没有登录！");
                    return;
                }
                Meta.UC.UserScore userScore = Meta.UC.Scores.GetScore(MContext.Current.User.UserId);
                int amount = int.Parse(quantity.SelectedValue);
                string c = score.SelectedValue;
                decimal us = userScore.GetExtend(c);
                Score ite = Scoreset.GetConfig[score.SelectedItem.Text];
                ShoppingCart sc = new ShoppingCart();

                // Coupons of this kind already taken by items in the cart are subtracted, so the
                // same balance is not counted twice.
                us -= sc.GetScoreValue(c);

                bool hasEnough = true;
                // When Count is 0, the coupon is valued as balance × Rate and must cover
                // CurrentPrice × quantity. For example, balance 50 at Rate 2 gives 100, which
                // covers 3 × 30 = 90. Otherwise the balance must be at least the quantity, one
                // coupon per unit.
                if (ite.Count == 0)
                {
                    if (us * ite.Rate < (product.CurrentPrice * amount))
                    {
                        hasEnough = false;
                    }
                }
                else if (us < amount)
                {
                    hasEnough = false;
                }

                if (!hasEnough)
                {
                    Messages.ShowDialog("你没有足够的兑换券！");
                    return;
                }
            }

            Shopping cart = new Shopping();
            cart.ProductID = product.ContentId;
            cart.Amount = int.Parse(quantity.SelectedValue);
            cart.Params = "";
            cart.Score = score.SelectedValue;
            if (product.HasAttributes)
            {
                foreach (AttributeItem att in product.Attributes)
                {
                    // Params becomes "Name:value;Name:value", with each value taken from the
                    // posted select of that attribute.
                    if (cart.Params.Length > 0) cart.Params += ";";
                    cart.Params += att.AttributeName + ":" + Page.Request.Form[att.AttributeField];
                }
            }
            ShoppingCart.IntoCart(cart);

            // Suit items are added after the main product, each as its own cart line.
            if(suit!=null)
            {
                List<Shopping> list = suit.GetShoppings();
                foreach (Shopping item in list)
                {
                    ShoppingCart.IntoCart(item);
                }
            }
            Page.Response.Redirect("cart.aspx");
        }
        #endregion
    }
}
