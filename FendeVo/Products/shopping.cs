/*
 * One shopping cart line: product id, amount, attribute params and chosen coupon (score) name.
 * ToString and the string constructor convert it to and from a pipe-delimited form. Product is
 * loaded lazily and backs the display properties. Moneyamount computes the line total less any
 * coupon deduction, and CreateOrder turns the line into a new Order in the Verifying state.
 */
using System;
using Meta.Web;
using Meta;
using Meta.Web.Common;

namespace FendeVo.Products
{
    public class Shopping
    {
        Guid productID;
        string param;
        int amount;
        string id;
        string score = "";
        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        public int Amount
        {
            get { return amount; }
            set { amount = value; }
        }


        public string Params
        {
            get { return param; }
            set { param = value; }
        }

        public string Score
        {
            get { return score; }
            set { score = value; }
        }

        public Guid ProductID
        {
            get { return productID; }
            set { productID = value; }
        }

        public Shopping()
        {
            // Each line gets a fresh random id and a default amount of 1; params stay null in this
            // constructor.
            ID = Guid.NewGuid().ToString();
            amount = 1;
        }
        public Shopping(Guid pid)
        {
            ID = Guid.NewGuid().ToString();
            productID = pid;
            param = "";
            amount = 1;
        }
        public Shopping(string value)
        {
            // Expected form is "id|productGuid|params|amount" with an optional "|score". With
            // fewer than four parts nothing is set, so amount stays 0 and Valid is false. Parse
            // errors are swallowed and leave the fields set so far.
            string[] array = value.Split('|');
            if (array.Length > 3)
            {
                try
                {
                    id = array[0];
                    productID = new Guid(array[1]);
                    param = array[2];
                    amount = Utils.ToInt(array[3]);
                    if (array.Length > 4)
                    {
                        this.score = array[4];
                    }
                }
                catch { }
            }
        }

        public bool Valid
        {
            get {
                // A line needs a positive amount and a non-empty product id.
                return amount > 0 && productID != new Guid();
            }
        }

        public override string ToString()
        {
            // Produces the form read back by the string constructor; a null Params is written as
            // an empty field.
            return ID + "|" + productID.ToString() + "|" + Params + "|" + amount.ToString()+"|"+score;
        }

        Product pro;
        public Product Product
        {
            get {
                // An invalid line yields a new empty Product instead of null. A valid line caches
                // its lookup, but a null lookup result is retried on the next access.
                if (Valid)
                {
                    if (pro == null)
                    {
                        pro = Contents.GetContent("product", ProductID) as Product;
                    }
                    return pro;
                }
                else
                {
                    return new Product();
                }
            }
        }
        public string ProductCode
        {
            get { return this.Product.ProductCode; }
        }
        public string ProductName
        {
            get { return this.Product.Subject; }
        }

        public string ImageUrl
        {
            get { return this.Product.ImageUrl; }
        }
        public decimal Price
        {
            // The regular price, even when a promotion applies; Moneyamount and CreateOrder use
            // other prices.
            get { return this.Product.Price; }
        }
        public decimal Moneyamount
        {
            get
            {
                decimal s = 0.00M;
                if (!string.IsNullOrEmpty(Score))
                {
                    Configuration.Score c = Configuration.Scoreset.GetConfig.Get(Score);
                    if (c != null)
                    {
                        // A coupon with Count 0 covers the whole line, so the total is 0.
                        // Otherwise Rate × Amount is deducted, e.g. promotion price 40 × 2 − Rate
                        // 5 × 2 = 70.
                        if (c.Count == 0) return 0;
                        s = c.Rate * Amount;
                    }
                }
                if (this.Product.Promotion)
                {
                    return this.Product.PromotionPrice * Amount - s;
                }
                else
                {
                    return this.Product.Price * Amount - s;
                }
            }
        }

        public Order CreateOrder()
        {
            Order order = new Order();
            order.ContentId = this.Product.ContentId;
            // Requires a logged-in user in the current context.
            order.UserId = MContext.Current.User.UserId;
            order.ProductName = this.Product.Subject;
            order.ProductCode = this.Product.ProductCode;
            order.Quantity = this.Amount;
            // The order records CurrentPrice and the attribute params, and always starts as
            // Verifying.
            order.Price = this.Product.CurrentPrice;
            order.Properties = this.Params;
            order.State = OrderState.Verifying;

            return order;
        }
    }
}
