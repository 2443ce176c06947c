// Stand-in for Microsoft SQL Server: answers the TDS protocol that the program's SqlClient speaks
// (TDS 7.4 over TCP, no encryption) and stores each database in one SQLite file.
// This file: start-up, packets, login and the TDS tokens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        public static string DataDir;

        static int Main(string[] args)
        {
            string port = Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "14330";
            string data = Environment.GetEnvironmentVariable("SQLSERVER_DATA") ?? "sqldata";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = args[i + 1];
                else if (args[i] == "--data") data = args[i + 1];
                else { Console.Error.WriteLine("usage: SqlServer.exe [--port N] [--data DIR]"); return 2; }
            }
            DataDir = Path.GetFullPath(data);
            Directory.CreateDirectory(DataDir);
            Functions.Register();
            // Listens only on the loopback address, by default on port 14330. SQL Server listens
            // on port 1433 by default and can accept remote connections.
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(port));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + ", data in " + DataDir);
            int spid = 50;
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                var session = new Session(client, Interlocked.Increment(ref spid));
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }
    }

    class SqlErr : Exception
    {
        public int Number;
        public SqlErr(int number, string message) : base(message) { Number = number; }
    }

    // Wire types of result columns and parameters.
    enum K { I1, I2, I4, I8, Bit, Dt, Money, Dec, F8, F4, Guid, Str, Bin }

    class Col
    {
        public string Name; public K Kind; public byte Scale;
        public Col(string name, K kind, byte scale = 0) { Name = name; Kind = kind; Scale = scale; }
    }

    class Param
    {
        public string Name; public bool Output, Default; public Col Type; public object Value; public int Ordinal;
    }

    partial class Session
    {
        // Chinese_PRC_CI_AS: LCID 0x0804, ignore case/kana/width.
        static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
        static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);

        readonly TcpClient client;
        readonly Stream net;
        public readonly int Spid;
        int packetSize = 4096;
        MemoryStream buf;
        BinaryWriter w;

        public Session(TcpClient c, int spid) { client = c; net = c.GetStream(); Spid = spid; }

        // Messages are read on their own thread so that an attention (cancel) can interrupt the running statement.
        readonly System.Collections.Concurrent.BlockingCollection<Tuple<byte, byte, byte[]>> inbox =
            new System.Collections.Concurrent.BlockingCollection<Tuple<byte, byte, byte[]>>();
        volatile bool attention;
        bool attentionAcked;

        // sqlite3_interrupt on the session's connection; Mono.Data.Sqlite keeps it in an internal member.
        static void Interrupt(Mono.Data.Sqlite.SqliteConnection c)
        {
            const System.Reflection.BindingFlags F = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            try
            {
                object sql = typeof(Mono.Data.Sqlite.SqliteConnection).GetField("_sql", F).GetValue(c);
                sql.GetType().GetMethod("Cancel", F).Invoke(sql, null);
            }
            catch (Exception) { }
        }

        void Reader()
        {
            try
            {
                while (true)
                {
                    byte type, status;
                    byte[] msg = ReadMessage(out type, out status);
                    if (msg == null) break;
                    if (type == 6)
                    {
                        attention = true;
                        Interrupt(db);
                    }
                    inbox.Add(Tuple.Create(type, status, msg));
                }
            }
            catch (Exception) { }
            inbox.CompleteAdding();
        }

        public void Run()
        {
            new Thread(Reader) { IsBackground = true }.Start();
            try
            {
                foreach (var m in inbox.GetConsumingEnumerable())
                {
                    byte type = m.Item1, status = m.Item2;
                    byte[] msg = m.Item3;
                    buf = new MemoryStream();
                    w = new BinaryWriter(buf);
                    if (type == 6)
                    {
                        attention = false;
                        if (attentionAcked) { attentionAcked = false; continue; }
                        Done(0xFD, 0x20, 0, 0);
                        Send();
                        continue;
                    }
                    if ((status & 0x18) != 0 && type != 0x10) ResetSession();
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: Login(msg); break;
                        case 0x01: SqlBatch(msg); break;
                        case 0x03: Rpc(msg); break;
                        case 0x0E: TransactionRequest(msg); break;
                        // Message types other than prelogin, login, batch, RPC, transaction
                        // manager and attention get error 50000 here. SQL Server handles more of
                        // them, such as bulk load.
                        default: Error(50000, "Unsupported TDS message type " + type); Done(0xFD, 2, 0, 0); break;
                    }
                    if (attention)
                    {
                        buf = new MemoryStream();
                        w = new BinaryWriter(buf);
                        Done(0xFD, 0x20, 0, 0);
                        attentionAcked = true;
                    }
                    Send();
                }
            }
            catch (IOException) { }
            catch (Exception e) { Console.Error.WriteLine(e); }
            finally
            {
                CloseDb();
                client.Close();
            }
        }

        byte[] ReadMessage(out byte type, out byte status)
        {
            var ms = new MemoryStream();
            byte[] h = new byte[8];
            type = status = 0;
            do
            {
                if (!ReadFull(h, 8)) return null;
                type = h[0]; status = (byte)(status | h[1]);
                int len = (h[2] << 8) | h[3];
                byte[] body = new byte[len - 8];
                if (!ReadFull(body, body.Length)) return null;
                ms.Write(body, 0, body.Length);
                if ((h[1] & 1) != 0) break;
            } while (true);
            return ms.ToArray();
        }

        bool ReadFull(byte[] b, int n)
        {
            int got = 0;
            while (got < n)
            {
                int r = net.Read(b, got, n - got);
                if (r <= 0) return false;
                got += r;
            }
            return true;
        }

        void Send()
        {
            byte[] data = buf.ToArray();
            int max = packetSize - 8, off = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - off);
                bool last = off + n >= data.Length;
                byte[] p = new byte[n + 8];
                p[0] = 4; p[1] = (byte)(last ? 1 : 0);
                p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
                p[4] = (byte)(Spid >> 8); p[5] = (byte)Spid; p[6] = id++;
                Buffer.BlockCopy(data, off, p, 8, n);
                net.Write(p, 0, p.Length);
                off += n;
            } while (off < data.Length);
            net.Flush();
        }

        // ---- login ----

        void PreLogin()
        {
            // VERSION, ENCRYPTION (2 = not supported), INSTOPT, MARS, terminator.
            byte[][] opts = { new byte[] { 11, 0, 0x0C, 0x38, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            byte[] tokens = { 0, 1, 2, 4 };
            int off = opts.Length * 5 + 1;
            for (int i = 0; i < opts.Length; i++)
            {
                w.Write(tokens[i]); w.Write((byte)(off >> 8)); w.Write((byte)off);
                w.Write((byte)0); w.Write((byte)opts[i].Length);
                off += opts[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (var o in opts) w.Write(o);
        }

        void Login(byte[] m)
        {
            int size = BitConverter.ToInt32(m, 8);
            Func<int, string> str = pos => Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, pos), BitConverter.ToUInt16(m, pos + 2) * 2);
            // Only the database name is read from the login record. The user name and password are
            // never checked, so every login succeeds, unlike SQL Server, which authenticates it.
            string db = str(68);
            if (db.Length == 0) db = "master";
            try { UseDatabase(db, true); }
            catch (Exception) { Error(4060, "Cannot open database \"" + db + "\" requested by the login. The login failed.", 11); Done(0xFD, 2, 0, 0); return; }
            loginDb = DbName;
            EnvChange(1, DbName, "master");
            w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
            EnvChange(2, "us_english", "");
            string prog = "Microsoft SQL Server";
            w.Write((byte)0xAD); w.Write((ushort)(1 + 4 + 1 + prog.Length * 2 + 4));
            w.Write((byte)1); w.Write(new byte[] { 0x74, 0, 0, 4 }); BVar(prog); w.Write(new byte[] { 11, 0, 0x0C, 0x38 });
            if (size >= 512 && size <= 32767) packetSize = size;
            EnvChange(4, packetSize.ToString(), "4096");
            Done(0xFD, 0, 0, 0);
        }

        void TransactionRequest(byte[] m)
        {
            int p = BitConverter.ToInt32(m, 0);
            ushort req = BitConverter.ToUInt16(m, p);
            // Only begin, commit and rollback requests do anything, and the transaction descriptor
            // sent back is the session id. Any other request type, such as a save point, gets a
            // plain DONE and has no effect, whereas SQL Server carries it out.
            if (req == 5) { Run("BEGIN"); TranEnv(8, true); }
            else if (req == 7 || req == 8) { Run(req == 7 ? "COMMIT" : "ROLLBACK"); TranEnv((byte)(req == 7 ? 9 : 10), false); }
            Done(0xFD, 0, 0, 0);
        }

        void TranEnv(byte type, bool begin)
        {
            w.Write((byte)0xE3); w.Write((ushort)(1 + 1 + (begin ? 8 : 0) + 1 + (begin ? 0 : 8)));
            w.Write(type);
            w.Write((byte)(begin ? 8 : 0)); if (begin) w.Write((long)Spid);
            w.Write((byte)(begin ? 0 : 8)); if (!begin) w.Write((long)Spid);
        }

        // ---- requests ----

        void SqlBatch(byte[] m)
        {
            int start = BitConverter.ToInt32(m, 0);
            string sql = Encoding.Unicode.GetString(m, start, m.Length - start);
            inRpc = false;
            ExecuteBatch(sql, new Dictionary<string, Param>());
            Done(0xFD, (ushort)(failed ? 2 : 0), 0, 0);
        }

        void Rpc(byte[] m)
        {
            var r = new BinaryReader(new MemoryStream(m));
            r.BaseStream.Position = r.ReadInt32();
            ushort nameLen = r.ReadUInt16();
            string proc = nameLen == 0xFFFF ? "#" + r.ReadUInt16() : Encoding.Unicode.GetString(r.ReadBytes(nameLen * 2));
            r.ReadUInt16();
            var ps = new List<Param>();
            inRpc = true;
            try
            {
                while (r.BaseStream.Position < m.Length)
                {
                    var p = new Param { Ordinal = ps.Count };
                    p.Name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                    byte st = r.ReadByte();
                    p.Output = (st & 1) != 0; p.Default = (st & 2) != 0;
                    p.Value = ReadTypedValue(r, out p.Type);
                    ps.Add(p);
                }
            }
            catch (SqlErr e)
            {
                Error(e.Number, e.Message);
                Done(0xFE, 2, 0, 0);
                return;
            }
            // The only procedure that can be called is sp_executesql, by name or by id 10. Every
            // other name fails with error 2812, while SQL Server would run any stored procedure.
            if ((proc != "#10" && !proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) || ps.Count == 0)
            {
                Error(2812, "Could not find stored procedure '" + proc + "'.");
                Done(0xFE, 2, 0, 0);
                return;
            }
            var vars = new Dictionary<string, Param>(StringComparer.OrdinalIgnoreCase);
            for (int i = 2; i < ps.Count; i++) vars[ps[i].Name.TrimStart('@')] = ps[i];
            ExecuteBatch(Convert.ToString(ps[0].Value), vars);
            if (!failed)
            {
                w.Write((byte)0x79); w.Write(0);
                foreach (var p in ps)
                {
                    if (!p.Output) continue;
                    w.Write((byte)0xAC); w.Write((ushort)p.Ordinal); BVar(p.Name); w.Write((byte)1);
                    w.Write(0); w.Write((ushort)1);
                    TypeInfo(p.Type); Value(p.Type, p.Value);
                }
            }
            Done(0xFE, (ushort)(failed ? 2 : 0), 0, 0);
        }

        // ---- parameter decoding ----

        object ReadTypedValue(BinaryReader r, out Col t)
        {
            byte type = r.ReadByte();
            int fixedLen = 0;
            t = new Col("", K.Str);
            switch (type)
            {
                case 0x30: t.Kind = K.I1; fixedLen = 1; break;
                case 0x32: t.Kind = K.Bit; fixedLen = 1; break;
                case 0x34: t.Kind = K.I2; fixedLen = 2; break;
                case 0x38: t.Kind = K.I4; fixedLen = 4; break;
                case 0x7F: t.Kind = K.I8; fixedLen = 8; break;
                case 0x3B: t.Kind = K.F4; fixedLen = 4; break;
                case 0x3E: t.Kind = K.F8; fixedLen = 8; break;
                case 0x3C: t.Kind = K.Money; fixedLen = 8; break;
                case 0x7A: t.Kind = K.Money; fixedLen = 4; break;
                case 0x3D: t.Kind = K.Dt; fixedLen = 8; break;
                case 0x3A: t.Kind = K.Dt; fixedLen = 4; break;
            }
            if (fixedLen > 0) return Decode(type, r.ReadBytes(fixedLen), 0);
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    {
                        byte max = r.ReadByte();
                        t.Kind = type == 0x68 ? K.Bit : type == 0x24 ? K.Guid : type == 0x6F ? K.Dt : type == 0x6E ? K.Money
                            : type == 0x6D ? (max == 4 ? K.F4 : K.F8) : max == 1 ? K.I1 : max == 2 ? K.I2 : max == 4 ? K.I4 : K.I8;
                        int n = r.ReadByte();
                        return n == 0 ? null : Decode(type, r.ReadBytes(n), 0);
                    }
                case 0x6A: case 0x6C:
                    {
                        r.ReadByte(); r.ReadByte(); byte scale = r.ReadByte();
                        t.Kind = K.Dec; t.Scale = scale;
                        int n = r.ReadByte();
                        return n == 0 ? null : Decode(type, r.ReadBytes(n), scale);
                    }
                case 0x28: case 0x29: case 0x2A: case 0x2B:
                    {
                        byte scale = type == 0x28 ? (byte)0 : r.ReadByte();
                        t.Kind = K.Dt;
                        int n = r.ReadByte();
                        return n == 0 ? null : DecodeDateTime2(type, r.ReadBytes(n), scale);
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    {
                        ushort max = r.ReadUInt16();
                        bool chars = type != 0xA5 && type != 0xAD;
                        if (chars) r.ReadBytes(5);
                        t.Kind = chars ? K.Str : K.Bin;
                        byte[] b;
                        if (max == 0xFFFF) b = ReadPlp(r);
                        else { ushort n = r.ReadUInt16(); b = n == 0xFFFF ? null : r.ReadBytes(n); }
                        return b == null ? null : Decode(type, b, 0);
                    }
                case 0x63: case 0x23: case 0x22:
                    {
                        r.ReadInt32();
                        if (type != 0x22) r.ReadBytes(5);
                        t.Kind = type == 0x22 ? K.Bin : K.Str;
                        int n = r.ReadInt32();
                        return n == -1 ? null : Decode(type, r.ReadBytes(n), 0);
                    }
            }
            throw new SqlErr(8016, "The stand-in does not support parameters of TDS type 0x" + type.ToString("X2") + ".");
        }

        static byte[] ReadPlp(BinaryReader r)
        {
            ulong total = r.ReadUInt64();
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (uint n; (n = r.ReadUInt32()) != 0;) ms.Write(r.ReadBytes((int)n), 0, (int)n);
            return ms.ToArray();
        }

        static object Decode(byte type, byte[] b, byte scale)
        {
            switch (type)
            {
                case 0x30: case 0x34: case 0x38: case 0x7F: case 0x26:
                    return b.Length == 1 ? (object)b[0] : b.Length == 2 ? (object)BitConverter.ToInt16(b, 0)
                        : b.Length == 4 ? (object)BitConverter.ToInt32(b, 0) : BitConverter.ToInt64(b, 0);
                case 0x32: case 0x68: return b[0] != 0;
                case 0x3B: case 0x3E: case 0x6D: return b.Length == 4 ? (double)BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                case 0x3C: case 0x7A: case 0x6E:
                    return b.Length == 4 ? BitConverter.ToInt32(b, 0) / 10000m
                        : (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
                case 0x3D: case 0x3A: case 0x6F:
                    if (b.Length == 4) return Epoch1900.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                    return Epoch1900.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) * 10 / 3.0));
                case 0x24: return new Guid(b);
                case 0x6A: case 0x6C:
                    {
                        var mag = new byte[16];
                        Array.Copy(b, 1, mag, 0, Math.Min(16, b.Length - 1));
                        var d = new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), b[0] == 0, scale);
                        return d;
                    }
                case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(b);
                // Single-byte and text parameters are always decoded with code page 936. The
                // collation the client sent with them is skipped above, whereas SQL Server decodes
                // with the parameter's own collation.
                case 0xA7: case 0xAF: case 0x23: return Encoding.GetEncoding(936).GetString(b);
                default: return b;
            }
        }

        static object DecodeDateTime2(byte type, byte[] b, byte scale)
        {
            int tlen = type == 0x28 ? 0 : scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
            long t = 0;
            for (int i = tlen - 1; i >= 0; i--) t = (t << 8) | b[i];
            for (int i = scale; i < 7; i++) t *= 10;
            if (type == 0x29) return new DateTime(t);
            int days = b[tlen] | (b[tlen + 1] << 8) | (b[tlen + 2] << 16);
            return new DateTime(1, 1, 1).AddDays(days).AddTicks(t);
        }

        // ---- tokens ----

        void BVar(string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

        void EnvChange(byte type, string nv, string ov)
        {
            w.Write((byte)0xE3); w.Write((ushort)(3 + (nv.Length + ov.Length) * 2)); w.Write(type); BVar(nv); BVar(ov);
        }

        void Done(byte token, ushort status, ushort cmd, long count)
        {
            w.Write(token); w.Write(status); w.Write(cmd); w.Write(count);
        }

        void Error(int number, string msg, byte cls = 16)
        {
            string server = "127.0.0.1";
            if (msg.Length > 4000) msg = msg.Substring(0, 4000);
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + msg.Length * 2 + 1 + server.Length * 2 + 1 + 4));
            w.Write(number); w.Write((byte)1); w.Write(cls);
            w.Write((ushort)msg.Length); w.Write(Encoding.Unicode.GetBytes(msg));
            // The procedure name is always empty and the line number always 1. SQL Server reports
            // the procedure and line where the error arose.
            BVar(server); BVar(""); w.Write(1);
        }

        void ColMetadata(List<Col> cols)
        {
            w.Write((byte)0x81); w.Write((ushort)cols.Count);
            foreach (var c in cols)
            {
                w.Write(0); w.Write((ushort)(0x01 | 0x08));
                TypeInfo(c);
                BVar(c.Name);
            }
        }

        void Row(List<Col> cols, object[] vals)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < cols.Count; i++) Value(cols[i], vals[i]);
        }

        void TypeInfo(Col c)
        {
            switch (c.Kind)
            {
                case K.I1: w.Write((byte)0x26); w.Write((byte)1); break;
                case K.I2: w.Write((byte)0x26); w.Write((byte)2); break;
                case K.I4: w.Write((byte)0x26); w.Write((byte)4); break;
                case K.I8: w.Write((byte)0x26); w.Write((byte)8); break;
                case K.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
                case K.Dt: w.Write((byte)0x6F); w.Write((byte)8); break;
                case K.Money: w.Write((byte)0x6E); w.Write((byte)8); break;
                // Decimal columns are always described as precision 38 with 17-byte values. SQL
                // Server sends the column's declared precision.
                case K.Dec: w.Write((byte)0x6A); w.Write((byte)17); w.Write((byte)38); w.Write(c.Scale); break;
                case K.F8: w.Write((byte)0x6D); w.Write((byte)8); break;
                case K.F4: w.Write((byte)0x6D); w.Write((byte)4); break;
                case K.Guid: w.Write((byte)0x24); w.Write((byte)16); break;
                // Every string column goes out as nvarchar(max) and every binary one as
                // varbinary(max). SQL Server sends the declared type and length.
                case K.Str: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break;
                case K.Bin: w.Write((byte)0xA5); w.Write((ushort)0xFFFF); break;
            }
        }

        void Value(Col c, object v)
        {
            v = Conv.To(c.Kind, v);
            if (v == null)
            {
                if (c.Kind == K.Str || c.Kind == K.Bin) w.Write(ulong.MaxValue); else w.Write((byte)0);
                return;
            }
            switch (c.Kind)
            {
                case K.I1: w.Write((byte)1); w.Write((byte)(long)v); break;
                case K.I2: w.Write((byte)2); w.Write((short)(long)v); break;
                case K.I4: w.Write((byte)4); w.Write((int)(long)v); break;
                case K.I8: w.Write((byte)8); w.Write((long)v); break;
                case K.Bit: w.Write((byte)1); w.Write((byte)((bool)v ? 1 : 0)); break;
                case K.Dt:
                    {
                        var d = (DateTime)v;
                        // Every date value is sent as datetime, and dates before 1753 are raised
                        // to 1753-01-01. SQL Server would send date or datetime2 columns as those
                        // types, with their full range.
                        if (d < new DateTime(1753, 1, 1)) d = new DateTime(1753, 1, 1);
                        long ticks = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                        int days = (d.Date - Epoch1900).Days;
                        if (ticks >= 25920000) { ticks -= 25920000; days++; }
                        w.Write((byte)8); w.Write(days); w.Write((uint)ticks);
                        break;
                    }
                case K.Money:
                    {
                        long x = (long)Math.Round((decimal)v * 10000m, MidpointRounding.AwayFromZero);
                        w.Write((byte)8); w.Write((int)(x >> 32)); w.Write((uint)x);
                        break;
                    }
                case K.Dec:
                    {
                        decimal d = Math.Round((decimal)v, c.Scale, MidpointRounding.AwayFromZero);
                        decimal scaled = Math.Abs(decimal.Truncate(d * (decimal)Math.Pow(10, c.Scale)));
                        int[] bits = decimal.GetBits(scaled);
                        w.Write((byte)17); w.Write((byte)(d < 0 ? 0 : 1));
                        w.Write(bits[0]); w.Write(bits[1]); w.Write(bits[2]); w.Write(0);
                        break;
                    }
                case K.F8: w.Write((byte)8); w.Write((double)v); break;
                case K.F4: w.Write((byte)4); w.Write((float)(double)v); break;
                case K.Guid: w.Write((byte)16); w.Write(((Guid)v).ToByteArray()); break;
                case K.Str: case K.Bin:
                    {
                        byte[] b = c.Kind == K.Str ? Encoding.Unicode.GetBytes((string)v) : (byte[])v;
                        w.Write((ulong)b.Length);
                        if (b.Length > 0) { w.Write((uint)b.Length); w.Write(b); }
                        w.Write((uint)0);
                        break;
                    }
            }
        }
    }
}
