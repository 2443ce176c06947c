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
                string str = this.GetValue();
                if (string.IsNullOrEmpty(str)) {
                    return -1;
                }
                string[] strs = str.Split(new char[] { ',' });
                return strs.Length > 0 ? int.Parse(strs[strs.Length - 1]) : -1;
            }
            set {
                string str = "-1";
                if (value != null) {
                    str = value.ToString();
                    if (str == "") {
                        str = "-1";
                    }
                }
                if (str == "-1") {
                    this.DefaultValue = str;
                    return;
                }
                int temp = int.Parse(str);
                FendeVo.Products.Brand brand = FendeVo.Products.Brands.GetBrand(temp);
                while (brand != null && brand.ParentId > -1) {
                    brand = FendeVo.Products.Brands.GetBrand(brand.ParentId);
                    if (brand != null) {
                        str = brand.BrandId + "," + str;
                    }
                }
                this.DefaultValue = str;
            }
        }
    }
}
