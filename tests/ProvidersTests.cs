/*
 * Builds the provider database once per test class and checks channels, users, roles and
 * permissions through the SQL Server providers against it. ProvidersFixture runs the install
 * script batch by batch on the server it owns and disposes that server when the class is done. The
 * tests then call the static provider classes directly.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Meta.Contents;
using Meta.Data;
using Meta.Passport;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The stand-in database with the tables the SQL Server providers (027, assembly Meta.Data.SqlServer) use, made by
    /// running the install script as the wizard's Step7 does: GB2312 text split on GO lines, {prefix} replaced.
    /// </summary>
    public class ProvidersFixture : IDisposable
    {
        private readonly SqlServerStandIn server = new SqlServerStandIn();

        public ProvidersFixture()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/install/sqlscripts/base.sql");
            try
            {
                // The script is read as GB2312, the encoding it is stored in.
                string script = File.ReadAllText(file, Encoding.GetEncoding("gb2312"));
                using (SqlConnection conn = new SqlConnection(server.ConnectionString))
                {
                    conn.Open();
                    // GO separates batches for tools and is not SQL itself, so the script is split
                    // on lines holding only GO, in any case, and each batch runs as its own
                    // command.
                    foreach (string sql in Regex.Split(script, @"^GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    {
                        // Empty batches, such as the one after the final GO, are skipped, and
                        // {prefix} becomes the configured table prefix.
                        if (sql.Trim().Length > 0)
                            new SqlCommand(sql.Replace("{prefix}", DataHelper.Tableprefix), conn).ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                // xUnit never calls Dispose on a fixture whose constructor threw, so the server is
                // released here before rethrowing.
                server.Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }

    [Collection("Data")]
    public class ProvidersTests : IClassFixture<ProvidersFixture>
    {
        [Fact]
        public void ChannelIsAddedPagedUpdatedAndDeletedThroughTheSqlServerProvider()
        {
            Channel news = Channels.ChannelAltering(new Channel { ChannelName = "news" }, ActionType.Add);
            Channel sport = Channels.ChannelAltering(new Channel { ChannelName = "sport" }, ActionType.Add);
            Channel local = Channels.ChannelAltering(new Channel { ChannelName = "local", ParentId = news.ChannelId }, ActionType.Add);
            // The identity column is read back from the catalog and returned by the insert.
            Assert.True(news.ChannelId > 0 && sport.ChannelId == news.ChannelId + 1);

            int count;
            // Only top-level channels (parent -1) are counted, so local is left out; the page
            // holds sport alone, with SortOrder 1.
            Channel page = Assert.Single(Channels.GetChannels(-1, 2, 1, out count));
            Assert.Equal(new object[] { 2, "sport", 1 }, new object[] { count, page.ChannelName, page.SortOrder });

            sport.ChannelName = "sports";
            Channels.ChannelAltering(sport, ActionType.Update);
            Assert.Equal("sports", Channels.GetChannel(sport.ChannelId).ChannelName);

            // Deleting a channel hands its children to its parent (-1: none).
            Channels.ChannelAltering(news, ActionType.Delete);
            Assert.Null(Channels.GetChannel(news.ChannelId));
            Assert.Equal(-1, Channels.GetChannel(local.ChannelId).ParentId);
        }

        [Fact]
        public void CreatedUserIsValidatedByPasswordAndGrantedPermissionIsChecked()
        {
            UserCreateStatus status;
            User user = Users.CreateUser("alice", "Alice", "secret", "alice@example.com", "q", "a", 0, 1, out status);
            Assert.Equal(UserCreateStatus.Success, status);
            // A second user with the same name is rejected even though its other fields differ.
            Users.CreateUser("alice", "Alice2", "other", "alice2@example.com", "q", "a", 0, 1, out status);
            Assert.Equal(UserCreateStatus.DuplicateUserName, status);

            Assert.True(Users.ValidateUser("alice", "secret"));
            // Validation also accepts the e-mail address in place of the user name.
            Assert.True(Users.ValidateUser("alice@example.com", "secret"));
            Assert.False(Users.ValidateUser("alice", "wrong"));
            Assert.False(Users.ValidateUser("nobody", "secret"));

            Roles.CreateRole(new Role { RoleName = "editor" });
            Role editor = Roles.GetRoles().Single(r => r.RoleName == "editor");
            Roles.AddUsersToRoles(new[] { user.UserId }, new[] { editor.RoleId });
            // AllowString lists allowed values separated by bars. Validate grants only a listed
            // value under the same permission id, so 3 passes while 2 and id 8 fail.
            Permissions.Update(new Permission { Id = 7, RoleId = editor.RoleId, AllowString = "1|3" });

            Assert.True(Permissions.Validate(7, 3, user));
            Assert.False(Permissions.Validate(7, 2, user));
            Assert.False(Permissions.Validate(8, 3, user));
        }
    }
}
