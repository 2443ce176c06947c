/*
 * Shows one order, taken from the orderId query value, in an admin skin and moves it through its
 * states. AttachChildControls first checks modify permission on orders. It then finds the skin's
 * buttons and labels and loads the order into the field o. It shows or hides the action buttons by
 * the order's state and by whether it is paid or shipped, and fills the labels. Each click handler
 * changes o, saves it through Orders.Access with Update, and then either redraws the page or
 * redirects to the order list.
 */
namespace FendeVo.Controls {
	/// <summary>
	/// 订单查看控件
	/// </summary>
	public class OrderView : Meta.Controls.BaseTemplateControl {

        #region 变量

		/// <summary>
		/// 当前订单
		/// </summary>
		private FendeVo.Products.Order o;

	    /// <summary>
	    /// Action buttons found by ID in the skin. AttachChildControls wires their Click handlers,
	    /// so every one of these IDs must exist in the skin.
	    /// </summary>
	    private System.Web.UI.WebControls.Button btNext;
        private System.Web.UI.WebControls.Button btOver;
        private System.Web.UI.WebControls.Button btDel;

        private System.Web.UI.WebControls.Button btConsign;
        private System.Web.UI.WebControls.Button btGathering;
        private System.Web.UI.WebControls.Button btback;

        /// <summary>
        /// Text boxes read by the click handlers. txtComment becomes the order's Comments;
        /// txtdeliveryCode becomes DeliveryCode when shipping is confirmed.
        /// </summary>
        private System.Web.UI.WebControls.TextBox txtComment;
        private System.Web.UI.WebControls.TextBox txtdeliveryCode;
        #endregion

        #region 构造函数

