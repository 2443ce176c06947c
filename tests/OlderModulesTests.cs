/*
 * Checks that the member centre lists only notices that are current and meant for all groups, and
 * that the notice page shows nothing of the others. Three notices go straight into meta_notice,
 * and then a new member registers through the form so that the pages are seen as that member.
 */
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The older generation's site modules where the program reaches them: the notices (014's Notice and
    /// NoticeAccess) that the member centre lists and shows.
    /// </summary>
    [Collection("Data")]
    public class OlderModulesTests : IClassFixture<InstalledSite>
    {
        private readonly InstalledSite site;

        public OlderModulesTests(InstalledSite site)
        {
            this.site = site;
        }

        [Fact]
        public void MembersReadTheCurrentNoticesOfTheirGroup()
        {
            // GroupId 0 and a range that covers today make this notice visible to every member.
            site.Scalar("insert into meta_notice (Subject, Body, BeginDate, EndDate, GroupId) values ('for all', 'open', '2000-01-01', '2100-01-01', 0)");
            // A notice for group 99, which the new member is not in.
            site.Scalar("insert into meta_notice (Subject, Body, BeginDate, EndDate, GroupId) values ('for others', 'secret', '2000-01-01', '2100-01-01', 99)");
            // A notice whose range has already ended.
            site.Scalar("insert into meta_notice (Subject, Body, BeginDate, EndDate, GroupId) values ('expired', 'old', '2000-01-01', '2001-01-01', 0)");
            Browser kim = site.Browser();
            kim.Get("member/register.aspx");
            kim.Submit("usertype", "1", "username", "kim", "password", "pass1234", "password2", "pass1234", "email", "kim@example.com", "btnreg", "register");

            string centre = kim.Get("member/default.aspx");
            string id = site.Scalar("select Id from meta_notice where Subject='for all'").ToString();
            Assert.Contains("<a href=\"notice.aspx?id=" + id + "\">for all</a>", centre);
            Assert.DoesNotContain("for others", centre);
            Assert.DoesNotContain("expired", centre);
            Assert.Contains("<h2>for all</h2><div>open</div>", kim.Get("member/notice.aspx?id=" + id));
            // Opening another group's notice by its id must not reveal its body.
            Assert.DoesNotContain("secret", kim.Get("member/notice.aspx?id=" + site.Scalar("select Id from meta_notice where Subject='for others'")));
        }
    }
}
