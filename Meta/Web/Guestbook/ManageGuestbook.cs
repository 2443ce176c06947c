/*
 * Admin grid of all guestbook entries, optionally filtered by type, with bulk delete, show and
 * hide. AttachChildControls checks read permission, wires the controls and binds once; each button
 * handler then changes the checked rows and binds again. GridDataBind rebuilds the columns on
 * every call, and RowDataBound turns raw values into display text. While rows are bound, their
 * checkbox client ids are gathered into a CheckedScript whose generated script lets the header
 * checkbox toggle them.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.UI;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Configuration;
using Meta;


namespace Meta.Web.Guestbook
{
    public class ManageGuestbook : Meta.Controls.BaseTemplateControl
    {
        public ManageGuestbook()
        {
            FileUrl = "skins/modules/manageguestbook.ascx";
        }

        private GridView gridView;
        private Pagination toPage;
        /// <summary>
        /// Created fresh in AttachChildControls; it collects row checkbox ids during binding, so it
        /// has to exist before the first GridDataBind.
        /// </summary>
        private CheckedScript selects;
        private Button btDel;
        private Button btDisplay;
        private Button btHide;

        private EnumerationDropDownList type;

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(Guestbook.PermissionID, PermissionAccess.Read);

            this.gridView = this.FindControl("gridView") as GridView;
            this.toPage = this.FindControl("toPage") as Pagination;
            this.btDel = this.FindControl("delete") as Button;
            this.btDisplay = this.FindControl("display") as Button;
            this.btHide = this.FindControl("hide") as Button;
            this.type = this.FindControl("type") as EnumerationDropDownList;

            // The type filter is optional; when present, every change of selection posts back and
            // binds again.
            if (this.type != null)
            {
                this.type.AutoPostBack = true;
                this.type.SelectedIndexChanged += new EventHandler(type_SelectedIndexChanged);
            }

            // Page size comes from the site setting pagesize, not from the template.
            this.toPage.PageSize = GeneralConfig.GetIntFromSettings("pagesize");
            // The row handler is attached before the first bind so rows from that bind are
            // formatted too.
            this.gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);

            if (this.btDel != null)
            {
                // The button asks the browser to confirm first; if the user cancels, no postback
                // is sent.
                this.btDel.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
                this.btDel.Click += new EventHandler(btDel_Click);
            }

            if (this.btDisplay != null)
            {
                this.btDisplay.Click += new EventHandler(btDisplay_Click);
            }
            if (this.btHide != null)
            {
                this.btHide.Click += new EventHandler(btHide_Click);
            }

            this.selects = new CheckedScript();
            // Must match the function name the header checkbox calls in gridView_RowDataBound.
            selects.FunctionName = this.ClientID + "_checked";

            // Binds on every request, postbacks included, before any click handler runs; handlers
            // that change data bind again.
            this.GridDataBind();
            Meta.Web.Common.SiteMap.AddNode(ResourceManager.GetString("title_manageguestbook"));
        }

        private void btHide_Click(object sender, EventArgs e)
        {
            // Hiding needs modify permission, which goes beyond the read check above.
            Permissions.AccessCheck(Guestbook.PermissionID, PermissionAccess.Modify);
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox cb = row.Cells[0].FindControl("check") as CheckBox;

                if (cb != null && cb.Checked)
                {
                    // DataKeys follows row order and holds the Id field set in InitGridView, so
                    // index i gives the entry of row i.
                    int id = int.Parse(gridView.DataKeys[i].Value.ToString());
                    GuestbookAccess.SetDisplay(id, false);
                }
            }
            // SetDisplay cleared the list caches, so this bind reads the new state from the
            // provider.
            this.GridDataBind();
        }

        private void btDisplay_Click(object sender, EventArgs e)
        {
            Permissions.AccessCheck(Guestbook.PermissionID, PermissionAccess.Modify);
            // Same selection walk as hide, but marks each checked entry as displayed.
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox cb = row.Cells[0].FindControl("check") as CheckBox;

                if (cb != null && cb.Checked)
                {
                    int id = int.Parse(gridView.DataKeys[i].Value.ToString());
                    GuestbookAccess.SetDisplay(id, true);
                }
            }
            this.GridDataBind();
        }

        private void type_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.GridDataBind();
        }

        private void btDel_Click(object sender, EventArgs e)
        {
            // Delete needs its own delete permission.
            Permissions.AccessCheck(Guestbook.PermissionID, PermissionAccess.Delete);
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox cb = row.Cells[0].FindControl("check") as CheckBox;

                if (cb != null && cb.Checked)
                {
                    int id = int.Parse(gridView.DataKeys[i].Value.ToString());
                    // A stub entry that carries only the id is enough for the delete action.
                    Guestbook book = new Guestbook();
                    book.Id = id;
                    GuestbookAccess.Access(book, ObjectAction.Delete);
                }
            }
            this.GridDataBind();
        }

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // Cell indexes follow the column order built in InitGridView: 0 checkbox, 1 id, 2
                // subject, 3 date, 4 type, 5 display, 6 reply.
                string text = e.Row.Cells[4].Text;

                int t;
                try
                {

                    // A type of -1 shows as unknown; any failure, such as text that does not parse
                    // or an id with no enumeration item, also falls to unknown in the catch.
                    t = Utils.ToInt(text);
                    if (t == -1)
                    {
                        e.Row.Cells[4].Text = MContext.GetString("unknown");
                    }
                    else
                    {
                        EnumItem item = Enumerations.GetEnumItem(t);
                        e.Row.Cells[4].Text = item.Text;
                    }
                }
                catch
                {
                    e.Row.Cells[4].Text = MContext.GetString("unknown");
                }
                text = e.Row.Cells[5].Text;
                // The bound bool text of the display and reply columns is used as a resource key,
                // so it shows as localized text.
                e.Row.Cells[5].Text = MContext.GetString(text);

                text = e.Row.Cells[6].Text;
                e.Row.Cells[6].Text = MContext.GetString(text);


                CheckBox cb = e.Row.Cells[0].FindControl("check") as CheckBox;
                if (cb != null)
                {
                    // Records the row checkbox so the generated script can toggle it.
                    this.selects.AddControlId(cb.ClientID);
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox cb = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (cb != null)
                {
                    // The header checkbox calls the function named in AttachChildControls with its
                    // own checked state.
                    cb.Attributes.Add("onclick", this.ClientID + "_checked(this.checked)");
                }
            }
        }



        protected void GridDataBind()
        {
            this.InitGridView();

            // Passes the chosen type, and the overload used sets userId to -1, so entries of every
            // user are listed.
            ObjectSet data = GuestbookAccess.GetGuestbooks(type.SelectedId, toPage.PageIndex, toPage.PageSize);
            toPage.TotalData = data.TotalCount;

            this.gridView.DataSource = data.List;
            this.gridView.DataBind();


            // The script is built after binding so it includes every row checkbox gathered above.
            string script = this.selects.Script();
            // Keyed by this control's type name, so only the first bind in a request registers a
            // script block.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.GetType().FullName, script);
            }
        }

        protected void InitGridView()
        {

            gridView.AutoGenerateColumns = false;
            // Columns are cleared first because this runs on every bind; without it each bind
            // would add another full set of columns.
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "Id" };
            TemplateField field;
            BoundField bf;
            HyperLinkField hf;

            field = new TemplateField();
            // The checkbox ids check and check_all are the ones the button handlers and row
            // handler look up.
            field.ItemTemplate = new SimpleTemplate(typeof(System.Web.UI.WebControls.CheckBox), "check");
            field.HeaderTemplate = new SimpleTemplate(typeof(System.Web.UI.WebControls.CheckBox), "check_all");
            field.ItemStyle.Width = 30;
            gridView.Columns.Add(field);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_id");
            bf.DataField = "id";
            bf.ItemStyle.Width = 30;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);

            hf = new HyperLinkField();
            hf.DataNavigateUrlFields = new string[] { "id" };
            // The id value is put into the admin page URL format, so each subject links to
            // GuestbookAdmin for that entry.
            hf.DataNavigateUrlFormatString = Urls.GetUrl("guestbookadmin");
            hf.DataTextField = "Subject";
            hf.HeaderText = MContext.GetString("cpt_Subject");
            gridView.Columns.Add(hf);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_creationdate");
            bf.DataField = "createdate";
            bf.ItemStyle.Width = 160;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_type");
            bf.DataField = "GuestbookType";
            bf.ItemStyle.Width = 80;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_display");
            bf.DataField = "display";
            bf.ItemStyle.Width = 50;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_reply");
            bf.DataField = "IsReply";
            bf.ItemStyle.Width = 50;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);
        }
    }
}
