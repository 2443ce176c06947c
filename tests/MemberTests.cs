/*
 * Tests the member library directly against a SQL Server database that MemberFixture builds from
 * the install scripts, plus one generator page rendered on its own Site. The fixture runs base.sql
 * and then user.sql, each read as gb2312 and split into batches on lines that hold only GO, with
 * {prefix} replaced by DataHelper.Tableprefix. The tests then call the access classes to add and
 * read groups, friends, board messages and tagged interactions. The "Data" collection keeps these
 * tests from running alongside the other database tests.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Meta.Contents;
using Meta.Data;
using Meta.Member;
using Group = Meta.Member.Group;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The stand-in database with the base and member tables, made from the install scripts as the wizard's Step7 does.
    /// </summary>
    public class MemberFixture : IDisposable
    {
        /// <summary>
        /// Owns the server for the fixture's lifetime, and Dispose releases it.
        /// </summary>
        private readonly SqlServerStandIn server = new SqlServerStandIn();

        public MemberFixture()
        {
            using (SqlConnection conn = new SqlConnection(server.ConnectionString))
            {
                conn.Open();
                foreach (string name in new[] { "base", "user" })
                {
                    // The script path climbs four folders from the test output folder to
                    // web/install/sqlscripts.
                    string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/install/sqlscripts/" + name + ".sql"), Encoding.GetEncoding("gb2312"));
                    // GO is a batch separator for tools, not a T-SQL command, so each piece is
                    // sent as its own command; blank pieces, such as one after a final GO, are
                    // skipped.
                    foreach (string sql in Regex.Split(script, @"^GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                        if (sql.Trim().Length > 0)
                            new SqlCommand(sql.Replace("{prefix}", DataHelper.Tableprefix), conn).ExecuteNonQuery();
                }
            }
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }

    [Collection("Data")]
    public class MemberTests : IClassFixture<MemberFixture>
    {
        [Fact]
        public void InstallerEntriesLoadByTheirNamesAndTheMemberGeneratorShowsItsForm()
        {
            // Step7 writes these names into meta.config; 035's ContentRender and Generat create them with Type.GetType.
            Assert.IsAssignableFrom<IGeneratContent>(Activator.CreateInstance(Type.GetType("Meta.Member.GeneratMember,Meta.Member", true)));
            using (Site site = new Site())
            {
                // One user type with Id 1, which the UserTypeList control must render as an
                // option.
                File.WriteAllText(site.Config("member.config"), "<member><UserTypes><UserType Id=\"1\" Name=\"person\" EntityCode=\"pro\"/></UserTypes></member>");
                Directory.CreateDirectory(Path.Combine(site.Root, "member/controls"));
                File.WriteAllText(Path.Combine(site.Root, "member/controls/generat.ascx"), "<%@ Control Language=\"C#\" %><%@ Register TagPrefix=\"mm\" Namespace=\"Meta.Member.Controls\" Assembly=\"Meta.Member\" %>"
                    + "<asp:TextBox ID=\"start\" runat=\"server\"/><asp:TextBox ID=\"end\" runat=\"server\"/><mm:UserTypeList ID=\"usertype\" runat=\"server\"/><asp:Button ID=\"btg\" runat=\"server\"/>");
                // gen.aspx loads Meta.Member.Generat by name and adds its CreateControl result in
                // Page_Init; the fields it shows are those of the generat.ascx written above.
                File.WriteAllText(Path.Combine(site.Root, "gen.aspx"), "<%@ Page Language=\"C#\" %><form runat=\"server\"><asp:PlaceHolder ID=\"ph\" runat=\"server\"/></form><script runat=\"server\">"
                    + "void Page_Init(object s, EventArgs e) { ph.Controls.Add(((Meta.Contents.IGenerator)Activator.CreateInstance(Type.GetType(\"Meta.Member.Generat,Meta.Member\"))).CreateControl()); }</script>");

                string html = site.Get("gen.aspx");
                Assert.Contains("<option value=\"1\">person</option>", html);
                Assert.Contains("onclick=\"return doGenerat();\"", html);
                Assert.Contains("function doGenerat()", html);
            }
        }

        [Fact]
        public void FriendIsAddedIntoANewGroupAndMovedToAnother()
        {
            // AddFriend: a new group for the friend, then the friend record in it.
            Group classmates = new Group { Name = "classmates", UserId = 1, GroupType = GroupType.Friend };
            // Access with Add returns the new group's Id, which becomes the friend's GroupId.
            int gid = GroupAccess.Access(classmates, ActionType.Add);
            FriendAccess.Access(new Friend { UserId = 1, FriendId = 2, GroupId = gid }, ActionType.Add);
            Friend f = FriendAccess.GetFriend(1, 2);
            Assert.Equal("classmates", f.GroupName);

            // FriendGroup: the friend moves to another group.
            f.GroupId = GroupAccess.Access(new Group { Name = "work", UserId = 1, GroupType = GroupType.Friend }, ActionType.Insert);
            FriendAccess.Access(f, ActionType.Update);
            Assert.Equal("work", FriendAccess.GetFriend(1, 2).GroupName);
            // The old group stays, so user 1 now has two friend groups.
            Assert.Equal(2, GroupAccess.GetGroups(1, GroupType.Friend).Count);
        }

        [Fact]
        public void AnOwnersBoardMessagesAndReviewsAreReadPageByPage()
        {
            // Three messages for owner 7; with two a page, page 1 holds messages 3 and 2, and page
            // 2 holds message 1.
            for (int i = 1; i <= 3; i++)
                BoardAccess.Access(new Board { OwnerId = 7, UserId = 1, UserName = "ann", Body = "message " + i }, ActionType.Add);
            // Newest first, two a page: the second page holds the first message alone, though the first page was read before.
            Assert.Equal(2, BoardAccess.GetBoardsByOwnerId(7, 1, 2).List.Count);
            Assert.Equal("message 1", ((Board)Assert.Single(BoardAccess.GetBoardsByOwnerId(7, 2, 2).List)).Body);
            foreach (string body in new[] { "first", "second", "third" })
                Interactions.Access(Tagged.EntityCode, new Tagged { OwnerId = 7, UserId = 1, UserName = "ann", Body = body }, ActionType.Add);
            // Tagged interactions page the same way, newest first.
            Assert.Equal(new[] { "third", "second" }, Interactions.GetDataByOwnerId(Tagged.EntityCode, 7, 1, 2).List.Cast<Tagged>().Select(t => t.Body));
            Assert.Equal(new[] { "first" }, Interactions.GetDataByOwnerId(Tagged.EntityCode, 7, 2, 2).List.Cast<Tagged>().Select(t => t.Body));
        }
    }
}
