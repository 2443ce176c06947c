/*
 * A template tag that lists content related to a brand. The brand is taken from the template's ID
 * attribute. The tag's contenttype and pagesize attributes choose the kind of content and how many
 * items to show, and the brand's name is the lookup term.
 */
using FendeVo.Products;
using Meta.Portal.Tags;
using Meta.Web;
using Meta;
using FendeVo;
using Meta.Web.Common;
using System.Collections.Generic;

namespace FendeVo.Template{
	/// <summary>
	/// 相关文章。
	/// </summary>
	public class RelevantTag : DataList {

		/// <summary>
		/// 初始化 <see cref="RelevantTag"/> 类新实例。
		/// </summary>
		/// <param name="expression">标签表达式</param>
		public RelevantTag( string expression )
			: base( expression ) {
		}

		/// <summary>
		/// 初始化 <see cref="RelevantTag"/> 类新实例。
		/// </summary>
		/// <param name="att">标签属性</param>
		/// <param name="par">标签参数</param>
		public RelevantTag( string att, string par )
			: base( att, par ) {
		}


		protected override object GetProvider() {
            // A missing, zero or negative pagesize becomes 10.
            int size = this.Attributes.GetInt("pagesize");
			if (size < 1) {
				size = 10;
			}
            string contentType = this.Attributes["contenttype"];
            string id = this.Template.Attributes["ID"];
            int brandId;
            // A non-numeric ID, or an id with no brand, gives an empty list, so the tag renders no
            // items.
            FendeVo.Products.Brand brand = int.TryParse(id, out brandId) ? Brands.GetBrand(brandId) : null;
            if (brand == null) {
                return new List<object>();
            }
            // Takes page 1 of the given content type, with the brand's name as the only term and
            // an empty SortOrder.
            ObjectSet set = Contents.GetContents(contentType, new string[] { brand.Name }, 1, size, new SortOrder());
            return set.List;
		}
	}
}
