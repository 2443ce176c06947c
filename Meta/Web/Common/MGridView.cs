/*
 * A GridView that builds its columns from an entity type's public properties and loads rows
 * through ObjectManager using a Query for the entity code. Bing resolves the type from
 * EntityConfig, rebuilds the columns, copies paging from a sibling Pagination, fetches one page
 * and reports the total back before binding. OnRowDataBound reformats cells by property type, and
 * OnRowDeleting checks Delete permission, deletes by id and rebinds. The order InitColumns builds
 * must match the index walk in OnRowDataBound.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Reflection;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Controls;
using Meta.Controls;
using System.Data;


namespace Meta.Web.Common
{
    public class MGridView : GridView
    {

        /// <summary>
        /// q is created lazily on each request and is not kept in view state. objType is set by
        /// Bing and must be set before any row is bound.
        /// </summary>
        private Query q;
        private Type objType;

        /// <summary>
        /// A value in view state wins; otherwise the code comes from the query string.
        /// </summary>
        public string Code
        {
            get
            {
                object v = this.ViewState["code"];
                if (v != null)
                {
                    return (string)v;
                }
                return MContext.Current.GetQueryString("code");
            }
            set
            {
                this.ViewState["code"] = value;
            }
        }

        /// <summary>
        /// This is the ID of a Pagination control looked up in Parent, with "topage" as the
        /// default.
        /// </summary>
        public string PagingControl
        {
            get
            {
                object v = this.ViewState["PagingControl"];
                if (v != null)
                {
                    return (string)v;
                }
                return "topage";
            }
            set
            {
                this.ViewState["PagingControl"] = value;
            }
        }

        /// <summary>
        /// {0} receives the row's id through the edit link field.
        /// </summary>
        public string EditUrl
        {
            get
            {
                object v = this.ViewState["EditUrl"];
                string url = "~/admin/edit.aspx?id={0}&code=" + this.Code;
                if (v != null)
                {
                    return (string)v;
                }
                return url;
            }
            set
            {
                this.ViewState["EditUrl"] = value;
            }
        }

        /// <summary>
        /// When a query is assigned, its own code is kept; Code fills it in only when it is empty.
        /// </summary>
        public Query _Query
        {
            get
            {
                if (q == null)
                {
                    q = new Query();
                    q.QueryCode = Code;
                }
                return q;
            }
            set
            {
                q = value; ;
                if (string.IsNullOrEmpty(q.QueryCode))
                {
                    q.QueryCode = Code;
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // This empty handler is attached because GridView.OnRowDeleting throws when
            // RowDeleting has no handler and no data source control is set.
            this.RowDeleting += new GridViewDeleteEventHandler(MGridView_RowDeleting);
        }

        void MGridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {

        }

        public void Bing()
        {

            // Without a query code only DataBind runs, using whatever DataSource is already set.
            if (!string.IsNullOrEmpty(this._Query.QueryCode))
            {
                objType = EntityConfig.GetConfig.FindNode(this.Code).GetAssemblyType();
                InitColumns();
                Pagination p = null;
                if (!string.IsNullOrEmpty(PagingControl))
                {
                    p = this.Parent.FindControl(this.PagingControl) as Pagination;
                    if (p != null)
                    {
                        // Paging is read before fetching so the rows are the page the pager shows.
                        // TotalData is set afterwards so the pager can count pages.
                        this._Query.PageIndex = p.PageIndex;
                        this._Query.PageSize = p.PageSize;
                    }
                }
                ObjectSet set = ObjectManager.GetList(this._Query);
                if (p != null)
                {
                    p.TotalData = set.TotalCount;
                }
                this.DataSource = set.List;
            }
            this.DataBind();
        }

        protected override void OnRowDataBound(GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // The same property order and Show filter as InitColumns map each visible property
                // to a cell index. For example, with Id hidden, Name, State (an enum) and Created,
                // cells 0 to 2 hold those three, cell 3 the edit link and cell 4 delete.
                PropertyInfo[] pts = objType.GetProperties();
                int index = 0;
                ViewAttribute view;
                                 
                foreach (PropertyInfo p in pts)
                {
                    view = ObjectHelper.GetView(p);                   
                    if (view.Show)
                    {
                        
                        if (!String.IsNullOrEmpty(view.EnumType))
                        {
                            
                            // An enum column's cell holds the id as text; an unknown id is shown
                            // as blank.
                            int enumid = ObjectHelper.ToInt(e.Row.Cells[index].Text);
                            EnumItem item = Enumerations.GetEnumItem(enumid);
                            e.Row.Cells[index].Text = item == null ? "" : item.Text;
                        }
                        if (p.PropertyType == typeof(DateTime))
                        {
                            try
                            {
                                // Dates are shortened to the current culture's short date pattern.
                                // Text that will not parse is left as it is.
                                e.Row.Cells[index].Text = DateTime.Parse(e.Row.Cells[index].Text).ToString("d");
                            }
                            catch
                            {

                            }
                        }
                        else if (p.PropertyType == typeof(bool))
                        {
                            // Booleans are bound as "True" or "False" and shown as the yes/no
                            // texts.
                            e.Row.Cells[index].Text = e.Row.Cells[index].Text == "True" ? "是" : "否";
                        }
                        index++;
                    }
                }
                try
                {
                    // index + 1 skips the edit link column and reaches the delete button. If that
                    // cell has no LinkButton, the catch leaves the row unchanged.
                    LinkButton delBtn = e.Row.Cells[index + 1].Controls[0] as LinkButton;
                    delBtn.Attributes.Add("onclick", "return confirm('确定要删除该行数据?');");

                }
                catch { }
            }
            base.OnRowDataBound(e);
        }

        protected override void OnRowDeleting(GridViewDeleteEventArgs e)
        {
            base.OnRowDeleting(e);
            int pid = EntityConfig.GetConfig.FindNode(this.Code).PermissionId;
            Permissions.AccessCheck(pid, PermissionAccess.Delete);
            // The key is parsed as an int from the "id" data key that InitColumns sets.
            int id = int.Parse(this.DataKeys[e.RowIndex].Value.ToString());
            ObjectManager.CUD(id, this.Code, ObjectAction.Delete);

            // Rebinding reloads the current page so the deleted row disappears.
            this.Bing();
        }

        private void InitColumns()
        {

            this.AutoGenerateColumns = false;
            this.Columns.Clear();
            this.DataKeyNames = new string[] { "id" };
            PropertyInfo[] pts = objType.GetProperties();
            foreach (PropertyInfo p in pts)
            {
                ViewAttribute view = ObjectHelper.GetView(p);
                if (view.Show == true)
                {
                    BoundField field = new BoundField();
                    field.HeaderText = view.Caption;
                    field.DataField = p.Name;
                    // Dates are 80 wide and centred, other non-string, non-enum columns such as
                    // numbers and booleans are 60 wide and centred, and strings and enum columns
                    // keep the default.
                    if (p.PropertyType == typeof(DateTime))
                    {
                        field.ItemStyle.Width = 80;
                        field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                    }
                    else if (p.PropertyType != typeof(string) && String.IsNullOrEmpty(view.EnumType))
                    {
                        field.ItemStyle.Width = 60;
                        field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                    }
                    this.Columns.Add(field);
                }
            }
            HyperLinkField controlField = new HyperLinkField();
            controlField.Text = "修改";
            controlField.DataNavigateUrlFields = new string[] { "id" };
            controlField.DataNavigateUrlFormatString = this.EditUrl;
            controlField.ItemStyle.Width = 30;
            controlField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.Columns.Add(controlField);

            ButtonField del = new ButtonField();
            del.ButtonType = ButtonType.Link;
            // The command name "delete" makes the GridView raise RowDeleting for this button.
            del.CommandName = "delete";
            del.Text = "删除";
            del.ItemStyle.Width = 30;
            del.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.Columns.Add(del);
        }
    }
}
