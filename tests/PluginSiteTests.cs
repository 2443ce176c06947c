using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The plug-ins of 033 on a site installed through the wizard: their tags in the site's templates (registered in
    /// tags.config as "plugin"), called back through tag.ashx.
    /// </summary>
    [Collection("Data")]
    public class PluginSiteTests : IClassFixture<InstalledSite>
    {
        private readonly InstalledSite site;

        public PluginSiteTests(InstalledSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// Writes a template of the default theme and shows it as a template page.
        /// </summary>
        private string Template(Browser browser, string name, string text)
        {
            File.WriteAllText(Path.Combine(site.Site.Root, "templets", "default", name), text);
            return browser.Get("view-1005-1.aspx");
        }

        /// <summary>
        /// What the page's script asks tag.ashx for its dynamic tag (the last one on the page), with the script's
        /// variable (the ticked options, the page) set to the value given.
        /// </summary>
        private static string Callback(Browser browser, string value)
        {
            Match call = Regex.Match(browser.Page, @"var data = '(?<data>[^']*)';\s*var url = '/tag.ashx\?(?<url>.*)';", RegexOptions.RightToLeft);
            return browser.Send("tag.ashx?" + Regex.Replace(call.Groups["url"].Value, @"'\+\w+\+'", value) + "&" + call.Groups["data"].Value, null);
        }

        [Fact]
        public void VisitorVotesOnceInTheInstalledPollAndSeesTheResults()
        {
            Browser browser = site.Browser();
            Assert.Contains("<h1>您是如何知道本站的？</h1>", Template(browser, "vt_show.htm", "<h1>{Subject}</h1><plugin:Vvote ID=\"v\">{TotalVote}:<Items>{Title}={Per};</Items></plugin:Vvote>"));
            Assert.Equal("1:搜索引擎=0;报纸杂志=100;宣传手册=0;朋友介绍=0;", Callback(browser, "0100"));
            Assert.Equal("lormetia_fun:alert('tip:你已投过票！')", Callback(browser, "0100"));
            Assert.Equal("0|1|0|0", site.Scalar("select results from meta_vote"));
        }
    }
}
