/*
 * Keeps a shopping cart as a list of Shopping items stored in a cookie named after the class's
 * full type name. Every new cart reads that cookie, so IntoCart and OutCart each load the cart,
 * change it and save it back. Save writes the valid items joined by '#', which matches the split
 * in Read. Totals and score values are computed from the items each time they are asked for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using Meta.Web;
using Meta;
using FendeVo.Configuration;
using Meta.Web.Common;
namespace FendeVo.Products {
	/// <summary>
	/// 购物车。
	/// </summary>
	public class ShoppingCart : ArrayList {
        /// <summary>
        /// 商品总价
        /// </summary>
        public decimal Moneyamount {
            get {
                // Sums each item's own Moneyamount.
                decimal result = 0;
                foreach (Shopping item in this) {
                    result += item.Moneyamount;
                }
                return result;
            }
        }

        /// <summary>
        /// 商品邮费
        /// </summary>
        public decimal Postage {
            get {
                // Postage is the highest single product postage, not the sum: postage of 5 and 8
                // gives 8. An empty cart gives 0.
                decimal result = 0;
                foreach (Shopping item in this) {
                    if (item.Product.Postage > result) {
                        result = item.Product.Postage;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// 返回编号为 key 的产品。
        /// </summary>
        public Shopping this[string id] {
            // A linear search by ID. It returns null when no item matches.
            get {
                foreach (Shopping item in this) {
                    if (item.ID == id) {
                        return item;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 获取
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public Shopping Get(Guid pid, string param) {
            // Matches product and options together. When nothing matches it returns a new Shopping
            // that is not in the list, which AddShopping detects with Contains.
            foreach (Shopping item in this) {
                if (item.ProductID == pid && item.Params == param) {
                    return item;
                }
            }
            return new Shopping();
        }

        public ShoppingCart() : base() {
            // Every cart starts from the saved cookie, so changes are lost unless Save is called.
            this.Read();
        }

        /// <param name="id"></param>
        public void RemoveShopping(string id) {
            Shopping item = this[id];
            // Only a valid item is removed. An unknown id or an invalid item leaves the cart
            // unchanged.
            if (item != null && item.Valid) {
                this.Remove(item);
            }
        }

		/// <summary>
		/// 添加到购物车
		/// </summary>
		/// <param name="shop"></param>
		public static void IntoCart(Shopping shop) {
			ShoppingCart c = new ShoppingCart();
			c.AddShopping(shop);
			c.Save();
		}

		/// <summary>
		/// 从购物车中移去
		/// </summary>
		/// <param name="id"></param>
		public static void OutCart(string id){
			ShoppingCart c = new ShoppingCart();
			c.RemoveShopping(id);
			c.Save();
		}

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="shop"></param>
        public void AddShopping(Shopping shop) {
            Shopping item = this.Get(shop.ProductID, shop.Params);
            // Quantities merge only when product, options and score key all match. If the score
            // key differs, the item is added as a separate line.
            if (this.Contains(item) && item.Score == shop.Score) {
                item.Amount += shop.Amount;
            } else {
                this.Add(shop);
            }
        }

		/// <summary>
		/// 重载
		/// </summary>
		/// <param name="ext"></param>
		/// <returns></returns>
		public decimal GetScoreValue( string ext ) {
			// Looks up the score setting for ext, and a missing setting gives 0. When its Count is
			// above 0, each matching item adds Business × Amount (Business 2 and Amount 3 give 6).
			// Otherwise it adds Price × Amount.
			Score score = Scoreset.GetConfig.Get( ext );
			if ( score == null ) { 
				return 0;
			} 
			decimal result = 0;
			foreach ( Shopping item in this ) {
				if ( item.Score == ext ) {
					if ( score.Count > 0 ) {
						result += score.Business * item.Amount;
					} else {
						result += item.Price * item.Amount;
					}
				}
			}
			return result;
		}

        /// <summary>
        /// 读取
        /// </summary>
        private void Read() {
            string shop = Meta.Web.Utils.GetCookie(this.GetType().FullName);
            if (!string.IsNullOrEmpty(shop)) {
                // Each '#'-separated part is parsed into one Shopping. ToString writes the parts
                // in the same form.
                string[] shops = shop.Split(new char[] { '#' });
                foreach (string s in shops) {
                    this.Add(new Shopping(s));
                }
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save() {
            // Writes the serialized cart under the same cookie name that Read uses, with 1440
            // passed as WriteCookie's lifetime argument.
            Meta.Web.Utils.WriteCookie(this.GetType().FullName, this.ToString(), 1440);
        }

        /// <summary>
        /// 重载
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // Invalid items are left out of the output, so saving the cart drops them from the
            // cookie.
            string result = "";
            foreach (Shopping s in this) {
                if (s.Valid) {
                    if (result.Length > 0) {
                        result += "#";
                    }
                    result += s.ToString();
                }
            }
            return result;
        }
	}
}
