using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Xml;
using Meta.Contents;
using Meta.Data;
using Meta.Generating;
using Meta.Install;
using Meta.Passport;
using Meta.Plugin;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The install scripts (web/install/sqlscripts) and the config files the content jobs read.
    /// </summary>
    [Collection("Data")]
    public class InstallScriptsTests
    {
        private static string InstallFile(string file)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/install/" + file);
        }

        private static int TableCount(string table)
        {
            // Step5's probe for an installed package
            return (int)DataHelper.ExecuteSql("select count(*) from sysobjects where id = object_id(N'[" + table + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
        }

        /// <summary>
        /// The entities of entity.config as the file has them (tests may add their own to the loaded one); with a
        /// table (all but the backlog's and the dashboard's plug-in types), or all.
        /// </summary>
        private static Entity[] FileEntities(bool tables = false)
        {
            return ((EntityConfig)SerializationHelper.Load(typeof(EntityConfig), MContext.MapPath("~/configs/entity.config"))).Items
                .Where(e => !tables || !typeof(IApproves).IsAssignableFrom(Type.GetType(e.Assembly)) && !typeof(IStatistic).IsAssignableFrom(Type.GetType(e.Assembly))).ToArray();
        }

        [Fact]
        public void ScriptsRunByTheWizardMakeTheTablesAndRowsOfItsFirstSite()
        {
            // Cached users, roles, channels and dictionaries belong to the database they were read from.
            const string cached = "^(MCACHE_(?!CONFIG)|enum-|cache-|content)";
            MCache.RemoveByPattern(cached);
            try
            {
                using (new SqlServerStandIn())
                {
                    Step7 step = new Step7();
                    // Installing again runs each _roll script first, which drops what the last install made.
                    for (int i = 0; i < 2; i++)
                    {
                        foreach (string name in new[] { "base", "user", "shop" })
                        {
                            Assert.True(step.ExecuteSqlInFile(InstallFile("sqlscripts/" + name + "_roll.sql")));
                            Assert.True(step.ExecuteSqlInFile(InstallFile("sqlscripts/" + name + ".sql")));
                        }
                    }
                    Assert.Equal(new[] { 1, 1, 1 }, new[] { TableCount(DataHelper.Tableprefix + "channels"), TableCount(DataHelper.Tableprefix + "userProfile"), TableCount(DataHelper.Tableprefix + "good") });
                    foreach (Entity entity in FileEntities(true))
                    {
                        Assert.True(TableCount(SqlHelper.GetTableNameByCode(entity.Code)) == 1, entity.Code);
                    }

                    // What Step7 does next: the administrator (first user, group 1), the news channel and the welcome article.
                    UserCreateStatus status;
                    User admin = Users.CreateUser("admin", "admin", "admin888!", "admin@example.com", "??", "!!", 1, 1, out status);
                    Assert.Equal(1, admin.UserId);
                    Assert.True(UserGroups.InAdminGroups(admin.GroupId) && Permissions.Validate(PermissionDefine.SystemAdmin, 1, admin));
                    Channel news = new Channel { ChannelCode = "news", ChannelName = "新闻", ContentType = 1000 };
                    Channels.ChannelAltering(news, ActionType.Create);
                    Assert.True(Permissions.Validate(news.ChannelId, ContentPermissionType.Admin, admin));
                    Article article = new Article { ContentId = Guid.NewGuid(), Subject = "欢迎", Body = "正文", Recommends = "|2|3|", ChannelId = news.ChannelId, State = ApproveState.Approved };
                    Accessor.Access(article, ActionType.Create);
                    Assert.Equal("正文", ((Article)Accessor.GetContent("art", article.ContentId)).Body);
                    Assert.Equal(2, Dictionarys.GetDDEnums("recom").Count);

                    // IndexTemplate: item 1 is the theme whose folder holds the templates.
                    Assert.Equal("default", Dictionarys.GetPathString(Dictionarys.GetDDItem(1), true, "/"));
                }
            }
            finally
            {
                MCache.RemoveByPattern(cached);
            }
        }

        [Fact]
        public void ConfigFilesLoadThroughTheirClassesAndAgree()
        {
            SiteConfig site = SiteConfig.GetConfig();
            Assert.Equal(new object[] { 1, "127.0.0.1", 25 }, new object[] { site.TemplateTheme, site.SmtpServer, site.SmtpPort });
            Assert.Equal("~/templets/default/", GeneratConfig.GetConfig().TemplatePath);

            // Step7's channels use content types 1000 and 1005; each code names an entity whose type loads.
            ContentConfig contents = ContentConfig.GetConfig();
            Assert.Equal(new[] { "art", "vote" }, new[] { contents.Get(1000).Code, contents.Get(1005).Code });
            foreach (Entity entity in FileEntities())
            {
                Assert.True(Type.GetType(entity.Assembly) != null, entity.Assembly);
            }
            foreach (PluginItem item in contents.Items)
            {
                Assert.NotNull(item.Type);
            }
            // SetupPage enables the content types listed for each installed script.
            XmlDocument install = new XmlDocument();
            install.Load(InstallFile("install.config"));
            NameValueCollection scripts = new NameValueCollectionConfig(install.DocumentElement).Collection;
            foreach (string script in scripts)
            {
                foreach (string code in scripts[script].Split(','))
                {
                    Assert.True(contents.Get(code) != null, code);
                }
            }

            // PluginManager adds to Items[1] and Apps[0]; the plug-ins check their operations under PluginHelper.PermissionID.
            PluginConfig plugins = PluginConfig.GetConfig();
            Assert.True(plugins.Items.Count > 1 && plugins.Apps.Count > 0 && plugins.Get(PluginHelper.PermissionID).HasOperate);

            Assert.NotNull(TemplateSettings.Get("regist"));
            Assert.NotNull(TemplateSettings.Get("getpwEmail"));
            Assert.NotNull(Scoreset.GetConfig().Get("Extend1"));
            Assert.NotNull(PassportConfig.GetConfig().Get("lormetia").GetAssembly);
            Assert.NotNull(CMSConfig.GetConfig());
            Assert.NotNull(PaymentConfig.GetConfig().Items);
            Assert.NotNull(Scoreratioset.GetConfig().Items);
            Assert.NotNull(ScoreRuleSet.GetConfig().Items);
        }
    }
}
