/*
 * Builds, for a product with attributes, one label and one drop-down list per attribute, filled
 * from the product's comma-separated option list. OnLoad and Bind build the same controls, and the
 * created flag stops a second build. GetText reads the chosen options back from the drop-downs it
 * finds by ID.
 */
namespace FendeVo.Controls {
    public class ProductAttributes : System.Web.UI.WebControls.WebControl {
        private FendeVo.Products.Product product;
        /// <summary>
        /// Set after the first build, so the controls are not added twice when both Bind and OnLoad
        /// run on one request.
        /// </summary>
        private bool created;

        public FendeVo.Products.Product AttProduct {
            set {
                product = value;
            }
            get {
                return product;
            }
        }

        /// <summary>
        /// Builds the controls during load when the product was set beforehand. Otherwise Bind can
        /// build them once the product is known.
        /// </summary>
        protected override void OnLoad(System.EventArgs e) {
            base.OnLoad(e);
            if (product != null && product.HasAttributes && !created) {
                foreach (FendeVo.AttributeItem item in product.Attributes) {
                    System.Web.UI.WebControls.Label l = new System.Web.UI.WebControls.Label();
                    // The "_t" suffix keeps the label's ID distinct from the drop-down, which uses
                    // the bare AttributeField.
                    l.ID = item.AttributeField + "_t";
                    l.Text = item.AttributeName;
                    this.Controls.Add(l);

                    System.Web.UI.WebControls.DropDownList d = new System.Web.UI.WebControls.DropDownList();
                    d.ID = item.AttributeField;
                    // The product's value for this attribute name is split on commas. "Red,Blue"
                    // gives two options; an empty value gives one empty option.
                    string[] value = product[item.AttributeName].Split(new char[] { ',' });
                    foreach (string strItem in value) {
                        d.Items.Add(new System.Web.UI.WebControls.ListItem(strItem));
                    }
                    this.Controls.Add(d);
                }
                created = true;
            }
        }
        public void Bind() {
            if (product != null && product.HasAttributes && !created) {
                foreach(FendeVo.AttributeItem item in product.Attributes){
                    System.Web.UI.WebControls.Label l = new System.Web.UI.WebControls.Label();
                    l.ID = item.AttributeField+"_t";
                    l.Text = item.AttributeName;
                    this.Controls.Add(l);

                    System.Web.UI.WebControls.DropDownList d = new System.Web.UI.WebControls.DropDownList();
                    d.ID = item.AttributeField;
                    string[] value = product[item.AttributeName].Split(new char[] { ',' });
                    foreach (string strItem in value) {
                        d.Items.Add(new System.Web.UI.WebControls.ListItem(strItem));
                    }
                    this.Controls.Add(d);
                }
                created = true;
            }
        }

        /// <summary>
        /// Joins each attribute as "name:selected" with ";", for example "Color:Red;Size:L". The
        /// drop-downs must already exist; with no product or no attributes it returns an empty
        /// string.
        /// </summary>
        public string GetText() {
            System.Collections.Generic.List<string> collection = new System.Collections.Generic.List<string>();
            if (product != null && product.HasAttributes) {
                foreach (FendeVo.AttributeItem item in product.Attributes) {
                    string temp = item.AttributeName;
                    System.Web.UI.WebControls.DropDownList d = this.FindControl(item.AttributeField) as System.Web.UI.WebControls.DropDownList;
                    temp += ":" + d.SelectedValue;
                    collection.Add(temp);
                }
            }
            return string.Join(";", collection.ToArray());
        }
    }
}
