/*
 * Lists the current member's contents of one content type, in one channel and one approval state,
 * as a paged grid. The page has state tabs, keyword search, bulk delete, and per-row edit and
 * reply links. OnLoad reads t, c, s and w from the query string, wires the events and calls
 * GridDataBind. GridDataBind rebuilds the columns through InitGridView and binds one page of data
 * from Accessor. gridView_RowDataBound turns raw field values into icons, tooltips and links, and
 * collects each row checkbox id into selects, whose script is registered after binding.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Controls;
using Meta.Web;
using Meta.Web.UI;
using Meta.Data;
using Meta.Passport;
using Meta.Contents;
using System.Collections.Generic;
using System.Text;

namespace Meta.Member
{
    /// <summary>
    /// 列表。
    /// </summary>
    public class Contents : FormPage
    {
        protected GridView gridView;
        protected Pagination toPage;
        protected Button btSearch;
        protected Button btDelete;
        protected TextBox txtKey;
        protected Literal slink0;
        protected Literal slink1;
        protected Literal slink2;
        protected Literal slink3;
        protected HyperLink addlink;

        /// <summary>
        /// Collects the client ids of the row checkboxes during binding. Its script, named by
        /// FunctionName, lets the header checkbox toggle them all.
        /// </summary>
        private Web.UI.CheckedScript selects;
        /// <summary>
        /// Code of the selected content type. It is passed to every Accessor call and to the
        /// fallback view link.
        /// </summary>
        private string typeCode;
        private ApproveState state;
        /// <summary>
        /// Content type config chosen by query value t, or the default type. Its ID goes into every
        /// link back to this page.
        /// </summary>
        private PluginItem pulg;
        /// <summary>
        /// Channel id from query value c. A negative value switches the add link to the popup post
        /// page.
        /// </summary>
        private int chId;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // s defaults to 2, the third tab. The value -1, or anything above 3, falls back to
            // Allow.
            int tempState = MContext.GetIntFromQueryString("s", 2);
            state = (ApproveState)tempState;
            if (state == (ApproveState)(-1) || tempState > 3)
            {
                state = ApproveState.Allow;
            }
            // A missing or unknown t gives null here, which is then replaced by the default type.
            this.pulg = ContentConfig.GetConfig().Get(MContext.GetIntFromQueryString("t"));
            chId = MContext.GetIntFromQueryString("c");
            if (pulg == null)
            {
                pulg = ContentConfig.DefaultType();
            }
            if (pulg == null)
            {
                PageHelper.ShowDialog(ResourceLoader.GetString("did not find configuration types"), true);
            }
            typeCode = pulg.Code;
            // Tab i shows the state whose integer value is i, so the labels must stay in the order
            // draft, wait, allow, deny.
            var ss = new Literal[4] { slink0, slink1, slink2, slink3 };
            var slns = new string[4] { ResourceLoader.GetString("approvestate.draft"), ResourceLoader.GetString("approvestate.wait"), ResourceLoader.GetString("approvestate.allow"), ResourceLoader.GetString("approvestate.deny")};

            for (int i = 0; i < 4; i++)
            {
                System.Web.UI.WebControls.Literal ln = ss[i];
                // The current tab is rendered without a target. The others link back to this page
                // with the same t and c, and with s set to their index.
                if (i == (int)state)
                {
                    ln.Text = "<li class='menuon'><a href='javascript:void(0)'>" + slns[i] + "</a></li>";
                }
                else
                {
                    ln.Text = "<li><a href='" + MContext.RawPath + "?t=" + pulg.ID + "&c=" + chId + "&s=" + i + "'>" + slns[i] + "</a></li>";
                }
            }
            // The box is filled only on the first request, so a posted keyword is not overwritten
            // before btSearch_Click reads it.
            if (!this.Page.IsPostBack)
            {
                txtKey.Text = MContext.GetQueryString("w");
            }
            //pagination
            this.toPage.PageSize = SiteConfig.GetConfig().PageSize;
            //事件注册
            btSearch.Click += new EventHandler(btSearch_Click);
            // Delete is wired only for draft, waiting and denied items. In the Allow tab the
            // button is hidden instead.
            if (state == ApproveState.Draft || state == ApproveState.Wait || state == ApproveState.Deny)
            {
                btDelete.Click += new EventHandler(btDelete_Click);
            }
            else
            {
                btDelete.Visible = false;
            }

            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            // The browser confirm must return true before the postback that raises btDelete_Click
            // is sent.
            btDelete.Attributes.Add("onclick", "return confirm('" + ResourceLoader.GetString("确定要删除") + "?');");
            // With a negative channel, the add link opens a popup post form for this type.
            // Otherwise it goes to the content editor for channel chId, with the current path and
            // query passed as ret.
            if (chId < 0)
            {
                addlink.NavigateUrl = "javascript:showPopWin('space-app-post.aspx?t="+pulg.ID+"&p=3',400,200,null)";
            }
            else
            {
                addlink.NavigateUrl = this.ResolveUrl("~/space-app-content.aspx") + "?cid=" + chId + "&ret=" + 
                Page.Request.Url.PathAndQuery;
            }
            // Created before GridDataBind because RowDataBound adds each row checkbox to it. The
            // function name must match the header onclick set there.
            selects = new Meta.Web.UI.CheckedScript();
            selects.FunctionName = this.ClientID + "_checked";
            
             // Runs on every request, postbacks included, so the grid is rebuilt before any click
             // handler runs.
             GridDataBind();
        }
        private void btDelete_Click(object sender, EventArgs e)
        {
            // Row i and DataKeys[i] share an index, so the key read below belongs to the checked
            // row.
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                var test = row.Cells[0].FindControl("check") as CheckBox;
                if (test != null && test.Checked)
                {
                    // The first data key is contentId, and it must be a Guid string or the
                    // constructor throws.
                    Guid id = new Guid(gridView.DataKeys[i].Value.ToString());
                    var content = Accessor.GetContent(typeCode, id);
                    // Waiting items need permission code 4 on their channel. Without it, a dialog
                    // names the channel and subject and the row is left alone.
                    if (state == ApproveState.Wait &&!Permissions.Validate(content.ChannelId, 4))
                    {
                        PageHelper.ShowDialog(ResourceLoader.GetString("you do not have permission to operate")+":"+content.ChannelName+":"+content.Subject, "");
                    }
                    else
                    {
                        Meta.Contents.Accessor.Access(content, ActionType.Delete);
                    }
                }
            }

            // Rebinding after the deletes shows only the remaining rows.
            GridDataBind();
        }
        private void btSearch_Click(object sender, EventArgs e)
        {
            {
                // The search becomes a GET request carrying type, channel, state and the
                // url-encoded keyword. GridDataBind then reads the keyword back from w on the next
                // request.
                string url = MContext.RawPath;
                url += "?t="+ pulg.ID;
                url += "&c=" + chId;
                url += "&s=" + ((int)state).ToString();
                url += "&w=" + HttpUtility.UrlEncode(txtKey.Text);
                Page.Response.Redirect(url);
            }

        }
        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                Meta.Contents.Content content = e.Row.DataItem as Meta.Contents.Content;
                // Column 1 is an ImageField bound to Recommends with format {0}, so ImageUrl holds
                // the raw recommends text and not an image path.
                var img = e.Row.Cells[1].Controls[0] as Image;
                if (!string.IsNullOrEmpty(img.ImageUrl))
                {
                    string tooltip = "";
                    // Each part separated by '|' is parsed as a dictionary id, and each id at or
                    // above zero is looked up by name. For example, '|3|5|' gives the names of ids
                    // 3 and 5 joined by spaces as the tooltip, and the icon becomes rec.gif.
                    string[] recs = img.ImageUrl.Split('|');
                    foreach (string rec in recs)
                    {
                        int recnum = TypeParse.ToInt(rec);
                        if (recnum > -1)
                        {
                            string rect = Dictionarys.IDToName(recnum);
                            if (!string.IsNullOrEmpty(rect))
                                tooltip += rect + " ";
                        }
                    }
                    img.Attributes.Add("title", tooltip);
                    img.ImageUrl = Locations.Fomat("~/[adminpath]/images/rec.gif");
                }
                else
                {
                    // Without recommends, the norec icon is shown.
                    img.ImageUrl = Locations.Fomat("~/[adminpath]/images/norec.gif");
                    img.Visible = true;
                }
                // Column 2 carries SortOrder the same way. A positive number is shown as the sor
                // icon, with the number as its tooltip.
                img = e.Row.Cells[2].Controls[0] as Image;
                if (TypeParse.ToInt(img.ImageUrl) > 0)
                {
                    img.Attributes.Add("title", img.ImageUrl);
                    img.ImageUrl = Locations.Fomat("~/admin/images/sor.gif");
                }
                else
                {
                    img.ImageUrl = Locations.Fomat("~/admin/images/nosor.gif");
                    img.Visible = true;
                }
                // Values[1] is the color key and Values[0] is the contentId, in the order set by
                // DataKeyNames in InitGridView.
                string color = gridView.DataKeys[e.Row.RowIndex].Values[1].ToString();
                var lnk = e.Row.Cells[3].Controls[0] as HyperLink;
                // Rows without a pageurlb get a link built by Urls.FormatUrl from the contentId
                // and the type code.
                if (lnk.NavigateUrl == "")
                {
                    lnk.NavigateUrl = Urls.FormatUrl("cpv", gridView.DataKeys[e.Row.RowIndex].Values[0], typeCode);
                }
                if (!string.IsNullOrEmpty(color))
                {
                    lnk.Text = "<font color = '" + gridView.DataKeys[e.Row.RowIndex].Values[1].ToString() + "'>" + lnk.Text + "</font>";
                }
                // Outside the draft and denied states, the edit link in column 6 is disabled
                // unless the user has permission code 2 on the item's channel.
                if (content.State != ApproveState.Draft && content.State != ApproveState.Deny)
                {
                    if (!Permissions.Validate(content.ChannelId, 2))
                    {
                        (e.Row.Cells[6].Controls[0] as HyperLink).Enabled = false;
                    }
                }
                // Each row checkbox client id is collected so the select-all script can reach it.
                CheckBox check = (CheckBox)e.Row.Cells[0].FindControl("check");
                if (check != null)
                {
                    selects.AddControlId(check.ClientID);
                }

            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {

                // The header checkbox calls the function whose name OnLoad built from ClientID
                // plus _checked.
                var allc = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (allc != null)
                {
                    allc.Attributes.Add("onclick", this.ClientID + "_checked(this.checked)");
                }
            }


        }
        protected void GridDataBind()
        {
            // Columns are cleared and rebuilt on every bind, so the cell indexes used in
            // RowDataBound follow the order in which InitGridView adds them.
            this.InitGridView();
            int uid = Users.CurrentUser.UserId;
            // The keyword comes from the query string and not from txtKey, so only a redirected
            // search changes the result.
            string key = this.Page.Server.UrlDecode(MContext.GetQueryString("w"));
            ObjectSet set = null;
            // Members get their own items, filtered by user, channel, state and keyword.
            // Administrators query by admin id and channel with a raw state filter, and the
            // keyword is not passed.
            if (!Authentication.IsAdmin)
            {
                set = Accessor.GetContents(typeCode, uid, chId, state, key, toPage.PageIndex, toPage.PageSize, new SortOrder());
            }
            else
            {
                int cid = chId;
                set = Accessor.GetContents(typeCode, Authentication.AdminId, new int[] { cid }, null, -1, DateTime.MinValue, DateTime.MinValue, "state="+(int)state, toPage.PageIndex, toPage.PageSize, new SortOrder());
            }
            // The total count drives the pager. The list holds only the current page.
            this.toPage.TotalData = set.TotalCount;
            this.gridView.DataSource = set.List;
            this.gridView.DataBind();
            // The script is taken after DataBind so it includes every row checkbox. The block is
            // registered once per page, under this type's full name.
            string script = selects.Script();
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(this.GetType().FullName))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.GetType().FullName, script);
            }
        }
        protected void InitGridView()
        {
            this.gridView.AutoGenerateColumns = false;
            this.gridView.Columns.Clear();
            // The order matters: RowDataBound reads contentId as Values[0] and color as Values[1],
            // and btDelete_Click parses the first key as a Guid.
            this.gridView.DataKeyNames = new string[2] { "contentId", "color" };
            TemplateField check = new TemplateField();
            check.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            check.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            check.ItemStyle.Width = 30;
            gridView.Columns.Add(check);
            // Image fields with format {0} copy the raw Recommends and SortOrder values into
            // ImageUrl, and RowDataBound then replaces them with icons.
            ImageField rb = new ImageField();
            rb.DataImageUrlField = "Recommends";
            rb.DataImageUrlFormatString = "{0}";
            rb.ItemStyle.Width = 20;
            rb.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(rb);
            rb = new ImageField();
            rb.DataImageUrlField = "SortOrder";
            rb.DataImageUrlFormatString = "{0}";
            rb.ItemStyle.Width = 20;
            rb.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(rb);
            // The subject link opens pageurlb in a new window. An empty pageurlb is filled in by
            // RowDataBound.
            HyperLinkField hf = new HyperLinkField();
            hf.DataNavigateUrlFields = new string[] { "pageurlb" };
            hf.DataNavigateUrlFormatString = "{0}";
            hf.Target = "_blank";
            hf.DataTextField = "Subject";
            hf.HeaderText = ResourceLoader.GetString("Subject");
            gridView.Columns.Add(hf);
            BoundField bf = new BoundField();
            bf.HeaderText = ResourceLoader.GetString("Channel");
            bf.DataField = "channelname";
            bf.ItemStyle.Width = 80;
            gridView.Columns.Add(bf);
            bf = new BoundField();
            bf.HeaderText = ResourceLoader.GetString("Dateline");
            bf.DataField = "dateline";
            bf.ItemStyle.Width =120;
            gridView.Columns.Add(bf);
            // This is the edit column at index 6, which RowDataBound may disable.
            hf = new HyperLinkField();
            hf.DataNavigateUrlFields = new string[] { "channelid", "contentId" };
            hf.DataNavigateUrlFormatString = this.ResolveUrl("~/space-app-content.aspx?cid={0}&gid={1}");
            hf.Text =ResourceLoader.GetString("Edit");
            hf.ItemStyle.Width = 30;
            hf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(hf);


            hf = new HyperLinkField();
            hf.DataNavigateUrlFields = new string[] { "contentId", "contenttype" };
            // In the return path, '&' is replaced by '^' so the path stays a single query value
            // inside the reply link.
            hf.DataNavigateUrlFormatString = this.ResolveUrl("~/space-app-comments.aspx?gid={0}&t={1}&ret=" +
                		Page.Request.Url.PathAndQuery.Replace("&","^"));
            hf.Text = "回复";
            hf.ItemStyle.Width = 30;
            hf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(hf);

        }

    }
}
