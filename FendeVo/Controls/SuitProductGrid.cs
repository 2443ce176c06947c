/*
 * Grid of the other products in the same suit as one product, with a picture, link, price,
 * attribute picker and quantity box on each row. Bind builds the columns in code, loads the
 * product named by ProductID, and binds the products sharing its SuitName, minus the product
 * itself. Row binding fills each attribute picker from the row's data key. After the user enters
 * quantities, GetShoppings turns each row with a positive quantity into a Shopping item, so it
 * needs a grid that still holds its rows and data keys.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using FendeVo.Products;
using FendeVo;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;

namespace FendeVo.Controls
{
    public class SuitProductGrid : GridView
    {
        protected override void OnRowDataBound(GridViewRowEventArgs e)
        {

            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The attribute control lives in the template column made by InitGridView under
                // the id "att".
                ProductAttributes att = e.Row.FindControl("att") as ProductAttributes;
                if (att != null)
                {

                    // The row's data key is the "contentid" set in InitGridView. It is parsed as a
                    // Guid to load the full product for the attribute control.
                    Product product = Contents.GetContent("product", new Guid(this.DataKeys[e.Row.RowIndex].Value.ToString())) as Product;
                    att.AttProduct = product;
                    att.Bind();

                }
                TextBox qq = e.Row.FindControl("qq") as TextBox;
                if (qq != null)
                {
                    // Narrows the quantity box, which has the id "qq" from the last template
                    // column.
                    qq.Width = 30;
                }

            }
            base.OnRowDataBound(e);
        }
        public void Bind()
        {
       
            // With an empty ProductID, the columns are not rebuilt and the DataBind below runs on
            // whatever DataSource is already set.
            if (!string.IsNullOrEmpty(ProductID))
            {
                InitGridView();

                // ProductID must be Guid text, or the Guid constructor throws.
                Product product = Contents.GetContent("product", new Guid(ProductID)) as Product;

                if (product != null)
                {
                    List<Product> dt = ProductManager.GetProducts(product.SuitName);
                    // Drops the current product from its suit list. The loop breaks right after
                    // Remove because changing a List<T> during foreach throws on the next step.
                    foreach (Product p in dt)
                    {
                        if (p.ID == product.ID)
                        {
                            dt.Remove(p);
                            break;
                        }
                    }
                    this.DataSource = dt;
                }
            }
            this.DataBind();
        }
        public string ProductUrl
        {
            get
            {
                Object o = ViewState["ProductUrl"];
                if (o != null)
                    return (string)o;

                return "";
            }
            set
            {
                ViewState["ProductUrl"] = value;
            }
        }
        public string ProductID
        {
            get
            {
                Object o = ViewState["ProductID"];
                if (o != null)
                    return (string)o;

                return "";
            }
            set
            {
                ViewState["ProductID"] = value;
            }
        }
        /// <summary>
        /// Reads quantities back from the rendered rows. For example, a row with "3" in its box
        /// gives a Shopping with Amount 3, its product Guid from the row's data key and Params from
        /// the attribute control's text. Rows whose quantity converts to 0 or less are skipped.
        /// </summary>
        public List<Shopping> GetShoppings()
        {

            List<Shopping> ss = new List<Shopping>();
            foreach (GridViewRow row in this.Rows)
            {
                TextBox qq = row.FindControl("qq") as TextBox;
                if (qq != null)
                {
                    if (Utils.ToInt(qq.Text) > 0)
                    {
                        Shopping shop = new Shopping();
                        shop.ProductID = new Guid(this.DataKeys[row.RowIndex].Value.ToString());
                        shop.Amount = Utils.ToInt(qq.Text);
                        ProductAttributes att = row.FindControl("att") as ProductAttributes;
                        shop.Params = att.GetText();
                        ss.Add(shop);
                    }

                }
            }

            return ss;
        }
        
        /// <summary>
        /// Columns are cleared first so repeated Bind calls do not add them twice. The "contentid"
        /// data key is what the row handler and GetShoppings turn into Guids.
        /// </summary>
        protected void InitGridView()
        {
            
            AutoGenerateColumns = false;
            Columns.Clear();

            this.DataKeyNames = new string[] { "contentid" };
            ImageField imgField = new ImageField();
            imgField.HeaderText = "图片";
            imgField.DataImageUrlField = "imageurl";
            // The picture URL is the product's imageurl under ~/upload/.
            imgField.DataImageUrlFormatString = "~/upload/{0}";
            imgField.ItemStyle.Width = new Unit(60);
            imgField.ItemStyle.Height = new Unit(80); 
            Columns.Add(imgField);

            HyperLinkField productField = new HyperLinkField();
            productField.DataNavigateUrlFields = new string[] { "contentid" };
            // ProductUrl is a format string in which {0} becomes the contentid; the link opens in
            // a new window.
            productField.DataNavigateUrlFormatString = ProductUrl;
            productField.HeaderText = "商品";
            productField.DataTextField = "subject";
            productField.ItemStyle.Width = new Unit(100);
            productField.Target = "_blank";
            productField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;

            Columns.Add(productField); 


            BoundField fields = new BoundField();
            fields.HeaderText = "单价";
            fields.DataField = "vipPrice";

            fields.ItemStyle.Width = new Unit(80);
            fields.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            Columns.Add(fields);

            TemplateField field = new TemplateField();
            // The ids "att" here and "qq" below must match the FindControl lookups in
            // OnRowDataBound and GetShoppings.
            field.ItemTemplate = new SimpleTemplate(typeof(ProductAttributes), "att");
            field.ItemStyle.Width = new Unit(120);
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            field.HeaderText = "颜色/规格";
            Columns.Add(field);

            field = new TemplateField();
            field.ItemTemplate = new SimpleTemplate(typeof(TextBox), "qq");
            field.ItemStyle.Width = new Unit(30);
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            field.HeaderText = "数量";
            Columns.Add(field);

        }
    }
}
