using System;
using System.Data.SqlClient;
using System.Linq;
using Meta.Contents;
using Meta.Data;
using Meta.Passport;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The stand-in database with the tables the SQL Server providers (027, assembly Meta.Data.SqlServer) use,
    /// created as the install scripts would (prefix meta_ from meta.config).
    /// </summary>
    public class ProvidersFixture : IDisposable
    {
        private readonly SqlServerStandIn server = new SqlServerStandIn();

        public ProvidersFixture()
        {
            using (SqlConnection conn = new SqlConnection(server.ConnectionString))
            {
                conn.Open();
                new SqlCommand(@"create table meta_users (userid int identity(1,1) primary key, username nvarchar(50), nickname nvarchar(50),
                        password nvarchar(50), email nvarchar(100), passwordquestion nvarchar(100), passwordanswer nvarchar(100),
                        creationdate datetime, creationip nvarchar(50), lastlogindate datetime, lastloginip nvarchar(50),
                        groupid int, usertype int, state int)
                    create table meta_roles (roleid int identity(1,1) primary key, rolename nvarchar(50), description nvarchar(200))
                    create table meta_usersinroles (userid int, roleid int, primary key (userid, roleid))
                    create table meta_permissions (id int, roleid int, allowstring nvarchar(500), primary key (id, roleid))
                    create table meta_Statistics (createddate datetime primary key, TotalOnlines int, TotalUsers int, TotaContents int, LastRegister varchar(50))
                    create table meta_channels (channelid int identity(1,1) primary key, parentid int, channelcode nvarchar(50), channelname nvarchar(50),
                        comment nvarchar(200), channeltemplate nvarchar(100), channelpage nvarchar(100), onlyindex bit, imageurl nvarchar(200),
                        display int, contenttype int, sortorder int, description nvarchar(500), keywords nvarchar(200), navigateurl nvarchar(200),
                        approval int, pageid int, extendid int, remtype nvarchar(50), sorttype nvarchar(50), extension nvarchar(20),
                        contentpath nvarchar(200), contenttemplate nvarchar(100))
                    create table meta_channelparams (paramid int identity(1,1) primary key, channelid int, paramcode nvarchar(50), paramvalue nvarchar(500))", conn).ExecuteNonQuery();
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
            Users.CreateUser("alice", "Alice2", "other", "alice2@example.com", "q", "a", 0, 1, out status);
            Assert.Equal(UserCreateStatus.DuplicateUserName, status);

            Assert.True(Users.ValidateUser("alice", "secret"));
            Assert.True(Users.ValidateUser("alice@example.com", "secret"));
            Assert.False(Users.ValidateUser("alice", "wrong"));
            Assert.False(Users.ValidateUser("nobody", "secret"));

            Roles.CreateRole(new Role { RoleName = "editor" });
            Role editor = Roles.GetRoles().Single(r => r.RoleName == "editor");
            Roles.AddUsersToRoles(new[] { user.UserId }, new[] { editor.RoleId });
            Permissions.Update(new Permission { Id = 7, RoleId = editor.RoleId, AllowString = "1|3" });

            Assert.True(Permissions.Validate(7, 3, user));
            Assert.False(Permissions.Validate(7, 2, user));
            Assert.False(Permissions.Validate(8, 3, user));
        }
    }
}
