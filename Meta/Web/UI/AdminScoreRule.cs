/*
 * Admin template control that lists the configured score rules in a grid, one row per rule. On
 * every request AttachChildControls checks access, finds the grid in the template and hooks row
 * binding. Only the first, non-postback load calls GridDataBind, which rebuilds the columns
 * through InitGridView and binds ScoreRuleSet.GetConfig().Items. The row handler then rewrites the
 * status cell by position.
 */
using System.Data;
using System.Web.UI;
 using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Meta.Data;
 using Meta.Passport;
using Meta.Contents;

namespace Meta.Web.UI
{
    public class AdminScoreRule : Meta.Controls.BaseTemplateControl {
        private GridView gridView;
        public AdminScoreRule() {
            FileUrl = UIUtils.ResolveControlUrl("adminscorerule.ascx");
        }
        protected override void AttachChildControls() {
            Permissions.AccessCheck(9002, 2);
            // The template must declare a GridView with ID gridView, or the cast yields null and
            // the next line throws.
            gridView = this.FindControl("gridView") as GridView;
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            // The handler is attached on every request, but rules are fetched and bound only on
            // the first load.
            if (!Page.IsPostBack) {
                GridDataBind();
            }
            SiteMap.AddNode(GetLang("score", "setting"), Urls.GetUrl("adminscore"));
            SiteMap.AddNode("积分规则");
        }

        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e) {

        }

        private decimal Td(string v) { try { return decimal.Parse(v); } catch { return 0; } }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e) {
            if (e.Row.RowType == DataControlRowType.DataRow) {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                ScoreRule sr = e.Row.DataItem as ScoreRule;
                // Index 2 is the enabled column in InitGridView's order (name, scorename, enabled,
                // link), so reordering columns means updating this index.
                e.Row.Cells[2].Text = sr.Enabled ? "使用" : "禁用";
            }
        }

        protected void GridDataBind() {
            InitGridView();
            gridView.DataSource = ScoreRuleSet.GetConfig().Items;
            gridView.DataBind();
        }
        protected void InitGridView() {
            gridView.AutoGenerateColumns = false;
            // Clearing first keeps repeated calls from stacking duplicate columns.
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "ruleId" };

            BoundField field = new BoundField();
            field.HtmlEncode = false;
            field.DataField = "name";

            field.HeaderText = GetLang("name");
            gridView.Columns.Add(field);
            field = new BoundField();
            field.HtmlEncode = false;
            field.DataField = "scorename";
            field.HeaderText = "积分类型";
            field.ItemStyle.Width = 160;
            gridView.Columns.Add(field);
            field = new BoundField();
            field.HeaderText = "状态";
            field.DataField = "enabled";
            field.ItemStyle.Width = 30;
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);
            HyperLinkField hfield = new HyperLinkField();
            hfield.Text = "设置";
            hfield.DataNavigateUrlFields = new string[] {"ruleId"};
            // Each row's ruleId fills the {0} slot of this format string, giving a per-rule
            // settings link.
            hfield.DataNavigateUrlFormatString = Urls.GetUrl("scorerule");
            hfield.ItemStyle.Width = 30;
            hfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(hfield);
        }
    }
}
