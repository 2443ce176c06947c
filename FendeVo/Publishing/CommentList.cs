/*
 * Lists the comments for the content item named by the contentId query value in a paged grid whose
 * columns are built in code, and lets an administrator with write rights delete the checked rows.
 * AttachChildControls checks read permission, finds the skin's controls, wires the handlers and
 * binds the grid. During binding the row handler registers each checkbox with a CheckedScript so a
 * header checkbox can toggle them all, and each bind writes that script to the response. A back
 * link to the content's channel list is offered only when both the content id and its type code
 * are known.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Portal.Channels;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;


namespace FendeVo.Publishing
{
    public class CommentList : BaseTemplateControl
    {
        private GridView gridView;
        private Pagination toPage;
        private CheckedScript selects;
        private Button btDelete;
        private Button btBack;
        private Guid contentId;
        /// <summary>
        /// Return link to the channel's content list; it stays null unless the code and content
        /// lookups in AttachChildControls succeed, and in that case the back button does nothing.
        /// </summary>
        private string retUrl;

        public CommentList()
            : base()
        {
            FileUrl = "skins/CommentList.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check(PermissionAccess.Read, ConsolePermissions.CommentAdmin);
            contentId = MContext.Current.GetGuidFromQueryString("contentId");

            gridView = FindControl("gridView") as GridView;
            toPage = FindControl("toPage") as Pagination;
            btBack = FindControl("back") as Button;
            btDelete = FindControl("delete") as Button;
            // The page size comes from the general settings, so GetComments receives the
            // configured size together with the pager's current page index.
            toPage.PageSize = GeneralConfig.GetIntFromSettings("pagesize");

            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            btDelete.Click += new EventHandler(btDelete_Click);
            btBack.Click += new EventHandler(btBack_Click);
            if (contentId == Guid.Empty)
            {
                btBack.Visible = false;
            }
            // The delete button asks the browser to confirm first; returning false from onclick
            // cancels the postback.
            btDelete.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
            // The script helper must exist before GridDataBind, because the RowDataBound handler
            // adds each row checkbox's client id to it during binding.
            selects = new CheckedScript();
            // The function name is prefixed with this control's ClientID so it is distinct per
            // control instance; the header checkbox calls the same name.
            selects.FunctionName = this.ClientID + "_checked";
            GridDataBind();
            string code = MContext.Current.QueryString["code"];
            // The back link and the two breadcrumb nodes need both a type code and a content id;
            // for example, a missing code leaves retUrl null and the sitemap gets only the page
            // title node.
            if (!string.IsNullOrEmpty(code) && contentId != Guid.Empty)
            {
                Content content = Contents.GetContent(code, contentId, false);
                Channel channel = ChannelManager.GetChannel(content.ChannelId);
                if (channel != null)
                {
                    retUrl = Urls.FormatUrl("contentlist", content.ChannelId, code);
                    SiteMap.AddNode(channel.ChannelName, retUrl);
                    SiteMap.AddNode(content.Subject);
                }
            }
            SiteMap.AddNode(ResourceManager.GetString("title_" + PageHeader.CurrentPageTitle));
        }

        void btBack_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(retUrl))
                Context.Response.Redirect(retUrl);
        }


        void btDelete_Click(object sender, EventArgs e)
        {
            // Deleting requires write access, which is stricter than the read access needed to
            // view the list.
            Validator.Check(PermissionAccess.Write, ConsolePermissions.CommentAdmin);
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox chk = row.Cells[0].FindControl("check") as CheckBox;
                if (chk != null && chk.Checked)
                {
                    // DataKeys is indexed like Rows, and InitGridView sets the key field to id, so
                    // row i yields the id of the comment to delete.
                    int id = int.Parse(gridView.DataKeys[i].Value.ToString());
                    // Only the Id is set on the comment passed to the delete action; its other
                    // members keep their defaults.
                    Comment comment = new Comment();
                    comment.Id = id;
                    Comments.Access(comment, ObjectAction.Delete);
                }
            }
            // Rebinding reloads the current page so the deleted comments no longer show.
            GridDataBind();
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                CheckBox chk = e.Row.Cells[0].FindControl("check") as CheckBox;
                if (chk != null)
                {
                    // Collects the client id so the generated script can check or clear every row
                    // checkbox.
                    selects.AddControlId(chk.ClientID);
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox chk = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (chk != null)
                {
                    // Calls the function named in AttachChildControls with the header box's
                    // checked state.
                    chk.Attributes.Add("onclick", this.ClientID + "_checked(this.checked)");
                }
            }
        }

        protected void GridDataBind()
        {
            // Columns are cleared and rebuilt on each bind, so none from an earlier bind remain.
            InitGridView();
            ObjectSet set = Comments.GetComments(contentId, toPage.PageIndex, toPage.PageSize);
            // The pager gets the total count rather than the count on this page, so it can work
            // out how many pages exist.
            toPage.TotalData = set.TotalCount;
            gridView.DataSource = set.List;
            gridView.DataBind();
            string script = selects.Script();
            // The script is written only after binding, once every row checkbox id has been
            // collected.
            Context.Response.Write(script);
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            // The id key is what the delete handler reads for each checked row.
            gridView.DataKeyNames = new string[] { "id" };

            TemplateField checkbox = new TemplateField();
            checkbox.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            checkbox.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            checkbox.ItemStyle.Width = 30;
            gridView.Columns.Add(checkbox);

            HyperLinkField field = new HyperLinkField();
            // Each subject link's address uses the comments URL as a format string with the
            // comment id as its argument; the user column does the same with userid.
            field.DataNavigateUrlFields = new string[] { "id" };
            field.DataNavigateUrlFormatString = Urls.GetUrl("comments");
            field.DataTextField = "Subject";
            field.ItemStyle.Width = 120;
            field.HeaderText = MContext.GetString("cpt_subject");
            gridView.Columns.Add(field);

            BoundField bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_body");
            bf.DataField = "content";
            gridView.Columns.Add(bf);

            field = new HyperLinkField();
            field.DataNavigateUrlFields = new string[] { "userid" };
            field.DataNavigateUrlFormatString = Urls.GetUrl("userinfo");
            field.ItemStyle.Width = 100;
            field.DataTextField = "username";
            field.Target = "_blank";
            field.HeaderText = MContext.GetString("cpt_user");
            gridView.Columns.Add(field);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_dateline");
            bf.DataField = "dateline";
            bf.ItemStyle.Width = 120;
            gridView.Columns.Add(bf);
        }
    }
}
