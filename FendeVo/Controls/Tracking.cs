/*
 * Renders as a literal whose text is a counter or status line chosen by the comma-separated "key"
 * request value. Supported keys are total views (which increments the count), comment count, view
 * count, the current user greeting and site statistics. Every key overwrites Text, so only the
 * last one listed shows. Any exception replaces Text with the exception's string.
 */
namespace FendeVo.Controls
{
    using Meta.Web;
    using Meta;
    using Meta.Web.Controls;
    using Meta.Controls;
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Content = FendeVo.Content;

    public class Tracking : Literal
    {
        protected override void OnLoad(EventArgs e)
        {
            string keys = this.Page.Request["key"];
            if (string.IsNullOrEmpty(keys))
            {
                // Returning here also skips base.OnLoad.
                return;
            }
            try
            {
                foreach (string key in keys.Split(new char[] { ',' }))
                {
                    string item = key.ToLower();
                    Content content;
                    if (item == "totalview")
                    {
                        // A missing or malformed "id" makes the Guid constructor throw, and the
                        // outer catch handles it.
                        Guid contentId = new Guid(this.Page.Request["id"]);
                        string contentType = this.Page.Request["type"];
                        // The view count is incremented before it is re-read, so the displayed
                        // number includes this request.
                        Contents.UpdateTotalView(contentType, contentId);
                        content = Contents.GetContent(contentType, contentId, false);
                        this.Text = content.TotalView.ToString();
                    }
                    else if (item == "commentcount")
                    {
                        // Unlike "totalview", this branch looks content up by an integer id and
                        // reads its type from "t".
                        int contentId = Utils.ToInt(this.Page.Request["id"]);
                        string contentType = this.Page.Request["t"];
                        content = Contents.GetContent(contentType, contentId);
                        if (content == null)
                        {
                            // When the content is not found, the encoded type and the id are
                            // echoed back instead of a count.
                            this.Text = HttpUtility.HtmlEncode(contentType) + " " + contentId.ToString();
                        }
                        else
                        {
                            this.Text = content.TotalReply.ToString();
                        }
                    }
                    else if (item == "viewcount")
                    {
                        int contentId = Utils.ToInt(this.Page.Request["id"]);
                        string contentType = this.Page.Request["t"];
                        try
                        {
                            content = Contents.GetContent(contentType, contentId);
                            if (content != null)
                            {
                                this.Text = content.TotalView.ToString();
                            }
                        }
                        catch
                        {
                            // A lookup failure is caught locally and shows the content type, so
                            // later keys still run.
                            this.Text = "contenttype=" + HttpUtility.HtmlEncode(contentType);
                        }
                    }
                    else if (item == "currentuser")
                    {
                        if (MContext.Current.IsAuthenticated)
                        {
                            // The "y" request value is a format string whose {0} receives the user
                            // name. The whole result is HTML-encoded.
                            this.Text = HttpUtility.HtmlEncode(string.Format(MContext.Current.Context.Request["y"], MContext.Current.UserName));
                        }
                        else
                        {
                            this.Text = HttpUtility.HtmlEncode(MContext.Current.Context.Request["n"]);
                        }
                    }
                    else if (item == "statistic")
                    {
                        Statistic current = Statistic.Current;
                        string format = MContext.Current.Context.Request["f"];
                        if (string.IsNullOrEmpty(format))
                        {
                            // Default layout: {0} online, {1} registered online, {2} guests, {3}
                            // today's visits, {5} today's content, {4} total visits, {7} total
                            // members and {6} total content.
                            format = "<a href='/utility/onlinelist.aspx' target='_blank'><b>在线会员:</b></a>{0}人在线,{1}会员,{2}游客 &nbsp;  <b>今天:</b>{3}访问,{5}内容 &nbsp; <b>网站:</b>{4}访问,{7}会员,{6}内容";
                            this.Text = string.Format(format, new object[] { current.Onlines, current.Registed, current.Anonymity, current.TodayOnlines, current.TotalOnlines, current.TodyContents, current.TotalContents, current.TotalUsers });
                        }
                        else
                        {
                            // A caller-supplied "f" format is applied to the statistic object by
                            // the formatting helper instead of the positional default.
                            this.Text = Meta.Formatting.TypeFormatting.Format(current, format);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                this.Text = exception.ToString();
            }
            base.OnLoad(e);
        }
    }
}
