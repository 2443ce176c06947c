/*
 * Templated search form that turns its inputs into a query string and sends the browser to the
 * results page. AttachChildControls finds the template's controls, prefills them from the
 * SearchQuery parsed from the current query string, and wires up the button. search_Click copies
 * the inputs back into that same query object, serializes it, and navigates according to Target.
 * Every control except txtKey and search may be absent from the template.
 */
using System;
using System.Web;
using Meta.Web;
using Meta;
using System.Web.UI;
using System.Web.UI.WebControls;
using HtmlTextWriter = System.Web.UI.HtmlTextWriter;
using Meta.Web.Controls;
using Meta.Controls;
namespace FendeVo.Controls
{
    public class SearchControl : BaseTemplateControl
    {
		DropDownList contenttype;
		ChannelLinkageList channelList;
		TextBox txtKey;
		TextBox txtUser;
		DropDownCalendar beginDate;
		DropDownCalendar endDate;
		Button search;
		SearchQuery query;
        public SearchControl()
        {
            // Gets the template from the theme lookup, with the built-in path as the fallback.
            base.FileUrl = Templates.GetTemplate("searchcontrol.ascx", "~/themes/controls/searchcontrol.ascx");
        }

        /// <summary>
        /// 指定查询结果页地址，如果为空则为当前页
        /// </summary>
        public string ResultUrl
        {
            get
            {
                object o = ViewState["ResultUrl"];
                if (o != null)
                {
                    return (string)o;
                }
                return "~/search.aspx";
            }
            set
            {
                ViewState["ResultUrl"] = value;
            }
        }

        /// <summary>
        /// 跳转时的打开位置，默认为当前框架中
        /// </summary>
        public string Target
        {
            get
            {
                object o = ViewState["Target"];
                if (o != null)
                {
                    return (string)o;
                }
                return "";
            }
            set
            {
                ViewState["Target"] = value;
            }
        }

		protected override void AttachChildControls()
		{
			contenttype = FindControl("contenttype") as DropDownList;
			txtKey = FindControl("txtKey") as TextBox;
			search = FindControl("search") as Button;
			txtUser = FindControl("txtUser") as TextBox;
			channelList = FindControl("channelList") as ChannelLinkageList;
			beginDate = FindControl("beginDate") as DropDownCalendar;
			endDate = FindControl("endDate") as DropDownCalendar;
			Meta.Web.CurrentContext mContext = MContext.Current;
			query = FendeVo.SearchIndexs.GetSearchQueryFromQueryString(mContext.QueryString);
			txtKey.Text = query.QueryText;
			if (contenttype != null && query.ContentsToSearch != null && query.ContentsToSearch.Length > 0)
			{
				// Only the first content type of the parsed query is shown.
				contenttype.SelectedValue = query.ContentsToSearch[0];
			}
			if (beginDate != null)
			{
                // Replaces any start date from the query, so the form always opens six months
                // back.
                beginDate.Value = DateTime.Today.AddMonths(-6);//搜索的时间范围
			}
			// The handler is attached here, so the click is handled only once the template
			// controls are attached.
			search.Click += new EventHandler(search_Click);
		}

		void search_Click(object sender, EventArgs e)
		{
			// ResultUrl must carry no query of its own, since ? is appended to it.
			string url = ResultUrl + "?";
			// Index 0 counts as no selection and leaves the parsed content types unchanged.
			if (contenttype != null && contenttype.SelectedIndex > 0)
			{
				query.ContentsToSearch = new string[] { contenttype.SelectedValue };
			}
			if (beginDate != null)
			{
				// Dates are set only when beginDate exists; without endDate, the end date is now.
				query.StartDate = beginDate.Value;
				if (endDate != null)
					query.EndDate = endDate.Value;
				else
					query.EndDate = DateTime.Now;
			}
			if (channelList != null)
			{
				// channelList.Value is expected to be a boxed int.
				query.ChannelsToSearch = new int[] { (int)channelList.Value };
			}
			if (txtUser != null && txtUser.Text != "")
			{
				query.UserNamesToSearch = new string[] { txtUser.Text };
			}
			query.QueryText = txtKey.Text;
			url += FendeVo.SearchIndexs.SearchQueryString(query);
			// An empty target means a server redirect in the current frame.
			if (Target == "")
			{
				Context.Response.Redirect(url);
				return;
			}
			if (Target == "_blank")
			{
				// _blank and _parent need client script, so they write a script block into the
				// response instead of redirecting.
				Context.Response.Write("<script type='text/javascript'>window.open('" + ResolveUrl(url) + "')</script>");
				return;
			}
			if (Target == "_parent")
			{
				Context.Response.Write("<script type='text/javascript'>window.parent.location.href ='" + ResolveUrl(url) + "'</script>");
				return;
			}
			// Any other target falls back to a plain redirect.
			Context.Response.Redirect(url);
		}
    }
}
