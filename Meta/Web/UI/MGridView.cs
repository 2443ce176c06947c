/*
 * Admin grid for the entity whose code is in the "t" query value. InitColumns loads the entity's
 * configured type by reflection and adds one bound column per property whose PropertyAttribute has
 * View set, then an edit column and, optionally, a delete column. OnRowDataBound walks the same
 * properties in the same order to reformat cell text, so the two loops must stay in step.
 * DoDataBind links paging to a Pagination control found in the parent, loads the page through
 * DataHelper and binds it. Settings live in ViewState; the query and entity type are rebuilt on
 * each request.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using Meta.Data;
using Meta.Controls;
using System.Reflection;


namespace Meta.Web.UI
{
    public class MGridView : GridView {
        private CheckedScript _selects;



        /// <summary>
        /// Created on first use, with a function name based on ClientID so that two grids on one
        /// page get different script function names.
        /// </summary>
        private CheckedScript selects {
            get {
                if( _selects == null ) {
                    _selects = new CheckedScript();
                    _selects.FunctionName = this.ClientID + "_checked";
                }
                return _selects;
            }
        }




        /// <summary>
        /// Both flags read false until they are assigned, because ViewState holds nothing for them
        /// before that.
        /// </summary>
        public bool ShowCheckBoxField {
            get {
                object ck = this.ViewState["ShowCheckBoxField"];
                return ck != null && (bool)ck;
            }
            set {
                this.ViewState["ShowCheckBoxField"] = value;
            }
        }
        public bool AutoBind {
            get {
                object atb = this.ViewState["AutoBind"];
                return atb != null && (bool)atb;
            }
            set {
                this.ViewState["AutoBind"] = value;
            }
        }

        /// <summary>
        /// Id of the Pagination control searched in the parent. It defaults to "topage", and an
        /// empty string turns paging off in DoDataBind.
        /// </summary>
        public string PagingControl {
            get {
                object ctl = this.ViewState["PagingControl"];
                if (ctl != null)
                    return (string)ctl;
                return "topage";
            }
            set {
                this.ViewState["PagingControl"] = value;
            }
        }

        private Query q;

        /// <summary>
        /// On first use the query is built from the "t" query value and sorted descending by the
        /// entity's id column. A caller can assign a different query before DoDataBind.
        /// </summary>
        public Query DataQuery {
            get {
                if (q == null) {                    
                    string typeName = MContext.GetQueryString("t");
                    Meta.Data.Entity objen = EntityConfig.GetConfig().FindNode(typeName);
                    q = new Query(typeName);
                    q.AddSort(objen.ID + " desc");
                }
                return q;
            }
            set {
                q = value;
            }
        }

        protected override void OnLoad(System.EventArgs e) {
            base.OnLoad(e);
            this.RowDeleting += new GridViewDeleteEventHandler(MGridView_RowDeleting);
            // With AutoBind set, binding happens in OnLoad on every request, including post backs.
            // This runs before post back event handlers; OnRowDeleting rebinds afterwards.
            if (AutoBind) {
                DoDataBind();
            }
        }
        /// <summary>
        /// Set by InitColumns and read by OnRowDataBound, so rows can only be formatted after
        /// InitColumns has run in the same request.
        /// </summary>
        private Type objType;
        private void MGridView_RowDeleting(object sender, GridViewDeleteEventArgs e) {

        }
        public void DoDataBind() {
            // Nothing is bound, and no columns are built, when the query's EentityCode is empty.
            if (!string.IsNullOrEmpty(this.DataQuery.EentityCode)) {
                this.InitColumns();

                Pagination pti = null;
                if (!string.IsNullOrEmpty(this.PagingControl)) {
                    pti = this.Parent.FindControl(this.PagingControl) as Pagination;
                    if (pti != null) {
                        // The site-wide page size overrides the pager's own setting. The query
                        // then copies both the page index and the page size from the pager.
                        pti.PageSize = Meta.Contents.SiteConfig.GetConfig().PageSize;
                        this.DataQuery.PageIndex = pti.PageIndex;
                        this.DataQuery.PageSize = pti.PageSize;
                    }
                }
                ObjectSet objs = DataHelper.GetList(this.DataQuery);

                if (pti != null) {
                    // The total count lets the pager work out the number of pages, so it is set
                    // only after the query has run.
                    pti.TotalData = objs.TotalCount;
                }
                this.DataSource = objs.List;
                this.DataBind();
            }
        }

        protected override void OnRowDataBound(GridViewRowEventArgs e) {
            if (e.Row.RowType == DataControlRowType.DataRow) {

                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // The cell index advances only for viewed properties, which are exactly the
                // properties InitColumns turned into columns. So cellidx matches the column of
                // each bound field.
                PropertyInfo[] ps = objType.GetProperties();
                int cellidx = 0;
                foreach (PropertyInfo pi in ps) {

                    PropertyAttribute att = PropertyAttribute.GetAttInfo(pi);
                    if (att.View) {

                        if (!string.IsNullOrEmpty(att.EnumType)) {
                            // Enum columns hold a dictionary item id. It is replaced by the item's
                            // code, or by blank text when no item has that id.
                            int id = TypeParse.ToInt(e.Row.Cells[cellidx].Text);

                            EnumItem ei = Dictionarys.GetDDItem(id);
                            e.Row.Cells[cellidx].Text = ei == null ? "" : ei.Code;
                        }
                        if (pi.PropertyType == typeof(DateTime)) {
                            try {
                                // Dates are shown in the current culture's short date form. Text
                                // that does not parse keeps its original form.
                                e.Row.Cells[cellidx].Text = DateTime.Parse(e.Row.Cells[cellidx].Text).ToString("d");
                            }
                            catch { }
                        }
                        else if (pi.PropertyType == typeof(bool)) {
                            // The raw cell text is compared with "True", and either value is shown
                            // as a localized string.
                            e.Row.Cells[cellidx].Text = e.Row.Cells[cellidx].Text == "True" ? ResourceLoader.GetString("True") : ResourceLoader.GetString("False");
                        }
                        cellidx++;
                    }
                }
                // The edit column sits at cellidx and the delete column at cellidx + 1, where the
                // delete link gets a confirm prompt. If that cell or control is absent, the
                // exception is swallowed and the row stays as it is.
                try {
                    if (!ShowCheckBoxField) {
                        LinkButton lb = e.Row.Cells[cellidx + 1].Controls[0] as LinkButton;
                        lb.Attributes.Add("onclick", "return confirm('" + ResourceLoader.GetString("Are you sure you want to delete", " data") + "?');");
                    }
                }
                catch { }
            }
            base.OnRowDataBound(e);
        }

        protected override void OnRowDeleting(GridViewDeleteEventArgs e) {
            base.OnRowDeleting(e);

            // The row key comes from DataKeyNames and must parse as an int, so this delete path
            // works only for entities with integer ids.
            Int32 id = int.Parse(this.DataKeys[e.RowIndex].Value.ToString());
            String entityCode = MContext.GetQueryString("t");


            // The full record is loaded first and then handed to DataHelper for the delete.
            // Rebinding afterwards refreshes both the rows and the pager.
            object record = DataHelper.Get(entityCode, id);
            DataHelper.Execute(entityCode, record, ActionType.Delete);
            DoDataBind();
        }

        protected virtual void InitColumns() {
            // Columns are rebuilt from scratch on every bind, so their order always follows the
            // property order returned by GetProperties.
            this.AutoGenerateColumns = false;
            this.Columns.Clear();

            Meta.Data.Entity objen = EntityConfig.GetConfig().FindNode(MContext.GetQueryString("t"));
            if (AutoBind) {
                // Only a grid that binds itself adds the entity name to the site map.
                SiteMap.AddNode(objen.Name);
            }
            // The entity's Assembly setting is passed to Type.GetType, so it must be a type name
            // that resolves from here, assembly-qualified unless the type is in the calling
            // assembly or mscorlib.
            objType = Type.GetType(objen.Assembly);
            this.DataKeyNames = new string[] { objen.ID };
            PropertyInfo[] ps = objType.GetProperties();
            foreach (PropertyInfo pi in ps) {

                PropertyAttribute att = PropertyAttribute.GetAttInfo(pi);
                if (att.View) {
                    BoundField field = new BoundField();
                    field.HtmlEncode = true;
                    field.HeaderText = string.IsNullOrEmpty(att.Caption) ? pi.Name : att.Caption;
                    field.DataField = pi.Name;

                    if (pi.PropertyType == typeof(DateTime)) {
                        // A width below 10 counts as unset. Dates then get 80 and other
                        // non-string, non-enum types get 60. Strings and enums keep a width only
                        // when it is above 10, so a width of exactly 10 applies to dates but not
                        // to strings.
                        if (att.Width < 10) {
                            field.ItemStyle.Width = 80;
                        }
                        else {
                            field.ItemStyle.Width = att.Width;
                        }

                        field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                    }
                    else if (pi.PropertyType != typeof(string) && string.IsNullOrEmpty(att.EnumType)) {
                        if (att.Width < 10) {
                            field.ItemStyle.Width = 60;
                        }
                        else {
                            field.ItemStyle.Width = att.Width;
                        }


                        field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                    }
                    else if (att.Width > 10) {
                        field.ItemStyle.Width = att.Width;
                    }

                    this.Columns.Add(field);
                }
            }

            HyperLinkField hfield = new HyperLinkField();
            hfield.Text = ResourceLoader.GetString("Alter");
            hfield.DataNavigateUrlFields = new string[] { objen.ID};
            // The edit link uses the "editor" URL for the entity code, with the row's id added as
            // the id value.
            hfield.DataNavigateUrlFormatString = Urls.FormatUrl("editor", objen.Code) + "&id={0}";
            hfield.ItemStyle.Width = 30;
            hfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.Columns.Add(hfield);

            // The delete column is added only when checkbox selection is off. OnRowDataBound
            // expects it directly after the edit column.
            if (!ShowCheckBoxField) {
                ButtonField dfield = new ButtonField();
                dfield.ButtonType = ButtonType.Link;
                dfield.CommandName = "Delete"; // Mono's GridView raises RowDeleting for this name only in this case
                dfield.Text = ResourceLoader.GetString("Delete");
                dfield.ItemStyle.Width = 30;
                dfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                this.Columns.Add(dfield);
            }

        }
    }
}
