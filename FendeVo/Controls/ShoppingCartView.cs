/*
 * Displays the visitor's shopping cart, lets them change quantities or remove items, and turns the
 * cart into orders at checkout. AttachChildControls loads a ShoppingCart, finds the template
 * controls, wires the events, fills the totals and binds the grid on every request. Row commands
 * and the clear button change the cart, save it and redirect to the same URL, so the next request
 * rebinds from the saved state. btOK_Click creates one order per cart item, all sharing one order
 * number, deducts exchange scores, queues member points and then empties the cart.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using FendeVo.Configuration;
using FendeVo.Products;

namespace FendeVo.Controls
{
    public class ShoppingCartView : BaseTemplateControl
    {
        private GridView gridView;
        private TextBox txtConsignee;
        private TextBox txtEmail;
        private TextBox txtTel;
        private TextBox txtMob;
        private TextBox txtAddress;
        private TextBox txtComments;
        private ImageButton btOK;
        private ImageButton btShopping;
        private ImageButton btClear;
        /// <summary>
        /// Shared by every handler; gridView_RowDataBound replaces it with a new instance for each
        /// bound row.
        /// </summary>
        private ShoppingCart cart;
        private Label moneyamount;
        private Label postage;
        private Label total;


        private EnumRadioButtonList listPay;
        private EnumRadioButtonList listDeli;



        protected override void AttachChildControls()
        {
            cart = new ShoppingCart();

            gridView = this.FindControl("gridView") as GridView;
            txtConsignee = this.FindControl("txtConsignee") as TextBox;
            txtEmail = this.FindControl("txtEmail") as TextBox;
            txtTel = this.FindControl("txtTel") as TextBox;
            txtMob = this.FindControl("txtMob") as TextBox;
            txtAddress = this.FindControl("txtAddress") as TextBox;
            txtComments = this.FindControl("txtComments") as TextBox;
         
            btOK = this.FindControl("btOK") as ImageButton;
            btShopping = this.FindControl("btShopping") as ImageButton;
            btClear = this.FindControl("btClear") as ImageButton;
            listPay = this.FindControl("listPay") as EnumRadioButtonList;
            listDeli = this.FindControl("listDeli") as EnumRadioButtonList;
            if (!MContext.Current.IsAuthenticated)
            {
                // Anonymous visitors get a client script on the OK button that scrolls to the top,
                // opens a login popup pointing back to this page's path and returns false, so the
                // click never posts back and btOK_Click only runs for signed-in users. The path is
                // JavaScript-encoded because it sits inside a quoted script string.
                btOK.Attributes.Add("onclick", "window.scrollTo(0,0);showPopWin('poplogin.aspx?ret=" + System.Web.HttpUtility.JavaScriptStringEncode(this.Page.Request.Url.AbsolutePath)
                    + "', 300, 200, 'eeee');return false;");
            }

          
            

            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);

            btOK.Click += new ImageClickEventHandler(btOK_Click);
            btShopping.Click += new ImageClickEventHandler(btShopping_Click);
            btClear.Click += new ImageClickEventHandler(btClear_Click);

            // With an empty cart, the consignee form is hidden and a notice is shown; otherwise
            // the summary labels are filled.
            if (cart.Count == 0)
            {
                Literal l = this.FindControl("noneText") as Literal;
                if (l != null)
                {
                    l.Text = "您尚未购买任何商品！";
                }

                Panel p = this.FindControl("ConsigneeInfo") as Panel;
                p.Visible = false;
            }
            else
            {
                moneyamount = this.FindControl("moneyamount") as Label;
                postage = this.FindControl("postage") as Label;
                total = this.FindControl("total") as Label;
                moneyamount.Text = cart.Moneyamount.ToString();
                postage.Text = cart.Postage.ToString();
                // The total is goods plus postage; for example, 120 and 10 give 130.
                total.Text = (cart.Moneyamount + cart.Postage).ToString();
            }

            // Columns are rebuilt and the grid rebound on every request, postbacks included, so
            // the grid always reflects the stored cart.
            GridDataBind();
        }


        public string ProductUrl
        {
            get
            {
                object o = this.ViewState["ProductUrl"];
                if (o != null)
                    return ((string)o);
                return "";
            }
            set
            {
                this.ViewState["ProductUrl"] = value;
            }
        }

        void btClear_Click(object sender, ImageClickEventArgs e)
        {
            cart.Clear();
            cart.Save();
            // Redirecting to the same path and query reloads the page with the emptied cart.
            this.Page.Response.Redirect(this.Page.Request.Url.PathAndQuery);
        }

        void btShopping_Click(object sender, ImageClickEventArgs e)
        {
            if (cart.Count > 0)
            {
                // Continue shopping goes to the detail page of the first item in the cart; with an
                // empty cart the click has no effect.
                this.Page.Response.Redirect("detail.aspx?id=" + ((Shopping)cart[0]).ProductID);
            }
        }

        void btOK_Click(object sender, ImageClickEventArgs e)
        {
            Meta.UC.UserScore score = Meta.UC.Scores.GetScore(MContext.Current.User.UserId);
            // One timestamp string is the order number of every order created in this checkout and
            // the key for its score cache entries.
            string number = DateTime.Now.ToString("yyyyMMddhhmmssfffffff");
            if (MContext.Current.IsAuthenticated)
            {
                #region 创建订单
                foreach (Shopping o in cart)
                {
                    Order order = o.CreateOrder();
                    order.Consignee = this.txtConsignee.Text;
                    order.Email = this.txtEmail.Text;
                    order.Address = this.txtAddress.Text;
                    order.Tel = this.txtTel.Text;
                    order.Mob = this.txtMob.Text;
                    order.Number = number;
                    order.DeliveryType = this.listDeli.SelectedId;
                    order.PaymentType = this.listPay.SelectedId;

                    #region 兑换抵扣
                    // Items whose Score is empty or "none" use no exchange scores.
                    if (!String.IsNullOrEmpty(o.Score)&&
                        o.Score!="none"
                        )
                    { 
                        Score set = FendeVo.Configuration.Scoreset.GetConfig.Get(o.Score);
                        Meta.UC.ScoreRecord record=new Meta.UC.ScoreRecord();
                        record.UserId= MContext.Current.User.UserId;
                        record.ScoreAction=Meta.Contents.ScoreAction.Exchange;
                        record.Name=set!=null?set.Name:null;
                        record.Comment=order.ProductName;

                        if (set!=null)
                        {
                            // A score set with Count <= 0 deducts the price divided by the rate
                            // for each unit, so price 100, rate 10 and amount 2 deduct 20;
                            // otherwise one score is deducted per unit, so amount 2 deducts 2.
                            if(set.Count<=0)
                            {
                                record.ScoreValue = o.Price / set.Rate * o.Amount;
                                score.SetExtend(o.Score, -(o.Price / set.Rate * o.Amount));
                            }
                            else
                            {
                                record.ScoreValue = o.Amount;
                                score.SetExtend(o.Score, -o.Amount);
                            }        
                        }
                     
                        
                        // The exchange record is written even when no score set was found; in that
                        // case its name stays null and no value is set on it.
                        Meta.UC.Scores.Record(record);
                    }
                    
                    #endregion

                    #region 会员积分缓存
                    // Items with a positive VipPrice queue VipPrice times amount points under
                    // Extend1, keyed by the shared order number; for example, 5 times 3 gives 15.
                    if (o.Product.VipPrice > 0)
                    {
                        ScoreCache cache = new ScoreCache();
                        cache.UserId = MContext.Current.User.UserId;
                        cache.Number = number;
                        cache.ScoreValue = o.Product.VipPrice * o.Amount;
                        cache.Name = o.ProductName;
                        cache.ExtendName = "Extend1";

                        ProductManager.Instance().InserScore(cache);
                    }
                    #endregion
                    //写交易Transaction;
                    Orders.Access(order, Meta.Web.Common.ObjectAction.Create);
                }
                // The user's score balance, changed in memory by each SetExtend call above, is
                // written once after all orders are created.
                Meta.UC.Scores.Operate(score, Meta.Web.Common.ObjectAction.Update);

                //更新购物车信息缓存
                ScoreCache.Cache(MContext.Current.User.UserId, number, cart.Moneyamount, 0);

                // The cart is cleared and saved only after every order has been created.
                cart.Clear();
                cart.Save();
                this.Page.Response.Redirect("order.aspx");
                #endregion 
            }
        }

        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // For a ButtonField the command argument is the row index, which selects the DataKeys
            // entry holding the cart item ID.
            int nIndex = int.Parse(e.CommandArgument.ToString());
            string key = gridView.DataKeys[nIndex].Value.ToString();

            if (e.CommandName == "rem")
            {
                // Removal goes through the static ShoppingCart.OutCart with the item key.
                ShoppingCart.OutCart(key);

            }
            else if (e.CommandName == "setq")
            {
                Shopping o = cart[key];
                if (o != null)
                {
                    // The new quantity comes from the row's qq text box, with 1 passed to ToInt as
                    // the fallback value.
                    int n = Meta.Web.Utils.ToInt(((TextBox)gridView.Rows[nIndex].FindControl("qq")).Text, 1);
                    // The old amount is kept so that the exchange check below runs only when the
                    // quantity grows.
                    int source = o.Amount;
                    o.Amount = n;

                    /*检查兑换券是否足够*/
                    if (n > source && !String.IsNullOrEmpty(o.Score))
                    {
                        Score set = FendeVo.Configuration.Scoreset.GetConfig.Get(o.Score);
                        /*检查兑换卷是否足够*/
                        if (set != null)
                        {
                            Meta.UC.UserScore userscore = Meta.UC.Scores.GetScore(MContext.Current.User.UserId);
                            // The balance for this score type is compared with what the whole cart
                            // now needs, since o.Amount has already been raised; when the balance
                            // is short, the handler returns before Save, so the new amount is not
                            // stored.
                            if (userscore.GetExtend(o.Score) < cart.GetScoreValue(o.Score))
                            { 
                                Meta.Web.Messages.ShowDialog("你没有足够的兑换券！");
                                return;
                            }                  
                        }                    
                    }

                    cart.Save();
                }
            }

            // Both commands end with a confirmation dialog and a redirect to the same URL, which
            // rebinds the grid from the saved cart.
            Messages.ShowDialog("操作成功!");
            this.Page.Response.Redirect(this.Page.Request.Url.PathAndQuery);
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // A new ShoppingCart is loaded for each row, so the quantity box shows the stored
            // amount for that row's key.
            cart = new ShoppingCart();
            
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                TextBox tb = e.Row.FindControl("qq") as TextBox;
                if (tb != null)
                {
                    tb.Width = 30;
                    object oRecordSId = gridView.DataKeys[e.Row.RowIndex].Value;
                    if (oRecordSId != null)
                    {
                        Shopping o = cart[oRecordSId.ToString()];
                        if (o != null) tb.Text = o.Amount.ToString();
                    }
                }


                // Cell 4 is the score column; its key is replaced by the configured score name, or
                // by a fixed text when the key is empty or not configured.
                string szScore = e.Row.Cells[4].Text;
                if (!String.IsNullOrEmpty(szScore))
                {
                    Score score = FendeVo.Configuration.Scoreset.GetConfig.Get(szScore);
                    if (score != null)
                    {
                        e.Row.Cells[4].Text = score.Name;
                    }
                    else
                    {
                        e.Row.Cells[4].Text = "不使用";
                    }
                }
                else
                {
                    e.Row.Cells[4].Text = "不使用";
                }
                return;
            }
        }

        protected void GridDataBind()
        {
            this.InitGridView();
            this.gridView.DataSource = cart;
            this.gridView.DataBind();
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();


            // ID is the row key used by both row handlers; the score column must stay fifth (index
            // 4) for gridView_RowDataBound.
            gridView.DataKeyNames = new string[] { "ID" };
            gridView.Columns.Add(new ImageField { HeaderText = "图片", DataImageUrlField = "imageurl", DataImageUrlFormatString = "~/upload/{0}", ItemStyle = { Width = 60, Height = 80 } });
            // ProductUrl is the link pattern with ProductID as {0}; it is empty unless set.
            gridView.Columns.Add(new HyperLinkField { DataNavigateUrlFields = new string[] { "ProductID" }, DataNavigateUrlFormatString = ProductUrl, HeaderText = "商品", DataTextField = "productname", Target = "_blank", ItemStyle = { Width = 100, HorizontalAlign = HorizontalAlign.Center } });
            gridView.Columns.Add(new BoundField { HeaderText = "颜色/规格", DataField = "params", ItemStyle = { HorizontalAlign = HorizontalAlign.Center } });
            gridView.Columns.Add(new BoundField { HeaderText = "单价", DataField = "Price", ItemStyle = { Width = 80, HorizontalAlign = HorizontalAlign.Center } });
            gridView.Columns.Add(new BoundField { HeaderText = "兑换券", DataField = "score", ItemStyle = { Width = 80, HorizontalAlign = HorizontalAlign.Center } });
            // The quantity column is a template holding a TextBox with id qq, which both row
            // handlers look up by that id.
            gridView.Columns.Add(new TemplateField { ItemTemplate = new Meta.Controls.SimpleTemplate(typeof(TextBox), "qq"), ItemStyle = { Width = 30, HorizontalAlign = HorizontalAlign.Center }, HeaderText = "数量" });
            gridView.Columns.Add(new BoundField { HeaderText = "合计", DataField = "Moneyamount", ItemStyle = { Width = 80, HorizontalAlign = HorizontalAlign.Center } });
            // The command names setq and rem are the values gridView_RowCommand switches on.
            gridView.Columns.Add(new ButtonField { ButtonType = ButtonType.Link, CommandName = "setq", Text = "更改数量", ItemStyle = { Width = 50, HorizontalAlign = HorizontalAlign.Center } });
            gridView.Columns.Add(new ButtonField { ButtonType = ButtonType.Link, CommandName = "rem", Text = "删除", ItemStyle = { Width = 50, HorizontalAlign = HorizontalAlign.Center } });

        }
    }
}
