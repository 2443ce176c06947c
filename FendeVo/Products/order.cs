/*
 * One order line: a single product with quantity and price, the delivery contact, the payment and
 * delivery types, and a state. Lines sharing the same Number are fetched together by
 * Orders.GetOrders(number). Shopping.CreateOrder fills a new instance from a cart line. The Price
 * getter normalizes to two decimal places. ToAccount derives "paid" from Paydate. Properties turns
 * the custom properties held by BaseObject into and from one string.
 */
using System;
using Meta.Web.Common;
using System.Data.Common;
using System.Globalization;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using FendeVo.Configuration;

namespace FendeVo.Products
{
    public class Order:BaseObject
    {
        
        int orderid;
        int userid;
        string number;
        Guid contentid;
        string productCode;
        string productname;
        decimal price;
        int quantity;
        /// <summary>
        /// CreateDate defaults to construction time. Paydate and DeliveryDate use DateTime.MinValue
        /// to mean "not set", which ToAccount relies on.
        /// </summary>
        DateTime createdate = DateTime.Now;
        DateTime paydate = DateTime.MinValue;
        DateTime deliveryDate = DateTime.MinValue;
        string deliveryCode;
        string consignee;
        string address;
        string postcode;
        string tel;
        string mob;
        string email;
        string deliverytime;
        string comments;
        string invoice;
        int deliveryType;
        int paymentType;
        OrderState state;

        public decimal Price
        {
            get
            {
                NumberFormatInfo nfi = new NumberFormatInfo();
                nfi = new CultureInfo("en-US", false).NumberFormat;
                // The value is round-tripped through en-US "N" formatting, which rounds it to two
                // decimals. For example, 1234.5678 becomes "1,234.57" and parses back as 1234.57.
                // The invariant-style culture keeps the separators stable whatever the server
                // culture is.
                return decimal.Parse(price.ToString("N", nfi), nfi);
            }
            set { price = value; }
        }
        public OrderState State
        {
            get { return state; }
            set { state = value; }
        }
        public string Number
        {
            get { return number; }
            set { number = value; }
        }
        public bool ToAccount
        {
            get {
                // Any Paydate other than DateTime.MinValue counts as paid.
                return paydate != DateTime.MinValue;
            }
        }
        #region "public properties"
        public int OrderId
        {
            get { return orderid; }
            set { orderid = value; }
        }

        public int UserId
        {
            get { return userid; }
            set { userid = value; }
        }

        public Guid ContentId
        {
            get { return contentid; }
            set { contentid = value; }
        }

        public string ProductName
        {
            get { return productname; }
            set { productname = value; }
        }

        public string ProductCode
        {
            get { return productCode; }
            set { productCode = value; }
        }

        public int Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }

        public DateTime CreateDate
        {
            get { return createdate; }
            set { createdate = value; }
        }

        public DateTime Paydate
        {
            get { return paydate; }
            set { paydate = value; }
        }

        public DateTime DeliveryDate
        {
            get { return deliveryDate; }
            set { deliveryDate = value; }
        }

        public string DeliveryCode
        {
            get { return deliveryCode; }
            set { deliveryCode = value; }
        }

        /// <summary>
        /// The getter collects every key of customProperties, with its value read through the base
        /// indexer, and returns the serialized ValueString. The setter parses a string in that form
        /// and writes each key back through the same indexer.
        /// </summary>
        public string Properties
        {
            get {
                Properties ps = new Properties();
                foreach (string key in customProperties.Keys)
                {
                    ps.Add(key, base[key]);
                }
                return ps.ValueString; }
            set {
                Properties ps = new Properties(value);
                foreach (string key in ps.Keys) {
                    base[key] = ps[key];
                }
            }
        }

        public string Consignee
        {
            get { return consignee; }
            set { consignee = value; }
        }

        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        public string Postcode
        {
            get { return postcode; }
            set { postcode = value; }
        }

        public string Tel
        {
            get { return tel; }
            set { tel = value; }
        }

        public string Mob
        {
            get { return mob; }
            set { mob = value; }
        }

        public string Email
        {
            get { return email; }
            set { email = value; }
        }

        public string Deliverytime
        {
            get { return deliverytime; }
            set { deliverytime = value; }
        }

        public string Comments
        {
            get { return comments; }
            set { comments = value; }
        }

        public string Invoice
        {
            get { return invoice; }
            set { invoice = value; }
        }

        public int DeliveryType
        {
            get { return deliveryType; }
            set { deliveryType = value; }
        }

        public int PaymentType
        {
            get { return paymentType; }
            set { paymentType = value; }
        }
        #endregion
        public Order()
        {

        }
        /// <summary>
        /// Permission id used with Permissions.AccessCheck for order operations.
        /// </summary>
        public static int PermissionID = 10001;
    }
}
