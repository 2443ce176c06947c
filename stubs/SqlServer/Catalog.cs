// Stand-in for Microsoft SQL Server: answers the TDS protocol that the program's SqlClient speaks
// and stores each database in one SQLite file.
// This file: databases, DDL with the system catalog (sysobjects, syscolumns, sysindexes,
// sysindexkeys, sysdatabases) kept as tables, IDENTITY columns, value conversions and the
// T-SQL functions registered in SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    class ColDef
    {
        public string Name, Decl, Default, LiteralDefault;
        public int XType, Length, Prec, Scale;
        public bool Identity, NotNull, Pk, Unique, Chars;
        public long Seed = 1, Incr = 1;
    }

    partial class Session
    {
        const string CatalogSql = @"PRAGMA busy_timeout=10000;
CREATE TABLE IF NOT EXISTS sysobjects(id INTEGER PRIMARY KEY, name nvarchar(128) COLLATE NOCASE, xtype char(2) COLLATE NOCASE,
  type char(2) COLLATE NOCASE, uid smallint DEFAULT 1, parent_obj int DEFAULT 0, crdate datetime, status int DEFAULT 0);
CREATE TABLE IF NOT EXISTS syscolumns(id int, name nvarchar(128) COLLATE NOCASE, colid smallint, xtype tinyint, length smallint,
  prec smallint, scale int, status tinyint, isnullable int);
CREATE TABLE IF NOT EXISTS sysindexes(id int, indid smallint, name nvarchar(128) COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS sysindexkeys(id int, indid smallint, colid smallint, keyno smallint);
CREATE TABLE IF NOT EXISTS __identity(tbl nvarchar(128) COLLATE NOCASE PRIMARY KEY, col nvarchar(128), seed bigint, incr bigint, last bigint);
CREATE INDEX IF NOT EXISTS syscolumns_id ON syscolumns(id, colid);
CREATE INDEX IF NOT EXISTS sysobjects_name ON sysobjects(name);
CREATE INDEX IF NOT EXISTS sysindexes_indid ON sysindexes(indid);
CREATE INDEX IF NOT EXISTS sysindexkeys_id ON sysindexkeys(id, colid);";

        SqliteConnection db;
        public string DbName;
        string loginDb;

        static readonly string[] SystemDbs = { "master", "tempdb", "model", "msdb" };

        static string DbFile(string name)
        {
            foreach (var f in Directory.GetFiles(Program.DataDir, "*.db"))
                if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) return f;
            return null;
        }

        static void CheckDbName(string name)
        {
            if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.StartsWith("."))
                throw new SqlErr(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
        }

        // Login opens (and creates when missing) the database; USE needs an existing one.
        void UseDatabase(string name, bool create)
        {
            CheckDbName(name);
            string file = DbFile(name);
            if (file == null)
            {
                // Unlike SQL Server, which refuses a login to a database that does not exist, a
                // login here gets a new empty file. USE of master, tempdb, model or msdb with no
                // file also gets an empty one, without the system objects SQL Server keeps there.
                if (!create && !SystemDbs.Contains(name.ToLowerInvariant()))
                    throw new SqlErr(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
                file = Path.Combine(Program.DataDir, name + ".db");
            }
            var c = OpenFile(file);
            using (var cmd = new SqliteCommand(CatalogSql + @"
CREATE TEMP TABLE IF NOT EXISTS __tident(tbl nvarchar(128) COLLATE NOCASE PRIMARY KEY, col nvarchar(128), seed bigint, incr bigint, last bigint);", c))
                cmd.ExecuteNonQuery();
            CloseDb();
            db = c;
            DbName = Path.GetFileNameWithoutExtension(file);
            charCols = null;
        }

        // Mono.Data.Sqlite sets the journal mode at every open: keep it WAL so that sessions share the file.
        static SqliteConnection OpenFile(string file)
        {
            var c = new SqliteConnection("Data Source=" + file + ";Journal Mode=WAL");
            c.Open();
            return c;
        }

        void CloseDb()
        {
            if (db != null) db.Dispose();
            db = null;
        }

        void ResetSession()
        {
            rowCount = 0; noCount = false; ScopeIdentity = null;
            if (db == null) return;
            try { Run("ROLLBACK"); } catch (SqliteException) { }
            var temps = new List<string>();
            using (var c = new SqliteCommand("SELECT name FROM sqlite_temp_master WHERE type = 'table' AND name <> '__tident'", db))
            using (var rd = c.ExecuteReader())
                while (rd.Read()) temps.Add(rd.GetString(0));
            foreach (var tname in temps) Run("DROP TABLE temp." + Q(tname));
            Run("DELETE FROM temp.__tident");
            if (!string.Equals(DbName, loginDb, StringComparison.OrdinalIgnoreCase)) UseDatabase(loginDb, false);
            w.Write((byte)0xE3); w.Write((ushort)3); w.Write((byte)18); w.Write((byte)0); w.Write((byte)0);
        }

        void RefreshDatabaseList()
        {
            Run("CREATE TEMP TABLE IF NOT EXISTS sysdatabases(name nvarchar(128) COLLATE NOCASE, dbid smallint, filename nvarchar(260), crdate datetime)");
            Run("DELETE FROM temp.sysdatabases");
            var names = new List<string>(SystemDbs);
            foreach (var f in Directory.GetFiles(Program.DataDir, "*.db"))
            {
                string n = Path.GetFileNameWithoutExtension(f);
                if (!names.Contains(n, StringComparer.OrdinalIgnoreCase)) names.Add(n);
            }
            for (int i = 0; i < names.Count; i++)
                Exec2("INSERT INTO temp.sysdatabases VALUES(@p0, @p1, @p2, getdate())", names[i], i + 1, Path.Combine(Program.DataDir, names[i] + ".db"));
        }

        void Exec2(string sql, params object[] args)
        {
            using (var c = new SqliteCommand(sql, db))
            {
                for (int i = 0; i < args.Length; i++) c.Parameters.Add(new SqliteParameter("@p" + i, Conv.ToSqlite(args[i])));
                c.ExecuteNonQuery();
            }
        }

        long LastId() { return Convert.ToInt64(Scalar1("SELECT last_insert_rowid()", null)); }

        object TableId(string name)
        {
            return Scalar1("SELECT id FROM sysobjects WHERE name = @t AND xtype = 'U'", name);
        }

        // ---- DDL ----

        void Ddl(string kind, List<Tok> t)
        {
            charCols = null;
            int p = 1;
            if (kind == "CREATE")
            {
                bool unique = false;
                for (; p < t.Count && (t[p].Is("UNIQUE") || t[p].Is("CLUSTERED") || t[p].Is("NONCLUSTERED")); p++) unique |= t[p].Is("UNIQUE");
                if (t[p].Is("TABLE")) CreateTable(t, p + 1);
                else if (t[p].Is("INDEX")) CreateIndex(t, p + 1, unique);
                else if (t[p].Is("DATABASE")) CreateDatabase(t[p + 1].S);
                else throw new SqlErr(156, "The SQL Server stand-in does not support CREATE " + t[p].S + ".");
            }
            else if (kind == "DROP")
            {
                if (t[p].Is("TABLE")) DropTables(t, p + 1);
                else if (t[p].Is("INDEX")) DropIndex(t, p + 1);
                else if (t[p].Is("DATABASE")) DropDatabase(t[p + 1].S);
                else throw new SqlErr(156, "The SQL Server stand-in does not support DROP " + t[p].S + ".");
            }
            else if (kind == "TRUNCATE")
            {
                p = 2;
                string name = ObjName(t, ref p);
                Run("DELETE FROM " + Q(name));
                Exec2("UPDATE __identity SET last = seed - incr WHERE tbl = @p0", name);
            }
            else AlterTable(t);
        }

        void CreateTable(List<Tok> t, int p)
        {
            string name = ObjName(t, ref p);
            bool temp = name.StartsWith("#");
            if (p >= t.Count || !t[p].IsOp("(")) throw new SqlErr(102, "Incorrect syntax near '" + name + "'.");
            if (!temp && TableId(name) != null) throw new SqlErr(2714, "There is already an object named '" + name + "' in the database.");
            int close = Lexer.Match(t, p);
            var cols = new List<ColDef>();
            List<string> pk = null;
            string pkName = null;
            var uniques = new List<List<string>>();
            foreach (var r in Lexer.Split(t, p + 1, close))
            {
                int q = r[0];
                string cname = null;
                if (t[q].Is("CONSTRAINT")) { cname = t[q + 1].S; q += 2; }
                if (t[q].Is("PRIMARY")) { pk = ColList(t, q, r[1]); pkName = cname; continue; }
                if (t[q].Is("UNIQUE")) { uniques.Add(ColList(t, q, r[1])); continue; }
                // FOREIGN KEY and CHECK table constraints are skipped, unlike in SQL Server:
                // nothing enforces them and they appear nowhere in the catalog.
                if (t[q].Is("FOREIGN") || t[q].Is("CHECK")) continue;
                string colPk;
                var c = ParseCol(t, q, r[1], out colPk);
                if (c.Pk) { pk = new List<string> { c.Name }; pkName = colPk; }
                if (c.Unique) uniques.Add(new List<string> { c.Name });
                cols.Add(c);
            }
            var defs = cols.Select(c => ColSql(c, true)).ToList();
            if (pk != null) defs.Add("PRIMARY KEY (" + string.Join(", ", pk.Select(Q)) + ")");
            foreach (var u in uniques) defs.Add("UNIQUE (" + string.Join(", ", u.Select(Q)) + ")");
            Run("CREATE " + (temp ? "TEMP " : "") + "TABLE " + Q(name) + " (" + string.Join(", ", defs) + ")");
            var ident = cols.FirstOrDefault(c => c.Identity);
            if (ident != null) AddIdentity(name, ident, temp);
            // Temp tables get no sysobjects or syscolumns rows, while SQL Server lists them in
            // tempdb's catalog.
            if (temp) return;
            Exec2("INSERT INTO sysobjects(name, xtype, type, crdate) VALUES(@p0, 'U', 'U', getdate())", name);
            long id = LastId();
            for (int i = 0; i < cols.Count; i++) AddColumn(id, cols[i], i + 1);
            // A key without a CONSTRAINT name is called PK_table here (and UQ_table_n below). SQL
            // Server generates such names with a hexadecimal suffix, so code that looks up a key
            // by its generated name finds a different one.
            if (pk != null) AddKey(id, name, pkName ?? "PK_" + name, pk, true);
            for (int i = 0; i < uniques.Count; i++) AddKey(id, name, "UQ_" + name + "_" + (i + 1), uniques[i], false);
        }

        static List<string> ColList(List<Tok> t, int q, int end)
        {
            while (q < end && !t[q].IsOp("(")) q++;
            var r = new List<string>();
            if (q >= end) return r;
            int close = Lexer.Match(t, q);
            for (int i = q + 1; i < close; i++) if (t[i].IsName && !t[i].Is("ASC") && !t[i].Is("DESC")) r.Add(t[i].S);
            return r;
        }

        ColDef ParseCol(List<Tok> t, int p, int b, out string pkName)
        {
            pkName = null;
            var c = new ColDef { Name = t[p++].S };
            string type = p < b && t[p].IsName ? t[p++].S.ToLowerInvariant() : "sql_variant";
            var targs = new List<string>();
            if (p < b && t[p].IsOp("("))
            {
                int j = Lexer.Match(t, p);
                for (int k = p + 1; k < j; k++) if (t[k].K == TK.Num || t[k].Is("max")) targs.Add(t[k].S.ToLowerInvariant());
                p = j + 1;
            }
            Conv.TypeSpec(type, targs, c);
            string cname = null;
            while (p < b)
            {
                Tok k = t[p];
                if (k.Is("IDENTITY"))
                {
                    c.Identity = true; p++;
                    if (p < b && t[p].IsOp("("))
                    {
                        int j = Lexer.Match(t, p);
                        var nums = new List<long>();
                        for (int x = p + 1; x < j; x++)
                            if (t[x].K == TK.Num) nums.Add(long.Parse(t[x].S, CultureInfo.InvariantCulture) * (t[x - 1].IsOp("-") ? -1 : 1));
                        if (nums.Count == 2) { c.Seed = nums[0]; c.Incr = nums[1]; }
                        p = j + 1;
                    }
                }
                else if (k.Is("NOT") && p + 1 < b && t[p + 1].Is("NULL")) { c.NotNull = true; p += 2; }
                else if (k.Is("CONSTRAINT")) { cname = t[p + 1].S; p += 2; }
                else if (k.Is("DEFAULT"))
                {
                    int st = ++p;
                    if (t[p].IsOp("(")) p = Lexer.Match(t, p) + 1;
                    else
                    {
                        if (t[p].IsOp("-") || t[p].IsOp("+")) p++;
                        p = t[p].K == TK.Id && p + 1 < b && t[p + 1].IsOp("(") ? Lexer.Match(t, p + 1) + 1 : p + 1;
                    }
                    c.Default = Tr(t, st, p, null);
                    int a = st, e = p;
                    while (e - a > 2 && t[a].IsOp("(") && t[e - 1].IsOp(")")) { a++; e--; }
                    if (e - a == 1 && (t[a].K == TK.Num || t[a].K == TK.Str) || e - a == 2 && t[a].IsOp("-") && t[a + 1].K == TK.Num)
                        c.LiteralDefault = Tr(t, a, e, null);
                }
                else if (k.Is("PRIMARY")) { c.Pk = true; pkName = cname; p += 2; }
                else if (k.Is("UNIQUE")) { c.Unique = true; p++; }
                else if ((k.Is("CHECK") || k.Is("REFERENCES")) && p + 1 < b)
                {
                    // Column-level CHECK and REFERENCES clauses are skipped the same way, ON
                    // DELETE and ON UPDATE actions included, so no reference or check is enforced
                    // as SQL Server would enforce it.
                    p++;
                    while (p < b && !t[p].IsOp("(") && !t[p].Is("ON")) p++;
                    if (p < b && t[p].IsOp("(")) p = Lexer.Match(t, p) + 1;
                }
                else p++;
            }
            return c;
        }

        static string ColSql(ColDef c, bool create)
        {
            string s = Q(c.Name) + " " + c.Decl + (c.Chars ? " COLLATE NOCASE" : "");
            string def = create ? c.Default : c.LiteralDefault;
            // For ADD COLUMN, a default is kept only when it is literal, and NOT NULL only
            // together with such a default. So ADD x int NOT NULL accepts NULLs here, although
            // syscolumns records it as not nullable, and DEFAULT getdate() is dropped; SQL Server
            // keeps both.
            if (c.NotNull && !c.Identity && (create || def != null)) s += " NOT NULL";
            if (def != null) s += create ? " DEFAULT (" + def + ")" : " DEFAULT " + def;
            return s;
        }

        void AddColumn(long id, ColDef c, int colid)
        {
            Exec2("INSERT INTO syscolumns VALUES(@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)", id, c.Name, colid, c.XType, c.Length,
                c.Prec, c.Scale, c.Identity ? 128 : c.NotNull ? 0 : 8, c.NotNull || c.Identity ? 0 : 1);
        }

        void AddKey(long id, string table, string keyName, List<string> cols, bool primary)
        {
            int indid = primary ? 1 : Math.Max(2, Convert.ToInt32(Scalar1("SELECT ifnull(max(indid), 0) + 1 FROM sysindexes WHERE id = @t", id)));
            if (primary) Exec2("INSERT INTO sysobjects(name, xtype, type, parent_obj, crdate) VALUES(@p0, 'PK', 'K', @p1, getdate())", keyName, id);
            Exec2("INSERT INTO sysindexes VALUES(@p0, @p1, @p2)", id, indid, keyName);
            for (int i = 0; i < cols.Count; i++)
            {
                object colid = Scalar1("SELECT colid FROM syscolumns WHERE id = " + id + " AND name = @t", cols[i]);
                if (colid == null) throw new SqlErr(1911, "Column name '" + cols[i] + "' does not exist in the target table or view.");
                Exec2("INSERT INTO sysindexkeys VALUES(@p0, @p1, @p2, @p3)", id, indid, colid, i + 1);
            }
        }

        void AddIdentity(string table, ColDef c, bool temp)
        {
            string seq = temp ? "__tident" : "__identity", qc = "NEW." + Q(c.Name), lit = "'" + table.Replace("'", "''") + "'";
            Exec2("INSERT OR REPLACE INTO " + (temp ? "temp." : "main.") + seq + " VALUES(@p0, @p1, @p2, @p3, @p4)", table, c.Name, c.Seed, c.Incr, c.Seed - c.Incr);
            Run("CREATE " + (temp ? "TEMP " : "") + "TRIGGER " + Q("__ident_" + table) + " AFTER INSERT ON " + Q(table) + " BEGIN " +
                "UPDATE " + seq + " SET last = CASE WHEN " + qc + " IS NULL THEN last + incr WHEN " + qc + " > last THEN " + qc + " ELSE last END WHERE tbl = " + lit + "; " +
                "UPDATE " + Q(table) + " SET " + Q(c.Name) + " = (SELECT last FROM " + seq + " WHERE tbl = " + lit + ") WHERE rowid = NEW.rowid AND " + qc + " IS NULL; END");
        }

        void CreateIndex(List<Tok> t, int p, bool unique)
        {
            string name = ObjName(t, ref p);
            if (!t[p].Is("ON")) throw new SqlErr(102, "Incorrect syntax near '" + name + "'.");
            p++;
            string table = ObjName(t, ref p);
            var cols = ColList(t, p, t.Count);
            var parts = new List<string>();
            int close = Lexer.Match(t, p);
            for (int i = p + 1; i < close; i++)
                if (t[i].IsName && !t[i].Is("ASC") && !t[i].Is("DESC")) parts.Add(Q(t[i].S) + (i + 1 < close && t[i + 1].Is("DESC") ? " DESC" : ""));
            bool temp = table.StartsWith("#");
            Run("CREATE " + (unique ? "UNIQUE " : "") + "INDEX " + (temp ? "temp." : "") + Q(table + "." + name) + " ON " + Q(table) + " (" + string.Join(", ", parts) + ")");
            object id = temp ? null : TableId(table);
            if (id != null) AddKey(Convert.ToInt64(id), table, name, cols, false);
        }

        void DropTables(List<Tok> t, int p)
        {
            bool ifExists = t[p].Is("IF");
            if (ifExists) p += 2;
            while (p < t.Count)
            {
                string name = ObjName(t, ref p);
                if (p < t.Count && t[p].IsOp(",")) p++;
                if (name.StartsWith("#"))
                {
                    if (Scalar1("SELECT 1 FROM sqlite_temp_master WHERE type = 'table' AND name = @t", name) == null)
                    {
                        if (ifExists) continue;
                        throw new SqlErr(3701, "Cannot drop the table '" + name + "', because it does not exist or you do not have permission.");
                    }
                    Run("DROP TABLE temp." + Q(name));
                    Exec2("DELETE FROM temp.__tident WHERE tbl = @p0", name);
                    continue;
                }
                object id = TableId(name);
                if (id == null)
                {
                    if (ifExists) continue;
                    throw new SqlErr(3701, "Cannot drop the table '" + name + "', because it does not exist or you do not have permission.");
                }
                Run("DROP TABLE main." + Q(name));
                foreach (var cat in new[] { "syscolumns WHERE id", "sysindexes WHERE id", "sysindexkeys WHERE id", "sysobjects WHERE parent_obj = @p0 OR id" })
                    Exec2("DELETE FROM " + cat + " = @p0", id);
                Exec2("DELETE FROM __identity WHERE tbl = @p0", name);
            }
        }

        void DropIndex(List<Tok> t, int p)
        {
            string first = ObjName(t, ref p), table, name;
            if (p < t.Count && t[p].Is("ON")) { p++; name = first; table = ObjName(t, ref p); }
            else { int q = p - 3; name = first; table = q >= 0 && t[q].IsName ? t[q].S : ""; }
            Run("DROP INDEX " + (table.StartsWith("#") ? "temp." : "") + Q(table + "." + name));
            object id = TableId(table);
            if (id == null) return;
            object indid = Scalar1("SELECT indid FROM sysindexes WHERE id = " + Convert.ToInt64(id) + " AND name = @t", name);
            if (indid != null) Exec2("DELETE FROM sysindexkeys WHERE id = @p0 AND indid = @p1; DELETE FROM sysindexes WHERE id = @p0 AND indid = @p1", id, indid);
        }

        void AlterTable(List<Tok> t)
        {
            int p = 2;
            string table = ObjName(t, ref p);
            object oid = TableId(table);
            if (oid == null) throw new SqlErr(4902, "Cannot find the object \"" + table + "\" because it does not exist or you do not have permissions.");
            long id = Convert.ToInt64(oid);
            // WITH CHECK or WITH NOCHECK is skipped, and a bare CHECK or NOCHECK CONSTRAINT
            // statement is accepted and does nothing, since there is no foreign key or check here
            // to switch. SQL Server would validate existing rows under WITH CHECK.
            if (p < t.Count && t[p].Is("WITH")) p += 2;
            if (p >= t.Count) return;
            if (t[p].Is("ADD"))
            {
                foreach (var r in Lexer.Split(t, p + 1, t.Count))
                {
                    int q = r[0];
                    string cname = null;
                    if (t[q].Is("CONSTRAINT")) { cname = t[q + 1].S; q += 2; }
                    if (t[q].Is("PRIMARY") || t[q].Is("UNIQUE"))
                    {
                        bool primary = t[q].Is("PRIMARY");
                        var cols = ColList(t, q, r[1]);
                        string keyName = cname ?? (primary ? "PK_" : "UQ_") + table;
                        Run("CREATE UNIQUE INDEX " + Q(table + "." + keyName) + " ON " + Q(table) + " (" + string.Join(", ", cols.Select(Q)) + ")");
                        AddKey(id, table, keyName, cols, primary);
                        continue;
                    }
                    if (t[q].Is("FOREIGN") || t[q].Is("CHECK")) continue;
                    if (t[q].Is("DEFAULT")) throw new SqlErr(156, "The SQL Server stand-in does not support ALTER TABLE ... ADD DEFAULT; declare defaults in CREATE TABLE.");
                    string ignored;
                    var c = ParseCol(t, q, r[1], out ignored);
                    if (c.Identity) throw new SqlErr(156, "The SQL Server stand-in does not support adding an IDENTITY column.");
                    Run("ALTER TABLE " + Q(table) + " ADD COLUMN " + ColSql(c, false));
                    AddColumn(id, c, Convert.ToInt32(Scalar1("SELECT ifnull(max(colid), 0) + 1 FROM syscolumns WHERE id = @t", id)));
                }
            }
            else if (t[p].Is("DROP"))
            {
                p++;
                if (t[p].Is("CONSTRAINT"))
                {
                    object indid = Scalar1("SELECT indid FROM sysindexes WHERE id = " + id + " AND name = @t", t[p + 1].S);
                    // A constraint name that is not found in sysindexes, such as a foreign key or
                    // a check, is ignored silently. SQL Server reports an error for an unknown
                    // constraint.
                    if (indid == null) return;
                    Exec2("DELETE FROM sysindexkeys WHERE id = @p0 AND indid = @p1; DELETE FROM sysindexes WHERE id = @p0 AND indid = @p1; DELETE FROM sysobjects WHERE parent_obj = @p0 AND name = @p2", id, indid, t[p + 1].S);
                    Run("DROP INDEX IF EXISTS " + Q(table + "." + t[p + 1].S));
                    return;
                }
                if (t[p].Is("COLUMN")) p++;
                foreach (var r in Lexer.Split(t, p, t.Count))
                {
                    string col = t[r[0]].S;
                    Run("ALTER TABLE " + Q(table) + " DROP COLUMN \"" + col.Replace("\"", "\"\"") + "\"");
                    Exec2("DELETE FROM syscolumns WHERE id = @p0 AND name = @p1", id, col);
                }
            }
            else if (t[p].Is("ALTER"))
            {
                // SQLite keeps any value in any column: only the catalog's type and length change
                string ignored;
                var c = ParseCol(t, t[p + 1].Is("COLUMN") ? p + 2 : p + 1, t.Count, out ignored);
                Exec2("UPDATE syscolumns SET xtype = @p2, length = @p3, prec = @p4, scale = @p5 WHERE id = @p0 AND name = @p1", id, c.Name, c.XType, c.Length, c.Prec, c.Scale);
            }
            else if (!t[p].Is("NOCHECK") && !t[p].Is("CHECK"))
                throw new SqlErr(156, "The SQL Server stand-in does not support ALTER TABLE ... " + t[p].S + ".");
        }

        void CreateDatabase(string name)
        {
            CheckDbName(name);
            if (DbFile(name) != null || SystemDbs.Contains(name.ToLowerInvariant()))
                throw new SqlErr(1801, "Database '" + name + "' already exists. Choose a different database name.");
            using (var c = OpenFile(Path.Combine(Program.DataDir, name + ".db")))
            {
                using (var cmd = new SqliteCommand(CatalogSql, c)) cmd.ExecuteNonQuery();
            }
        }

        void DropDatabase(string name)
        {
            string file = DbFile(name);
            if (file == null) throw new SqlErr(3701, "Cannot drop the database '" + name + "', because it does not exist or you do not have permission.");
            if (string.Equals(name, DbName, StringComparison.OrdinalIgnoreCase)) throw new SqlErr(3702, "Cannot drop database \"" + name + "\" because it is currently in use.");
            SqliteConnection.ClearAllPools();
            foreach (var f in new[] { file, file + "-wal", file + "-shm" }) if (File.Exists(f)) File.Delete(f);
        }

        // BACKUP DATABASE name TO DISK = 'path' (either may be a variable): a copy of that database's SQLite file.
        void Backup(List<Tok> t)
        {
            Func<Tok, string> value = x => { Param p; return x.K != TK.Var ? x.S : vars.TryGetValue(x.S.Substring(1), out p) ? Convert.ToString(p.Value) : null; };
            int to = t.FindIndex(x => x.IsOp("="));
            if (t.Count < 3 || !t[1].Is("DATABASE") || to < 0 || to + 1 >= t.Count) throw new SqlErr(102, "Incorrect syntax near 'BACKUP'.");
            string name = value(t[2]), path = value(t[to + 1]), file = name == null ? null : DbFile(name);
            if (file == null || path == null) throw new SqlErr(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            // SQL Server by default appends a backup set in its own format to an existing media
            // file. Here any file at the path is replaced by a plain SQLite copy made by VACUUM
            // INTO, and WITH options are never read.
            if (File.Exists(path)) File.Delete(path);
            using (var c = OpenFile(file))
            using (var cmd = new SqliteCommand("VACUUM INTO @p0", c))
            {
                cmd.Parameters.Add(new SqliteParameter("@p0", path));
                cmd.ExecuteNonQuery();
            }
        }
    }

    static class Conv
    {
        static readonly Regex IsoDate = new Regex(@"^\s*(\d{4})[-/.](\d{1,2})[-/.](\d{1,2})(?:[ T]+(\d{1,2}):(\d{1,2})(?::(\d{1,2})(?:\.(\d{1,7}))?)?\s*([AaPp][Mm])?)?\s*$");
        static readonly Regex UsDate = new Regex(@"^\s*(\d{1,2})/(\d{1,2})/(\d{4})(?:\s+(\d{1,2}):(\d{1,2})(?::(\d{1,2})(?:\.(\d{1,7}))?)?\s*([AaPp][Mm])?)?\s*$");
        static readonly Regex Stored = new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$");
        public const string Format = "yyyy-MM-dd HH:mm:ss.fff";

        public static string Fmt(DateTime d) { return d.ToString(Format, CultureInfo.InvariantCulture); }
        public static bool IsStoredDate(string s) { return Stored.IsMatch(s); }

        // A string that reads as a date (ISO or the en-US/invariant forms .NET prints) in the stored form, else null.
        public static string NormDate(string s)
        {
            // Only year-first forms and month/day/year forms are read, regardless of SET
            // DATEFORMAT or language, which SQL Server applies to such strings. Month names and
            // other layouts give null instead of a conversion error.
            if (s.Length < 8 || s.Length > 40 || !char.IsDigit(s.Trim()[0])) return null;
            Match m = IsoDate.Match(s);
            int y, mo, d;
            if (m.Success) { y = int.Parse(m.Groups[1].Value); mo = int.Parse(m.Groups[2].Value); d = int.Parse(m.Groups[3].Value); }
            else
            {
                m = UsDate.Match(s);
                if (!m.Success) return null;
                y = int.Parse(m.Groups[3].Value); mo = int.Parse(m.Groups[1].Value); d = int.Parse(m.Groups[2].Value);
            }
            int h = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : 0;
            int mi = m.Groups[5].Success ? int.Parse(m.Groups[5].Value) : 0;
            int sec = m.Groups[6].Success ? int.Parse(m.Groups[6].Value) : 0;
            double frac = m.Groups[7].Success ? double.Parse("0." + m.Groups[7].Value, CultureInfo.InvariantCulture) : 0;
            if (m.Groups[8].Success)
            {
                bool pm = char.ToUpperInvariant(m.Groups[8].Value[0]) == 'P';
                if (h == 12) h = 0;
                if (pm) h += 12;
            }
            if (y < 1 || mo < 1 || mo > 12 || d < 1 || d > DateTime.DaysInMonth(y, mo) || h > 23 || mi > 59 || sec > 59) return null;
            return Fmt(new DateTime(y, mo, d, h, mi, sec).AddTicks((long)(frac * TimeSpan.TicksPerSecond)));
        }

        public static DateTime? ParseDate(object v)
        {
            if (v is DateTime) return (DateTime)v;
            string s = v as string;
            if (s == null) return null;
            s = NormDate(s);
            return s == null ? (DateTime?)null : DateTime.ParseExact(s, Format, CultureInfo.InvariantCulture);
        }

        // The TDS type of a declared SQL Server type (as kept in SQLite's declared column types).
        public static Col FromDecl(string decl)
        {
            string d = decl.ToLowerInvariant().Trim();
            int paren = d.IndexOf('(');
            string b = (paren >= 0 ? d.Substring(0, paren) : d).Trim();
            switch (b)
            {
                case "int": case "integer": return new Col(null, K.I4);
                case "bigint": return new Col(null, K.I8);
                case "smallint": return new Col(null, K.I2);
                case "tinyint": return new Col(null, K.I1);
                case "bit": return new Col(null, K.Bit);
                case "datetime": case "smalldatetime": case "date": case "datetime2": return new Col(null, K.Dt);
                case "money": case "smallmoney": return new Col(null, K.Money);
                case "decimal": case "numeric":
                    {
                        var parts = paren >= 0 ? d.Substring(paren + 1).TrimEnd(')').Split(',') : new string[0];
                        byte scale = parts.Length > 1 ? byte.Parse(parts[1].Trim()) : (byte)0;
                        return new Col(null, K.Dec, scale);
                    }
                case "float": return new Col(null, K.F8);
                case "real": return new Col(null, K.F4);
                case "uniqueidentifier": return new Col(null, K.Guid);
                case "nvarchar": case "varchar": case "nchar": case "char": case "ntext": case "text": case "xml": case "sysname": return new Col(null, K.Str);
                case "image": case "varbinary": case "binary": case "timestamp": return new Col(null, K.Bin);
            }
            return null;
        }

        // Declared type of a column: SQL Server type name, syscolumns xtype and length (bytes).
        public static void TypeSpec(string type, List<string> args, ColDef c)
        {
            // Access-style names such as memo, yesno, currency, counter, byte or long are mapped
            // to SQL Server types here. SQL Server rejects them with error 2715.
            switch (type)
            {
                case "guid": type = "uniqueidentifier"; break;
                case "long": case "integer": case "counter": type = "int"; break;
                case "memo": type = "ntext"; break;
                case "yesno": case "boolean": type = "bit"; break;
                case "double": type = "float"; break;
                case "single": type = "real"; break;
                case "currency": type = "money"; break;
                case "byte": type = "tinyint"; break;
                // text(n) becomes nvarchar(n) here, while SQL Server accepts no length on text.
                case "text": if (args.Count > 0) type = "nvarchar"; break;
            }
            int n = args.Count > 0 && args[0] != "max" ? int.Parse(args[0]) : args.Count > 0 ? -1 : 0;
            c.Chars = true;
            switch (type)
            {
                case "nvarchar": case "nchar": c.XType = type == "nvarchar" ? 231 : 239; if (n == 0) n = 1; c.Length = n < 0 ? -1 : n * 2; break;
                case "varchar": case "char": c.XType = type == "varchar" ? 167 : 175; if (n == 0) n = 1; c.Length = n; break;
                case "sysname": c.XType = 231; c.Length = 256; break;
                case "ntext": c.XType = 99; c.Length = 16; break;
                case "text": c.XType = 35; c.Length = 16; break;
                case "uniqueidentifier": c.XType = 36; c.Length = 16; break;
                default:
                    c.Chars = false;
                    switch (type)
                    {
                        case "int": c.XType = 56; c.Length = 4; c.Prec = 10; break;
                        case "bigint": c.XType = 127; c.Length = 8; c.Prec = 19; break;
                        case "smallint": c.XType = 52; c.Length = 2; c.Prec = 5; break;
                        case "tinyint": c.XType = 48; c.Length = 1; c.Prec = 3; break;
                        case "bit": c.XType = 104; c.Length = 1; c.Prec = 1; break;
                        case "datetime": c.XType = 61; c.Length = 8; c.Prec = 23; c.Scale = 3; break;
                        case "smalldatetime": c.XType = 58; c.Length = 4; c.Prec = 16; break;
                        case "date": c.XType = 40; c.Length = 3; c.Prec = 10; break;
                        case "money": c.XType = 60; c.Length = 8; c.Prec = 19; c.Scale = 4; break;
                        case "smallmoney": c.XType = 122; c.Length = 4; c.Prec = 10; c.Scale = 4; break;
                        case "decimal": case "numeric":
                            c.XType = type == "decimal" ? 106 : 108;
                            c.Prec = n > 0 ? n : 18; c.Scale = args.Count > 1 ? int.Parse(args[1]) : 0;
                            c.Length = c.Prec <= 9 ? 5 : c.Prec <= 19 ? 9 : c.Prec <= 28 ? 13 : 17;
                            type += "(" + c.Prec + "," + c.Scale + ")";
                            break;
                        case "float": c.XType = 62; c.Length = 8; c.Prec = 53; break;
                        case "real": c.XType = 59; c.Length = 4; c.Prec = 24; break;
                        case "image": c.XType = 34; c.Length = 16; break;
                        case "varbinary": c.XType = 165; c.Length = n == 0 ? 1 : n; break;
                        case "binary": c.XType = 173; c.Length = n == 0 ? 1 : n; break;
                        case "timestamp": case "rowversion": type = "timestamp"; c.XType = 189; c.Length = 8; break;
                        case "sql_variant": c.XType = 98; c.Length = 8016; break;
                        default: throw new SqlErr(2715, "Column, parameter, or variable: Cannot find data type " + type + ".");
                    }
                    break;
            }
            c.Decl = c.XType == 231 || c.XType == 239 || c.XType == 167 || c.XType == 175 || c.XType == 165 || c.XType == 173
                ? type + "(" + (n < 0 ? "max" : n.ToString(CultureInfo.InvariantCulture)) + ")" : type;
        }

        // A value as bound to SQLite: dates and GUIDs as text, bits as integers.
        public static object ToSqlite(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is DateTime) return Fmt((DateTime)v);
            if (v is Guid) return v.ToString();
            if (v is bool) return (bool)v ? 1L : 0L;
            // decimal and float values are bound as double, so decimal digits beyond double
            // precision are lost, unlike with SQL Server's exact decimal and money.
            if (v is decimal || v is float) return Convert.ToDouble(v, CultureInfo.InvariantCulture);
            if (v is int || v is short || v is byte) return Convert.ToInt64(v);
            return v;
        }

        // A value converted for a column of the given kind, or null where it can't be.
        public static object To(K kind, object v)
        {
            if (v == null || v is DBNull) return null;
            try
            {
                switch (kind)
                {
                    case K.I1: case K.I2: case K.I4: case K.I8:
                        // A numeric string is converted by truncation here, so "1.9" gives 1, and
                        // an unparseable string gives null. SQL Server raises a conversion error
                        // in both cases when a string is converted to int.
                        if (v is string) { double dv; return double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out dv) ? (object)(long)dv : null; }
                        if (v is bool) return (bool)v ? 1L : 0L;
                        return Convert.ToInt64(v is double || v is float || v is decimal ? Math.Truncate(Convert.ToDecimal(v)) : v, CultureInfo.InvariantCulture);
                    case K.Bit:
                        if (v is string) { string s = ((string)v).Trim(); return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase); }
                        return Convert.ToBoolean(v, CultureInfo.InvariantCulture);
                    case K.Dt: return ParseDate(v);
                    case K.Money: case K.Dec: return Convert.ToDecimal(v, CultureInfo.InvariantCulture);
                    case K.F8: case K.F4: return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                    case K.Guid:
                        if (v is Guid) return v;
                        if (v is byte[] && ((byte[])v).Length == 16) return new Guid((byte[])v);
                        Guid g;
                        return Guid.TryParse(v.ToString(), out g) ? (object)g : null;
                    case K.Str:
                        if (v is DateTime) return Fmt((DateTime)v);
                        if (v is double) return ((double)v).ToString("R", CultureInfo.InvariantCulture);
                        if (v is byte[]) return System.Text.Encoding.UTF8.GetString((byte[])v);
                        return Convert.ToString(v, CultureInfo.InvariantCulture);
                    case K.Bin:
                        if (v is byte[]) return v;
                        if (v is Guid) return ((Guid)v).ToByteArray();
                        return System.Text.Encoding.UTF8.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                }
            }
            catch (FormatException) { }
            catch (InvalidCastException) { }
            catch (OverflowException) { }
            // Every failed conversion ends as null rather than as the error SQL Server raises.
            return null;
        }
    }

    // T-SQL functions the code's SQL calls, registered in every SQLite connection.
    static class Functions
    {
        public static void Register()
        {
            foreach (var t in typeof(Functions).GetNestedTypes())
                if (t.IsSubclassOf(typeof(SqliteFunction))) SqliteFunction.RegisterFunction(t);
        }

        static long Part(string part, DateTime a, DateTime b)
        {
            switch (part)
            {
                case "year": case "yy": case "yyyy": return b.Year - a.Year;
                case "quarter": case "qq": case "q": return (b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3;
                case "month": case "mm": case "m": return (b.Year - a.Year) * 12 + b.Month - a.Month;
                case "week": case "wk": case "ww": return ((b.Date - a.Date).Days + (int)a.DayOfWeek - (int)b.DayOfWeek) / 7;
                case "hour": case "hh": return (long)Math.Floor(b.Ticks / (double)TimeSpan.TicksPerHour) - (long)Math.Floor(a.Ticks / (double)TimeSpan.TicksPerHour);
                case "minute": case "mi": case "n": return b.Ticks / TimeSpan.TicksPerMinute - a.Ticks / TimeSpan.TicksPerMinute;
                case "second": case "ss": case "s": return b.Ticks / TimeSpan.TicksPerSecond - a.Ticks / TimeSpan.TicksPerSecond;
                case "millisecond": case "ms": return b.Ticks / TimeSpan.TicksPerMillisecond - a.Ticks / TimeSpan.TicksPerMillisecond;
                // Any part not listed, a misspelt one included, counts days here, and Add below
                // adds days for it. SQL Server rejects an unknown date part.
                default: return (b.Date - a.Date).Days;
            }
        }

        static DateTime Add(string part, long n, DateTime d)
        {
            switch (part)
            {
                case "year": case "yy": case "yyyy": return d.AddYears((int)n);
                case "quarter": case "qq": case "q": return d.AddMonths((int)n * 3);
                case "month": case "mm": case "m": return d.AddMonths((int)n);
                case "week": case "wk": case "ww": return d.AddDays(n * 7);
                case "hour": case "hh": return d.AddHours(n);
                case "minute": case "mi": case "n": return d.AddMinutes(n);
                case "second": case "ss": case "s": return d.AddSeconds(n);
                case "millisecond": case "ms": return d.AddMilliseconds(n);
                default: return d.AddDays(n);
            }
        }

        static string S(object o) { return o == null || o is DBNull ? null : Convert.ToString(o, CultureInfo.InvariantCulture); }
        static long L(object o) { return Convert.ToInt64(o, CultureInfo.InvariantCulture); }
        static bool Null(object[] a) { return a.Any(x => x == null || x is DBNull); }

        /// <summary>
        /// Returns the local time as text in the stored form rather than as a datetime value.
        /// </summary>
        [SqliteFunction(Name = "getdate", Arguments = 0, FuncType = FunctionType.Scalar)]
        public class GetDate : SqliteFunction { public override object Invoke(object[] a) { return Conv.Fmt(DateTime.Now); } }

        [SqliteFunction(Name = "newid", Arguments = 0, FuncType = FunctionType.Scalar)]
        public class NewId : SqliteFunction { public override object Invoke(object[] a) { return Guid.NewGuid().ToString(); } }

        [SqliteFunction(Name = "scope_identity", Arguments = 0, FuncType = FunctionType.Scalar)]
        public class ScopeIdentity : SqliteFunction { public override object Invoke(object[] a) { return Session.Current.ScopeIdentity; } }

        [SqliteFunction(Name = "__rowcount", Arguments = 0, FuncType = FunctionType.Scalar)]
        public class RowCount : SqliteFunction { public override object Invoke(object[] a) { return Session.Current.LastRowcount; } }

        [SqliteFunction(Name = "db_name", Arguments = 0, FuncType = FunctionType.Scalar)]
        public class DbName : SqliteFunction { public override object Invoke(object[] a) { return Session.Current.DbName; } }

        [SqliteFunction(Name = "dateadd", Arguments = 3, FuncType = FunctionType.Scalar)]
        public class DateAdd : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                DateTime? d = Null(a) ? null : Conv.ParseDate(a[2]);
                return d == null ? null : Conv.Fmt(Add(S(a[0]), L(a[1]), d.Value));
            }
        }

        [SqliteFunction(Name = "datediff", Arguments = 3, FuncType = FunctionType.Scalar)]
        public class DateDiff : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                DateTime? x = Null(a) ? null : Conv.ParseDate(a[1]), y = Null(a) ? null : Conv.ParseDate(a[2]);
                return x == null || y == null ? (object)null : Part(S(a[0]), x.Value, y.Value);
            }
        }

        [SqliteFunction(Name = "datepart", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class DatePart : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                DateTime? d = Null(a) ? null : Conv.ParseDate(a[1]);
                if (d == null) return null;
                var v = d.Value;
                switch (S(a[0]))
                {
                    case "year": case "yy": case "yyyy": return v.Year;
                    case "month": case "mm": case "m": return v.Month;
                    case "hour": case "hh": return v.Hour;
                    case "minute": case "mi": case "n": return v.Minute;
                    case "second": case "ss": case "s": return v.Second;
                    // Sunday is 1 here whatever SET DATEFIRST says. SQL Server numbers weekdays
                    // from the DATEFIRST setting, which gives the same result only when Sunday is
                    // first.
                    case "weekday": case "dw": return (int)v.DayOfWeek + 1;
                    case "dayofyear": case "dy": case "y": return v.DayOfYear;
                    // Parts not listed here, among them quarter, week and millisecond, return the
                    // day of the month instead of the value SQL Server gives for them.
                    default: return v.Day;
                }
            }
        }

        [SqliteFunction(Name = "year", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class Year : SqliteFunction { public override object Invoke(object[] a) { var d = Conv.ParseDate(a[0]); return d == null ? null : (object)d.Value.Year; } }

        [SqliteFunction(Name = "month", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class Month : SqliteFunction { public override object Invoke(object[] a) { var d = Conv.ParseDate(a[0]); return d == null ? null : (object)d.Value.Month; } }

        [SqliteFunction(Name = "day", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class Day : SqliteFunction { public override object Invoke(object[] a) { var d = Conv.ParseDate(a[0]); return d == null ? null : (object)d.Value.Day; } }

        [SqliteFunction(Name = "len", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class Len : SqliteFunction { public override object Invoke(object[] a) { var s = S(a[0]); return s == null ? null : (object)s.TrimEnd(' ').Length; } }

        [SqliteFunction(Name = "__left", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class Left : SqliteFunction
        {
            /// <summary>
            /// A negative length gives an empty string here, and the same holds for __right below.
            /// SQL Server's LEFT and RIGHT raise an invalid length error instead.
            /// </summary>
            public override object Invoke(object[] a) { var s = S(a[0]); return s == null || Null(a) ? null : s.Substring(0, (int)Math.Max(0, Math.Min(s.Length, L(a[1])))); }
        }

        [SqliteFunction(Name = "__right", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class Right : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                var s = S(a[0]);
                if (s == null || Null(a)) return null;
                int n = (int)Math.Max(0, Math.Min(s.Length, L(a[1])));
                return s.Substring(s.Length - n);
            }
        }

        [SqliteFunction(Name = "__ceiling", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class Ceiling : SqliteFunction { public override object Invoke(object[] a) { return Null(a) ? null : (object)Math.Ceiling(Convert.ToDouble(a[0], CultureInfo.InvariantCulture)); } }

        [SqliteFunction(Name = "charindex", Arguments = -1, FuncType = FunctionType.Scalar)]
        public class CharIndex : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                if (a.Length < 2 || Null(a)) return null;
                int start = a.Length > 2 ? (int)Math.Max(1, L(a[2])) : 1;
                string s = S(a[1]);
                if (start > s.Length) return 0;
                return s.IndexOf(S(a[0]), start - 1, StringComparison.OrdinalIgnoreCase) + 1;
            }
        }

        [SqliteFunction(Name = "__objname", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class ObjName : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                var s = S(a[0]);
                if (s == null) return null;
                var parts = s.Split('.');
                return parts[parts.Length - 1].Trim().TrimStart('[').TrimEnd(']');
            }
        }

        // CONVERT(type, x[, style]) and CAST(x AS type).
        [SqliteFunction(Name = "__convert", Arguments = -1, FuncType = FunctionType.Scalar)]
        public class Convert_ : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                // The style argument of CONVERT is never read, so formatting styles such as those
                // for dates have no effect and the value is passed on in its stored form.
                object v = a[1];
                if (v == null || v is DBNull) return null;
                switch (S(a[0]))
                {
                    case "int": case "bigint": case "smallint": case "tinyint": return Conv.To(K.I8, v is string ? ((string)v).Trim() : v);
                    case "bit": return Conv.To(K.I8, Conv.To(K.Bit, v) is bool b && b ? 1 : 0);
                    // Exact types such as decimal, numeric, money and smallmoney come back as
                    // double, with no rounding to a scale.
                    case "float": case "real": case "decimal": case "numeric": case "money": case "smallmoney": return Conv.To(K.F8, v);
                    case "datetime": case "smalldatetime": case "date": case "datetime2":
                        { var d = Conv.ParseDate(v); return d == null ? null : Conv.Fmt(d.Value); }
                    case "uniqueidentifier": { var g = Conv.To(K.Guid, v); return g == null ? null : g.ToString(); }
                    case "varbinary": case "binary": case "image": return Conv.To(K.Bin, v);
                    default: return Conv.To(K.Str, v);
                }
            }
        }
    }
}
