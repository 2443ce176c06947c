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
            string str = this.Page.Request["key"];
            if (string.IsNullOrEmpty(str))
            {
                return;
            }
            try
            {
                foreach (string str2 in str.Split(new char[] { ',' }))
                {
                    string str3 = str2.ToLower();
                    Content content;
                    if (str3 == "totalview")
                    {
                        Guid contentId = new Guid(this.Page.Request["id"]);
                        string contentType = this.Page.Request["type"];
                        Contents.UpdateTotalView(contentType, contentId);
                        content = Contents.GetContent(contentType, contentId, false);
                        this.Text = content.TotalView.ToString();
                    }
                    else if (str3 == "commentcount")
                    {
                        int num2 = Utils.ToInt(this.Page.Request["id"]);
                        string str5 = this.Page.Request["t"];
                        content = Contents.GetContent(str5, num2);
                        if (content == null)
                        {
                            this.Text = HttpUtility.HtmlEncode(str5) + " " + num2.ToString();
                        }
                        else
                        {
                            this.Text = content.TotalReply.ToString();
                        }
                    }
                    else if (str3 == "viewcount")
                    {
                        int num3 = Utils.ToInt(this.Page.Request["id"]);
                        string text = this.Page.Request["t"];
                        try
                        {
                            content = Contents.GetContent(text, num3);
                            if (content != null)
                            {
                                this.Text = content.TotalView.ToString();
                            }
                        }
                        catch
                        {
                            this.Text = "contenttype=" + HttpUtility.HtmlEncode(text);
                        }
                    }
                    else if (str3 == "currentuser")
                    {
                        if (MContext.Current.IsAuthenticated)
                        {
                            this.Text = HttpUtility.HtmlEncode(string.Format(MContext.Current.Context.Request["y"], MContext.Current.UserName));
                        }
                        else
                        {
                            this.Text = HttpUtility.HtmlEncode(MContext.Current.Context.Request["n"]);
                        }
                    }
                    else if (str3 == "statistic")
                    {
                        Statistic current = Statistic.Current;
                        string str6 = MContext.Current.Context.Request["f"];
                        if (string.IsNullOrEmpty(str6))
                        {
                            str6 = "<a href='/utility/onlinelist.aspx' target='_blank'><b>在线会员:</b></a>{0}人在线,{1}会员,{2}游客 &nbsp;  <b>今天:</b>{3}访问,{5}内容 &nbsp; <b>网站:</b>{4}访问,{7}会员,{6}内容";
                            this.Text = string.Format(str6, new object[] { current.Onlines, current.Registed, current.Anonymity, current.TodayOnlines, current.TotalOnlines, current.TodyContents, current.TotalContents, current.TotalUsers });
                        }
                        else
                        {
                            this.Text = Meta.Formatting.TypeFormatting.Format(current, str6);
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
