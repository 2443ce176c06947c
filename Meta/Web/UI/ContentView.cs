/*
 * Shows one content record as a two-column table of property names and values, followed by its
 * channel's extended fields. OnLoad loads the record from the "gid" and "t" query values into ct,
 * and sends the user to an error page if the record is missing or not viewable. RenderContents
 * then reads ct through reflection and adds one row per value.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using Meta.Contents;
using Content = Meta.Contents.Content;
using Meta.Controls;
using Meta.Data;
using Meta.Passport;

namespace Meta.Web.UI
{
    /// <summary>
    /// 系统内容查看页
    /// </summary>
    public class ContentView : Table
    {
        /// <summary>
        /// Property names left out of the table even though they can be read and written.
        /// </summary>
        static string[] skippedProperties = new string[] { "Color", "Recommends"
            , "SortOrder", "TotalPoll", "State"
            , "TitleStyle", "Poll", "AutoDescription"
            , "PageIndex", "Item" };


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Guid gid = MContext.GetGuidFromQueryString("gid");
            string type = MContext.GetQueryString("t");
            ct = Accessor.GetContent(type, gid);
            if (ct == null)
                PageHelper.RedirectErrorPage(ResourceLoader.GetString("data not exist"));
            // Viewing needs the channel view permission, but the record's own author may view it
            // without that permission.
            if (!Validator.Validate(ct.ChannelId, PermissionItem.SelectChannel) && ct.UserId != Users.CurrentUser.UserId)
                PageHelper.RedirectErrorPage(ResourceLoader.GetString("No view permissions"));

        }
        private Content ct;
        protected override void RenderContents(System.Web.UI.HtmlTextWriter writer)
        {
            PropertyInfo[] properties = ct.GetType().GetProperties();

            foreach (PropertyInfo t in properties)
            {
                // Only properties with both a getter and a setter are listed; reading an indexer
                // such as Item with no arguments would throw, so it is skipped by name.
                if (!t.CanRead || !t.CanWrite || StringHelper.InArray(t.Name, skippedProperties, true))
                    continue;
                object temp = t.GetValue(ct, null);
                TableRow tr = new TableRow();
                TableHeaderCell thc = new TableHeaderCell();
                thc.Text = t.Name;
                thc.Width = 100;
                tr.Cells.Add(thc);
                TableCell td = new TableCell();
                // Values are HTML-encoded, and a null value gives an empty cell.
                td.Text = temp == null ? "" : System.Web.HttpUtility.HtmlEncode(temp.ToString());
                tr.Cells.Add(td);
                this.Controls.Add(tr);
            }
            // A null extension row adds nothing; otherwise each field shows its display name, and
            // its value is looked up by field name.
            ExtendRow extrow = DataExtend.GetExtendRow(ct.Id, ct.ChannelId,
                ct.Channel.ExtendId);
            if (extrow != null)
                foreach (ExtendField var in extrow.Fields)
                {
                    TableRow tr1 = new TableRow();
                    TableHeaderCell thc1 = new TableHeaderCell();
                    thc1.Text = var.ExtendName;
                    thc1.Width = 100;
                    tr1.Cells.Add(thc1);
                    TableCell td1 = new TableCell();
                    object temp1 = extrow[var.FieldName];
                    td1.Text = temp1 == null ? "" : System.Web.HttpUtility.HtmlEncode(temp1.ToString());
                    tr1.Cells.Add(td1);
                    this.Controls.Add(tr1);
                }

            // The rows must be added to Controls before this call so that the base table renders
            // them.
            base.RenderContents(writer);


        }
    }
}
