/*
 * Shows the comments on the shop of the signed-in administrator, with each comment's replies
 * rendered inside it. On load, the control first checks for an admin session. It then loads the
 * shop whose content id equals the admin id and fetches one page of that shop's comments. Paging
 * comes from a Pagination control found by the PageControl id, and the total count is written back
 * to it. Before binding, the replies of each comment are formatted and stored in its "reply"
 * field, so ItemFormatString can place them. Settings persist in ViewState and fall back to
 * defaults when unset.
 */
using System;
using System.Web;
using System.ComponentModel;
using System.Web.UI;

using Meta;
using Meta.Controls;
using Meta.Data;
using Meta.Formatting;
using Meta.Passport;
using Meta.Contents;

namespace Meta.Member.Controls
{
    /// <summary>
    /// Lists comments on the shop of the current administrator session, with replies rendered into
    /// each item's "reply" field.
    /// </summary>
    public class CommentListControl : MetaDataList
    {
        protected override void OnLoad(EventArgs e)
        { 
            base.OnLoad(e);

            // The lookup goes through Parent, so the pager must sit in this control's naming
            // container.
            Pagination pg = Parent.FindControl(PageControl) as Pagination;

            // Without a pager -1 is passed for page index and size.
            int pageIndex = -1, pageSize = -1;
            if (pg != null)
            {
                pageIndex = pg.PageIndex;
                pageSize = pg.PageSize;
            }

            if (!Authentication.IsAdmin)
            {
                PageHelper.GoHistory();
            }

            if (!Authentication.IsAdmin)
            {
                // Response.Redirect(string) ends the response by default, so non-admins never
                // reach the query below.
                Page.Response.Redirect("default.aspx");
            }

            int admin = Authentication.AdminId;
            // The admin id is used as the shop's content id, as set by ShopListControl's callback.
            Shop shop = Accessor.GetContent("shop", admin) as Shop;

            ObjectSet ret = Comments.GetComments(shop.ContentId, pageIndex, pageSize, true);
            if (pg != null)
            {
                // The total is set after the query so the pager counts every matching comment, not
                // just this page.
                pg.TotalData = ret.TotalCount;
            }
            ItemFormatString = ResourceLoader.Replace(ItemFormatString);

            string child;
            foreach (Comment el in ret.List)
            {
                // Reset per parent so one comment's replies never carry into the next; with no
                // replies, "reply" is empty.
                child = "";
                // Child comments are formatted with ChildFormatString and joined into one string
                // for the parent's template.
                foreach (Comment cm in el.Childs)
                {
                    child += TypeFormatting.Format(cm, this.ChildFormatString);
                } 

                el["reply"] = child; 
            }

            this.DataSource = ret.List;

            this.DataBind();
        }

        [DefaultValue((string)null), Category("Appearance"), PersistenceMode(PersistenceMode.InnerProperty), MergableProperty(false)]
        public string ChildFormatString
        {
            get
            {
                object obj = this.ViewState["ChildFormatString"];
                if (obj != null)
                {
                    return (string)obj;
                }
                return "";
            }
            set { this.ViewState["ChildFormatString"] = value; }
        }

        public string PageControl
        {
            get
            {
                object obj = this.ViewState["PageControl"];
                if (obj != null)
                {
                    return (string)obj;
                }
                // Defaults to "topage" when no pager id is set.
                return "topage";
            }
            set { this.ViewState["PageControl"] = value; }
        }

        public string PollParams
        {
            get
            {
                object obj = this.ViewState["PollParams"];
                if (obj != null)
                {
                    return (string)obj;
                }
                return "";
            }
            set { this.ViewState["PollParams"] = value; }
        }
    }
}
