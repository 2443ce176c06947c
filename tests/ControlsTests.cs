/*
 * Exercises the Meta.Controls web controls in two ways: by writing .aspx and .ascx files into a
 * Site's root folder and requesting them, or by driving control objects and their
 * ICallbackEventHandler methods directly. Page writes a page directive and the two Register
 * directives ahead of each body, so markup can use the m: and t: tag prefixes. Flat and Field pick
 * values out of the rendered HTML. ItemEditor, PagedList and TreeSource are the test-side controls
 * and data source that the pages create by tag. FormHost and FormRequest let one test post a form
 * back into the application domain that rendered it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using Meta.Controls;
using Meta.Tasking;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// Object that ItemEditor shows and saves; the editor test's item.ascx uses control IDs equal
    /// to these property names (Name, Count, Enabled, Style).
    /// </summary>
    public class EditedItem
    {
        public string Name { get; set; }
        public int Count { get; set; }
        public bool Enabled { get; set; }
        public AsyncTaskInfoStyle Style { get; set; }
    }

    /// <summary>
    /// Data for the MetaDataList test: Title fills {Title}, while Items and First are matched by
    /// the &lt;Items&gt; and &lt;First&gt; tags of the item format, one a list repeated per element
    /// and the other a single object.
    /// </summary>
    public class Shelf
    {
        public string Title { get; set; }
        public List<EditedItem> Items { get; set; }
        public EditedItem First { get; set; }
    }

    /// <summary>
    /// An editor as the admin parts write them: the skin item.ascx, a stored object, a save.
    /// </summary>
    public class ItemEditor : ObjectEditorControl
    {
        public ItemEditor()
        {
            // Names the skin that the edit test writes into the site root; the posted field names
            // editor$skin$Name show the skin sits under the editor with the ID segment skin.
            FileUrl = "item.ascx";
        }

        /// <summary>
        /// Supplies the object shown on the first GET: the test expects Old and 3 as text box
        /// values and Least as the selected option with value 0. RedirectUrl is set here, and the
        /// response to the post-back save contains done.aspx.
        /// </summary>
        protected override object CreateObject()
        {
            RedirectUrl = "done.aspx";
            return new EditedItem { Name = "Old", Count = 3, Style = AsyncTaskInfoStyle.Least };
        }

        /// <summary>
        /// Receives the object filled from the posted fields and writes Name|Count|Enabled|Style to
        /// saved.txt in the application root, which is the site root the host was created on;
        /// posting New, 7, on and 1 yields New|7|True|Detailed.
        /// </summary>
        protected override void Update(object data)
        {
            EditedItem item = (EditedItem)data;
            File.WriteAllText(HttpRuntime.AppDomainAppPath + "saved.txt", item.Name + "|" + item.Count + "|" + item.Enabled + "|" + item.Style);
        }
    }

    /// <summary>
    /// A list screen as the admin parts write them: the skin pager.ascx with a Pagination "topage".
    /// </summary>
    public class PagedList : BaseTemplateControl
    {
        public PagedList()
        {
            // Binds to pager.ascx, which the paging test writes with a Literal title and a
            // Pagination topage.
            FileUrl = "pager.ascx";
        }

        /// <summary>
        /// PageSize is set before PageIndex is read, and TotalData is set last; 45 items at 10 per
        /// page make 5 pages, so the test sees Last at page=5 and no page=6. For ?page=2 the title
        /// renders as Page 2.
        /// </summary>
        protected override void AttachChildControls()
        {
            Pagination topage = FindControl("topage") as Pagination;
            topage.PageSize = 10;
            ((Literal)FindControl("title")).Text = GetLang("Page", " ") + topage.PageIndex;
            topage.TotalData = 45;
        }
    }

    /// <summary>
    /// Fixed two-level tree for LinkageList: the root -1 has 1 and 2, 1 has 11 and 12, and the rest
    /// are leaves; each list item's text is n plus the id.
    /// </summary>
    public class TreeSource : ILinkageDataSource
    {
        private static readonly Dictionary<string, string[]> children = new Dictionary<string, string[]>
        {
            { "-1", new[] { "1", "2" } }, { "1", new[] { "11", "12" } }, { "2", new string[0] }, { "11", new string[0] }, { "12", new string[0] }
        };

        private static List<ListItem> Items(string[] ids)
        {
            List<ListItem> list = new List<ListItem>();
            foreach (string id in ids) list.Add(new ListItem("n" + id, id));
            return list;
        }

        /// <summary>
        /// Returns the siblings of val by scanning for the entry whose child array holds it, and
        /// falls back to the top level when no entry does, which includes -1 itself; for 12 the
        /// match is the entry under 1, giving n11 and n12.
        /// </summary>
        public object GetList(string val)
        {
            foreach (KeyValuePair<string, string[]> p in children)
                if (Array.IndexOf(p.Value, val) >= 0) return Items(p.Value);
            return Items(children["-1"]);
        }

        /// <summary>
        /// Children of val, with -1 answered by an empty list; a value that is not a key makes the
        /// dictionary indexer throw. The callback test gets n11 and n12 for 1 and nothing for the
        /// leaf 2.
        /// </summary>
        public object GetChildList(string val)
        {
            return val == "-1" ? Items(new string[0]) : Items(children[val]);
        }
    }

    /// <summary>
    /// Serves GET and POST requests in one application domain, so view state posted back is accepted.
    /// </summary>
    public class FormHost : MarshalByRefObject
    {
        /// <summary>
        /// Runs one request through HttpRuntime inside this host's domain and returns the whole
        /// response text; a null form sends a GET, any other string a POST with that url-encoded
        /// body.
        /// </summary>
        public string Send(string page, string query, string form)
        {
            StringWriter writer = new StringWriter();
            HttpRuntime.ProcessRequest(new FormRequest(page, query, form, writer));
            return writer.ToString();
        }

        /// <summary>
        /// Returning null gives the remote object no lease, so the proxy the test holds stays
        /// connected across both requests instead of lapsing with a default lease.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>
    /// A SimpleWorkerRequest in which a non-null form string turns the request into a POST whose
    /// body is already loaded.
    /// </summary>
    public class FormRequest : SimpleWorkerRequest
    {
        private readonly byte[] body;

        public FormRequest(string page, string query, string form, TextWriter writer) : base(page, query, writer)
        {
            // The body is kept as UTF-8 bytes; null means GET, and the overrides below test it to
            // choose the verb, the headers and the body.
            body = form == null ? null : Encoding.UTF8.GetBytes(form);
        }

        public override string GetHttpVerbName()
        {
            return body == null ? "GET" : "POST";
        }

        public override string GetKnownRequestHeader(int index)
        {
            // Only content type and length are supplied for a POST; the length is the byte count,
            // which differs from the character count for non-ASCII form text.
            if (body != null && index == HeaderContentType) return "application/x-www-form-urlencoded";
            if (body != null && index == HeaderContentLength) return body.Length.ToString();
            return base.GetKnownRequestHeader(index);
        }

        public override byte[] GetPreloadedEntityBody()
        {
            return body;
        }

        /// <summary>
        /// Reports the whole body as preloaded, so the runtime takes the form from
        /// GetPreloadedEntityBody and asks for no further bytes.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded()
        {
            return body != null;
        }
    }

    public class ControlsTests
    {
        /// <summary>
        /// Gives the prefix m to Meta.Controls in the Meta assembly and t to this test assembly, so
        /// pages can declare both library and test controls.
        /// </summary>
        private const string Register = "<%@ Register TagPrefix=\"m\" Namespace=\"Meta.Controls\" Assembly=\"Meta\" %><%@ Register TagPrefix=\"t\" Namespace=\"Meta.Tests\" Assembly=\"Meta.Tests\" %>";

        /// <summary>
        /// Writes the file as directive, Register lines, then body; the default directive makes
        /// pages inherit Meta.Controls.FormPage, and skins pass a Control directive instead.
        /// </summary>
        private static void Page(Site site, string file, string body, string directive = "<%@ Page Language=\"C#\" Inherits=\"Meta.Controls.FormPage\" %>")
        {
            File.WriteAllText(Path.Combine(site.Root, file), directive + Register + body);
        }

        private static string Flat(string html)
        {
            // Removes each line break together with the whitespace around it, so multi-line markup
            // compares as one string; spaces inside a line stay, for example "a \n  b" becomes
            // "ab".
            return Regex.Replace(html, "\\s*\\n\\s*", "");
        }

        private static string Field(string html, string id)
        {
            // Reads a hidden input's value by id, expecting name, id and value attributes in that
            // order; when nothing matches, the group value is an empty string.
            return Regex.Match(html, "name=\"([^\"]*)\" id=\"" + id + "\" value=\"([^\"]*)\"").Groups[2].Value;
        }

        [Fact]
        public void EditorShowsTheObjectInItsSkinAndSavesThePostedValues()
        {
            using (Site site = new Site())
            {
                Page(site, "item.ascx", "<asp:TextBox ID=\"Name\" runat=\"server\"/><asp:TextBox ID=\"Count\" runat=\"server\"/>"
                    + "<m:MetaCheckBox ID=\"Enabled\" runat=\"server\"/><m:MetaDropDownList ID=\"Style\" runat=\"server\">"
                    + "<asp:ListItem Value=\"0\">least</asp:ListItem><asp:ListItem Value=\"1\">detailed</asp:ListItem></m:MetaDropDownList>"
                    + "<asp:Button ID=\"ok\" runat=\"server\" Text=\"ok\"/>", "<%@ Control Language=\"C#\" %>");
                Page(site, "edit.aspx", "<form runat=\"server\"><t:ItemEditor ID=\"editor\" runat=\"server\"/></form>");
                // CreateApplicationHost puts FormHost in an application domain rooted at the site,
                // so both Send calls run in one application and the second request accepts the
                // view state issued by the first.
                FormHost host = (FormHost)ApplicationHost.CreateApplicationHost(typeof(FormHost), "/", site.Root);

                string html = host.Send("edit.aspx", "", null);
                Assert.Contains("value=\"Old\"", html);
                Assert.Contains("value=\"3\"", html);
                Assert.Contains("<option selected=\"selected\" value=\"0\">least</option>", Flat(html));

                // Replays __VIEWSTATE and __EVENTVALIDATION from the first response and posts each
                // field under its unique name: Enabled=on checks the box, Style=1 picks the second
                // option, and ok names the button whose click triggers the save.
                string form = "__VIEWSTATE=" + HttpUtility.UrlEncode(Field(html, "__VIEWSTATE"))
                    + "&__EVENTVALIDATION=" + HttpUtility.UrlEncode(Field(html, "__EVENTVALIDATION"))
                    + "&editor$skin$Name=New&editor$skin$Count=7&editor$skin$Enabled=on&editor$skin$Style=1&editor$skin$ok=ok";
                string answer = host.Send("edit.aspx", "", form);
                Assert.Contains("done.aspx", answer);
                Assert.Equal("New|7|True|Detailed", File.ReadAllText(Path.Combine(site.Root, "saved.txt")));
            }
        }

        [Fact]
        public void SkinListIsPagedByLinksThatKeepTheQuery()
        {
            using (Site site = new Site())
            {
                Page(site, "pager.ascx", "<asp:Literal ID=\"title\" runat=\"server\"/><m:Pagination ID=\"topage\" runat=\"server\"/>", "<%@ Control Language=\"C#\" %>");
                Page(site, "list.aspx", "<form runat=\"server\"><t:PagedList ID=\"list\" runat=\"server\"/></form>");

                // The pager reads page for its index and keeps gid in every link it builds: First,
                // Next and Last point to pages 1, 3 and 5, and the current page 2 renders as a
                // plain span.
                string html = site.Get("list.aspx", "gid=3&page=2");
                Assert.Contains("Page 2", html);
                Assert.Contains("Total 45", html);
                Assert.Contains("<a href=\"/list.aspx?gid=3&amp;page=1\">First</a>", html);
                Assert.Contains("<a href=\"/list.aspx?gid=3&amp;page=3\">Next</a>", html);
                Assert.Contains("<a href=\"/list.aspx?gid=3&amp;page=5\">Last</a>", html);
                Assert.Contains("<span>2</span>", html);
                Assert.DoesNotContain("page=6", html);
            }
        }

        [Fact]
        public void FormPostsBackToTheAddressTheBrowserAskedFor()
        {
            using (Site site = new Site())
            {
                // Adds a rewriter rule to meta.config that sends any ~/word.html to
                // form.aspx?x=word, then requests news.html.
                XmlDocument doc = new XmlDocument();
                doc.Load(site.Config("meta.config"));
                XmlElement rule = doc.CreateElement("RewriterRule");
                rule.SetAttribute("LookFor", "~/(\\w+)\\.html");
                rule.SetAttribute("SendTo", "~/form.aspx?x=$1");
                doc.SelectSingleNode("/meta/Rewriter/Rules").AppendChild(rule);
                doc.Save(site.Config("meta.config"));
                Page(site, "form.aspx", "<form runat=\"server\">[x=<%= Request.QueryString[\"x\"] %>]</form>");

                string html = site.Get("news.html");
                // The form action keeps the address the browser asked for rather than form.aspx,
                // while the page still reads x=news from the rewritten query.
                Assert.Contains("action=\"/news.html\"", html);
                Assert.Contains("[x=news]", html);
                Assert.Contains("if(!waiting()) return false;", html);
                // the script that defines waiting() is served from the assembly
                string src = HttpUtility.HtmlDecode(Regex.Match(html, "src=\"/WebResource.axd\\?([^\"]*)\"").Groups[1].Value);
                Assert.Contains("function waiting()", site.Get("WebResource.axd", src));
            }
        }

        [Fact]
        public void HelpIconsAndMenuLayersShareOneStartupScriptAndPathbarLinksItems()
        {
            using (Site site = new Site())
            {
                File.WriteAllText(Path.Combine(site.Root, "inc.txt"), "<b>included</b>");
                Page(site, "chrome.aspx", "<form runat=\"server\"><m:Helpicon ID=\"help\" runat=\"server\" HelpText=\"$Name of the site\"/>"
                    + "<m:Menulayer ID=\"menu\" runat=\"server\" Argument=\"menu text\" Event=\"click\" Callback=\"shown\"/>"
                    + "<m:MapPathbar ID=\"path\" runat=\"server\"/><m:IncludeControl ID=\"inc\" runat=\"server\" FileName=\"~/inc.txt\"/>"
                    + "<script runat=\"server\">void Page_Load(object s, EventArgs e) { path.Add(\"Home\", \"~/index.aspx\"); path.Add(\"Page {0}\"); path.Format(\"3\"); }</script></form>");

                string html = site.Get("chrome.aspx");
                Assert.Contains("<a id=\"help\" class=\"helpicon\">&nbsp;</a>", html);
                // Both controls add lines to one startup script: a single create call, then one
                // set per control in page order. The Helpicon's text loses its leading $ and has
                // an empty event, and the Menulayer passes its event and callback.
                Assert.Contains("menulayer.create('menulayer helplayer');\nmenulayer.set('help','Name of the site','');\nmenulayer.set('menu','menu text','click',shown);", html.Replace("\r", ""));
                // The path bar resolves ~/index.aspx, gives the last item no href, and fills its
                // {0} from Format("3").
                Assert.Contains("<a  href =\"/index.aspx\">Home</a> > <a >Page 3</a>", html);
                Assert.Contains("<b>included</b>", html);
                // RightToLeft takes the last WebResource script on the page, which is the one
                // defining menulayer.
                string src = HttpUtility.HtmlDecode(Regex.Match(html, "src=\"/WebResource.axd\\?([^\"]*)\"", RegexOptions.RightToLeft).Groups[1].Value);
                Assert.Contains("var menulayer", site.Get("WebResource.axd", src));
            }
        }

        [Fact]
        public void LinkageListShowsOneListPerLevelAndAnswersChildrenByCallback()
        {
            using (Site site = new Site())
            {
                Page(site, "link.aspx", "<form runat=\"server\"><m:LinkageList ID=\"ll\" runat=\"server\" DataTextField=\"Text\" DataValueField=\"Value\"/>"
                    + "<script runat=\"server\">void Page_Load(object s, EventArgs e) { ll.DataSource = new Meta.Tests.TreeSource(); ll.DefaultValue = \"1,\"; }</script></form>");

                string html = Flat(site.Get("link.aspx"));
                Assert.Contains("name=\"ll\" value=\"1\"", html);
                Assert.Contains("<select id=\"ll_0\" onchange=\"__llchange(this,&#39;ll&#39;,0,ll_cb)\"><option selected=\"selected\" value=\"1\">n1</option><option value=\"2\">n2</option></select>", html);
                Assert.Contains("<select id=\"ll_1\"", html);
                Assert.Contains("<option value=\"12\">n12</option>", html);

                // A LinkageList outside any page answers callbacks directly: the argument is a
                // parent value, and the result is text:value pairs joined by ^, or an empty string
                // for a leaf.
                LinkageList list = new LinkageList { DataSource = new TreeSource(), DataTextField = "Text", DataValueField = "Value" };
                ((ICallbackEventHandler)list).RaiseCallbackEvent("1");
                Assert.Equal("n11:11^n12:12", ((ICallbackEventHandler)list).GetCallbackResult());
                ((ICallbackEventHandler)list).RaiseCallbackEvent("2");
                Assert.Equal("", ((ICallbackEventHandler)list).GetCallbackResult());
            }
        }

        /// <summary>
        /// Blocks on Release until the test sets it, so the task stays listed as running while the
        /// callback reads its fixed progress 3/10.
        /// </summary>
        private class SlowTask : IAsyncTask
        {
            public readonly ManualResetEvent Release = new ManualResetEvent(false);

            public void Target()
            {
                Release.WaitOne();
            }

            public string Progress()
            {
                return "3/10";
            }
        }

        [Fact]
        public void TaskInfoCallbackReportsTheRunningBackgroundTasks()
        {
            SlowTask task = new SlowTask();
            // Registers and runs the task under the name build; the finally block releases it even
            // when the assertion fails, so the worker thread does not wait forever.
            AsyncTask running = AsyncTaskRuntime.Instance().RegistTask(task, "build");
            AsyncTaskInfo info = new AsyncTaskInfo { InfoStyle = AsyncTaskInfoStyle.Detailed };
            ICallbackEventHandler callback = info;
            try
            {
                callback.RaiseCallbackEvent("");
                string text = callback.GetCallbackResult();
                // Detailed style lists each running task as name: progress followed by its elapsed
                // time, which varies, hence StartsWith.
                Assert.StartsWith("<dl><dt>有1个任务在执行</dt><dd>build: 3/10 (用时", text);
            }
            finally
            {
                task.Release.Set();
            }
            while (running.IsAlive) Thread.Sleep(10);
            // Least style gives only the count line, with no task list.
            info.InfoStyle = AsyncTaskInfoStyle.Least;
            callback.RaiseCallbackEvent("");
            Assert.Equal("有0个任务在执行", callback.GetCallbackResult());
        }

        [Fact]
        public void NameValueEditorChangesAddsAndRemovesPairsByCallback()
        {
            ICallbackEventHandler editor = new NameValueControl { ID = "nv" };
            // The argument is a query string: p picks the operation (u changes, a appends an empty
            // pair, d deletes), s holds the current pairs as {[name][value]}, i is a 1-based row,
            // and k and v are the new name and value. Here row 2, b=2, becomes c=9.
            editor.RaiseCallbackEvent("p=u&s={[a][1]}{[b][2]}&i=2&k=c&v=9");
            Assert.EndsWith("######{[a][1]}{[c][9]}", editor.GetCallbackResult());
            editor.RaiseCallbackEvent("p=a&s={[a][1]}");
            Assert.EndsWith("######{[a][1]}{[][]}", editor.GetCallbackResult());
            editor.RaiseCallbackEvent("p=d&s={[a][1]}{[b][2]}&i=1&k=a&v=1");
            string result = editor.GetCallbackResult();
            // Deleting row 1 drops a; the result before ###### re-renders the inputs numbered from
            // 1, so nv_n1 now holds b.
            Assert.EndsWith("######{[b][2]}", result);
            Assert.Contains("id='nv_n1' value=\"b\"", result);
        }

        [Fact]
        public void DataListFormatsEachItemWithItsNestedListsAndObjects()
        {
            EditedItem a = new EditedItem { Name = "a", Count = 3 };
            // Rows alternate between the two formats, and [@rowindex] counts from 1. A tag named
            // after a list property repeats its content per element, and one named after an object
            // property formats that object: S1 gives 1 S1(a)(b)[3], and S2 takes the alternating
            // format.
            MetaDataList list = new MetaDataList
            {
                ItemFormatString = "<li>[@rowindex] {Title}<Items>({Name})</Items><First>[{Count}]</First></li>",
                AlternatingItemFormatString = "<li class='alt'>[@rowindex] {Title}</li>",
                DataSource = new List<Shelf>
                {
                    new Shelf { Title = "S1", Items = new List<EditedItem> { a, new EditedItem { Name = "b" } }, First = a },
                    new Shelf { Title = "S2" }
                }
            };
            list.DataBind();
            StringWriter html = new StringWriter();
            list.RenderControl(new HtmlTextWriter(html));
            Assert.Equal("<div><li>1 S1(a)(b)[3]</li><li class='alt'>2 S2</li></div>", Flat(html.ToString()));
        }

        [Fact]
        public void InputControlsTakeValuesAsTheEditorPassesThem()
        {
            MetaCheckBox check = new MetaCheckBox();
            ((IValue)check).Value = "1";
            Assert.True(check.Checked);
            ((IValue)check).Value = "yes";
            Assert.False(check.Checked);
            // The change handler is on the box from its first render.
            StringWriter box = new StringWriter();
            new MetaCheckBox { ID = "box", OnChange = "toggle" }.RenderControl(new HtmlTextWriter(box));
            Assert.Contains("onclick=\"toggle(this.checked)", box.ToString());

            MetaImage image = new MetaImage { Path = "/img" };
            // A relative value is joined under Path while Value still returns what was set; a
            // value starting with / becomes the URL unchanged.
            image.Value = "a.png";
            Assert.Equal("/img/a.png", image.ImageUrl);
            Assert.Equal("a.png", image.Value);
            image.Value = "/other/b.png";
            Assert.Equal("/other/b.png", image.ImageUrl);

            IValue date = new DropDownCalendar();
            // The calendar keeps only the date and drops the time of day.
            date.Value = new DateTime(2020, 5, 6, 13, 0, 0);
            Assert.Equal(new DateTime(2020, 5, 6), date.Value);

            MetaIntCheckBox flag = new MetaIntCheckBox();
            // Setting an enum stores its integer; Detailed gives 1, matching the option value the
            // editor test posts for Detailed.
            flag.Value = AsyncTaskInfoStyle.Detailed;
            Assert.Equal(1, flag.Value);
        }
    }
}
