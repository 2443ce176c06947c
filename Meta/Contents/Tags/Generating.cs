/*
 * Provides template tags for content pages: comment posting, a popup window, dynamic content lists
 * and views with pagers, entity and config data views, related contents, specials, a server-timed
 * clock, score actions and front-end content submission forms. Most tags work in two steps. At
 * render time (Write, SetAttributes, GetPostPage, RenderContents) a tag writes client script, URL
 * parameters or PostData. The browser later sends these back to GetCallbackResult or CreateObject,
 * which read the same keys, so both sides must keep parameter names in step. Channel ids above
 * Channels.ContentChannelFactor are mapped down by that factor before permission checks.
 */
namespace Meta.Contents.Tags
{
    using Meta;
    using Meta.Generating;
    using Meta.Generating.Tags;
    using Meta.Passport;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;

    /// <summary>
    /// Comment-posting tag. Write emits script that builds a query string in a variable named data,
    /// and GetCallbackResult reads back the keys b, t, id, em, poll, field, pid, rid, group, u, p,
    /// call and type.
    /// </summary>
    public class ToRev : MetahodTag
    {
        /// <summary>
        /// Matches an img tag, captures the opening quote in group hhh and requires the same quote
        /// after the url through the backreference \2. With no unnamed groups, hhh is group 2.
        /// Example: &lt;img src="/em/smile.gif"&gt; gives url "/em/smile.gif".
        /// </summary>
        private static string imgsrc = @"<img(?<Attributes1>[\s\S]*?)src=(?<hhh>['""""]?)(?<url>[^\[^>]*?[gif|jpg|jpeg|bmp|bmp])\2(?<Attributes2>[\s\S]*?)>";

        public ToRev()
        {
        }

        public ToRev(string expression) : base(expression)
        {
        }

        public ToRev(string att, string par) : base(att, par)
        {
        }

        /// <summary>
        /// Rewrites data in place, replacing every img tag matched by imgsrc with an [em:name]
        /// token. Null or empty input is left unchanged.
        /// </summary>
        private void SetEmUrl(ref string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                data = Regex.Replace(data, imgsrc, new MatchEvaluator(this.Evuluator), RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            }
        }

        /// <summary>
        /// Produces the replacement for a single img match: the file name of its src without path
        /// or extension, wrapped as [em:...].
        /// </summary>
        private string Evuluator(Match match)
        {
            try
            {
                string emoticonUrl = match.Groups["url"].Value;
                if (!string.IsNullOrEmpty(emoticonUrl))
                {
                    // Example: url "/em/smile.gif" becomes "[em:smile]".
                    return ("[em:" + System.IO.Path.GetFileNameWithoutExtension(emoticonUrl) + "]");
                }
                return "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Handles the posted comment. Replies beginning with lormetia_msg: carry a message for the
        /// user. A reply of lormetia_fun: followed by the callback script means the comment was
        /// inserted.
        /// </summary>
        public override string GetCallbackResult(HttpRequest request)
        {
            string name = HttpUtility.UrlDecode(request["u"]);
            User currentUser = Users.CurrentUser;
            // When a user name is posted, the password is checked and that user is signed in with
            // a cookie before the comment is stored. Otherwise the current user posts it.
            if (!string.IsNullOrEmpty(name))
            {
                string pwd = request["p"];
                if (!Users.ValidateUser(name, pwd))
                {
                    return "lormetia_msg:用户名或密码不正确！";
                }
                currentUser = Users.GetUser(name);
                Authentication.SetAuthCookie(currentUser, 0);
            }
            try
            {
                // new Guid throws when id is missing or malformed. The catch below turns that into
                // a lormetia_msg reply.
                Content content = Accessor.GetContent(request["t"], new Guid(request["id"]));
                if (!content.Allowreply)
                {
                    return "lormetia_msg:该内容被编辑设为不允许评论!";
                }
                // Permissions are kept under the base channel id, so an id above
                // ContentChannelFactor is reduced by it. Example: ContentChannelFactor + 7 becomes
                // 7.
                int id = (content.ChannelId > Channels.ContentChannelFactor) ? (content.ChannelId - Channels.ContentChannelFactor) : content.ChannelId;
                if (!Permissions.Validate(id, ContentPermissionType.Reply))
                {
                    return "lormetia_msg:你没有权限评论此内容!";
                }
                Comment comment = new Comment
                {
                    ContentId = content.ContentId
                };
                // The img-to-token step must run before HtmlEncode. After encoding, "<img" becomes
                // "&lt;img" and the pattern would no longer match.
                string data = request["b"];
                this.SetEmUrl(ref data);
                comment.Content = HttpUtility.HtmlEncode(HttpUtility.UrlDecode(data));
                comment.UserId = currentUser.UserId;
                comment.ContentType = content.ContentType;
                comment.Dateline = DateTime.Now;
                comment.UserIP = MContext.GetUserIP();
                // The comment is stored with state 0 when the site config sets CommentApprove,
                // otherwise with state 1.
                comment.State = SiteConfig.GetConfig().CommentApprove ? 0 : 1;
                comment.Subject = content.Subject;
                comment.ParentId = TypeParse.ToInt(request["pid"]);
                comment.RefId = TypeParse.ToInt(request["rid"]);
                comment.GroupId = TypeParse.ToInt(request["group"]);
                comment.EmoticonId = TypeParse.ToInt(request["em"]);
                comment.Poll = request["poll"];
                // type defaults to 0 when missing. Write always sends it.
                comment.CommentType = TypeParse.ToInt(request["type"], 0);
                comment.UserName = currentUser.NickName;
                string fields = request["field"];
                if (!string.IsNullOrEmpty(fields))
                {
                    fields = HttpUtility.HtmlEncode(HttpUtility.UrlDecode(fields));
                    comment.Fields = fields;
                }
                // The callback script comes from the client. Write sets it to getclist(1) unless
                // the call attribute names another.
                string callback = request["call"];
                // The insert runs before the success reply is built. An exception here skips the
                // callback and returns the exception message instead.
                Comments.Access(comment, Meta.Data.ActionType.Insert);
                return ("lormetia_fun:" + callback + ";");
            }
            catch (Exception exception)
            {
                return ("lormetia_msg:" + exception.Message);
            }
        }

        /// <summary>
        /// Emits only the script that fills the data variable, using the element ids named by
        /// attributes. The page must also contain inputs with ids __contenttype and __contentid.
        /// </summary>
        protected override void Write(StringBuilder sb)
        {
            string userBox = base.Attributes["user"];
            string passBox = base.Attributes["pass"];
            string contentBox = base.Attributes["box"];
            string callback = base.Attributes["call"];
            string emoticonBox = base.Attributes["em"];
            string pollBox = base.Attributes["pl"];
            string groupBox = base.Attributes["group"];
            string fieldBox = base.Attributes["field"];
            string parentBox = base.Attributes["prt"];
            string refBox = base.Attributes["ref"];
            int commentType = base.Attributes.GetInt("type", 0);
            // With rg set, the two hidden inputs are registered in view state, and an onload
            // script copies the page's t and id query values into them. A page URL such as
            // ?t=...&id=... then supplies the target content.
            if (base.Attributes.GetBool("rg"))
            {
                this.Template.ViewState["__contentid"] = "";
                this.Template.ViewState["__contenttype"] = "";
                this.Template.Script.RegisterBodyOnLoad("__setqvalue", "document.getElementById('__contentid').value=___GetQuery('id');\r\n                                document.getElementById('__contenttype').value=___GetQuery('t');");
            }
            if (string.IsNullOrEmpty(callback))
            {
                callback = "getclist(1)";
            }
            // Example with box="cbox" and em="emb":
            // data='&b='+escape(document.getElementById('cbox').innerHTML)+'&t='+...+'&id='+...+'&em='+document.getElementById('emb').value.
            // Because innerHTML is sent, the body arrives as markup, which is why the server
            // rewrites img tags.
            sb.Append("data='&b='+escape(document.getElementById('" + contentBox + "').innerHTML)+'&t='+document.getElementById('__contenttype').value+'&id='+document.getElementById('__contentid').value");
            if (!string.IsNullOrEmpty(emoticonBox))
            {
                sb.Append("+'&em='+document.getElementById('" + emoticonBox + "').value");
            }
            if (!string.IsNullOrEmpty(pollBox))
            {
                sb.Append("+'&poll='+document.getElementById('" + pollBox + "').value");
            }
            if (!string.IsNullOrEmpty(fieldBox))
            {
                sb.Append("+'&field='+document.getElementById('" + fieldBox + "').value");
            }
            if (!string.IsNullOrEmpty(parentBox))
            {
                sb.Append("+'&pid='+document.getElementById('" + parentBox + "').value");
            }
            if (!string.IsNullOrEmpty(refBox))
            {
                sb.Append("+'&rid='+document.getElementById('" + refBox + "').value");
            }
            if (!string.IsNullOrEmpty(groupBox))
            {
                sb.Append("+'&group='+document.getElementById('" + groupBox + "').value");
            }
            sb.Append(";\n");
            // u and p are added together, so a user attribute requires a pass attribute naming an
            // existing element.
            if (!string.IsNullOrEmpty(userBox))
            {
                sb.Append("data+='&u='+escape(document.getElementById('" + userBox + "').value)+'&p='+escape(document.getElementById('" + passBox + "').value);\n");
            }
            // call and type are fixed into the script at render time and are not read from the
            // page.
            sb.Append("data+='&call=" + callback + "';");
            sb.Append("data+='&type=" + commentType + "';");
        }
    }

    /// <summary>
    /// Renders its inner text, then includes the popad.js web resource and calls popAD.init with
    /// the element ids from the win, min, clo and con attributes.
    /// </summary>
    public class Win : Tag
    {
        public Win() : base("")
        {
        }

        public Win(string expression) : base(expression)
        {
        }

        public Win(string att, string par) : base(att, par)
        {
        }

        public override string RenderContents()
        {
            string applicationPath;
            GeneratConfig config = GeneratConfig.GetConfig();
            // With AbsolutePath the resource URL is prefixed with the configured site URL,
            // otherwise with the application path.
            if (config.AbsolutePath)
            {
                applicationPath = config.SiteUrl + "/";
            }
            else
            {
                applicationPath = MContext.ApplicationPath + "/";
            }
            string winId = base.Attributes["win"];
            string minId = base.Attributes["min"];
            string closeId = base.Attributes["clo"];
            string contentId = base.Attributes["con"];
            // When the prefix would be just "/", it is left off and the web resource URL is used
            // as returned.
            string scriptUrl = (applicationPath == "/" ? "" : applicationPath) + ResourceLoader.GetWebResourceUrl(base.GetType(), "Meta.Contents.Tags.Resources.popad.js");
            return ((_innerText + "<script  src='" + scriptUrl + "' type='text/javascript'></script>") + "<script type='text/javascript'>popAD.init('" + winId + "','" + minId + "','" + closeId + "','" + contentId + "');</script>");
        }
    }

    /// <summary>
    /// Dynamic list filled in the browser. An onload call to the parameterless script function
    /// ID_list asks the server, and CreateObject returns contents looked up by a comma-separated id
    /// list, padded to a minimum count.
    /// </summary>
    public class SList : DynamicDataList
    {
        /// <summary>
        /// Template text taken from the par constructor argument. SetAttributes replaces context
        /// values in it and posts it as "format".
        /// </summary>
        private string format;

        public SList() : base("")
        {
        }

        public SList(string expression) : base(expression)
        {
        }

        public SList(string att, string par) : base(att, par)
        {
            this.format = par;
        }

        protected override Script CreateFunction()
        {
            return new Script(this.ID + "_list", new string[0]);
        }

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            string idList = query.Get("id");
            string code = query.CurrentRequest["t"];
            // m is the minimum number of rows and defaults to 5. GetPostPage fills it from the max
            // attribute.
            int minCount = TypeParse.ToInt(query.Get("m"), 5);
            List<Content> list = new List<Content>();
            PluginItem t = ContentConfig.GetConfig().Get(code);
            if (idList.Length > 0)
            {
                string[] ids = idList.Split(new char[] { ',' });
                // Each id is looked up in the content type from t. Ids with no content are
                // skipped, and extended data is loaded only when the plugin allows it.
                foreach (string idText in ids)
                {
                    Content item = Accessor.GetContent(code, TypeParse.ToInt(idText));
                    if (item != null)
                    {
                        if (t.AllowExtend)
                        {
                            item.LoadExtendData();
                        }
                        list.Add(item);
                    }
                }
            }
            // Prototype objects pad the list to minCount. Example: ids "3,9", m=5, both found,
            // gives 2 contents plus 3 Prototypes. A longer list is not cut.
            if (list.Count < minCount)
            {
                while (list.Count < minCount)
                {
                    list.Add(new Prototype());
                }
            }
            return list;
        }

        protected override string GetClientElement()
        {
            return base.Attributes["client"];
        }

        protected override string GetPostPage()
        {
            // The closing and reopening quotes place the URL inside a script string, so the
            // browser appends the page's own location.search at run time. Example:
            // ...?t=news&m=5&' + location.search + '.
            return string.Concat(new object[] { base.GetPostPage(), "?t=", base.Attributes["type"], "&m=", base.Attributes["max"], "&'+location.search+'" });
        }

        protected override void SetAttributes()
        {
            this.format = Contexts.Replace(this.format, this.Template);
            base.PostData.Add("format", this.format);
            // Registers ID_list() to run on body load, so the list loads right after the page
            // does.
            this.Template.Script.RegisterBodyOnLoad("loaddata_" + this.ID, this.ID + "_list()");
        }
    }

    /// <summary>
    /// Data view of one entity record, chosen by the entity code attribute and an id.
    /// </summary>
    public class Eview : DataView
    {
        public Eview(string expression) : base(expression)
        {
        }

        public Eview(string att, string par) : base(att, par)
        {
        }

        protected override object GetProvider()
        {
            string name = base.Attributes["code"];
            // A negative id counts as not given. The id is then read from the template attribute
            // named by the entity's ID.
            int alt = base.Attributes.GetInt("id");
            if (alt < 0)
            {
                Meta.Data.Entity entity = Meta.Data.EntityConfig.GetConfig().FindNode(name);
                if (entity == null)
                {
                    return null;
                }
                alt = this.Template.Attributes.GetInt(entity.ID);
            }
            // Returns null when neither the attribute nor the template supplies an id, or when the
            // code matches no entity.
            if (alt < 0)
            {
                return null;
            }
            return Meta.Data.DataHelper.Get(name, alt);
        }
    }

    /// <summary>
    /// Data view listing contents of one channel, filtered by the cids list and the sty value, with
    /// optional paging that sets total, pageall, pagecount and HasMorePages on the template.
    /// </summary>
    public class Crels : DataView
    {
        public Crels(string expression) : base(expression)
        {
        }

        public Crels(string att, string par) : base(att, par)
        {
        }

        protected override object GetProvider()
        {
            int id = base.Attributes.GetInt("sty", 0);
            int pageSize = base.Attributes.GetInt("pagesize");
            if (pageSize < 1)
            {
                pageSize = 10;
            }
            bool paginate = base.Attributes.GetBool("pagin");
            int pageCount = base.Attributes.GetInt("pagecount");
            int pageIndex = base.Attributes.GetInt("pageindex");
            // pageindex defaults to 1. With pagin set it is replaced by the template's current
            // page index.
            if (pageIndex < 1)
            {
                pageIndex = 1;
            }
            if (paginate)
            {
                pageIndex = this.Template.PageIndex;
            }
            // Entries that parse to a negative number are dropped, while 0 is kept.
            string[] cidTexts = base.Attributes.GetString("cids").Split(new char[] { ',' });
            List<int> values = new List<int>();
            foreach (string cidText in cidTexts)
            {
                int item = TypeParse.ToInt(cidText);
                if (item > -1)
                {
                    values.Add(item);
                }
            }
            int cid = base.Attributes.GetInt("cid");
            if (cid < 0)
            {
                cid = this.Template.Attributes.GetInt("channelid");
            }
            // With no channel from the attribute or the template's channelid, an empty string
            // array is returned in place of an ObjectSet.
            if (cid < 0)
            {
                return new string[0];
            }
            Meta.Data.ObjectSet set = Accessor.GetContents(base.Attributes["type"], cid, values.ToArray(), id, pageIndex, pageSize);
            this.Template.Attributes["total"] = set.TotalCount.ToString();
            if (paginate)
            {
                // Rounds up. Example: TotalCount 25 and pageSize 10 give 2, and the remainder 5
                // makes it 3.
                int pageAll = set.TotalCount / pageSize;
                if ((set.TotalCount % pageSize) > 0)
                {
                    pageAll++;
                }
                // A pagecount above 1 is capped at the real page count. Example: pagecount 5 with
                // pageAll 3 gives 3. Values of 1 or less are left as they are.
                if ((pageCount > 1) && (pageCount > pageAll))
                {
                    pageCount = pageAll;
                }
                this.Template.Attributes["pageall"] = pageAll.ToString();
                // HasMorePages is only ever set to true here. Example: pageCount 3 on page 1 sets
                // it, while on page 3 it is left unchanged.
                if ((pageCount > 1) && (pageCount > this.Template.PageIndex))
                {
                    this.Template.HasMorePages = true;
                }
                this.Template.Attributes["pagecount"] = pageCount.ToString();
                // Past page 100 HasMorePages is forced off, whatever the counts say.
                if (this.Template.PageIndex > 100)
                {
                    this.Template.HasMorePages = false;
                }
            }
            return set;
        }
    }

    /// <summary>
    /// Data list of specials. A positive special id, from the sid attribute or the template's
    /// specialId, selects specials for that id. Otherwise the specials of a channel in
    /// DisplayStyle.Special are listed. Only the first page is returned.
    /// </summary>
    public class Sps : DataList
    {
        public Sps(string expression) : base(expression)
        {
        }

        public Sps(string att, string par) : base(att, par)
        {
        }

        protected override object GetProvider()
        {
            int sid = base.Attributes.GetInt("sid");
            int pageSize = base.Attributes.GetInt("pagesize");
            if (sid < 0)
            {
                sid = this.Template.Attributes.GetInt("specialId");
            }
            if (sid > 0)
            {
                return Specials.GetSpecials(sid, 1, pageSize).List;
            }
            // -2 marks cid as not given, so an explicit cid, even a negative one, is passed
            // through unchanged.
            int channelId = base.Attributes.GetInt("cid", -2);
            if (channelId == -2)
            {
                channelId = this.Template.Attributes.GetInt("Channelid");
            }
            Meta.Data.ObjectSet set = Specials.GetSpecials(channelId, DisplayStyle.Special, 1, pageSize);
            return set.List;
        }
    }

    /// <summary>
    /// Clock tag. RenderContents adds date.js and posts s, e, a and f. The callback answers with a
    /// Timer.track call carrying the server's current time.
    /// </summary>
    public class Time : ScriptTag
    {
        public Time() : base("")
        {
        }

        public Time(string expression) : base(expression)
        {
        }

        public Time(string att, string par) : base(att, par)
        {
        }

        public override string GetCallbackResult(HttpRequest request)
        {
            string date = request.QueryString["s"];
            string target = request.QueryString["e"];
            string args = request.QueryString["a"];
            string fun = request.QueryString["f"];
            // When f is given it is emitted bare, as a function reference. Otherwise e is emitted
            // as a quoted string. Example: e="clock" gives ...,'clock',..., and f="onTick" gives
            // ...,onTick,...
            if (!string.IsNullOrEmpty(fun))
            {
                target = fun;
            }
            else
            {
                target = "'" + target + "'";
            }
            // The server's local time uses the yyyy-MM-dd HH:mm:ss format, followed by the posted
            // date, the target and the quoted args.
            return string.Concat(new object[] { "Timer.track('", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "','", date, "',", target, ",'", args, "')" });
        }

        public override string RenderContents()
        {
            string applicationPath;
            GeneratConfig config = GeneratConfig.GetConfig();
            if (config.AbsolutePath)
            {
                applicationPath = config.SiteUrl + "/";
            }
            else
            {
                applicationPath = MContext.ApplicationPath + "/";
            }
            string url = (applicationPath == "/" ? "" : applicationPath) + ResourceLoader.GetWebResourceUrl(base.GetType(), "Meta.Contents.Tags.Resources.date.js");
            this.Template.Head.AddScript(url);
            string s = base.Attributes["date"];
            string e = base.Attributes["box"];
            string a = base.Attributes["args"];
            string f = base.Attributes["fun"];
            // These PostData keys must match the QueryString keys that GetCallbackResult reads.
            base.PostData.Add("s", s);
            base.PostData.Add("e", e);
            base.PostData.Add("a", a);
            base.PostData.Add("f", f);
            return base.RenderContents();
        }
    }

    /// <summary>
    /// Score tag. Metahod makes the client call fun(g,i,s), and GetPostPage passes those three
    /// script variables to the callback, which applies the score rule g to item i.
    /// </summary>
    public class Score : MetahodTag
    {
        public Score() : base("")
        {
        }

        public Score(string expression) : base(expression)
        {
        }

        public Score(string att, string par) : base(att, par)
        {
        }

        public override string GetCallbackResult(HttpRequest request)
        {
            try
            {
                Guid ruleId = MContext.GetGuidFromQueryString("g");
                int itemId = MContext.GetIntFromQueryString("i");
                string comment = MContext.GetQueryString("s");
                // An empty or unparsed rule id, or an unknown rule, does nothing.
                if (ruleId != Guid.Empty)
                {
                    ScoreRule rule = ScoreRuleSet.GetConfig().Get(ruleId);
                    if (rule != null)
                    {
                        // Scores the current user with the value rule.Get gives for the item,
                        // using ScoreAction.Get and s as the note. A failure, such as a missing
                        // item, ends in the catch.
                        UserScoreset.SetScore(Users.CurrentUser.UserId, rule, ScoreAction.Get, rule.Get(itemId).Value, comment);
                    }
                }
                // Returns null whether or not a score was applied.
                return null;
            }
            catch
            {
                return null;
            }
        }

        protected override string GetPostPage()
        {
            // The quote pairs leave the URL string so the client's g, s and i values are inserted
            // at call time.
            return (base.GetPostPage() + "&g='+g+'&s='+s+'&i='+ i+'");
        }

        protected override string Metahod()
        {
            return (base.Attributes["fun"] + "(g,i,s)");
        }
    }

    /// <summary>
    /// Front-end form that creates an Attach content in a leaf channel, with OwnerId from oid and
    /// TypeId from the t code. Fields are bound from the request by reflection, then extended
    /// channel fields are saved.
    /// </summary>
    public class AttPost : FormTag
    {
        public AttPost() : base("")
        {
        }

        public AttPost(string expression) : base(expression)
        {
        }

        public AttPost(string att, string par) : base(att, par)
        {
        }

        public override string GetCallbackResult(HttpRequest request)
        {
            string channelPath = request["channelid"];
            int channelID = TypeParse.ToInt(request["cid"]);
            // channelid may hold a comma-separated channel path, and its last non-empty entry
            // replaces cid. Example: "3,12,45," gives 45.
            if (!string.IsNullOrEmpty(channelPath))
            {
                string[] channelPathIds = channelPath.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (channelPathIds.Length > 0)
                {
                    channelID = TypeParse.ToInt(channelPathIds[channelPathIds.Length - 1]);
                }
            }
            Meta.Contents.Channel channel = Channels.GetChannel(channelID);
            // Only an existing channel with no child channels is accepted.
            if ((channel == null) || (channel.Childs.Count > 0))
            {
                return this.GetBack("栏目不正确！");
            }
            int id = channel.ChannelId;
            if (id > Channels.ContentChannelFactor)
            {
                id -= Channels.ContentChannelFactor;
            }
            if (!Permissions.Validate(id, ContentPermissionType.Add))
            {
                return this.GetBack("你所在的用户组没有权限发表内容！");
            }
            PluginItem item = ContentConfig.GetConfig().Get(channel.ContentType);
            Attach content = item.CreateInstance() as Attach;
            // A negative Approval rejects the new content and zero approves it. A positive value
            // leaves the state the instance was created with.
            if (channel.Approval < 0)
            {
                content.State = Meta.Data.ApproveState.Rejected;
            }
            else if (channel.Approval == 0)
            {
                content.State = Meta.Data.ApproveState.Approved;
            }
            content.ContentId = Guid.NewGuid();
            content.ChannelId = channelID;
            // This runs before the try block, so a missing or malformed oid throws out of the
            // method instead of producing a GetBack reply.
            content.OwnerId = new Guid(request["oid"]);
            string code = request["t"];
            if (!string.IsNullOrEmpty(code))
            {
                content.TypeId = ContentConfig.GetConfig().Get(code).ID;
            }
            try
            {
                // Each writable public property is filled from the request key with the same name.
                // The listed names are set by the server above and are skipped.
                foreach (PropertyInfo property in content.GetType().GetProperties())
                {
                    if (property.CanWrite && !StringHelper.InArray(property.Name, new string[] { "channelid", "contentid", "ownerid", "state", "adminid" }, true))
                    {
                        string s = request[property.Name];
                        if (s != null)
                        {
                            // Checkbox values "on" and "off" become "True" and "False" so
                            // Convert.ChangeType can turn them into bool.
                            if (property.PropertyType == typeof(bool))
                            {
                                if (s.ToLower() == "on")
                                {
                                    s = "True";
                                }
                                else if (s.ToLower() == "off")
                                {
                                    s = "False";
                                }
                            }
                            // A value that cannot be converted to the property type throws and
                            // ends in the catch, which returns the message.
                            object value = Convert.ChangeType(s, property.PropertyType);
                            if (value != null)
                            {
                                property.SetValue(content, value, null);
                            }
                        }
                    }
                }
                // The integer id returned by the insert becomes the owner of the extended row.
                int newId = Accessor.Access(content, Meta.Data.ActionType.Insert);
                List<Meta.Data.ExtendField> fields = Meta.Data.DataExtend.GetFields(channel.ChannelId);
                if (fields.Count > 0)
                {
                    Meta.Data.ExtendRow row = new Meta.Data.ExtendRow();
                    row.DataType = channel.ChannelId;
                    row.OwnerId = newId;
                    foreach (Meta.Data.ExtendField field in fields)
                    {
                        // Each extended field is looked up by its ExtendName first and then by its
                        // FieldName. Missing fields are left unset.
                        string fieldValue = request[field.ExtendName];
                        if (fieldValue == null)
                        {
                            fieldValue = request[field.FieldName];
                        }
                        if (fieldValue != null)
                        {
                            if (fieldValue.ToLower() == "on")
                            {
                                fieldValue = "True";
                            }
                            else if (fieldValue.ToLower() == "off")
                            {
                                fieldValue = "False";
                            }
                            // Extended values are stored as strings after the on/off mapping, with
                            // no conversion to a type.
                            row[field.FieldName] = fieldValue;
                        }
                    }
                    Meta.Data.DataExtend.ExtendRowAction(row, Meta.Data.ActionType.Insert);
                }
            }
            catch (Exception exception)
            {
                // The message is JavaScript-encoded because GetBack places it inside a
                // single-quoted alert.
                return this.GetBack(HttpUtility.JavaScriptStringEncode(exception.Message));
            }
            // On success the browser returns to the referring page and shows an alert.
            return ("<script>window.location.href='" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.UrlReferrer.ToString()) + "';alert('提交成功，感谢你的参与！');</script>");
        }

        protected override string GetPostPage()
        {
            // Example: base URL + "?cid=5&oid=<guid>&t=<code>", which supplies the cid, oid and t
            // values read by GetCallbackResult.
            return string.Concat(new object[] { base.GetPostPage(), "?cid=", base.Attributes.GetInt("cid"), "&oid=", base.Attributes["oid"], "&t=", base.Attributes["type"] });
        }

        private string GetResult(string message)
        {
            return ("<script>window.location.href='" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.UrlReferrer.ToString()) + "';alert('" + message + "');</script>");
        }

        /// <summary>
        /// Sends the browser back one history step and shows the message. The text is inserted as
        /// is, so callers encode any message that could contain quotes.
        /// </summary>
        private string GetBack(string message)
        {
            return ("<script>window.history.go(-1);alert('" + message + "');</script>");
        }
    }

    /// <summary>
    /// Dynamic single-content view with a pager. The client function ID_view(p) loads page p,
    /// CreateObject returns the content at that page, and Export adds pager HTML whose links call
    /// ID_view again.
    /// </summary>
    public class DView : DynamicDataView
    {
        /// <summary>
        /// Template text from par. SetAttributes replaces context values in it and posts it as
        /// "format".
        /// </summary>
        private string format;
        /// <summary>
        /// Set by CreateObject and read by Export, so Export relies on CreateObject having run
        /// first in the same request.
        /// </summary>
        protected int pageCount;
        protected int pageIndex;
        protected string pageUrlFormat;

        public DView() : base("")
        {
        }

        public DView(string expression) : base(expression)
        {
        }

        public DView(string att, string par) : base(att, par)
        {
            this.format = par;
        }

        protected override Script CreateFunction()
        {
            return new Script(this.ID + "_view", new string[] { "p" });
        }

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            try
            {
                // p defaults to 1.
                this.pageIndex = TypeParse.ToInt(query.CurrentRequest["p"], 1);
                // fun is posted as "ID_view({0})", so pager links become javascript:ID_view(n).
                this.pageUrlFormat = "javascript:" + query["fun"];
                string code = query.Get("t");
                string idText = query.Get("id");
                // A numeric t is taken as a content type id and converted to its code.
                if (TypeParse.IsNumeric(code))
                {
                    code = ContentConfig.GetCode(TypeParse.ToInt(code));
                }
                Guid contentId = Guid.Empty;
                try
                {
                    contentId = new Guid(idText);
                }
                catch
                {
                    contentId = Guid.Empty;
                }
                // Without a valid id, the content is taken from the first comment that GetComments
                // returns for an empty content id, page 1 and size 1. If there is no comment, an
                // empty Prototype is returned.
                if (contentId == Guid.Empty)
                {
                    Meta.Data.ObjectSet comments = Comments.GetComments(Guid.Empty, 1, 1);
                    if (comments.List.Count > 0)
                    {
                        Comment comment = comments.List[0] as Comment;
                        contentId = comment.ContentId;
                        code = comment.ContentType;
                    }
                    else
                    {
                        return new Prototype();
                    }
                }
                Content content = Accessor.GetContent(code, contentId);
                if (content == null)
                {
                    return new Prototype();
                }
                if (content.AllowExtend)
                {
                    content.LoadExtendData();
                }
                // PageIndex is set before PageCount is read, and the page count is kept for the
                // pager.
                content.PageIndex = this.pageIndex;
                this.pageCount = content.PageCount;
                return content;
            }
            catch
            {
                // Any failure yields an empty Prototype, so the view renders blank instead of
                // failing.
                return new Prototype();
            }
        }

        protected override string Export(DynamicQuery query)
        {
            DPager pager;
            // The pager is added only when a pager format was posted.
            string html = base.Export(query);
            string pagerFormat = query["pager"];
            if (!string.IsNullOrEmpty(pagerFormat))
            {
                pager = new DPager("", pagerFormat)
                {
                    PageUrlFormat = this.pageUrlFormat
                };
                // TotalCount is given the page count, not an item count.
                pager.TotalCount = this.pageCount;
                pager.PageIndex = this.pageIndex;
                pager.PageCount = this.pageCount;
                html = html + pager.RenderContents();
            }
            return html;
        }

        protected override string GetClientElement()
        {
            return base.Attributes["client"];
        }

        protected override string GetPostPage()
        {
            string contentType = "";
            string contentId = "";
            // When the template is rendering a real content, its type and id are fixed into the
            // URL. Otherwise script expressions read t and id from the page query at run time.
            Content currentData = this.Template.CurrentData as Content;
            if ((currentData == null) || (currentData.ContentId == Guid.Empty))
            {
                if (string.IsNullOrEmpty(contentType))
                {
                    contentType = "'+___GetQuery('t')+'";
                }
                if (string.IsNullOrEmpty(contentId))
                {
                    contentId = "'+___GetQuery('id')+'";
                }
            }
            else
            {
                contentType = currentData.ContentType;
                contentId = currentData.ContentId.ToString();
            }
            // Example: ...?p='+p+'&t=news&id=<guid>, where p is the argument of ID_view.
            return string.Concat(new object[] { base.GetPostPage(), "?p='+p+'&t=", contentType, "&id=", contentId });
        }

        /// <summary>
        /// Posts format, pager and fun, and registers ID_view(1) on body load so the first page
        /// loads with the page.
        /// </summary>
        protected override void SetAttributes()
        {
            string pagerFormat = base.Attributes["Pager"];
            this.format = Contexts.Replace(this.format, this.Template);
            pagerFormat = Contexts.Replace(pagerFormat, this.Template);
            base.PostData.Add("format", this.format);
            base.PostData.Add("pager", pagerFormat);
            base.PostData.Add("fun", this.ID + "_view({0})");
            this.Template.Script.RegisterBodyOnLoad("loadview_" + this.ID, this.ID + "_view(1)");
        }
    }

    /// <summary>
    /// Front-end form that creates a Content in a leaf channel. It follows the same channel,
    /// permission, approval, reflection binding and extended field steps as AttPost, without
    /// setting OwnerId or TypeId.
    /// </summary>
    public class Post : FormTag
    {
        public Post() : base("")
        {
        }

        public Post(string expression) : base(expression)
        {
        }

        public Post(string att, string par) : base(att, par)
        {
        }

        public override string GetCallbackResult(HttpRequest request)
        {
            string channelPath = request["channelid"];
            int channelID = TypeParse.ToInt(request["cid"]);
            if (!string.IsNullOrEmpty(channelPath))
            {
                string[] channelPathIds = channelPath.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (channelPathIds.Length > 0)
                {
                    channelID = TypeParse.ToInt(channelPathIds[channelPathIds.Length - 1]);
                }
            }
            Meta.Contents.Channel channel = Channels.GetChannel(channelID);
            if ((channel == null) || (channel.Childs.Count > 0))
            {
                return this.GetBack("栏目不正确！");
            }
            int id = channel.ChannelId;
            if (id > Channels.ContentChannelFactor)
            {
                id -= Channels.ContentChannelFactor;
            }
            if (!Permissions.Validate(id, ContentPermissionType.Add))
            {
                return this.GetBack("你所在的用户组没有权限发表内容！");
            }
            PluginItem item = ContentConfig.GetConfig().Get(channel.ContentType);
            // The instance type comes from the plugin registered for the channel's content type.
            Content content = item.CreateInstance() as Content;
            if (channel.Approval < 0)
            {
                content.State = Meta.Data.ApproveState.Rejected;
            }
            else if (channel.Approval == 0)
            {
                content.State = Meta.Data.ApproveState.Approved;
            }
            content.ContentId = Guid.NewGuid();
            content.ChannelId = channelID;
            try
            {
                foreach (PropertyInfo property in content.GetType().GetProperties())
                {
                    // The listed names are set on the server and are never taken from the request.
                    if (property.CanWrite && !StringHelper.InArray(property.Name, new string[] { "channelid", "contentid", "state", "adminid" }, true))
                    {
                        string s = request[property.Name];
                        if (s != null)
                        {
                            if (property.PropertyType == typeof(bool))
                            {
                                if (s.ToLower() == "on")
                                {
                                    s = "True";
                                }
                                else if (s.ToLower() == "off")
                                {
                                    s = "False";
                                }
                            }
                            object value = Convert.ChangeType(s, property.PropertyType);
                            if (value != null)
                            {
                                property.SetValue(content, value, null);
                            }
                        }
                    }
                }
                // The new integer id owns the extended row saved below.
                int newId = Accessor.Access(content, Meta.Data.ActionType.Insert);
                List<Meta.Data.ExtendField> fields = Meta.Data.DataExtend.GetFields(channel.ChannelId);
                if (fields.Count > 0)
                {
                    Meta.Data.ExtendRow row = new Meta.Data.ExtendRow();
                    row.DataType = channel.ChannelId;
                    row.OwnerId = newId;
                    foreach (Meta.Data.ExtendField field in fields)
                    {
                        string fieldValue = request[field.ExtendName];
                        if (fieldValue == null)
                        {
                            fieldValue = request[field.FieldName];
                        }
                        if (fieldValue != null)
                        {
                            if (fieldValue.ToLower() == "on")
                            {
                                fieldValue = "True";
                            }
                            else if (fieldValue.ToLower() == "off")
                            {
                                fieldValue = "False";
                            }
                            row[field.FieldName] = fieldValue;
                        }
                    }
                    Meta.Data.DataExtend.ExtendRowAction(row, Meta.Data.ActionType.Insert);
                }
            }
            catch (Exception exception)
            {
                return this.GetBack(HttpUtility.JavaScriptStringEncode(exception.Message));
            }
            return ("<script>window.location.href='" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.UrlReferrer.ToString()) + "';alert('提交成功，感谢你的参与！');</script>");
        }

        protected override string GetPostPage()
        {
            // Only cid is fixed in the URL. Every other value comes from the posted form fields.
            return (base.GetPostPage() + "?cid=" + base.Attributes.GetInt("cid"));
        }

        private string GetResult(string message)
        {
            return ("<script>window.location.href='" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.UrlReferrer.ToString()) + "';alert('" + message + "');</script>");
        }

        private string GetBack(string message)
        {
            return ("<script>window.history.go(-1);alert('" + message + "');</script>");
        }
    }

    /// <summary>
    /// Data view that loads a config object from the file named by file plus ".config" and
    /// deserializes it as the type named by the type attribute.
    /// </summary>
    public class Config : Meta.Generating.Tags.DataView
    {

        public Config(string expression) : base(expression)
        {
        }

        public Config(string att, string par) : base(att, par)
        {
        }

        protected override object GetProvider()
        {
            string fileName = base.Attributes["file"];
            string typeName = base.Attributes["type"];
            // Type.GetType resolves names without an assembly only from the calling assembly or
            // mscorlib, so other types need an assembly-qualified name. An unresolved type gives
            // null.
            Type t = Type.GetType(typeName);
            if (t != null)
            {
                return ConfigManager.GetConfig(fileName + ".config", t);
            }
            return null;
        }
    }
}
