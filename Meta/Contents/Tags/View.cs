/*
 * Resolves the content item for a detail view and publishes its channel, ids, subject, description
 * and tags to the template and its view state. On script callbacks, CreateInstance loads the
 * content by Guid, can record the item in a browsing-history cookie, and can check visit
 * permission. It reports the outcome through result while still returning the content.
 */
namespace Meta.Contents.Tags
{
    using System;
    using System.Web;
    using System.Web.UI;
    using Meta.Generating;
    using Meta.Generating.Tags;

    public class View : DataView
    {
        /// <summary>
        /// The cookie keeps one subkey per content type, holding comma-separated ids with the
        /// newest first.
        /// </summary>
        public const string BROWSING_HISTORY_KEY = "browsing_history";
        #region constructor and destructor
        public View() : base("") { }

        public View(string expression) : base(expression) { }

        public View(string att, string par) : base(att, par) { }

        #endregion

        protected override object GetProvider()
        {
            try
            {
                // Resolution order: the template's current data as a Content; otherwise a channel
                // from the current data or from channelId, whose page supplies the content only
                // for OnlyIndex channels; then the contentid attribute as a Guid; then the numeric
                // ID attribute.
                Content content =Template.CurrentData as Content;
                Channel cn=null;
                if (content != null)
                {
                    cn = content.Channel;
                }
                else
                {
                    cn=Template.CurrentData as Channel;
                    if(cn==null)
                    {
                        string channelid = Template.Attributes["channelId"];
                        int _id = TypeParse.ToInt(channelid);
                        cn = Channels.GetChannel(_id);
                    }
                    if (cn != null)
                    {
                        if (cn.OnlyIndex)
                        {
                            content = cn.GetPage().GetContent();
                        }
                    }
                }
                if (cn != null)
                {
                    // channelname and parentname are published whenever a channel is found, even
                    // if no content is found afterwards.
                    Template.Attributes["channelname"] = cn.ChannelName;
                    if (cn.ParentId > 0)
                    {
                        Channel up = Channels.GetChannel(cn.ParentId);
                        if (up != null)
                        {
                            Template.Attributes["parentname"] = up.ChannelName;
                        }
                    }
                }
                if (content == null)
                {
                    string id = Attributes["contentid"];
                    string type = Attributes["type"];
                    if (!string.IsNullOrEmpty(id))
                    {
                        // A malformed Guid here, or a non-numeric ID with int.Parse below, throws;
                        // the outer catch turns this into a null result.
                        content = Accessor.GetContent(type, new Guid(id));
                    }
                    if (content == null)
                    {
                        id = Attributes["ID"];
                        if (!string.IsNullOrEmpty(id))
                        {
                            int _id = int.Parse(id);
                            content = Accessor.GetContent(type, _id);
                        }
                    }
                }
                if (content == null)
                    return null;
                content.LoadExtendData();
                // pagesize defaults to 1. The view-state entries keep the channel, id, type and
                // subject for later use on the page, while the attributes feed template
                // placeholders.
                int pageSize = Attributes.GetInt("pagesize", 1);
                content.PageSize = pageSize;
                content.PageIndex = Template.PageIndex;
                Template.ViewState["__channelid"] = content.ChannelId.ToString();
                Template.ViewState["__contentid"] = content.ContentId.ToString();
                Template.ViewState["__contenttype"] = content.ContentType;
                Template.ViewState["__subject"] = content.Subject;
                Template.Attributes["contentid"] = content.ContentId.ToString();
                Template.Attributes["description"] = content.Description;
                Template.Attributes["keywords"] = content.Tags;
                Template.Attributes["subject"] = content.Subject;
                if (cn != null)
                    Template.Attributes["channelname"] = cn.ChannelName;
                return content;

            }
            catch
            {
            }
            return null;
        }
        protected override string CodeFormat(string tag)
        {
            // Both "js" and "fun" tags (in any case) are written as external script elements.
            if (tag.ToLower() == "js"||tag.ToLower()=="fun")
            {
                return "<script  src='{0}' type='text/javascript'></script>";
            }
            return base.CodeFormat(tag);
        }
        protected override string PostBackUrl()
        {
            string args = Attributes["args"];
            if (string.IsNullOrEmpty(args))
                return base.PostBackUrl() + "?id={contentid}&type={contenttype}";
            // The args attribute names a placeholder, so args="x" appends &args={x}.
            return base.PostBackUrl() + "?id={contentid}&type={contenttype}&args={" + args + "}";
        }
        protected override object CreateInstance(HttpRequest request, out string result)
        {
            // A missing or malformed id throws in the Guid constructor, and the get value must be
            // present for ToLower. A get value of "totalview" is passed to GetContent as true.
            Guid id = new Guid(request["id"]);
            string type = request["type"];
            string used=request["get"].ToLower();
            Content content = Accessor.GetContent(type, id, used == "totalview");
            result = "";      
            string tag = request["tag"];
            if(tag== "js")
            {
                // History is recorded only for the js tag, a totalview request and a non-zero v
                // value.
                if(used == "totalview")
                {
                    if(TypeParse.ToInt(request["v"])!=0)
                    {
                        HttpCookie hist = HttpContext.Current.Request.Cookies[BROWSING_HISTORY_KEY];
                        if (hist == null)
                        {
                            // A first visit creates the cookie with this single id and a 30-day
                            // expiry.
                            hist = new HttpCookie(BROWSING_HISTORY_KEY);
                            hist.Expires = DateTime.Now.AddDays(30);
                            hist.Values.Add(content.ContentType, content.Id.ToString());
                        }
                        else
                        {
                            string his = hist.Values[content.ContentType] == null ? "" : hist.Values[content.ContentType].ToString();
                            string[] ss = his.Split(new char[] { ',' });
                            if (!StringHelper.InArray(content.Id.ToString(), ss, true))
                            {
                                // With 20 or more ids, the last one is cut before the new id is
                                // prepended, so the list stays at 20. An id already present is
                                // left where it is.
                                if (ss.Length >19)
                                {
                                    his = his.Substring(0, his.LastIndexOf(','));
                                }
                                his = content.Id + "," + his;
                            }
                            hist.Values[content.ContentType] = his;
                            // The expiry is renewed to 30 days on every recorded view.
                            hist.Expires = DateTime.Now.AddDays(30);
                        }
                        HttpContext.Current.Response.AppendCookie(hist);
                    }
                }
                string[] cc = new string[] { "totalview", "totalreply", "totalpoll" };
                // Visit permission is checked only when vp is non-zero and the requested field is
                // neither one of the three counters nor prefixed "pv_".
                if (TypeParse.ToInt(request["vp"]) != 0 && !StringHelper.InArray(used.ToLower(), cc, true) && !used.ToLower().StartsWith("pv_"))
                {
                    //验证用户权限,
                    if (!Meta.Passport.Permissions.Validate(content.ChannelId, Meta.Passport.PermissionType.Visit))
                    {
                        // On denial, result becomes "get:" plus pf, else the HTML-decoded pm, else
                        // "*".
                        string pf = request["pf"];
                        if (!string.IsNullOrEmpty(pf))
                        {
                            result = "get:" + pf;
                        }
                        else
                        {
                            string pm = request["pm"];
                            if (!string.IsNullOrEmpty(pm))
                            {
                                result = HttpUtility.HtmlDecode(pm);
                            }
                            else
                                result = "*";
                        }
                    }
                }
            }
            // The content is returned whatever the permission outcome, so callers must inspect
            // result.
            return content;
        }
    }
}
