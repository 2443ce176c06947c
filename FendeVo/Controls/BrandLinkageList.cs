/*
 * Lets a linked brand picker hold a brand as the comma-separated id path from its root brand down
 * to the chosen one, and exposes only the last id as its value. Its data source is always a
 * BrandLinkageDataSource.
 */
namespace FendeVo.Controls {
    public class BrandLinkageList : Meta.Controls.LinkageList, Meta.Controls.IValue {
        public void SetParam(object o) { }
        public BrandLinkageList() {
            this.DataSource = (Meta.Controls.ILinkageDataSource)new FendeVo.Controls.BrandLinkageDataSource();
        }
        public System.Web.UI.Control GetControl() {
            return this;
        }
        public object Value {
            get {
                // Reads the current path, for example "3,12,57", and returns its last id, 57. An
                // empty path gives -1. A part that is not a number makes int.Parse throw.
                string path = this.GetValue();
                if (string.IsNullOrEmpty(path)) {
                    return -1;
                }
                string[] ids = path.Split(new char[] { ',' });
                return ids.Length > 0 ? int.Parse(ids[ids.Length - 1]) : -1;
            }
            set {
                string path = "-1";
                if (value != null) {
                    path = value.ToString();
                    if (path == "") {
                        path = "-1";
                    }
                }
                if (path == "-1") {
                    this.DefaultValue = path;
                    return;
                }
                int brandId = int.Parse(path);
                FendeVo.Products.Brand brand = FendeVo.Products.Brands.GetBrand(brandId);
                // Walks up ParentId and prepends each ancestor found. For brand 57 with parent 12,
                // whose parent is 3 with ParentId -1, the path grows to "12,57" and then to
                // "3,12,57". The walk stops at a parent id of -1 or below, or when a lookup
                // returns null.
                while (brand != null && brand.ParentId > -1) {
                    brand = FendeVo.Products.Brands.GetBrand(brand.ParentId);
                    if (brand != null) {
                        path = brand.BrandId + "," + path;
                    }
                }
                this.DefaultValue = path;
            }
        }
    }
}
