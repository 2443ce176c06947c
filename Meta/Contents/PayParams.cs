/*
 * Holds the values of one payment request: which payment setting and payment method to use, the
 * trade number, the item's name, description and display address, and the unit price and quantity.
 * It is a plain mutable container with no checks. Each value stays at its default (null strings,
 * zero price and quantity) until it is set, so callers must fill in every value the payment method
 * needs.
 */
namespace Meta.Contents
{
    /// <summary>
    /// 支付参数: 交易号、支付方式、商品和金额
    /// </summary>
    public class PayParams
    {
        private string settingId;
        private string paytype;
        private string tradeNo;
        private string subject;
        private string body;
        private string showUrl;
        /// <summary>
        /// Only the unit price and the quantity are stored; no total is kept or computed by this
        /// type.
        /// </summary>
        private double price;
        private int quantity;

        /// <summary>
        /// 支付设置编号
        /// </summary>
        public string SettingId
        {
            get { return settingId; }
            set { settingId = value; }
        }

        /// <summary>
        /// 支付方式 (PaymentConfig 中的名称)
        /// </summary>
        public string Paytype
        {
            get { return paytype; }
            set { paytype = value; }
        }

        /// <summary>
        /// 交易号
        /// </summary>
        public string TradeNo
        {
            get { return tradeNo; }
            set { tradeNo = value; }
        }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        /// <summary>
        /// 商品描述
        /// </summary>
        public string Body
        {
            get { return body; }
            set { body = value; }
        }

        /// <summary>
        /// 商品展示地址
        /// </summary>
        public string ShowUrl
        {
            get { return showUrl; }
            set { showUrl = value; }
        }

        /// <summary>
        /// 单价
        /// </summary>
        public double Price
        {
            get { return price; }
            set { price = value; }
        }

        /// <summary>
        /// 数量
        /// </summary>
        public int Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }
    }
}
