/*
 * Holds a shop product as a Content item, with its price, postage, stock, brand and promotion
 * data. The price getters set negative values to zero and round to two decimals. CurrentPrice
 * picks one of the prices depending on whether the promotion window is open. Attributes,
 * HasAttributes, Brand, BrandName and LogoFile fetch their data on first read and keep it in
 * private fields, so later reads reuse what was found.
 */
using System;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using FendeVo;

namespace FendeVo.Products
{
    /// <summary>
    /// 商品内容类
    /// </summary>
    [Serializable]
    public class Product : Content
    {
        private decimal vipPrice = 0.00M;

        /// <summary>
        /// 当前售价
        /// </summary>
        public decimal CurrentPrice
        {
            get
            {
                // The promotion price wins while the promotion window is open, else Price2 when
                // above zero, else Price. For example, Price 100 and Price2 80 with no promotion
                // gives 80, and with Price2 at 0 gives 100. PromotionPrice is returned during the
                // window even when it is 0.
                if (Promotion)
                    return PromotionPrice;
                if (Price2 > 0)
                    return Price2;
                return Price;
            }
        }
        /// <summary>
        /// 邮费
        /// </summary>
        public decimal Postage
        {
            get
            {
                // A negative stored value is reset to zero and written back to the field, so
                // reading the getter can change state.
                if (postage < 0)
                    postage = 0.00M;
                System.Globalization.NumberFormatInfo ni = new System.Globalization.NumberFormatInfo();
                 ni = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
                // Formatting with "N" under en-US and parsing back with the same culture rounds to
                // two decimal places and drops the group commas. For example, 1234.567 becomes
                // "1,234.57" and then 1234.57. The fixed culture keeps the round trip independent
                // of the server culture.
                return decimal.Parse(postage.ToString("N",ni), ni);
            }
            set
            {
                postage = value;
            }
        }
        /// <summary>
        /// 市场价
        /// </summary>
        public decimal Price
        {
            get
            {
                if (price < 0)
                    price = 0.00M;
                System.Globalization.NumberFormatInfo ni = new System.Globalization.NumberFormatInfo();
                ni = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
                // Uses the same clamp and two-decimal round trip as Postage. Price is the last
                // fallback in CurrentPrice.
                return decimal.Parse(price.ToString("N", ni), ni);
            }
            set
            {
                price = value;
            }
        }
        
        /// <summary>
        /// 销售价
        /// </summary>
        public decimal Price2
        {
            get
            {
                if (price2 < 0)
                    price2 = 0.00M;
                System.Globalization.NumberFormatInfo ni = new System.Globalization.NumberFormatInfo();
                ni = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
                // Price2 only takes effect in CurrentPrice when its rounded value is above zero.
                return decimal.Parse(price2.ToString("N", ni), ni);
            }
            set
            {
                price2 = value;
            }
        }
        private decimal price2 = 0.00M;
        /// <summary>
        /// 会员价
        /// </summary>
        public decimal VipPrice
        {
            get
            {
                if (vipPrice < 0)
                    vipPrice = 0.00M;
                System.Globalization.NumberFormatInfo ni = new System.Globalization.NumberFormatInfo();
                ni = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
                // Uses the same clamp and rounding as the other prices. CurrentPrice never picks
                // the member price.
                return decimal.Parse(vipPrice.ToString("N", ni), ni);
            }
            set
            {
                vipPrice = value;
            }
        }
        private decimal postage = 0.00M;
        /// <summary>
        /// 详细说明
        /// </summary>
        public string Elaborate
        {
            get
            {
                return this.elaborate;
            }
            set
            {
                this.elaborate = value;
            }
        }
        /// <summary>
        /// 配套名称（多个名称以逗号分隔）
        /// 前台查找配套商品如：select * from product where contains(*,'配套1,配套2')
        /// </summary>
        public string SuitName
        {
            get
            {
                return this.suitName;
            }
            set
            {
                this.suitName = value;
            }
        }
        /// <summary>
        /// 商品编码.
        /// </summary>
        public string ProductCode
        {
            get
            {
                return this.productCode;
            }
            set
            {
                this.productCode = value;
            }
        }
        /// <summary>
        /// 商品主图.
        /// </summary>
        public string ImageUrl
        {
            get
            {
                return this.imageUrl;
            }
            set
            {
                this.imageUrl = value;
            }
        }
        /// <summary>
        /// 商品图片(多个图片以,间隔).
        /// </summary>
        public string Images
        {
            get
            {
                return this.images;
            }
            set
            {
                this.images = value;
            }
        }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string Unit
        {
            get
            {
                return this.unit;
            }
            set
            {
                this.unit = value;
            }
        }
        /// <summary>
        /// 过期日期(过期商品搜索结果,商品列表中,将不再显示)
        /// </summary>
        public DateTime ExpiryDate
        {
            get
            {
                return this.expiryDate;
            }
            set
            {
                this.expiryDate = value;
            }
        }
        /// <summary>
        /// 优惠开始日期
        /// </summary>
        public DateTime PromotionBeginDate
        {
            get
            {
                return this.promotionBeginDate;
            }
            set
            {
                this.promotionBeginDate = value;
            }
        }
        /// <summary>
        /// A new product expires one year after the moment the instance is created.
        /// </summary>
        private DateTime expiryDate = DateTime.Now.AddYears(1);

        /// <summary>
        /// 优惠结束日期
        /// </summary>
        public DateTime PromotionEndDate
        {
            get
            {
                return this.promotionEndDate;
            }
            set
            {
                this.promotionEndDate = value;
            }
        }