	    /// <summary>
	    /// 实例化
	    /// </summary>
		public OrderView() {
			// Path of the skin whose controls AttachChildControls looks up by ID.
			this.FileUrl = "skins/OrderView.ascx";
		}
        #endregion
        #region 附加新的子控件
        /// <summary>
        /// 附加新的子控件
        /// </summary>
        protected override void AttachChildControls() {

            // The permission check runs before any order is loaded or any button is wired.
            Meta.Passport.Permissions.AccessCheck(FendeVo.Products.Order.PermissionID, Meta.Web.Security.PermissionAccess.Modify);

            btback = this.FindControl("btback") as System.Web.UI.WebControls.Button;
            btNext = this.FindControl("btNext") as System.Web.UI.WebControls.Button;
            btOver = this.FindControl("btOver") as System.Web.UI.WebControls.Button;
            btDel = this.FindControl("btDel") as System.Web.UI.WebControls.Button;
            btConsign = this.FindControl("btConsign") as System.Web.UI.WebControls.Button;
            btGathering = this.FindControl("btGathering") as System.Web.UI.WebControls.Button;

            this.txtComment = this.FindControl("txtComment") as System.Web.UI.WebControls.TextBox;
            this.txtdeliveryCode = this.FindControl("txtdeliveryCode") as System.Web.UI.WebControls.TextBox;

            // Handlers are attached after FindControl. A skin without one of these buttons would
            // make this line throw.
            btNext.Click += new System.EventHandler(this.btNext_Click);
            btOver.Click += new System.EventHandler(this.btOver_Click);
            btDel.Click += new System.EventHandler(this.btDel_Click);
            btConsign.Click += new System.EventHandler(this.btConsign_Click);
            btGathering.Click += new System.EventHandler(this.btGathering_Click);
            btback.Click += new System.EventHandler(this.btback_Click);

            System.Web.UI.WebControls.Label username = this.FindControl("username") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label link = this.FindControl("link") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label createdate = this.FindControl("createdate") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label state = this.FindControl("state") as System.Web.UI.WebControls.Label;

            System.Web.UI.WebControls.Label paytype = this.FindControl("paytype") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label paydate = this.FindControl("paydate") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label deliverytype = this.FindControl("deliverytype") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label deliverydate = this.FindControl("deliverydate") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label invoice = this.FindControl("invoice") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label productname = this.FindControl("productname") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label productCode = this.FindControl("productCode") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label price = this.FindControl("price") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label quantity = this.FindControl("quantity") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label properties = this.FindControl("properties") as System.Web.UI.WebControls.Label;

            System.Web.UI.WebControls.Label consignee = this.FindControl("consignee") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label email = this.FindControl("email") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label tel = this.FindControl("tel") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label mob = this.FindControl("mob") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label postcode = this.FindControl("postcode") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label deliverytime = this.FindControl("deliverytime") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label address = this.FindControl("address") as System.Web.UI.WebControls.Label;

            System.Web.UI.WebControls.Label Comment = this.FindControl("Comment") as System.Web.UI.WebControls.Label;
            System.Web.UI.WebControls.Label deliveryCode = this.FindControl("deliveryCode") as System.Web.UI.WebControls.Label;

            // The order id comes from the query string, so every postback of this page acts on the
            // same order.
            int orderId = Meta.MContext.Current.GetIntFromQueryString("orderId");
            this.o = FendeVo.Products.Orders.GetOrder(orderId);
            if (o == null) {
                Meta.Web.Messages.RedirectErrorPage("查找的订单不存在!");
            }
            // Deletion is offered only while the order is Verifying. The switch below hides it in
            // every other listed state as well.
            if (o.State != FendeVo.Products.OrderState.Verifying) {
                btDel.Visible = false;
            }
            // 订单状态变化
            switch (this.o.State) {
                // Bad, Success and Termination are end states: every action is hidden and only the
                // back button is left. Dispatching keeps only btOver, relabelled 终止. Received
                // keeps btNext, relabelled 完成, which btNext_Click turns into Success. None
                // relabels btNext 处理. Verifying keeps the skin's defaults.
                case FendeVo.Products.OrderState.Bad:
                    btDel.Visible = false;
                    btNext.Visible = false;
                    btOver.Visible = false;
                    btGathering.Visible = false;
                    btConsign.Visible = false;
                    txtdeliveryCode.Visible = false;
                    break;
                case FendeVo.Products.OrderState.Dispatching:
                    btDel.Visible = false;
                    btNext.Visible = false;
                    btOver.Text = "终止";
                    break;
                case FendeVo.Products.OrderState.Received:
                    btDel.Visible = false;
                    btOver.Visible = false;
                    btNext.Text = "完成";
                    break;
                case FendeVo.Products.OrderState.Success:
                    btDel.Visible = false;
                    btNext.Visible = false;
                    btOver.Visible = false;
                    btGathering.Visible = false;
                    btConsign.Visible = false;
                    txtdeliveryCode.Visible = false;
                    break;
                case FendeVo.Products.OrderState.Termination:
                    btDel.Visible = false;
                    btNext.Visible = false;
                    btOver.Visible = false;
                    btGathering.Visible = false;
                    btConsign.Visible = false;
                    txtdeliveryCode.Visible = false;
                    break;
                case FendeVo.Products.OrderState.None:
                    this.btNext.Text = "处理";
                    break;
            }

            // 获取会员信息
            Meta.Passport.User user = Meta.Passport.Users.GetUser(this.o.UserId);
            Meta.Web.Security.Profile profile = Meta.UC.ProfileAccess.GetProfile(this.o.UserId);
            try {
                if (user == null) {
                    username.Text = "未知";
                }
                else {
                    // Appends to whatever text the skin already holds in the label, giving
                    // "UserName[NickName]". The real name and mobile are added only when a profile
                    // exists.
                    username.Text += user.UserName + "[" + user.NickName + "]";
                    if (profile != null) {
                        username.Text += "-" + profile.RealName;
                        link.Text = profile.Mobile;
                    }
                }
                createdate.Text = o.CreateDate.ToString("d");
                state.Text = Meta.MContext.GetString(o.State.ToString());
                paytype.Text = Meta.Web.Common.Enumerations.IDToText(o.PaymentType);
                // A paid date equal to the fixed date parsed here is shown as 未付款, and a delivery
                // date equal to it as 未发货. Any other date is shown in short date form.
                paydate.Text = (o.Paydate == System.DateTime.Parse("1900-1-1")) ? "未付款" : o.Paydate.ToString("d");
                deliverytype.Text = Meta.Web.Common.Enumerations.IDToText(o.DeliveryType);
                deliverydate.Text = (o.DeliveryDate == System.DateTime.Parse("1900-1-1")) ? "未发货" : o.DeliveryDate.ToString("d");
                Comment.Text = System.Web.HttpUtility.HtmlEncode(o.Comments);

                productname.Text = o.ProductName;
                productCode.Text = o.ProductCode;
                price.Text = o.Price.ToString();
                quantity.Text = o.Quantity.ToString();
                Meta.Web.Properties ps = new Meta.Web.Properties(o.Properties);
                // These checks run after the state switch and can only hide more controls. A paid
                // order loses the gathering button, and a shipped order loses the consign button
                // and the delivery code box.
                if (o.Paydate != System.DateTime.Parse("1900-1-1")) {
                    btGathering.Visible = false;
                }
                if (o.DeliveryDate != System.DateTime.Parse("1900-1-1")) {
                    btConsign.Visible = false;
                    txtdeliveryCode.Visible = false;
                }
                // Each property becomes one HTML-encoded "key:value" line. For example, Color=Red
                // and Size=L give two lines.
                foreach (string key in ps.Keys) {
                    properties.Text += System.Web.HttpUtility.HtmlEncode(key + ":" + ps[key]) + "\n";
                }

                consignee.Text = System.Web.HttpUtility.HtmlEncode(o.Consignee);
                email.Text = System.Web.HttpUtility.HtmlEncode(o.Email);
                tel.Text = System.Web.HttpUtility.HtmlEncode(o.Tel);
                mob.Text = System.Web.HttpUtility.HtmlEncode(o.Mob);
                postcode.Text = System.Web.HttpUtility.HtmlEncode(o.Postcode);
                deliverytime.Text = System.Web.HttpUtility.HtmlEncode(o.Deliverytime);
                address.Text = System.Web.HttpUtility.HtmlEncode(o.Address);

                invoice.Text = System.Web.HttpUtility.HtmlEncode(o.Invoice);
                deliveryCode.Text = System.Web.HttpUtility.HtmlEncode(o.DeliveryCode); 
            }
            catch {
            }
            // Adds a breadcrumb back to the order list, filtered by the order's current state as
            // an int.
            Meta.Web.Common.SiteMap.AddNode(Meta.Web.ResourceManager.GetString("title_manageorders"), Meta.Urls.FormatUrl("manageorders", (int)o.State));
            Meta.Web.Common.SiteMap.AddNode("查看定单");
        }
	    /// <summary>
	    /// 返回
	    /// </summary>
	    /// <param name="sender"></param>
	    /// <param name="e"></param>
	    void btback_Click(object sender, System.EventArgs e) {
            // Returns to the order list filtered by the state of the order being viewed.
            this.Page.Response.Redirect(Meta.Urls.FormatUrl("manageorders", (int)o.State));
        }

