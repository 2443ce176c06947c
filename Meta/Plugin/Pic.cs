/*
 * Resolves a picture-set item and exposes it to the template. The item comes from the template's
 * current data, a single-page channel, a `contentid` attribute, or the template's ID, tried in
 * that order. It then sets paging and writes channel and item values into the template attributes
 * and view state. Postback requests arrive in CreateInstance using the id and type added by
 * PostBackUrl. For view counts, CreateInstance also records the item in a browsing-history cookie,
 * and it reports a permission result through its out string.
 */
using System;
using Meta.Web.UI;
using System.Web;
using Meta.Contents;
using Meta.Generating.Tags;
using System.Web.UI.WebControls;
using Content = Meta.Contents.Content;

namespace Meta.Plugin
{
    /// <summary>
    /// 图集
    /// </summary>
    public class Pic : DataView
    {
        public Pic() : base("") { }
        public Pic(string expression) : base(expression) { }
        public Pic(string att, string par)
            : base(att, par)
        {
        }

        /// <summary>
        /// Cookie name for browsing history. Each value is keyed by content type and holds a comma
        /// list of ids, newest first, capped at 20.
        /// </summary>
        public const string BROWSING_HISTORY_KEY = "browsing_history";

        #region DataView 成员

        protected override object GetProvider()
        {
            // Any exception during resolution, such as a bad GUID or a failed cast, ends in the
            // catch below and returns null.
            try
            {
                Content content = Template.CurrentData as Content;
                Channel channel = null;
                if (content != null)
                {
                    channel = content.Channel;
                }
                else
                {
                    //列表循环时为channel
                    channel = Template.CurrentData as Channel;
                    if (channel == null)
                    {
                        string schannelId = Template.Attributes["channelId"];
                        int channelId = TypeParse.ToInt(schannelId);
                        channel = Channels.GetChannel(channelId);
                    }
                    //处理单页
                    if (channel != null)
                    {
                        //单页的时候获取该页的稿件
                        if (channel.OnlyIndex)
                            content = channel.GetPage().GetContent();
                    }
                }
                if (channel != null)
                {
                    // `parentname` is set only when the channel has a parent id above 0 and that
                    // parent can be loaded.
                    Template.Attributes["channelname"] = channel.ChannelName;
                    if (channel.ParentId > 0)
                    {
                        Channel p = Channels.GetChannel(channel.ParentId);
                        if (p != null)
                            Template.Attributes["parentname"] = p.ChannelName;
                    }

                }
                
                if (content == null)
                {
                    string scid = Attributes["contentid"];

                    if (!string.IsNullOrEmpty(scid))
                    {
                        string t = Attributes["type"];
                        // `new Guid` throws on a non-GUID string, which leads to the null result
                        // via the catch.
                        content = Accessor.GetContent(t, new Guid(scid));
                    }
                    //以上方式未获取到项目，则使用在视图中获取项目的方式
                    if (content == null)
                    {
                        scid = Template.Attributes["ID"];
                        if (!string.IsNullOrEmpty(scid))
                        {
                            // Needs a resolved channel for its content type. A null channel or a
                            // non-numeric ID throws and also yields null.
                            int cid = int.Parse(scid);
                            content = Accessor.GetContent(ContentConfig.GetCode(channel.ContentType), cid);
                        }
                    }
                }
                if (content == null)
                {
                    return null;
                }

                // Pagesize defaults to 1. The cast requires the item to be a Picture, and anything
                // else fails through the catch.
                int pagesize = Attributes.GetInt("pagesize", 1);
                ((Picture)content).PageSize = pagesize;
                content.PageIndex = Template.PageIndex;

                if (content.HasMorePages)
                {
                    // Sets the template's more-pages flag only when the page count exceeds both 1
                    // and the current page index. For example, 5 pages at index 2 sets it, but at
                    // index 5 it does not.
                    if (content.PageCount > 1 && content.PageCount > Template.PageIndex)
                        Template.HasMorePages = true;
                    Template.Attributes["pagecount"] = content.PageCount.ToString();
                    Template.Attributes["pageall"] = content.PageCount.ToString();
                }

                // These view-state values describe the resolved item to later rendering stages.
                Template.ViewState["__channelid"] = content.ChannelId.ToString();
                Template.ViewState["__contentid"] = content.ContentId.ToString();
                Template.ViewState["__contenttype"] = content.ContentType;
                Template.ViewState["__subject"] = content.Subject;
                Template.Attributes["contentid"] = content.ContentId.ToString();
                Template.Attributes["description"] = content.Description;
                Template.Attributes["keywords"] = content.Tags;
                Template.Attributes["subject"] = content.Subject;
                // Falls back to the content's own channel when none was resolved earlier.
                if (channel == null)
                    channel = content.Channel;
                if (channel != null)
                    Template.Attributes["channelname"] = channel.ChannelName;
                return content;
            }
            catch
            { }
            return null;
        }

