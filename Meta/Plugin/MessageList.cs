/*
 * Admin control that lists the messages of one message group. It checks access, keeps only the
 * groups the user may see, and picks the current group from the gid query value (the first allowed
 * group when gid is negative). It shows that group as the title, with links to the other allowed
 * groups. It binds a paged grid with view and delete columns, adds site map nodes, and records the
 * page under the group's name in Personals.
 */
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.UI;
using Meta.Controls;
using Meta.Web;
using Meta.Contents;
using Meta.Data;
using Meta.Generating;
using Meta.Diagnostics;
using Meta.Passport;

namespace Meta.Plugin
{
    public class MessageList : BaseTemplateControl
    {
        private GridView gridView;
        private Pagination topage;
        /// <summary>
        /// AttachChildControls sets this field before GridDataBind reads it, so binding must not
        /// come earlier.
        /// </summary>
        private int gid;

        public MessageList()
        {
            FileUrl = UIUtils.ResolveControlUrl("plugin/msgs.ascx");
        }

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(PluginHelper.PermissionID, Message.OperateId);
            gid = MContext.GetIntFromQueryString("gid");
            EnumType et = Dictionarys.GetDDType("msggroup");
            List<EnumItem> groups = new List<EnumItem>();
            List<EnumItem> elst = Dictionarys.GetDDEnums("msggroup");
            foreach (EnumItem e in elst)
            {
                // The permission id for a group is its dictionary type ID plus 20000; Statistic
                // uses the same rule.
                if (Permissions.Validate(et.ID + 20000,e.Id))
                {
                    groups.Add(e);
                }
            }
            // With no allowed group, control goes to Permissions.RedirectOrExcpetion.
            if (groups.Count == 0)
                Permissions.RedirectOrExcpetion();
            EnumItem curGroup = null;
            if (gid < 0)
            {
                gid = groups[0].Id;
                curGroup = groups[0];
            }
            else
            {
                foreach (EnumItem e in groups)
                {
                    if (e.Id == gid)
                    {
                        curGroup = e;
                        break;
                    }
                }
                // A gid that is not among the allowed groups is refused the same way.
                if (curGroup == null) Permissions.RedirectOrExcpetion();
            }
            Literal title = this.FindControl("title") as Literal;
            Literal lts = this.FindControl("groups") as Literal;
            title.Text = curGroup.Code;
            foreach (EnumItem e in groups)
            {
                // The current group appears only as the title, so the links cover just the other
                // groups.
                if (e.Id != gid)
                {
                    lts.Text += "<li><a href='" + this.Page.Request.Path + "?gid=" + e.Id + "'>" + e.Code + "</a></li>";
                }
            }
            gridView = this.FindControl("gridView") as GridView;
            topage = this.FindControl("topage") as Pagination;
            topage.PageSize = SiteConfig.GetConfig().PageSize;
            // The handlers are attached before the first bind so that row formatting applies to
            // it.
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);
            GridDataBind();

            SiteMap.AddNode(GetLang("Manage") + " message");
            SiteMap.AddNode(curGroup.Code);
            Personals.Set(curGroup.Code, this.Page.Request.Url.PathAndQuery);
        }

        private void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // For a ButtonField, CommandArgument is the row index on the current page, and
            // DataKeys maps it to the message id.
            int idx = int.Parse(e.CommandArgument.ToString());
            int id = int.Parse(gridView.DataKeys[idx].Value.ToString());
            Message m = MessageAccess.GetMessage(id);
            // The message is loaded for any command, but only "_del" acts on it; the grid is
            // rebound either way.
            if (e.CommandName == "_del")
            {
                MessageAccess.Access(m, ActionType.Delete);
            }
            GridDataBind();
        }

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                Message m = e.Row.DataItem as Message;
                string t = "";
                // Example: State 1, no reply, TotalView 12 and Display true give the localized
                // "Settled", "unanswered", "hot:12" and "public", separated by three spaces each.
                if (m.State == 1)
                    t += GetLang("Settled");
                else
                    t += GetLang("Unsettled");
                if (string.IsNullOrEmpty(m.Reply))
                    t += "&nbsp;&nbsp;&nbsp;" + GetLang("unanswered");
                else
                    t += "&nbsp;&nbsp;&nbsp;" + GetLang("answered");
                t = t + "&nbsp;&nbsp;&nbsp;" + GetLang("hot") + ":" + m.TotalView;
                if(m.Display)
                    t = t + "&nbsp;&nbsp;&nbsp;" + GetLang("public");
                // Cells 4 and 6 are the Status column, which has no DataField, and the delete
                // ButtonField. They rely on the column order built in InitGridView.
                e.Row.Cells[4].Text +=  t;
                LinkButton lb = e.Row.Cells[6].Controls[0] as LinkButton;
                lb.Attributes.Add("onclick", "return confirm('" + GetLang("Are you sure you want to delete") + " message" + "? ');");
            }
        }

        protected void GridDataBind()
        {
            InitGridView();
            // The total count sets up the pager, and only the current page's rows are bound.
            ObjectSet objs = MessageAccess.GetMessages(gid, -1, -1, topage.PageIndex, topage.PageSize);
            topage.TotalData = objs.TotalCount;
            gridView.DataSource = objs.List;
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            // The columns are cleared first, because InitGridView runs on every bind, including
            // after a delete.
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "id" };
            BoundField f = new BoundField();
            f.HeaderText = "ID";
            f.DataField = "id";
            f.ItemStyle.Width = Unit.Pixel(50);
            gridView.Columns.Add(f);
            f = new BoundField();
            f.HeaderText = GetLang("Subject");
            f.DataField = "subject";
            gridView.Columns.Add(f);
            f = new BoundField();
            f.HeaderText = GetLang("Message", "Time");
            f.DataField = "createdate";
            f.ItemStyle.Width = Unit.Pixel(120);
            gridView.Columns.Add(f);
            f = new BoundField();
            f.HeaderText = "IP";
            f.DataField = "ipaddress";
            f.ItemStyle.Width = Unit.Pixel(100);
            gridView.Columns.Add(f);
            f = new BoundField();
            f.HeaderText = GetLang("Status");
            f.ItemStyle.Width = Unit.Pixel(200);
            gridView.Columns.Add(f);
            // View opens the message editor with the row id appended as id.
            HyperLinkField h = new HyperLinkField();
            h.DataNavigateUrlFields = new string[] { "id" };
            h.DataNavigateUrlFormatString = Urls.FormatUrl("editor", Message.EntityCode) + "&id={0}";
            h.Text = GetLang("View");
            h.ItemStyle.Width = Unit.Pixel(30);
            h.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(h);
            ButtonField b = new ButtonField();
            b.ButtonType = ButtonType.Link;
            b.CommandName = "_del";
            b.Text = GetLang("Delete");
            b.ItemStyle.Width = Unit.Pixel(30);
            b.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(b);
        }
    }
}
