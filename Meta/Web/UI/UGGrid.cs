/*
 * User-group grid that adds a role column to MGridView, whose link opens the group's roles in a
 * 400×300 dialog.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Data;

using Meta.Contents;

namespace Meta.Web.UI
{
	public class UGGrid : MGridView 
	{
		protected override void InitColumns() {
            base.InitColumns();

            HyperLinkField rfield = new HyperLinkField();
            rfield.Text = ResourceLoader.GetString("default", " role");
            rfield.ItemStyle.Width = 60;
            rfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.Columns.Add(rfield);

        }
        protected override void OnRowDataBound(GridViewRowEventArgs e) {
			if (e.Row.RowType == DataControlRowType.DataRow) {
                UserGroup data = e.Row.DataItem as UserGroup;
                // Index 6 expects base.InitColumns to add six columns ahead of the role field.
                HyperLink link = e.Row.Cells[6].Controls[0] as HyperLink;
                link.NavigateUrl = "javascript:" + DivDialog.GetDialogScript(this.ResolveUrl(Urls.FormatUrl("userroles", data.GroupId, 1)), 400, 300);

            }
            // The link is set before the base call, so anything the base call does with the row
            // sees the final URL.
            base.OnRowDataBound(e);
        }
    }
}