        /// <summary>
        /// The promotion start and end default to five and six years ahead, so Promotion is false
        /// for a new product until these dates are set.
        /// </summary>
        private DateTime promotionBeginDate = DateTime.Now.AddYears(5);
        private DateTime promotionEndDate = DateTime.Now.AddYears(6);
        private decimal promotionPrice = 0.00M;
        /// <summary>
        /// 促销价
        /// </summary>
        public decimal PromotionPrice
        {
            get
            {           
                System.Globalization.NumberFormatInfo ni = new System.Globalization.NumberFormatInfo();
                ni = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
                // Unlike the other prices, a negative promotion price is not reset to zero here;
                // it is only rounded to two decimals.
                return decimal.Parse(this.promotionPrice.ToString("N",ni), ni);
            }
            set
            {
                this.promotionPrice = value;
            }
        }
        /// <summary>
        /// 库存.
        /// </summary>
        public int Quantity
        {
            get
            {
                return this.quantity;
            }
            set
            {
                this.quantity = value;
            }
        }
        /// <summary>
        /// 品牌Id
        /// </summary>
        public int BrandId
        {
            get
            {
                return this.brandId;
            }
            set
            {
                // Changing the id does not clear the cached brand, so after one load Brand and
                // BrandName keep returning the earlier brand.
                this.brandId = value;
            }
        }
        /// <summary>
        /// 品牌排序
        /// </summary>
        public int SortID
        {
            get
            {
                return this.sortID;
            }
            set
            {
                this.sortID = value;
            }
        }
        /// <summary>
        /// 是否可用礼品码;
        /// </summary>
        public bool UseCoupon
        {
            get
            {
                return this.usecoupon;
            }
            set
            {
                this.usecoupon = value;
            }
        }
        /// <summary>
        /// 兴趣
        /// </summary>
        public string Interest
        {
            get
            {
                return this.interest;
            }
            set
            {
                this.interest = value;
            }
        }
        #region 私有字段.
        private decimal price;
        private string productCode;
        private string imageUrl;
        private string images;
        private string unit;
        private int brandId;
        private int sortID;
        private string suitName;
        private string interest;
        /// <summary>
        /// 是否可用礼品码
        /// </summary>
        private bool usecoupon;
        private int quantity;
        private string elaborate;
        #endregion
        //加载属性列表.
        private void LoadAtts()
        {
            
            // With an empty ContentId no lookup is made, so HasAttributes stays false and
            // Attributes stays null.
            if (ContentId != Guid.Empty)
            {
                Attributes attr = CustomAttributes.GetAttributes(ContentId);
                if (attr!= null)
                {
                    // The flag turns true only when an attribute set exists for this content.
                    hasAttributes = true;
                    attItems = attr.Fields;
                    foreach (AttributeItem item in attr.Fields)
                    {
                        // Each attribute value, read through its field key, is also copied into
                        // the content indexer under the attribute name. This makes it readable
                        // like any other content field.
                        this[item.AttributeName] = attr[item.AttributeField].ToString();
                    }
                }
            }
            // The flag is set even when nothing was found, so the lookup runs at most once per
            // instance.
            loadAtts = true;
        }

        /// <summary>
        /// 获取属性列表.
        /// </summary>
        public List<AttributeItem> Attributes
        {
            get
            {
                // The first read of either Attributes or HasAttributes triggers the load for both.
                if (!loadAtts)
                    LoadAtts();
                return attItems;
            }
        }
        
        /// <summary>
        /// 是否含属性.
        /// </summary>
        public bool HasAttributes
        {
            get
            {
                if (!loadAtts)
                    LoadAtts();
                return hasAttributes;
            }
        }
        
        /// <summary>
        /// 获取内容类型.
        /// </summary>
        public override string ContentType
        {
            get
            {
                return "Product";
            }
        }
        /// <summary>
        /// 所属品牌.
        /// </summary>
        public Brand Brand
        {
            get
            {
                // Only a found brand is cached; when GetBrand returns null, every read repeats the
                // lookup.
                if (brand == null)
                    brand = Brands.GetBrand(brandId);
                return brand;
            }
        }
        /// <summary>
        /// 品牌名称.
        /// </summary>
        public string BrandName
        {
            get
            {
                // This getter shares the cached brand with Brand, so whichever is read first fills
                // it for the other.
                if (brand == null)
                    brand = Brands.GetBrand(brandId);
                if (brand != null)
                    return brand.Name;
                // An unknown brand id gives an empty name rather than null.
                return "";
            }
        }
        /// <summary>
        /// 品牌logo
        /// </summary>
        public string LogoFile
        {
            get
            {
                Brand b = this.Brand;
                if (b != null)
                    return b.Logofile;
                return "";
            }
        }
        /// <summary>
        /// 是否参加优惠活动
        /// </summary>
        public bool Promotion
        {
            get
            {
                // Both bounds are exclusive, so at exactly the begin or end time the product is
                // not on promotion.
                return DateTime.Now > this.promotionBeginDate &&
                        DateTime.Now < this.promotionEndDate;
            }
        }
        /// <summary>
        /// 组图.
        /// </summary>
        public string[] ImageArray
        {
            get
            {
                // The field is split on commas on every read, and empty entries between commas are
                // kept. With no images the result is an empty array, not null.
                if(!string.IsNullOrEmpty(images))
                    return images.Split(',');
                return new string[0];
            }
        }

        #region 私有变量

        /// <summary>
        /// This flag turns true after the first LoadAtts call, whatever that call found.
        /// </summary>
        private bool loadAtts;
        private List<AttributeItem> attItems;
        private bool hasAttributes;
        /// <summary>
        /// The brand is filled lazily by Brand and BrandName.
        /// </summary>
        private Brand brand; 

        #endregion
    }
    
}
