/*
 * Shows an admin grid of brands with check-box selection, bulk delete, create, search and back
 * navigation. AttachChildControls checks read permission, finds the skin's controls, wires
 * handlers and binds the grid. The "parentid" query value picks the mode: below zero gives a paged
 * list of top-level brands filtered by keyword "w" or by "c", otherwise all children of that brand
 * with the pager hidden. InitGridView rebuilds the columns on every bind, and RowDataBound depends
 * on their order.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Configuration;
using Meta.Web.Common;
using Meta.Portal.Channels;
using FendeVo;
using FendeVo.Products;
using CheckedScript = Meta.Web.UI.CheckedScript;
namespace  FendeVo.Controls
{
    /// <summary>
    /// 品牌列表.
    /// </summary>
    public class BrandList : BaseTemplateControl
    {
        private GridView gridView;
        private Button btDelete;
        private Button btCreate;
        private Button btBack;
        private Pagination toPage;
        private CheckedScript selects;
        private ChannelSpanMenu channelList;
        private TextBox txtKey;
        private Button search;
        /// <summary>
        /// 父级品牌Id,要获取子级品牌列表,此参数必须设置.
        /// </summary>
        int parentId;
        public BrandList()
            : base()
        {
            this.FileUrl = "skins/brandlist.ascx";
        }
        protected override void AttachChildControls()
        {

            Permissions.AccessCheck(Brand.PermissionID, PermissionAccess.Read);

            btDelete = this.FindControl("delete") as Button;
            btCreate = this.FindControl("create") as Button;
            btBack = this.FindControl("back") as Button;
            txtKey = this.FindControl("txtKey") as TextBox;
            search = this.FindControl("search") as Button;
            channelList = this.FindControl("channelList") as ChannelSpanMenu;
            // The menu's parent becomes the first channel returned; with an empty result ParentID
            // is left untouched.
            List<Channel> list = ChannelManager.GetChannels(-1, 1001, false);
            if (list.Count > 0)
            {
                channelList.ParentID = list[0].ChannelId;
            }
            if (search != null)
            {
                search.Click += new EventHandler(search_Click);
            }
            gridView = this.FindControl("gridView") as GridView;
            toPage = this.FindControl("toPage") as Pagination;
            // toPage and gridView are used without null checks, so the skin must contain both.
            toPage.PageSize = GeneralConfig.GetIntFromSettings("pagesize");
            gridView.RowDataBound +=
                new GridViewRowEventHandler(gridView_RowDataBound);
            if (btCreate != null)
            {
                btCreate.Click += new EventHandler(btCreate_Click);
            }
            if (btDelete != null)
            {
                // Cancelling the confirm stops the postback, so btDel_Click does not run.
                btDelete.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
                btDelete.Click += new EventHandler(btDel_Click);
            }
            parentId = MContext.Current.GetIntFromQueryString("parentid");
            // The assignment both shows or hides the back button and serves as the condition, so
            // the handler is attached only while a parent brand's children are shown.
            if (btBack.Visible = parentId > -1)
            {
                btBack.Click += new EventHandler(btBack_Click);
            }


            // Must exist before GridDataBind, because gridView_RowDataBound adds every row check
            // box to it during binding.
            selects = new CheckedScript();
            selects.FunctionName = this.ClientID + "_checked";
            GridDataBind();

            // Two breadcrumb nodes: the resource named by the "code" query value, then the brand
            // management title.
            string code = MContext.Current.QueryString["code"];
            Meta.Web.Common.SiteMap.AddNode(ResourceManager.GetString(code));
            Meta.Web.Common.SiteMap.AddNode(ResourceManager.GetString("title_managebrands"));


        }

        void search_Click(object sender, EventArgs e)
        {
            // The new URL carries only "w", so parentid and c are dropped and GridDataBind runs
            // the keyword search; the text is URL-encoded so spaces or ampersands survive.
            Page.Response.Redirect(Page.Request.Url.AbsolutePath + "?w=" + HttpUtility.UrlEncode(txtKey.Text));
        }
        void btBack_Click(object sender, EventArgs e)
        {
            MContext.Current.Redirect(Urls.GetUrl("managebrands"));
        }

        void btCreate_Click(object sender, EventArgs e)
        {
            // When children of a brand are shown, its ID is appended, e.g. parent 7 adds
            // "&parentid=7" to the editor URL.
            string url = Urls.FormatUrl("brandeditor", -1);
            if (parentId > -1)
                url += "&parentid=" + parentId;
            Context.Response.Redirect(url);
        }
        void btDel_Click(object sender, EventArgs e)
        {
            Permissions.AccessCheck(Brand.PermissionID, PermissionAccess.Delete);
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    // DataKeys follow row order and hold BrandId, so index i gives row i's ID; the
                    // Brand passed on carries only that ID.
                    int bid = int.Parse(gridView.DataKeys[i].Value.ToString());
                    Brand brand = new Brand();
                    brand.BrandId = bid;
                    Brands.Access(brand, ObjectAction.Delete);
                }
            }
            // Rebinding removes the deleted rows from the grid.
            GridDataBind();
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                try
                {
                    // Cell 3 is the sort column (check box, ID, name, sort); its number is looked
                    // up as a channel and replaced by the channel name, or by an empty string if
                    // no channel has that ID. Text that is not an integer makes int.Parse throw,
                    // and the empty catch leaves the cell as it was.
                    int cnid = int.Parse(e.Row.Cells[3].Text);
                    Channel cn = ChannelManager.GetChannel(cnid);
                    e.Row.Cells[3].Text = cn == null ? "" : cn.ChannelName;
                }
                catch
                {
                }
                CheckBox check = e.Row.Cells[0].FindControl("check") as CheckBox;
                if (check != null)
                {
                    selects.AddControlId(check.ClientID);
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox all = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (all != null)
                {
                    // Calls the function named by selects.FunctionName, so ticking the header box
                    // sets every registered row box to the same state.
                    all.Attributes.Add("onclick", this.ClientID + "_checked(this.checked)");
                }
            }
        }

        protected void GridDataBind()
        {
            InitGridView();
            if (parentId < 0)
            {
                // A keyword takes precedence: when "w" is present, "c" is not read.
                string key = Page.Request.QueryString["w"];
                ObjectSet os = null;
                if (string.IsNullOrEmpty(key))
                {
                    int c = MContext.Current.GetIntFromQueryString("c");
                    // Only an exact -1 is replaced before the value goes to Brands.GetBrands with
                    // the pager's index and size.
                    if (c == -1)//不限
                        c = 10000000;
                    os = Brands.GetBrands(c, toPage.PageIndex, toPage.PageSize);
                }
                else
                {
                    os = Brands.GetBrands(key, toPage.PageIndex, toPage.PageSize);
                }
                gridView.DataSource = os.List;
                toPage.TotalData = os.TotalCount;
            }
            else
            {
                // Children come back in one unpaged call, which is why the pager is hidden.
                List<Brand> list = Brands.GetBrands(parentId);
                gridView.DataSource = list;
                toPage.Visible = false;
            }
            gridView.DataBind();
            // Produced after DataBind so the script includes every check box ID collected in
            // RowDataBound.
            string s = selects.Script();
            Context.Response.Write(s);
        }
        protected void InitGridView()
        {
            // Columns are cleared first because GridDataBind can run more than once in a request,
            // for example after a delete, and re-adding would duplicate them.
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "BrandId" };
            //check box
            TemplateField chk = new TemplateField();
            chk.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            chk.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            chk.ItemStyle.Width = 30;
            gridView.Columns.Add(chk);
            //ID.
            BoundField bff_id = new BoundField();
            bff_id.HeaderText = MContext.GetString("cpt_id");
            bff_id.DataField = "BrandId";
            bff_id.ItemStyle.Width = 30;
            bff_id.ItemStyle.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
            gridView.Columns.Add(bff_id);
            //name.
            HyperLinkField bff_name = new HyperLinkField();
            // Both hyperlink columns fill the "Brandeditor" URL pattern with the row's brandId, so
            // the name and the edit link open the same editor.
            bff_name.DataNavigateUrlFields = new string[] { "brandId" };
            bff_name.DataNavigateUrlFormatString = Urls.GetUrl("Brandeditor");
            bff_name.HeaderText = MContext.GetString("cpt_name");
            bff_name.DataTextField = "name";
            bff_name.ItemStyle.Width = 200;
            gridView.Columns.Add(bff_name);
            //sortid.
            bff_id = new BoundField();
            bff_id.HeaderText = MContext.GetString("cpt_sort");
            bff_id.DataField = "sortid";
            bff_id.ItemStyle.Width = 120;
            gridView.Columns.Add(bff_id);

            //Edit.
             bff_name = new HyperLinkField();
            bff_name.DataNavigateUrlFields = new string[] { "brandId" };
            bff_name.DataNavigateUrlFormatString = Urls.GetUrl("Brandeditor");
            bff_name.Text = MContext.GetString("cmd_edit");
            bff_name.ItemStyle.Width = 50;
            gridView.Columns.Add(bff_name);
           //组成产品线
            if (MContext.Current.GetIntFromQueryString("parentid") < 0)
            {
                bff_name = new HyperLinkField();
                bff_name.DataNavigateUrlFields = new string[] { "brandId" };
                bff_name.DataNavigateUrlFormatString = Urls.GetUrl("productsline");
                bff_name.Text = MContext.GetString("cmd_productsline");
                bff_name.ItemStyle.Width = 80;
                gridView.Columns.Add(bff_name);
            }

        }


    }
}
