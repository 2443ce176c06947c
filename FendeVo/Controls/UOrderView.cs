/*
 * Shows one order, chosen by the id query value, as read-only labels and lets the customer confirm
 * receipt. AttachChildControls wires the two buttons, loads the order into the field o and fills
 * every label. btOK_Click relies on that same o and only moves an order from Dispatching to
 * Received. Both buttons end with a redirect to the order list.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using FendeVo.Products;

namespace FendeVo.Controls
{
    /// <summary>
    /// 订单审核
    /// </summary>
    public class UOrderView:BaseTemplateControl
    {
          #region 变量定义 ========================================================
        private Order o;
        private Button btOK;
        private Button btback;
        
        #endregion

        protected override void AttachChildControls()
        {
            //从前台 Attach子控件到变量上来；
            btOK = this.FindControl("btOK") as Button;
            btOK.Click += new EventHandler(btOK_Click);

            btback = this.FindControl("btback") as Button;
            btback.Click += new EventHandler(btback_Click);
            Label createdate = this.FindControl("createdate") as Label;
            Label state = this.FindControl("state") as Label;
            Label paytype = this.FindControl("paytype") as Label;
            Label paydate = this.FindControl("paydate") as Label;
            Label deliverytype = this.FindControl("deliverytype") as Label;
            Label deliverydate = this.FindControl("deliverydate") as Label;

            Label productname = this.FindControl("productname") as Label;
            Label productCode = this.FindControl("productCode") as Label;
            Label price = this.FindControl("price") as Label;
            Label quantity = this.FindControl("quantity") as Label;
            Label properties = this.FindControl("properties") as Label;
            Label consignee = this.FindControl("consignee") as Label;
            Label email = this.FindControl("email") as Label;
            Label tel = this.FindControl("tel") as Label;
            Label mob = this.FindControl("mob") as Label;
            Label address=this.FindControl("address") as Label;
            Label comment = this.FindControl("comment") as Label;

            Label deliveryCode = this.FindControl("deliveryCode") as Label;
            


            int n = MContext.Current.GetIntFromQueryString("id");
            // When no order matches the id, the user is sent to an error page with a message.
            o = Orders.GetOrder(n);
            if (o == null)
            {
                Messages.RedirectErrorPage("查找的订单不存在!");
            }

            // Confirming receipt is offered only while the order is being dispatched.
            if (o.State != OrderState.Dispatching)
            {
                btOK.Visible = false;
            }

            createdate.Text = o.CreateDate.ToString("d");
            state.Text = MContext.GetString(o.State.ToString());
            paytype.Text = Enumerations.IDToText(o.PaymentType);
            // A fixed sentinel date marks an order as not yet paid, and likewise as not yet
            // delivered below; those cases show a text instead of a date.
            paydate.Text = o.Paydate == DateTime.Parse("1900-1-1") ? "未付款" : o.Paydate.ToString("d");
            deliverytype.Text = Enumerations.IDToText(o.DeliveryType);
            deliverydate.Text = o.DeliveryDate == DateTime.Parse("1900-1-1") ? "未发货" : o.DeliveryDate.ToString("d");

            productname.Text = o.ProductName;
            productCode.Text = o.ProductCode;
            price.Text = o.Price.ToString();

            quantity.Text = o.Quantity.ToString();
            // The stored properties string is parsed into key/value pairs, which are listed as
            // "key:value" lines, one per pair.
            Properties ps = new Properties(o.Properties);
            foreach (string s in ps.Keys)
            {
                //个性化商品增加多行显示
                properties.Text += s + ":" + ps[s] + "\n"; ;
            }

            // Comments are shown for every state except OrderState.None.
            if (o.State != OrderState.None)
            {
                comment.Text = o.Comments;
            }
            consignee.Text = o.Consignee;
            email.Text = o.Email;
            tel.Text = o.Tel;
            mob.Text = o.Mob;
            address.Text = o.Address;

            deliveryCode.Text = o.DeliveryCode;



        }

        void btback_Click(object sender, EventArgs e)
        {
            Page.Response.Redirect("/order.aspx");
        }

        void btOK_Click(object sender, EventArgs e)
        {
            // The state is checked again here, so only a Dispatching order changes to Received;
            // any other state just redirects.
            if(o.State==OrderState.Dispatching)
            {
                Orders.ChanageState(o.OrderId, OrderState.Received);
            }
            
            
            Page.Response.Redirect("/order.aspx");
        }
    }
}