	    /// <summary>
	    /// 确认付款
	    /// </summary>
	    /// <param name="sender"></param>
	    /// <param name="e"></param>
		void btGathering_Click( object sender, System.EventArgs e ) {
			// Stamps the payment time and saves. Running AttachChildControls again reloads the
			// order from the store, so the paid date is shown and the gathering button is hidden.
			this.o.Paydate = System.DateTime.Now;
            FendeVo.Products.Orders.Access(o, Meta.Web.Common.ObjectAction.Update);
			AttachChildControls();
		}

	    /// <summary>
		/// 确认发货
	    /// </summary>
	    /// <param name="sender"></param>
	    /// <param name="e"></param>
	    void btConsign_Click(object sender, System.EventArgs e) {
			// Records the ship time and the code typed in txtdeliveryCode, saves, and redraws the
			// page so the consign controls disappear.
			this.o.DeliveryDate = System.DateTime.Now;
			this.o.DeliveryCode = this.txtdeliveryCode.Text;
            FendeVo.Products.Orders.Access(o, Meta.Web.Common.ObjectAction.Update);
			AttachChildControls();
		}

	    /// <summary>
	    /// 删除
	    /// </summary>
	    /// <param name="sender"></param>
	    /// <param name="e"></param>
	    void btDel_Click(object sender, System.EventArgs e) {
            // Deleting keeps the order but marks it Bad with the typed comment, then redirects to
            // the list with state -1.
            this.o.Comments = this.txtComment.Text;
            this.o.State = FendeVo.Products.OrderState.Bad;
            FendeVo.Products.Orders.Access(o, Meta.Web.Common.ObjectAction.Update);
            this.Context.Response.Redirect(Meta.Urls.FormatUrl("manageorders", -1));
        }

	    /// <summary>
	    /// 终止
	    /// </summary>
	    /// <param name="sender"></param>
	    /// <param name="e"></param>
	    void btOver_Click(object sender, System.EventArgs e) {
            // Ends the order as Termination with the typed comment, then redirects to the list
            // with state -1.
            this.o.Comments = this.txtComment.Text;
            this.o.State = FendeVo.Products.OrderState.Termination;
            FendeVo.Products.Orders.Access(o, Meta.Web.Common.ObjectAction.Update);
            this.Context.Response.Redirect(Meta.Urls.FormatUrl("manageorders", -1));
        }

	    /// <summary>
	    /// 确定
	    /// </summary>
	    /// <param name="sender"></param>
	    /// <param name="e"></param>
	    void btNext_Click(object sender, System.EventArgs e) {
            // flg records that this click moved the order from Received to Success. Only that move
            // leads to the score step below.
            bool flg = false;
            // Verifying and None advance to Dispatching, and Received advances to Success. Any
            // other state keeps its value, but the comment is still saved.
            if (this.o.State == FendeVo.Products.OrderState.Verifying || this.o.State == FendeVo.Products.OrderState.None) {
                this.o.State = FendeVo.Products.OrderState.Dispatching;
            }
            else if (this.o.State == FendeVo.Products.OrderState.Received) {
                this.o.State = FendeVo.Products.OrderState.Success;
                flg = true;
            }
            this.o.Comments = this.txtComment.Text;
            FendeVo.Products.Orders.Access(this.o, Meta.Web.Common.ObjectAction.Update);

            // After the save, scores are finished for the buyer only when the order has just
            // become Success and Orders.StateSuccess returns true for its number.
            if (flg && FendeVo.Products.Orders.StateSuccess(this.o.Number)) {
                //finish
                FendeVo.Products.ScoreCache.Finish(this.o.UserId, this.o.Number);
            }

            this.Context.Response.Redirect(Meta.Urls.FormatUrl("manageorders", -1));
        }
	    #endregion
    }
}
