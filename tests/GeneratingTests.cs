/*
 * Tests of the template engine. A Template reads a file by virtual path, fills [@name] markers
 * from its Attributes and {Field} markers from CurrentData, and runs meta: tags (DataView,
 * DataList, Pager, Include, Switch, For, Math) as well as tags from libraries registered with
 * TagConfig. Catalog, Item and Hello are the provider and tag that the test templates name by
 * type. RefererHost runs tag.ashx requests through the ASP.NET runtime in its own application
 * domain, so the callback checks on Referer and paths can be exercised. Each GeneratingTests
 * instance writes into its own random folder and deletes it in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Meta.Generating;
using Meta.Generating.Tags;
using Xunit;
using Path = System.IO.Path;

namespace Meta.Tests
{
    /// <summary>
    /// The object whose Name fills {Name} markers in the test templates.
    /// </summary>
    public class Item
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// The data a template's Provider/Method attributes name.
    /// </summary>
    public class Catalog
    {
        /// <summary>
        /// Called for a DataView with Method="Get"; the tag's id attribute reaches this parameter,
        /// so id="7" renders as "item7".
        /// </summary>
        public Item Get(int id)
        {
            return new Item { Name = "item" + id };
        }

        /// <summary>
        /// Three items, so a DataList with max="2" shows that the cap stops the list after "a" and
        /// "b".
        /// </summary>
        public List<Item> List()
        {
            return new List<Item> { new Item { Name = "a" }, new Item { Name = "b" }, new Item { Name = "c" } };
        }

        /// <summary>
        /// A DataSet with one table, "items", and one column, Name. A DataList repeats its format
        /// over this first table's rows and reads {Name} from the column.
        /// </summary>
        public System.Data.DataSet Table()
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            System.Data.DataTable table = ds.Tables.Add("items");
            table.Columns.Add("Name");
            table.Rows.Add("a");
            table.Rows.Add("b");
            return ds;
        }
    }

    /// <summary>
    /// A tag of a tag library registered in tags.config; it sets a page attribute.
    /// </summary>
    public class Hello : Tag
    {
        /// <summary>
        /// The engine builds the tag from its attribute text and inner markup; both are handed to
        /// Tag unchanged.
        /// </summary>
        public Hello(string att, string inner) : base(att, inner) { }

        public override string RenderContents()
        {
            // The value is written to the owning Template's Attributes, not the tag's own, which
            // is how a [@greeted] marker elsewhere on the page receives it.
            Template.Attributes["greeted"] = Attributes["name"];
            return "Hello " + Attributes["name"];
        }
    }

    public class GeneratingTests : IDisposable
    {
        /// <summary>
        /// Random per instance; xUnit makes a new instance for each test, so no two tests share
        /// template files.
        /// </summary>
        private readonly string folder = "~/templets/t" + Guid.NewGuid().ToString("N") + "/";

        public GeneratingTests()
        {
            Directory.CreateDirectory(MContext.MapPath(folder));
        }

        /// <summary>
        /// Overwrites page.htm on each call, so a test may render several texts in a row. The
        /// optional setup runs on the Template after it loads the file and before Render, to set
        /// attributes, data or the page index.
        /// </summary>
        private string Render(string text, Action<Template> setup = null)
        {
            File.WriteAllText(MContext.MapPath(folder + "page.htm"), text);
            Template t = new Template(folder + "page.htm");
            if (setup != null) setup(t);
            return t.Render();
        }

        public void Dispose()
        {
            // Recursive, so included files and saved pages in the folder go too.
            Directory.Delete(MContext.MapPath(folder), true);
        }

        [Fact]
        public void TemplateFileIsRenderedToHtmlAndSaved()
        {
            // The style block's braces must survive as plain text while {Name} is filled. The
            // second assertion expects the space between </p> and <style> to be removed from the
            // output.
            string html = Render("<html><head><title>[@title]</title></head><body><p>{Name}</p> <style>p{color:red}</style></body></html>", delegate(Template t)
            {
                t.Attributes["title"] = "Home";
                t.CurrentData = new Item { Name = "Ann" };
            });
            Assert.Contains("<title>Home</title>", html);
            Assert.Contains("<p>Ann</p><style>p{color:red}</style>", html);
            // Without a licence the page carries the generation time.
            Assert.Matches("<!--[^>]*\\d+:\\d+[^>]* -->$", html);

            // A fresh Template with no CurrentData: its {Name} stays in the text. Save takes a
            // virtual path and reports success as a bool.
            Template saved = new Template(folder + "page.htm");
            saved.Render();
            Assert.True(saved.Save(folder + "out.html"));
            Assert.Contains("<p>{Name}</p>", File.ReadAllText(MContext.MapPath(folder + "out.html")));
        }

        [Fact]
        public void ValueTagShowsTheProvidersObject()
        {
            // Provider is an assembly-qualified type name ("Type, Assembly") and Method a method
            // of that type. Other attributes, here id, become the method's arguments.
            string html = Render("<b><meta:DataView Provider=\"Meta.Tests.Catalog, Meta.Tests\" Method=\"Get\" id=\"7\">{Name}</meta:DataView></b>");
            Assert.Contains("<b>item7</b>", html);
        }

        [Fact]
        public void ListTagRepeatsItsFormatAndPagerLinksThePages()
        {
            // [@rowindex] counts rows from 1 within the list.
            string html = Render("<ul><meta:DataList Provider=\"Meta.Tests.Catalog, Meta.Tests\" Method=\"List\" max=\"2\"><li>[@rowindex].{Name}</li></meta:DataList></ul>"
                + "<meta:Pager><Pages><a href='{PageUrl}'>{PageIndex}</a></Pages></meta:Pager>", delegate(Template t)
            {
                // pagecount and __pageurl give the pager its range and base address; PageIndex 2
                // marks the current page.
                t.Attributes["pagecount"] = "3";
                t.Attributes["__pageurl"] = "/list.html";
                t.PageIndex = 2;
            });
            Assert.Contains("<ul><li>1.a</li><li>2.b</li></ul>", html);
            // Page 1 links to the bare address and page n to the address with "-n" before the
            // extension (/list-3.html). The current page is not a link and is shown in red.
            Assert.Contains("<a href='/list.html'>1</a><a href='javascript:void(0);'><font color='#ff0000'>2</font></a><a href='/list-3.html'>3</a>", html);
        }

        [Fact]
        public void ListTagRepeatsItsFormatOverTheFirstTableOfADataSet()
        {
            string html = Render("<ul><meta:DataList Provider=\"Meta.Tests.Catalog, Meta.Tests\" Method=\"Table\"><li>{Name}</li></meta:DataList></ul>");
            Assert.Contains("<ul><li>a</li><li>b</li></ul>", html);
        }

        [Fact]
        public void IncludeTagFillsTheIncludedFileWithItsRegions()
        {
            // The included file's {Title} is filled from the Region whose key is "Title".
            File.WriteAllText(MContext.MapPath(folder + "inc.htm"), "<h1>{Title}</h1>");
            string html = Render("<meta:Include src=\"" + folder + "inc.htm\"><meta:Region key=\"Title\">Hi</meta:Region></meta:Include>");
            // "<!--" directly after the heading shows that nothing else of the Include tag is left
            // in the output.
            Assert.Contains("<h1>Hi</h1><!--", html);
        }

        [Fact]
        public void TagLibraryRegisteredInTagsConfigRendersItsTags()
        {
            // Maps the prefix "t" to types of namespace Meta.Tests in assembly Meta.Tests, so
            // <t:Hello> builds a Hello.
            TagConfig.Register(new TagRegister { Assembly = "Meta.Tests", NameSpace = "Meta.Tests", TagPrefix = "t" });
            try
            {
                // Attributes set by a tag are read by the page's late [@...] markers.
                string html = Render("<i>[@greeted]</i><t:Hello name=\"Ann\"/>");
                Assert.Contains("<i>Ann</i>Hello Ann<!--", html);
            }
            finally
            {
                // Removed in finally so that a failed assertion does not leave the prefix
                // registered for later tests.
                TagConfig.Remove("t");
            }
            Assert.Null(TagConfig.Get("t"));
        }

        [Fact]
        public void TagHandlerAnswersACallbackFromAPage()
        {
            using (Site site = new Site())
            {
                Directory.CreateDirectory(Path.Combine(site.Root, "templets", "default"));
                File.WriteAllText(Path.Combine(site.Root, "templets", "default", "part.htm"), "<p class=\"x\">[@baseurl]part</p>");
                // key carries the tag type's assembly-qualified name encoded by
                // DynamicCreater.DESEncode; src names a file of templets/default under the site
                // root.
                string query = "tag=js&key=" + DynamicCreater.DESEncode(typeof(ScriptInclude).AssemblyQualifiedName) + "&src=part.htm";
                // Loads RefererHost into a new application domain rooted at site.Root. Calls go
                // through a proxy, which is why RefererHost derives from MarshalByRefObject.
                RefererHost host = (RefererHost)ApplicationHost.CreateApplicationHost(typeof(RefererHost), "/", site.Root);

                // [@baseurl] renders as empty here, and the quotes come back escaped with a
                // backslash because the content is emitted as a script string.
                Assert.Contains("<p class=\\\"x\\\">part</p>", host.Get("tag.ashx", query, "http://localhost/index.html"));
                // A request that comes from no page gets nothing.
                Assert.Equal("", host.Get("tag.ashx", query, null));
                // Nor does a file of the site outside the template folder.
                File.WriteAllText(Path.Combine(site.Root, "note.htm"), "note");
                // "~/note.htm" points at the site root rather than the template folder.
                Assert.Equal("", host.Get("tag.ashx", query.Replace("part.htm", "~/note.htm"), "http://localhost/index.html"));
                // Called by name, the content goes in a script string: its apostrophe is escaped.
                File.WriteAllText(Path.Combine(site.Root, "templets", "default", "it.htm"), "it's");
                // tag=fun with fun=show and args=a wraps the content in a call: show('a','…').
                string called = host.Get("tag.ashx", query.Replace("tag=js", "tag=fun&fun=show&args=a").Replace("part.htm", "it.htm"), "http://localhost/index.html");
                Assert.StartsWith("show('a','", called);
                Assert.Contains("it\\u0027s", called);
                Assert.DoesNotContain("it's", called);
            }
        }

        [Fact]
        public void TagCallbackIsCachedUnderTheKeyItIsAskedBy()
        {
            string key = DynamicCreater.DESEncode(typeof(ScriptInclude).AssemblyQualifiedName);
            // The constructor that sets the application's virtual and physical directories, so an
            // HttpContext can be built in the test's own domain without an application host.
            HttpContext context = new HttpContext(new RefererHost.Request("/", MContext.MapPath("~/"), "tag.ashx", "tag=js&key=" + key, new StringWriter(), "http://localhost/"));
            DynamicCreater.Generat(context.Request);
            // The cache entry is stored under the url-decoded key, as the request's query value is
            // decoded before it is used.
            Assert.IsType<ScriptInclude>(MCache.Get(HttpUtility.UrlDecode(key)));
        }

        [Fact]
        public void DataAskedOfAViewThatMakesNoObjectIsNone()
        {
            string key = DynamicCreater.DESEncode(typeof(DataView).AssemblyQualifiedName);
            // tag=dat with get=image_1 asks the DataView for data; without a Provider it makes no
            // object, and GetPageStream returns null.
            HttpContext context = new HttpContext(new RefererHost.Request("/", MContext.MapPath("~/"), "tag.ashx", "tag=dat&key=" + key + "&get=image_1", new StringWriter(), "http://localhost/"));
            Assert.Null(DynamicCreater.GetPageStream(context.Request));
        }

        [Fact]
        public void SwitchRendersTheMatchingCaseOrItsDefault()
        {
            // {0} is filled by string.Format for each case. The assertions anchor on the preceding
            // newline and the trailing "<!--", so no other output can sit around the chosen
            // branch.
            string text = "<meta:Switch value=\"{0}\"><meta:Case value=\"a\">A</meta:Case><meta:Case value=\"b\">B</meta:Case><default>D</default></meta:Switch>";
            Assert.Contains("\nB<!--", Render(string.Format(text, "b")));
            Assert.Contains("\nD<!--", Render(string.Format(text, "z")));
            // A default before a case that holds markup.
            text = "<meta:Switch value=\"{0}\"><default>D</default><meta:Case value=\"b\"><b>B</b></meta:Case></meta:Switch>";
            Assert.Contains("\n<b>B</b><!--", Render(string.Format(text, "b")));
            Assert.Contains("\nD<!--", Render(string.Format(text, "z")));
        }

        [Fact]
        public void UnknownTagsStayAndHiddenTagsVanish()
        {
            // Prefix case does not matter (META:for runs). A For without start begins at 0 and
            // stops before end, so end="3" gives 012 and start 1, end 4 gives 123. The unknown
            // meta: tag and the x: tag stay as text, and the Include with Visible="false" renders
            // nothing even though its file does not exist.
            string html = Render("<meta:NoSuchTag a=\"1\"/><x:Other>o</x:Other>[<META:for end=\"3\">{Key}</META:for>][<meta:For start=\"1\" end=\"4\">{Key}</meta:For>]<meta:Include src=\"nosuch.htm\" Visible=\"false\"/>");
            Assert.Contains("\n<meta:NoSuchTag a=\"1\"/><x:Other>o</x:Other>[012][123]<!--", html);
        }

        [Fact]
        public void ForTagCountsByItsStepUpToTheEnd()
        {
            // Step 3 up to 10 gives 0, 3, 6, 9; a start past the end gives no rows.
            Assert.Contains("\n[0369][]<!--", Render("[<meta:For end=\"10\" step=\"3\">{Key}</meta:For>][<meta:For start=\"5\" end=\"2\">{Key}</meta:For>]"));
        }

        [Fact]
        public void MathTagKeepsOperatorPrecedence()
        {
            // 2+3*4 = 14, (2+3)*4 = 20, and the incomplete "2+" renders 0.
            Assert.Contains("\n14|20|0<!--", Render("<meta:Math expr=\"2+3*4\"/>|<meta:Math expr=\"(2+3)*4\"/>|<meta:Math expr=\"2+\"/>"));
        }
    }

    /// <summary>
    /// Serves requests of a Site copy with a Referer header, as a browser sends from a page.
    /// </summary>
    public class RefererHost : MarshalByRefObject
    {
        /// <summary>
        /// A worker request that answers the Referer header with the given value; a null referer
        /// means the request has none.
        /// </summary>
        internal class Request : SimpleWorkerRequest
        {
            private readonly string referer;

            public Request(string page, string query, TextWriter output, string referer) : base(page, query, output)
            {
                this.referer = referer;
            }

            public Request(string appVirtualDir, string appPhysicalDir, string page, string query, TextWriter output, string referer) : base(appVirtualDir, appPhysicalDir, page, query, output)
            {
                this.referer = referer;
            }

            public override string GetKnownRequestHeader(int index)
            {
                // HeaderReferer is HttpWorkerRequest's index for the Referer header; every other
                // header falls through to the base class.
                return index == HeaderReferer ? referer : base.GetKnownRequestHeader(index);
            }
        }

        /// <summary>
        /// Runs one request through HttpRuntime.ProcessRequest in the host's domain and returns the
        /// response body written to the StringWriter.
        /// </summary>
        public string Get(string page, string query, string referer)
        {
            StringWriter writer = new StringWriter();
            HttpRuntime.ProcessRequest(new Request(page, query, writer, referer));
            return writer.ToString();
        }

        /// <summary>
        /// A null lease keeps the remoting proxy's target alive for as long as the test holds it,
        /// instead of letting it expire after the default lease time.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
