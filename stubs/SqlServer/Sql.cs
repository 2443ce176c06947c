// Stand-in for Microsoft SQL Server: answers the TDS protocol that the program's SqlClient speaks
// and stores each database in one SQLite file.
// This file: splits a T-SQL batch into statements, runs the control flow (IF/ELSE, BEGIN/END,
// DECLARE/SET/SELECT @var, SET ROWCOUNT/NOCOUNT) and rewrites each statement into SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    enum TK { Id, QId, Str, Num, Var, Op, Hex }

    class Tok
    {
        public TK K; public string S;
        public Tok(TK k, string s) { K = k; S = s; }
        public bool Is(string word) { return K == TK.Id && string.Equals(S, word, StringComparison.OrdinalIgnoreCase); }
        public bool IsOp(string op) { return K == TK.Op && S == op; }
        public bool IsName { get { return K == TK.Id || K == TK.QId; } }
    }

    class Stmt
    {
        public string Kind; public List<Tok> T; public Stmt Then, Else; public List<Stmt> Block;
    }

    static class Lexer
    {
        public static List<Tok> Lex(string s)
        {
            var r = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*')
                {
                    // A block comment ends at the first closing marker, so a nested comment ends
                    // early. T-SQL lets block comments nest.
                    int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = e < 0 ? n : e + 2; continue;
                }
                if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    var sb = new StringBuilder(); i++;
                    while (i < n) { if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } break; } sb.Append(s[i++]); }
                    i++; r.Add(new Tok(TK.QId, sb.ToString())); continue;
                }
                if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
                {
                    if (c != '\'') i++;
                    var sb = new StringBuilder(); i++;
                    while (i < n) { if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } break; } sb.Append(s[i++]); }
                    if (i >= n) throw new SqlErr(105, "Unclosed quotation mark after the character string '" + sb + "'.");
                    i++; r.Add(new Tok(TK.Str, sb.ToString())); continue;
                }
                if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                {
                    int st = i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++;
                    r.Add(new Tok(TK.Hex, s.Substring(st, i - st))); continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    int st = i;
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+'))
                    { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                    r.Add(new Tok(TK.Num, s.Substring(st, i - st))); continue;
                }
                if (c == '@' || c == '#' || c == '_' || char.IsLetter(c))
                {
                    int st = i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                    string word = s.Substring(st, i - st);
                    r.Add(new Tok(c == '@' ? TK.Var : TK.Id, word)); continue;
                }
                if (i + 1 < n)
                {
                    string two = s.Substring(i, 2);
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "!<" || two == "!>" || two == "||")
                    { r.Add(new Tok(TK.Op, two)); i += 2; continue; }
                }
                r.Add(new Tok(TK.Op, c.ToString())); i++;
            }
            return r;
        }

        public static int Match(List<Tok> t, int open)
        {
            int d = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].IsOp("(")) d++;
                else if (t[i].IsOp(")") && --d == 0) return i;
            }
            throw new SqlErr(102, "Incorrect syntax: missing ')'.");
        }

        // Ranges [a,b) separated by commas at depth 0.
        public static List<int[]> Split(List<Tok> t, int a, int b)
        {
            var r = new List<int[]>();
            int d = 0, st = a;
            for (int i = a; i < b; i++)
            {
                if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")")) d--;
                else if (d == 0 && t[i].IsOp(",")) { r.Add(new[] { st, i }); st = i + 1; }
            }
            if (b > st) r.Add(new[] { st, b });
            return r;
        }
    }

    class Parser
    {
        static readonly HashSet<string> Starts = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "DECLARE", "SET", "IF", "ELSE", "BEGIN",
            "END", "USE", "TRUNCATE", "EXEC", "EXECUTE", "PRINT", "RETURN", "COMMIT", "ROLLBACK", "BACKUP", "WHILE", "GO" };
        readonly List<Tok> t; int p;
        public Parser(List<Tok> toks) { t = toks; }

        public List<Stmt> All()
        {
            var l = new List<Stmt>();
            while (Skip()) l.Add(One());
            return l;
        }

        bool Skip() { while (p < t.Count && t[p].IsOp(";")) p++; return p < t.Count; }

        Stmt One()
        {
            if (!Skip()) throw new SqlErr(102, "Incorrect syntax near the end of the batch.");
            Tok k = t[p];
            if (k.Is("IF"))
            {
                p++;
                var s = new Stmt { Kind = "IF", T = Until("IF") };
                s.Then = One();
                int save = p;
                if (Skip() && t[p].Is("ELSE")) { p++; s.Else = One(); } else p = save;
                return s;
            }
            if (k.Is("BEGIN") && !(p + 1 < t.Count && (t[p + 1].Is("TRAN") || t[p + 1].Is("TRANSACTION"))))
            {
                p++;
                var s = new Stmt { Kind = "BLOCK", Block = new List<Stmt>() };
                while (Skip() && !t[p].Is("END")) s.Block.Add(One());
                if (p >= t.Count) throw new SqlErr(102, "Incorrect syntax: BEGIN without END.");
                p++;
                return s;
            }
            if (k.Is("ELSE") || k.Is("END") || k.K != TK.Id)
                throw new SqlErr(156, "Incorrect syntax near '" + k.S + "'.");
            p++;
            string kind = k.S.ToUpperInvariant();
            var body = Until(kind);
            body.Insert(0, k);
            return new Stmt { Kind = kind, T = body };
        }

        List<Tok> Until(string kind)
        {
            var r = new List<Tok>();
            int depth = 0, cases = 0;
            bool seenSelect = false, seenSet = false, seenAction = false;
            for (; p < t.Count; p++)
            {
                Tok k = t[p];
                if (k.IsOp("(")) depth++;
                else if (k.IsOp(")")) depth--;
                else if (depth == 0)
                {
                    if (k.IsOp(";")) break;
                    if (k.Is("CASE")) cases++;
                    else if (k.Is("END") && cases > 0) cases--;
                    else if (k.Is("VALUES")) seenSelect = true;
                    else if (kind == "ALTER" && !seenAction && (k.Is("ADD") || k.Is("DROP") || k.Is("ALTER")) && r.Count > 0) { seenAction = true; r.Add(k); continue; }
                    else if (k.K == TK.Id && cases == 0 && Starts.Contains(k.S))
                    {
                        Tok prev = r.Count > 0 ? r[r.Count - 1] : null;
                        bool stop = true;
                        if (k.Is("SELECT"))
                        {
                            if (prev != null && (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT"))) stop = false;
                            else if (kind == "INSERT" && !seenSelect) { seenSelect = true; stop = false; }
                        }
                        else if (k.Is("SET") && kind == "UPDATE" && !seenSet) { seenSet = true; stop = false; }
                        else if ((k.Is("UPDATE") || k.Is("DELETE")) && (kind == "CREATE" || kind == "ALTER") && prev != null && prev.Is("ON")) stop = false;
                        if (stop) break;
                    }
                }
                r.Add(k);
            }
            return r;
        }
    }

    partial class Session
    {
        [ThreadStatic] public static Session Current;

        static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "IN", "IS", "NULL", "LIKE", "BETWEEN", "EXISTS", "CASE", "WHEN",
            "THEN", "ELSE", "END", "AS", "ON", "JOIN", "INNER", "OUTER", "CROSS", "FULL", "GROUP", "BY", "ORDER", "HAVING",
            "ASC", "DESC", "DISTINCT", "ALL", "UNION", "EXCEPT", "INTERSECT", "INSERT", "INTO", "VALUES", "UPDATE", "SET",
            "DELETE", "ESCAPE", "COLLATE", "DEFAULT", "TABLE", "LEFT", "RIGHT", "NOCASE" };
        static readonly HashSet<string> StrFuncs = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "left", "right", "substring", "upper", "lower", "ltrim", "rtrim", "replace", "newid", "db_name" };

        public long? ScopeIdentity;
        public long LastRowcount;
        Dictionary<string, Param> vars;
        HashSet<string> used;
        bool inRpc, failed, noCount, needDbList;
        int rowCount;
        HashSet<string> charCols;

        void ExecuteBatch(string sql, Dictionary<string, Param> parameters)
        {
            failed = false;
            vars = new Dictionary<string, Param>(parameters, StringComparer.OrdinalIgnoreCase);
            Current = this;
            try
            {
                foreach (var s in new Parser(Lexer.Lex(sql)).All()) Exec(s);
            }
            catch (ReturnSignal) { }
            catch (SqlErr e) { Fail(e.Number, e.Message); }
            catch (SqliteException e) { Fail(MapError(e.Message), CleanMessage(e.Message)); }
            catch (Exception e) { Fail(50000, e.Message); }
        }

        void Fail(int number, string msg)
        {
            Error(number, msg);
            failed = true;
        }

        class ReturnSignal : Exception { }

        static string CleanMessage(string m)
        {
            m = m.Trim();
            int i = m.LastIndexOf('\n');
            if (i >= 0) m = m.Substring(i + 1).Trim();
            int c = m.LastIndexOf(": ");
            string name = c >= 0 ? m.Substring(c + 2) : "";
            if (m.StartsWith("no such table")) return "Invalid object name '" + name + "'.";
            if (m.StartsWith("no such column")) return "Invalid column name '" + name.Substring(name.LastIndexOf('.') + 1) + "'.";
            return m;
        }

        static int MapError(string m)
        {
            if (m.Contains("no such table")) return 208;
            if (m.Contains("no such column") || m.Contains("has no column named")) return 207;
            if (m.Contains("UNIQUE constraint")) return 2627;
            if (m.Contains("NOT NULL constraint")) return 515;
            if (m.Contains("already exists")) return 2714;
            if (m.Contains("syntax error")) return 102;
            return 50000;
        }

        void Exec(Stmt s)
        {
            used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            needDbList = false;
            var t = s.T == null ? null : Bind(s.T);
            switch (s.Kind)
            {
                case "IF":
                    if (Truth(Scalar("SELECT CASE WHEN " + Tr(t, 0, t.Count, null) + " THEN 1 ELSE 0 END"))) Exec(s.Then);
                    else if (s.Else != null) Exec(s.Else);
                    break;
                case "BLOCK": foreach (var x in s.Block) Exec(x); break;
                case "SELECT": Select(t); break;
                case "INSERT": case "UPDATE": case "DELETE": Dml(s.Kind, t); break;
                case "SET": Set(t); break;
                case "DECLARE": Declare(t); break;
                case "CREATE": case "ALTER": case "DROP": case "TRUNCATE": Ddl(s.Kind, t); break;
                case "USE":
                    {
                        string old = DbName;
                        UseDatabase(t.Count > 1 ? t[1].S : "", false);
                        EnvChange(1, DbName, old);
                        break;
                    }
                // BEGIN TRAN becomes SQLite's BEGIN, which fails when a transaction is already
                // open. SQL Server nests it and raises @@TRANCOUNT instead.
                case "BEGIN": Run("BEGIN"); break;
                case "COMMIT": Run("COMMIT"); break;
                case "ROLLBACK": Run("ROLLBACK"); break;
                // PRINT is dropped without output. SQL Server sends its text to the client as an
                // informational message.
                case "PRINT": break;
                case "RETURN": throw new ReturnSignal();
                case "BACKUP": Backup(t); break;
                // Any other statement fails here with error 156, including WHILE and EXEC, which
                // the parser accepts as statement starts. SQL Server runs them.
                default: throw new SqlErr(156, "The SQL Server stand-in does not support '" + s.Kind + "' statements.");
            }
        }

        static bool Truth(object v)
        {
            if (v == null || v is DBNull) return false;
            try { return Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0; } catch { return false; }
        }

        string RowLimit() { return rowCount > 0 ? rowCount.ToString(CultureInfo.InvariantCulture) : null; }

        void Done(ushort cmd, long count)
        {
            LastRowcount = count;
            Done((byte)(inRpc ? 0xFF : 0xFD), (ushort)(noCount ? 1 : 0x11), cmd, count);
        }

        // ---- statements ----

        void Select(List<Tok> t)
        {
            int q = 1;
            while (q < t.Count && (t[q].Is("DISTINCT") || t[q].Is("ALL"))) q++;
            if (q < t.Count && t[q].Is("TOP")) q += t[q + 1].IsOp("(") ? Lexer.Match(t, q + 1) - q + 1 : 2;
            if (q + 1 < t.Count && t[q].K == TK.Var && !t[q].S.StartsWith("@@") && t[q + 1].IsOp("="))
            {
                AssignSelect(t, q);
                return;
            }
            Query(Tr(t, 0, t.Count, RowLimit()));
        }

        void AssignSelect(List<Tok> t, int q)
        {
            int end = q, d = 0;
            for (; end < t.Count; end++)
            {
                if (t[end].IsOp("(")) d++; else if (t[end].IsOp(")")) d--;
                else if (d == 0 && t[end].Is("FROM")) break;
            }
            var names = new List<string>();
            var toks = t.GetRange(0, q);
            foreach (var r in Lexer.Split(t, q, end))
            {
                if (t[r[0]].K != TK.Var || !t[r[0] + 1].IsOp("=")) throw new SqlErr(141, "A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.");
                names.Add(t[r[0]].S.Substring(1));
                if (names.Count > 1) toks.Add(new Tok(TK.Op, ","));
                toks.AddRange(t.GetRange(r[0] + 2, r[1] - r[0] - 2));
            }
            toks.AddRange(t.GetRange(end, t.Count - end));
            string sql = Tr(toks, 0, toks.Count, RowLimit());
            long n = 0;
            using (var cmd = Cmd(sql))
            using (var rd = cmd.ExecuteReader())
                while (rd.Read())
                {
                    n++;
                    for (int i = 0; i < names.Count; i++) SetVar(names[i], ReadValue(rd, i));
                }
            LastRowcount = n;
        }

        void Query(string sql)
        {
            var rows = new List<object[]>();
            List<Col> cols;
            using (var cmd = Cmd(sql))
            using (var rd = cmd.ExecuteReader())
            {
                int n = rd.FieldCount;
                while (rd.Read())
                {
                    var row = new object[n];
                    for (int i = 0; i < n; i++) row[i] = ReadValue(rd, i);
                    rows.Add(row);
                }
                cols = Columns(rd, rows);
            }
            if (cols.Count == 0) return;
            ColMetadata(cols);
            foreach (var r in rows) Row(cols, r);
            Done(0xC1, rows.Count);
        }

        static object ReadValue(SqliteDataReader rd, int i)
        {
            try { return rd.IsDBNull(i) ? null : rd.GetValue(i); }
            catch { return null; }
        }

        static List<Col> Columns(SqliteDataReader rd, List<object[]> rows)
        {
            var cols = new List<Col>();
            for (int i = 0; i < rd.FieldCount; i++)
            {
                string name = rd.GetName(i), decl = rd.GetDataTypeName(i);
                Col c = string.IsNullOrEmpty(decl) ? null : Conv.FromDecl(decl);
                if (c == null)
                {
                    bool anyStr = false, allDate = true, anyDbl = false, anyLong = false, big = false, anyBin = false;
                    foreach (var r in rows)
                    {
                        object v = r[i];
                        if (v == null) continue;
                        if (v is string) { anyStr = true; allDate &= Conv.IsStoredDate((string)v); }
                        else if (v is double || v is decimal || v is float) anyDbl = true;
                        else if (v is byte[]) anyBin = true;
                        else if (v is long || v is int || v is bool || v is short || v is byte)
                        {
                            anyLong = true;
                            long l = Convert.ToInt64(v);
                            if (l > int.MaxValue || l < int.MinValue) big = true;
                        }
                        else anyStr = true;
                    }
                    // Without a declared type, the column type is guessed from the values that
                    // came back. Strings that all look like stored dates become datetime, and
                    // other strings become nvarchar. Otherwise the column becomes binary, float,
                    // bigint or int, in that order. SQL Server reports the expression's real type.
                    K kind = anyStr ? (allDate ? K.Dt : K.Str) : anyBin ? K.Bin : anyDbl ? K.F8 : anyLong && big ? K.I8 : K.I4;
                    c = new Col(IsPlainName(name) ? name : "", kind);
                }
                else c.Name = name;
                cols.Add(c);
            }
            return cols;
        }

        static bool IsPlainName(string n)
        {
            if (string.IsNullOrEmpty(n)) return false;
            foreach (char ch in n) if (!char.IsLetterOrDigit(ch) && ch != '_' && ch != '#' && ch != '$' && ch != '@' && ch != ' ') return false;
            return !char.IsDigit(n[0]);
        }

        void Dml(string kind, List<Tok> t0)
        {
            var t = new List<Tok>(t0);
            if (kind == "INSERT" && !t[1].Is("INTO")) t.Insert(1, new Tok(TK.Id, "INTO"));
            if (kind == "DELETE" && !t[1].Is("FROM")) t.Insert(1, new Tok(TK.Id, "FROM"));
            if (kind == "DELETE" && t[2].IsOp("*")) t.RemoveAt(2);
            int p = kind == "UPDATE" ? 1 : 2;
            string table = ObjName(t, ref p);
            if (kind == "INSERT" && p < t.Count && (t[p].Is("VALUES") || t[p].Is("SELECT")))
            {
                // T-SQL fills the columns other than the IDENTITY one, in declared order.
                var cols = new List<Tok> { new Tok(TK.Op, "(") };
                using (var c = new SqliteCommand("SELECT c.name FROM syscolumns c JOIN sysobjects o ON o.id = c.id AND o.xtype = 'U' AND o.name = @t WHERE c.status <> 128 ORDER BY c.colid", db))
                {
                    c.Parameters.Add(new SqliteParameter("@t", table));
                    using (var rd = c.ExecuteReader())
                        while (rd.Read()) { if (cols.Count > 1) cols.Add(new Tok(TK.Op, ",")); cols.Add(new Tok(TK.QId, rd.GetString(0))); }
                }
                cols.Add(new Tok(TK.Op, ")"));
                if (cols.Count > 2) t.InsertRange(p, cols);
            }
            bool insertSelect = kind == "INSERT" && t.Any(x => x.Is("SELECT"));
            // SET ROWCOUNT limits only SELECT and INSERT ... SELECT here. SQL Server applies it to
            // UPDATE and DELETE as well.
            string sql = Tr(t, 0, t.Count, insertSelect ? RowLimit() : null);
            int n;
            using (var cmd = Cmd(sql)) n = cmd.ExecuteNonQuery();
            if (kind == "INSERT" && n > 0)
            {
                // the row this connection inserted last, not the shared counter another session may have moved
                object col = Scalar1(table.StartsWith("#") ? "SELECT col FROM temp.__tident WHERE tbl = @t" : "SELECT col FROM main.__identity WHERE tbl = @t", table);
                object last = col == null ? null : Scalar1("SELECT " + Q((string)col) + " FROM " + Q(table) + " WHERE rowid = last_insert_rowid()", null);
                if (last != null) ScopeIdentity = Convert.ToInt64(last);
            }
            Done((ushort)(kind == "INSERT" ? 0xC3 : kind == "DELETE" ? 0xC4 : 0xC5), n);
        }

        void Set(List<Tok> t)
        {
            // SET options other than a variable, ROWCOUNT and NOCOUNT fall through and are
            // silently ignored, whereas SQL Server applies them.
            if (t.Count < 2) throw new SqlErr(102, "Incorrect syntax near 'SET'.");
            if (t[1].K == TK.Var)
            {
                if (t.Count < 4 || !t[2].IsOp("=")) throw new SqlErr(102, "Incorrect syntax near '" + t[1].S + "'.");
                SetVar(t[1].S.Substring(1), Scalar("SELECT " + Tr(t, 3, t.Count, null)));
            }
            else if (t[1].Is("ROWCOUNT"))
                rowCount = (int)Convert.ToInt64(t[2].K == TK.Var ? Scalar("SELECT " + Tr(t, 2, 3, null)) : t[2].S, CultureInfo.InvariantCulture);
            else if (t[1].Is("NOCOUNT"))
                noCount = t[2].Is("ON");
        }

        void Declare(List<Tok> t)
        {
            foreach (var r in Lexer.Split(t, 1, t.Count))
            {
                if (t[r[0]].K != TK.Var) throw new SqlErr(102, "Incorrect syntax near 'DECLARE'.");
                string name = t[r[0]].S.Substring(1);
                if (r[0] + 1 < r[1] && t[r[0] + 1].Is("TABLE")) throw new SqlErr(156, "The SQL Server stand-in does not support table variables.");
                int eq = r[0] + 1;
                while (eq < r[1] && !t[eq].IsOp("=")) eq++;
                var p = new Param { Name = "@" + name, Type = r[0] + 1 < r[1] ? Conv.FromDecl(t[r[0] + 1].S) : null };
                vars[name] = p;
                // The declared type is recorded, but the value is kept as SQLite returns it. SQL
                // Server would convert it to the declared type.
                if (eq < r[1]) SetVar(name, Scalar("SELECT " + Tr(t, eq + 1, r[1], null)));
            }
        }

        void SetVar(string name, object v)
        {
            Param p;
            if (!vars.TryGetValue(name, out p)) throw new SqlErr(137, "Must declare the scalar variable \"@" + name + "\".");
            p.Value = v is DBNull ? null : v;
            p.Default = false;
        }

        // ---- running SQLite ----

        SqliteCommand Cmd(string sql)
        {
            if (needDbList) RefreshDatabaseList();
            var c = new SqliteCommand(sql, db);
            foreach (var u in used)
            {
                Param p;
                if (!vars.TryGetValue(u, out p)) throw new SqlErr(137, "Must declare the scalar variable \"@" + u + "\".");
                if (p.Default && !p.Output) throw new SqlErr(8178, "The parameterized query expects the parameter '@" + u + "', which was not supplied.");
                c.Parameters.Add(new SqliteParameter("@" + u.ToLowerInvariant(), Conv.ToSqlite(p.Value)));
            }
            return c;
        }

        object Scalar(string sql)
        {
            using (var c = Cmd(sql))
            using (var rd = c.ExecuteReader())
                return rd.Read() ? ReadValue(rd, 0) : null;
        }

        object Scalar1(string sql, object arg)
        {
            using (var c = new SqliteCommand(sql, db))
            {
                c.Parameters.Add(new SqliteParameter("@t", arg));
                object v = c.ExecuteScalar();
                return v is DBNull ? null : v;
            }
        }

        void Run(string sql)
        {
            using (var c = new SqliteCommand(sql, db)) c.ExecuteNonQuery();
        }

        // ---- T-SQL -> SQLite ----

        // Reads [db.][dbo.]name at t[p] and leaves p after it.
        static string ObjName(List<Tok> t, ref int p)
        {
            string name = null;
            while (p < t.Count)
            {
                if (t[p].IsName) { name = t[p].S; p++; }
                if (p < t.Count && t[p].IsOp(".")) { p++; continue; }
                break;
            }
            if (name == null) throw new SqlErr(102, "Incorrect syntax: object name expected.");
            return name;
        }

        // Backticks: SQLite reads an unknown "name" as a string, never an unknown `name`.
        static string Q(string name) { return "`" + name.Replace("`", "``") + "`"; }

        // T-SQL binds an unqualified name in a JOIN's ON clause to the tables joined so far, and an unqualified
        // ORDER BY name to the select-list column of that name; SQLite looks at the whole FROM and may call either
        // ambiguous. Such names get the qualifier that T-SQL binds them to.
        static readonly string[] JoinWords = { "JOIN", "LEFT", "RIGHT", "INNER", "OUTER", "CROSS", "FULL" };
        static readonly string[] FromEnds = { "WHERE", "GROUP", "ORDER", "HAVING", "UNION", "EXCEPT", "INTERSECT" };

        List<Tok> Bind(List<Tok> t)
        {
            var put = new Dictionary<int, List<Tok>>();
            var cols = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Is("FROM")) BindOn(t, i + 1, put, cols);
                else if (t[i].Is("SELECT")) BindOrder(t, i + 1, put);
            }
            if (put.Count == 0) return t;
            var r = new List<Tok>();
            for (int i = 0; i < t.Count; i++)
            {
                List<Tok> x;
                if (put.TryGetValue(i, out x)) r.AddRange(x); else r.Add(t[i]);
            }
            return r;
        }

        static bool IsColumnName(List<Tok> t, int i)
        {
            return t[i].IsName && !(t[i].K == TK.Id && Keywords.Contains(t[i].S)) && !(i > 0 && (t[i - 1].IsOp(".") || t[i - 1].Is("AS")))
                && !(i + 1 < t.Count && (t[i + 1].IsOp(".") || t[i + 1].IsOp("(")));
        }

        static bool IsJoinWord(List<Tok> t, int i)
        {
            return JoinWords.Any(t[i].Is) && !((t[i].Is("LEFT") || t[i].Is("RIGHT")) && i + 1 < t.Count && t[i + 1].IsOp("("));
        }

        // The FROM clause starting at t[p]: tables [AS alias] separated by commas and joins, each ON naming the tables before it.
        void BindOn(List<Tok> t, int p, Dictionary<int, List<Tok>> put, Dictionary<string, HashSet<string>> cols)
        {
            var tables = new List<string[]>();
            while (p < t.Count)
            {
                string name = null;
                if (t[p].IsOp("(")) p = Lexer.Match(t, p) + 1;
                else if (t[p].IsName) name = ObjName(t, ref p);
                else return;
                string qual = name;
                if (p < t.Count && t[p].Is("AS")) p++;
                if (p < t.Count && t[p].IsName && !(t[p].K == TK.Id && (Keywords.Contains(t[p].S) || t[p].Is("WITH")))) qual = t[p++].S;
                if (p + 1 < t.Count && t[p].Is("WITH") && t[p + 1].IsOp("(")) p = Lexer.Match(t, p + 1) + 1;
                tables.Add(new[] { name, qual });
                if (p < t.Count && t[p].Is("ON"))
                {
                    int st = ++p;
                    for (; p < t.Count; p++)
                    {
                        Tok k = t[p];
                        if (k.IsOp("(")) { p = Lexer.Match(t, p); continue; }
                        if (k.IsOp(",") || k.IsOp(")") || k.IsOp(";") || FromEnds.Any(k.Is) || IsJoinWord(t, p)) break;
                    }
                    if (tables.All(x => x[0] != null && TableColumns(x[0], cols) != null))
                        for (int i = st; i < p; i++)
                        {
                            if (t[i].IsOp("(") && t[i + 1].Is("SELECT")) { i = Lexer.Match(t, i); continue; }
                            if (!IsColumnName(t, i)) continue;
                            var has = tables.Where(x => TableColumns(x[0], cols).Contains(t[i].S)).ToList();
                            if (has.Count == 1) put[i] = new List<Tok> { new Tok(TK.QId, has[0][1]), new Tok(TK.Op, "."), t[i] };
                        }
                }
                if (p < t.Count && t[p].IsOp(",")) p++;
                else if (p < t.Count && IsJoinWord(t, p)) while (p < t.Count && IsJoinWord(t, p)) p++;
                else return;
            }
        }

        // The select list starting at t[p]: an ORDER BY name that is the output name of one dotted column becomes that column.
        static void BindOrder(List<Tok> t, int p, Dictionary<int, List<Tok>> put)
        {
            while (p < t.Count && (t[p].Is("DISTINCT") || t[p].Is("ALL"))) p++;
            if (p + 1 < t.Count && t[p].Is("TOP")) p = (t[p + 1].IsOp("(") ? Lexer.Match(t, p + 1) : p + 1) + 1;
            if (p < t.Count && t[p].Is("PERCENT")) p++;
            int from = -1, order = -1, e = p;
            for (; e < t.Count; e++)
            {
                if (t[e].IsOp("(")) { e = Lexer.Match(t, e); continue; }
                if (t[e].IsOp(")") || t[e].IsOp(";")) break;
                if (t[e].Is("UNION") || t[e].Is("EXCEPT") || t[e].Is("INTERSECT")) return;
                if (from < 0 && t[e].Is("FROM")) from = e;
                if (t[e].Is("ORDER") && e + 1 < t.Count && t[e + 1].Is("BY")) order = e + 2;
            }
            if (order < 0) return;
            var items = Lexer.Split(t, p, from < 0 ? e : from);
            foreach (var o in Lexer.Split(t, order, e))
            {
                if (!IsColumnName(t, o[0]) || o[1] - o[0] > 2 || o[1] - o[0] == 2 && !t[o[0] + 1].Is("ASC") && !t[o[0] + 1].Is("DESC")) continue;
                var named = items.Where(r => t[r[1] - 1].IsName && string.Equals(t[r[1] - 1].S, t[o[0]].S, StringComparison.OrdinalIgnoreCase)).ToList();
                var texts = named.Select(r => string.Join(".", t.GetRange(r[0], r[1] - r[0]).Select(k => k.S))).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                if (texts.Count == 1 && named.All(r => r[1] - r[0] >= 3 && Enumerable.Range(r[0], r[1] - r[0]).All(i => (i - r[0]) % 2 == 0 ? t[i].IsName : t[i].IsOp("."))))
                    put[o[0]] = t.GetRange(named[0][0], named[0][1] - named[0][0]);
            }
        }

        // The columns of a table or temp table, from SQLite's own catalog; null when there is no such table.
        HashSet<string> TableColumns(string table, Dictionary<string, HashSet<string>> cols)
        {
            HashSet<string> s;
            if (cols.TryGetValue(table, out s)) return s;
            s = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var c = new SqliteCommand("SELECT name FROM pragma_table_info(@t)", db))
            {
                c.Parameters.Add(new SqliteParameter("@t", table));
                using (var rd = c.ExecuteReader())
                    while (rd.Read()) s.Add(rd.GetString(0));
            }
            return cols[table] = s.Count > 0 ? s : null;
        }

        string Tr(List<Tok> t, int a, int b, string limit)
        {
            var sb = new StringBuilder();
            string top = null;
            for (int i = a; i < b; i++)
            {
                Tok k = t[i];
                Tok next = i + 1 < b ? t[i + 1] : null;
                Tok prev = i > a ? t[i - 1] : null;
                switch (k.K)
                {
                    case TK.Op:
                        if (k.S == "(")
                        {
                            int j = Lexer.Match(t, i);
                            sb.Append("(").Append(Tr(t, i + 1, j, null)).Append(") ");
                            i = j;
                        }
                        else if (k.S == "+") sb.Append(IsStrOperand(t, i - 1, a, true) || IsStrOperand(t, i + 1, b, false) ? "|| " : "+ ");
                        else if (k.S == "!<") sb.Append(">= ");
                        else if (k.S == "!>") sb.Append("<= ");
                        else sb.Append(k.S).Append(' ');
                        break;
                    case TK.Str:
                        sb.Append('\'').Append((Conv.NormDate(k.S) ?? k.S).Replace("'", "''")).Append("' ");
                        break;
                    case TK.Num: sb.Append(k.S).Append(' '); break;
                    case TK.Hex: sb.Append("x'").Append(k.S.Length % 2 == 1 ? "0" + k.S : k.S).Append("' "); break;
                    case TK.Var: sb.Append(VarRef(k.S)).Append(' '); break;
                    case TK.QId:
                    case TK.Id:
                        {
                            // [db].[dbo].name, db..name, dbo.name: keep the last part only
                            if (next != null && next.IsOp(".") && i + 2 < b)
                            {
                                if (t[i + 2].IsOp(".")) { i += 2; break; }
                                if (t[i + 2].IsName && (k.S.Equals("dbo", StringComparison.OrdinalIgnoreCase) || (i + 3 < b && t[i + 3].IsOp("."))))
                                { i++; break; }
                            }
                            if (k.K == TK.QId) { sb.Append(Q(k.S)).Append(' '); break; }
                            string u = k.S.ToUpperInvariant();
                            if (u == "SELECT")
                            {
                                sb.Append("SELECT ");
                                int q = i + 1;
                                while (q < b && (t[q].Is("DISTINCT") || t[q].Is("ALL"))) sb.Append(t[q++].S.ToUpperInvariant()).Append(' ');
                                if (q < b && t[q].Is("TOP"))
                                {
                                    if (t[q + 1].IsOp("(")) { int j = Lexer.Match(t, q + 1); top = Tr(t, q + 2, j, null); q = j + 1; }
                                    else { top = Tr(t, q + 1, q + 2, null); q += 2; }
                                    if (q < b && t[q].Is("PERCENT")) { top = null; q++; }
                                }
                                i = q - 1;
                                break;
                            }
                            // Only the NOLOCK hint is removed. Any other WITH (...) table hint
                            // reaches the function branch below and is passed to SQLite as a call,
                            // while SQL Server accepts the hint.
                            if (u == "WITH" && next != null && next.IsOp("(") && i + 2 < b && t[i + 2].Is("NOLOCK")) { i = Lexer.Match(t, i + 1); break; }
                            if (u == "CURRENT_TIMESTAMP") { sb.Append("getdate() "); break; }
                            bool tableCtx = prev != null && (prev.Is("INTO") || prev.Is("FROM") || prev.Is("JOIN") || prev.Is("UPDATE") || prev.Is("TABLE"));
                            if (next != null && next.IsOp("(") && !tableCtx && (!Keywords.Contains(u) || u == "LEFT" || u == "RIGHT"))
                            {
                                i = Function(t, i, sb);
                                break;
                            }
                            if (Keywords.Contains(u)) { sb.Append(u).Append(' '); break; }
                            if (u == "SYSDATABASES") needDbList = true;
                            sb.Append(Q(k.S)).Append(' ');
                            break;
                        }
                }
            }
            // A TOP n PERCENT clause has left top null, so no limit at all is applied. SQL Server
            // returns that share of the rows.
            if (top != null && limit != null) sb.Append("LIMIT min(").Append(top).Append(", ").Append(limit).Append(')');
            else if (top != null || limit != null) sb.Append("LIMIT ").Append(top ?? limit);
            return sb.ToString();
        }

        string VarRef(string v)
        {
            switch (v.ToUpperInvariant())
            {
                case "@@IDENTITY": return "scope_identity()";
                case "@@ROWCOUNT": return "__rowcount()";
                // @@ERROR and @@TRANCOUNT always read as 0 here. SQL Server gives the last error
                // number and the count of open transactions.
                case "@@ERROR": case "@@TRANCOUNT": return "0";
                case "@@SPID": return Spid.ToString(CultureInfo.InvariantCulture);
                case "@@VERSION": return "'Microsoft SQL Server 2012 - 11.0 (stand-in on SQLite)'";
                case "@@SERVERNAME": return "'127.0.0.1'";
            }
            if (v.StartsWith("@@")) return "NULL";
            string name = v.Substring(1).ToLowerInvariant();
            used.Add(name);
            return "@" + name;
        }

        int Function(List<Tok> t, int i, StringBuilder sb)
        {
            string name = t[i].S.ToLowerInvariant();
            int open = i + 1, close = Lexer.Match(t, open);
            var args = Lexer.Split(t, open + 1, close);
            Func<int, string> arg = n => Tr(t, args[n][0], args[n][1], null);
            switch (name)
            {
                case "convert":
                    sb.Append("__convert('").Append(t[open + 1].S.ToLowerInvariant()).Append("', ").Append(arg(1));
                    if (args.Count > 2) sb.Append(", ").Append(arg(2));
                    sb.Append(") ");
                    break;
                case "cast":
                    {
                        int asAt = open + 1, d = 0;
                        for (; asAt < close; asAt++)
                        {
                            if (t[asAt].IsOp("(")) d++; else if (t[asAt].IsOp(")")) d--;
                            else if (d == 0 && t[asAt].Is("AS")) break;
                        }
                        if (asAt >= close) sb.Append("cast(").Append(Tr(t, open + 1, close, null)).Append(") ");
                        else sb.Append("__convert('").Append(t[asAt + 1].S.ToLowerInvariant()).Append("', ").Append(Tr(t, open + 1, asAt, null)).Append(") ");
                        break;
                    }
                case "dateadd": case "datediff": case "datepart": case "datename":
                    sb.Append(name).Append("('").Append(t[open + 1].S.ToLowerInvariant()).Append('\'');
                    for (int n = 1; n < args.Count; n++) sb.Append(", ").Append(arg(n));
                    sb.Append(") ");
                    break;
                case "object_id":
                    sb.Append("(SELECT id FROM sysobjects WHERE name = __objname(").Append(arg(0)).Append(")) ");
                    break;
                case "objectproperty":
                    sb.Append("(CASE WHEN (").Append(arg(0)).Append(") IN (SELECT id FROM sysobjects WHERE xtype = 'U') THEN 1 ELSE 0 END) ");
                    break;
                default:
                    string mapped = name == "isnull" ? "ifnull" : name == "left" || name == "right" ? "__" + name
                        : name == "getutcdate" || name == "sysdatetime" ? "getdate" : name == "ceiling" ? "__ceiling" : name;
                    sb.Append(mapped).Append('(').Append(Tr(t, open + 1, close, null)).Append(") ");
                    break;
            }
            return close;
        }

        // Whether the operand next to a '+' is a string, so that '+' means concatenation.
        bool IsStrOperand(List<Tok> t, int i, int bound, bool left)
        {
            if (left ? i < bound : i >= bound) return false;
            Tok k = t[i];
            if (k.K == TK.Str) return true;
            if (k.K == TK.Var)
            {
                Param p;
                return vars.TryGetValue(k.S.Substring(1), out p) && (p.Value is string || (p.Value == null && p.Type != null && p.Type.Kind == K.Str));
            }
            if (left && k.IsOp(")"))
            {
                int d = 0, j = i;
                for (; j >= bound; j--) { if (t[j].IsOp(")")) d++; else if (t[j].IsOp("(") && --d == 0) break; }
                return j - 1 >= bound && IsStrFunc(t, j - 1);
            }
            if (k.IsName)
            {
                if (!left && i + 1 < t.Count && t[i + 1].IsOp("(")) return IsStrFunc(t, i);
                if (k.K == TK.Id && Keywords.Contains(k.S)) return false;
                return CharColumns().Contains(k.S);
            }
            return false;
        }

        static bool IsStrFunc(List<Tok> t, int i)
        {
            if (StrFuncs.Contains(t[i].S)) return true;
            if (!t[i].Is("convert") && !t[i].Is("cast")) return false;
            for (int j = i + 2; j < t.Count && !t[j].IsOp(")"); j++)
                if (t[j].IsName && t[j].S.IndexOf("char", StringComparison.OrdinalIgnoreCase) >= 0) return true;
            return false;
        }

        HashSet<string> CharColumns()
        {
            if (charCols != null) return charCols;
            charCols = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var c = new SqliteCommand("SELECT name FROM syscolumns GROUP BY name HAVING min(xtype IN (35,99,167,175,231,239)) = 1", db))
            using (var rd = c.ExecuteReader())
                while (rd.Read()) charCols.Add(rd.GetString(0));
            return charCols;
        }
    }
}
