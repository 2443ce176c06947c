/*
 * Runs the generic data layer against a SQL Server database that DataFixture prepares once for
 * this class, with tables carrying the meta_ prefix, and registers the note entity so DataHelper
 * maps it to Note. The tests add, read, edit, page and remove notes, split condition text into
 * query items, and look up dictionary types and items with their parent paths. The Data collection
 * keeps these tests from running in parallel.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Meta.Data;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// Id is the only property marked Property(true, true); Title, Dateline and State share names
    /// with meta_note columns, and the table's edited column has no property.
    /// </summary>
    public class Note : BaseObject
    {
        [Property(true, true)]
        public int Id { get; set; }
        public string Title { get; set; }
        public DateTime Dateline { get; set; }
        public ApproveState State { get; set; }
    }

    /// <summary>
    /// The stand-in database with the tables the data tests use (prefix meta_ from meta.config).
    /// </summary>
    public class DataFixture : IDisposable
    {
        private readonly SqlServerStandIn server = new SqlServerStandIn();

        public DataFixture()
        {
            using (SqlConnection conn = new SqlConnection(server.ConnectionString))
            {
                conn.Open();
                // Creates the three tables in one batch; meta_EnumType has code as its primary
                // key, while its id is only an identity column.
                new SqlCommand(@"create table meta_EnumItem (id int identity(1,1) primary key, code nvarchar(50), parentid int, enumtype nvarchar(50))
                    create table meta_EnumType (id int identity(1,1), code nvarchar(50) primary key, name nvarchar(50), haschild bit, access bit, description nvarchar(200))
                    create table meta_note (id int identity(1,1) primary key, title nvarchar(100), dateline datetime, state int, edited datetime null)", conn).ExecuteNonQuery();
            }
            // Registers the name note with the Note type, so DataHelper calls made with "note"
            // read and build Note objects.
            EntityConfig.GetConfig().Items.Add(new Entity { Code = "note", Assembly = typeof(Note).AssemblyQualifiedName });
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }

    /// <summary>
    /// Runs alone: the stand-in's connection string "metasql" is process-wide.
    /// </summary>
    [CollectionDefinition("Data", DisableParallelization = true)]
    public class DataCollection
    {
    }

    [Collection("Data")]
    public class DataTests : IClassFixture<DataFixture>
    {
        [Fact]
        public void EntityIsSavedAndReadBackThroughTheGenericDataLayer()
        {
            DateTime when = new DateTime(2024, 5, 6, 7, 8, 9);
            // Add returns the new identity id; the second note is inserted so the paged query
            // finds two approved rows.
            int id = DataHelper.Access("note", new Note { Title = "first", Dateline = when, State = ApproveState.Approved }, ActionType.Add);
            DataHelper.Access("note", new Note { Title = "second", Dateline = when, State = ApproveState.Approved }, ActionType.Insert);

            Note note = (Note)DataHelper.Get("note", id);
            Assert.Equal(new object[] { "first", when, ApproveState.Approved }, new object[] { note.Title, note.Dateline, note.State });

            note.Title = "changed";
            DataHelper.Execute("note", note, ActionType.Edit);
            Query query = new Query("note");
            query.AddParam("state", (int)ApproveState.Approved);
            query.AddSort("id", true);
            query.PageSize = 1;
            // With one row per page, page 2 holds the edited first note, while TotalCount still
            // counts both matching rows.
            query.PageIndex = 2;
            ObjectSet page = DataHelper.GetList(query);
            Assert.Equal(2, page.TotalCount);
            Assert.Equal("changed", ((Note)Assert.Single(page.List)).Title);

            DataHelper.Access("note", note, ActionType.Remove);
            // Once the row is removed, Get returns null rather than throwing.
            Assert.Null(DataHelper.Get("note", id));
        }

        [Fact]
        public void NoteIsAddedWhileTheTableHasADateColumnTheNoteDoesNotSet()
        {
            // Note has no Edited property: the nullable column stays empty.
            int id = DataHelper.Access("note", new Note { Title = "unedited", Dateline = new DateTime(2024, 5, 6), State = ApproveState.None }, ActionType.Add);
            Assert.Equal("unedited", ((Note)DataHelper.Get("note", id)).Title);
            // ExecuteSql returns the single value read, which is DBNull for the unset column.
            Assert.Equal(DBNull.Value, DataHelper.ExecuteSql("select edited from meta_note where id=" + id));
        }

        [Fact]
        public void ConditionTextIsSplitIntoQueryItems()
        {
            Query query = new Query("note");
            query.AppedQuery("id>=5 and state<>2 or title=x");
            // Conditions are split at and/or; in the rebuilt text only = gains spaces around it,
            // while >= and <> stay attached.
            Assert.Equal("id>=5 and state<>2 or title = x", query.GetQueryString());
        }

        [Fact]
        public void DictionaryItemIsLookedUp()
        {
            // The type's identity column ID is not its key (Code).
            DataHelper.Execute(new EnumType { Code = "region", Name = "Regions" }, ActionType.Create);
            DataHelper.Execute(new EnumItem { Code = "Asia", EnumType = "region" }, ActionType.Create);
            // A lookup by code returns a list, and its first entry supplies the database id that
            // the next item needs as ParentId.
            EnumItem asia = Dictionarys.GetDDItem("Asia")[0];
            DataHelper.Execute(new EnumItem { Code = "China", EnumType = "region", ParentId = asia.Id }, ActionType.Create);
            EnumItem china = Dictionarys.GetDDItem("China")[0];

            Assert.Equal("Regions", Dictionarys.GetDDType("region").Name);
            Assert.Equal("China", Dictionarys.GetDDItem(china.Id).Code);
            // GetDDEnums returns only the type's top-level items, so the child China is absent;
            // GetChildIds lists the item itself before its child.
            Assert.Equal(new[] { "Asia" }, Dictionarys.GetDDEnums("region").Select(i => i.Code));
            Assert.Equal("Asia/China", Dictionarys.GetPathString(china, true, "/"));
            Assert.Equal(new[] { asia.Id, china.Id }, Dictionarys.GetChildIds(asia.Id));
        }

        [Fact]
        public void PathOfAnItemWhoseParentWasDeletedStartsAtTheItem()
        {
            // The dictionary list deletes an item and leaves its children.
            DataHelper.Execute(new EnumItem { Code = "Europe", EnumType = "region" }, ActionType.Create);
            EnumItem europe = Dictionarys.GetDDItem("Europe")[0];
            DataHelper.Execute(new EnumItem { Code = "France", EnumType = "region", ParentId = europe.Id }, ActionType.Create);
            DataHelper.Execute(europe, ActionType.Delete);

            // With its parent deleted, the path is just the item's own code.
            Assert.Equal("France", Dictionarys.GetPathString(Dictionarys.GetDDItem("France")[0], true, "/"));
        }
    }
}