        protected override string CodeFormat(string tag)
        {
            // Compared case-insensitively; the "js" tag gets an external script element with {0}
            // as its src.
            if (tag.ToLower() == "js")
                return "<script  src='{0}' type='text/javascript'></script>";

            return base.CodeFormat(tag);
        }

        protected override string PostBackUrl()
        {
            // Adds id and type query parameters, which CreateInstance reads back as request["id"]
            // and request["type"].
            return base.PostBackUrl() + "?id={contentid}&type={contenttype}";
        }

        protected override object CreateInstance(HttpRequest request, out string result)
        {
            // `id` must be a GUID and `get` must be present, otherwise these lines throw.
            Guid id = new Guid(request["id"]);
            string type = request["type"];
            string para = request["get"].ToLower();
            // The third argument is true only for a "totalview" request.
            Content content = Accessor.GetContent(type, id, (para == "totalview"));
            result = "";

            //增加浏览记录
            if (para == "totalview")
            {
                HttpCookie cookie = HttpContext.Current.Request.Cookies[BROWSING_HISTORY_KEY];
                if (cookie == null)
                {
                    // A first visit creates a 30-day cookie holding just this id.
                    cookie = new HttpCookie(BROWSING_HISTORY_KEY);
                    cookie.Expires = DateTime.Now.AddDays(30);
                    cookie.Values.Add(content.ContentType, content.Id.ToString());
                }
                else
                {
                    // An id already in the list is left alone. Otherwise the new id is prepended,
                    // and if 20 ids are already stored the last one is cut first. For example, 20
                    // ids plus a new one still gives 20.
                    string val = cookie.Values[content.ContentType] == null ? "" : cookie.Values[content.ContentType].ToString();
                    string[] cids = val.Split(new char[] { ',' });
                    if (!StringHelper.InArray(content.Id.ToString(), cids, true))
                    {
                        if (cids.Length > 19)
                            val = val.Substring(0, val.LastIndexOf(','));
                        val = content.Id + "," + val;
                    }
                    cookie.Values[content.ContentType] = val;
                }
                HttpContext.Current.Response.AppendCookie(cookie);
            }

            // These counter requests skip the browse-permission check below.
            string[] add = new string[] { "totalview", "totalreply", "totalpoll" };

            int vp = TypeParse.ToInt(request["vp"]);

            // Runs only when vp is non-zero, the request is not a counter and Browse permission on
            // the channel is denied. In that case `result` becomes "get:" plus pf, the
            // HTML-decoded pm, or "*", in that order of preference; otherwise it stays empty.
            if (vp != 0 && !StringHelper.InArray(para, add, true) && !Meta.Passport.Permissions.Validate(content.ChannelId, Meta.Passport.AccessPermissions.Browse))
            {
                string pf = request["pf"];
                if (!string.IsNullOrEmpty(pf))
                {
                    result = "get:" + pf;
                }
                else
                {
                    string pm = request["pm"];
                    if (!string.IsNullOrEmpty(pm))
                        result = HttpUtility.HtmlDecode(pm);
                    else
                        result = "*";
                }
            }
            return content;
        }

        #endregion
    }
}
