// Stand-in for SQL Server (none can be had here). A small TDS 7.4 server on 127.0.0.1 that Mono's
// System.Data.SqlClient talks to; it translates the T-SQL the app sends to SQLite (Microsoft.Data.Sqlite),
// one SQLite file per catalog, seeded from a T-SQL script on first start. Not a general SQL Server.
// Run: dotnet run --project stubs/SqlServer -c Release -- <port> <dataDir> <catalog>=<seed.sql> [...]
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

static class Program
{
    public static readonly Dictionary<string, string> Catalogs = new(StringComparer.OrdinalIgnoreCase); // catalog -> .db path

    static int Main(string[] args)
    {
        if (args.Length < 3) { Console.Error.WriteLine("usage: <port> <dataDir> <catalog>=<seed.sql> ..."); return 2; }
        Directory.CreateDirectory(args[1]);
        foreach (var a in args.Skip(2))
        {
            var (cat, seed) = (a[..a.IndexOf('=')], a[(a.IndexOf('=') + 1)..]);
            var path = Path.GetFullPath(Path.Combine(args[1], cat + ".db"));
            Catalogs[cat] = path;
            if (File.Exists(path)) continue;
            var tmp = path + ".tmp";
            File.Delete(tmp);
            using (var db = new Db(tmp))
                foreach (var batch in Regex.Split(File.ReadAllText(seed), @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    var o = new Out();
                    db.Execute(batch, new(), o);
                    if (o.Failed != null) { Console.Error.WriteLine($"{seed}: {o.Failed}"); return 1; }
                }
            SqliteConnection.ClearAllPools();
            File.Move(tmp, path);
        }
        foreach (var p in Catalogs.Values) using (var db = new Db(p)) db.Exec("PRAGMA journal_mode=WAL");
        var l = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        l.Start();
        Console.WriteLine("listening");
        while (true)
        {
            var c = l.AcceptTcpClient();
            new Thread(() => new Session(c).Run()) { IsBackground = true }.Start();
        }
    }
}

// ---------------------------------------------------------------- TDS
class Session
{
    readonly TcpClient client; readonly Stream s; Db db; int pktSize = 4096; long tx; byte[] txDesc = new byte[8];
    public Session(TcpClient c) { client = c; s = c.GetStream(); c.NoDelay = true; }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, status, p) = Read();
                if (p == null) break;
                // A connection reset here only rolls back an open transaction and drops the
                // session's temp tables. There are no SET options to restore, because SET
                // statements are skipped.
                if ((status & 0x08) != 0) db?.Reset();
                var o = new Out();
                switch (type)
                {
                    case 0x12: Send(PreLogin()); continue;
                    case 0x10: if (!Login(p, o)) { Send(o.Finish()); return; } break;
                    case 0x01: db.Execute(Encoding.Unicode.GetString(p, Hdr(p), p.Length - Hdr(p)), new(), o); break;
                    case 0x03: Rpc(p, o); break;
                    case 0x0E: Tran(p, o); break;
                    // A cancel (attention) is only acknowledged. Each request is answered before
                    // the next packet is read, so unlike SQL Server there is never a running query
                    // to stop.
                    case 0x06: o.Done(0x20, 0, 0); break;
                    default: o.Error($"unsupported TDS packet type {type}"); break;
                }
                Send(o.Finish());
            }
        }
        catch (Exception e) when (e is IOException || e is SocketException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { db?.Dispose(); client.Close(); }
    }

    (byte, byte, byte[]) Read()
    {
        var ms = new MemoryStream(); byte type = 0, first = 0; bool start = true;
        while (true)
        {
            var h = ReadN(8);
            if (h == null) return (0, 0, null);
            if (start) { type = h[0]; first = h[1]; start = false; }
            var body = ReadN(((h[2] << 8) | h[3]) - 8);
            if (body == null) return (0, 0, null);
            ms.Write(body);
            if ((h[1] & 1) != 0) return (type, first, ms.ToArray());
        }
    }

    byte[] ReadN(int n)
    {
        var b = new byte[n];
        for (int o = 0; o < n;) { int r = s.Read(b, o, n - o); if (r <= 0) return null; o += r; }
        return b;
    }

    void Send(byte[] data)
    {
        int max = pktSize - 8, id = 1;
        for (int o = 0; o < data.Length || o == 0; o += max, id++)
        {
            int n = Math.Min(max, data.Length - o); bool last = o + n >= data.Length;
            // Every packet carries the same SPID, whereas SQL Server gives each session its own.
            var h = new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0x34, (byte)id, 0 };
            s.Write(h); s.Write(data, o, n);
            if (last) break;
        }
        s.Flush();
    }

    static int Hdr(byte[] p) => BitConverter.ToInt32(p, 0);

    static byte[] PreLogin() // VERSION, ENCRYPTION = 02 (not supported), terminator
        => new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 12, 0, 0x07, 0xD0, 0, 0, 2 };

    /// <summary>
    /// Any login is accepted, because the user name and password are never read. An empty database
    /// name falls back to the first key in Catalogs, where SQL Server would use the login's default
    /// database.
    /// </summary>
    bool Login(byte[] p, Out o)
    {
        int size = BitConverter.ToInt32(p, 8);
        if (size >= 512 && size <= 32767) pktSize = size;
        string dbName = Encoding.Unicode.GetString(p, BitConverter.ToUInt16(p, 68), 2 * BitConverter.ToUInt16(p, 70));
        if (dbName == "") dbName = Program.Catalogs.Keys.First();
        if (!Program.Catalogs.TryGetValue(dbName, out var path)) { o.Error($"Cannot open database \"{dbName}\" requested by the login. The login failed.", 4060); return false; }
        db = new Db(path);
        var w = o.W;
        w.Write((byte)0xE3); w.Write((ushort)(3 + 2 * dbName.Length)); w.Write((byte)1); Out.BStr(w, dbName); w.Write((byte)0);
        w.Write(new byte[] { 0xE3, 0x08, 0x00, 0x07, 0x05, 0x09, 0x04, 0xD0, 0x00, 0x34, 0x00 });
        const string name = "Microsoft SQL Server";
        w.Write((byte)0xAD); w.Write((ushort)(10 + 2 * name.Length)); w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0, 0, 4 }); Out.BStr(w, name); w.Write(new byte[] { 12, 0, 0x07, 0xD0 });
        o.Done(0, 0, 0);
        return true;
    }

    void Tran(byte[] p, Out o)
    {
        // Only begin (5), commit (7) and rollback (8) are handled. Save points and other
        // transaction-manager requests get an error, though SQL Server supports them.
        int type = BitConverter.ToUInt16(p, Hdr(p));
        try
        {
            // BEGIN IMMEDIATE takes the write lock on the whole catalog file at once. Another
            // session that writes or begins a transaction then waits up to the 30-second busy
            // timeout and fails, where SQL Server locks rows or pages.
            if (type == 5) { db.Exec("BEGIN IMMEDIATE"); db.InTx = true; txDesc = BitConverter.GetBytes(++tx); o.Env(8, txDesc, null); }
            else if (type == 7) { db.Exec("COMMIT"); db.InTx = false; o.Env(9, null, txDesc); }
            else if (type == 8) { db.Rollback(); o.Env(10, null, txDesc); }
            else throw new Exception($"unsupported transaction request {type}");
            o.Done(0, 0, 0);
        }
        catch (Exception e) { o.Error(e.Message); }
    }

    void Rpc(byte[] p, Out o)
    {
        var r = new BinaryReader(new MemoryStream(p)); r.BaseStream.Position = Hdr(p);
        int nameLen = r.ReadUInt16();
        string proc = nameLen == 0xFFFF ? "#" + r.ReadUInt16() : Encoding.Unicode.GetString(r.ReadBytes(2 * nameLen));
        r.ReadUInt16();
        // Only sp_executesql, by name or as procedure id 10, is run here. Any other stored
        // procedure call fails, unlike SQL Server.
        if (proc != "#10" && !proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) { o.Error($"unsupported procedure {proc}"); return; }
        var vals = new List<(string, object)>();
        while (r.BaseStream.Position < p.Length)
        {
            string n = Encoding.Unicode.GetString(r.ReadBytes(2 * r.ReadByte()));
            r.ReadByte();
            vals.Add((n, Param(r)));
        }
        var ps = new Dictionary<string, object>();
        foreach (var (n, v) in vals.Skip(2)) ps[n.ToLowerInvariant()] = v;
        db.Execute((string)vals[0].Item2, ps, o);
    }

    static object Param(BinaryReader r)
    {
        byte t = r.ReadByte();
        switch (t)
        {
            case 0x26: case 0x68: case 0x24: case 0x6F: case 0x6D:
                {
                    r.ReadByte(); int n = r.ReadByte();
                    if (n == 0) return null;
                    var b = r.ReadBytes(n);
                    if (t == 0x68) return (long)b[0];
                    if (t == 0x24) return new Guid(b).ToString().ToUpperInvariant();
                    if (t == 0x6D) return n == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
                    if (t == 0x6F) return Db.Fmt(n == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                        : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b)).AddTicks((long)Math.Round(BitConverter.ToInt32(b, 4) * 100000.0 / 3)));
                    return n == 1 ? b[0] : n == 2 ? BitConverter.ToInt16(b) : n == 4 ? BitConverter.ToInt32(b) : BitConverter.ToInt64(b);
                }
            // decimal and numeric parameters become double here, so values beyond double precision
            // lose digits, while SQL Server keeps them exact.
            case 0x6A: case 0x6C:
                {
                    r.ReadByte(); r.ReadByte(); int scale = r.ReadByte(); int n = r.ReadByte();
                    if (n == 0) return null;
                    bool pos = r.ReadByte() == 1; var m = r.ReadBytes(n - 1);
                    var v = new System.Numerics.BigInteger(m.Concat(new byte[] { 0 }).ToArray());
                    double d = (double)v / Math.Pow(10, scale);
                    return pos ? d : -d;
                }
            case 0xE7: case 0xA7: case 0xEF: case 0xAF: case 0xA5: case 0xAD:
                {
                    int max = r.ReadUInt16(); bool text = t != 0xA5 && t != 0xAD;
                    if (text) r.ReadBytes(5);
                    byte[] b;
                    if (max == 0xFFFF)
                    {
                        if (r.ReadUInt64() == ulong.MaxValue) return null;
                        var ms = new MemoryStream();
                        for (int n; (n = r.ReadInt32()) != 0;) ms.Write(r.ReadBytes(n));
                        b = ms.ToArray();
                    }
                    else { int n = r.ReadUInt16(); if (n == 0xFFFF) return null; b = r.ReadBytes(n); }
                    // varchar and text values are decoded as Latin-1 whatever collation the client
                    // sent, since those five bytes are skipped, where SQL Server uses the
                    // collation's code page.
                    return !text ? b : t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                }
            case 0x63: case 0x23: case 0x22:
                {
                    r.ReadInt32(); if (t != 0x22) r.ReadBytes(5);
                    int n = r.ReadInt32(); if (n == -1) return null;
                    var b = r.ReadBytes(n);
                    return t == 0x63 ? Encoding.Unicode.GetString(b) : t == 0x23 ? Encoding.Latin1.GetString(b) : b;
                }
            default: throw new Exception($"unsupported parameter type 0x{t:x2}");
        }
    }
}

// Reply token stream; DONE tokens carry "more" (0x01) except the last one.
class Out
{
    readonly MemoryStream ms = new(); public readonly BinaryWriter W; long lastDone = -1; public string Failed;
    public Out() { W = new BinaryWriter(ms); }
    public static void BStr(BinaryWriter w, string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
    static readonly byte[] Coll = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public void Done(int status, int cmd, long count)
    {
        lastDone = ms.Position + 1;
        W.Write((byte)0xFD); W.Write((ushort)(status | 1)); W.Write((ushort)cmd); W.Write(count);
    }

    /// <summary>
    /// Every error goes out with severity 16 and, unless the caller passes a number, number 50000,
    /// whatever went wrong. The text is usually SQLite's message, whereas SQL Server sends the
    /// number, severity and message of the actual error.
    /// </summary>
    public void Error(string msg, int number = 50000)
    {
        Failed = msg;
        W.Write((byte)0xAA); W.Write((ushort)(4 + 1 + 1 + 2 + 2 * msg.Length + 1 + 1 + 4));
        W.Write(number); W.Write((byte)1); W.Write((byte)16);
        W.Write((ushort)msg.Length); W.Write(Encoding.Unicode.GetBytes(msg)); W.Write((byte)0); W.Write((byte)0); W.Write(1);
        Done(2, 0, 0);
    }

    public void Env(byte type, byte[] nv, byte[] old)
    {
        W.Write((byte)0xE3); W.Write((ushort)(3 + (nv?.Length ?? 0) + (old?.Length ?? 0))); W.Write(type);
        W.Write((byte)(nv?.Length ?? 0)); if (nv != null) W.Write(nv);
        W.Write((byte)(old?.Length ?? 0)); if (old != null) W.Write(old);
    }

    public byte[] Finish()
    {
        if (lastDone < 0) Done(0, 0, 0);
        var b = ms.ToArray(); b[lastDone] &= 0xFE; return b;
    }

    public void Rows(string[] names, string[] types, List<object[]> rows)
    {
        var w = W; var st = new MemoryStream(); var bw = new BinaryWriter(st); // rows first: a bad value fails before anything is written
        var max = new bool[names.Length];
        // A text column is sent as nvarchar(max) only when some value in this result exceeds 4000
        // characters, otherwise as nvarchar(4000). SQL Server decides by the column's declared
        // type.
        for (int i = 0; i < names.Length; i++) max[i] = types[i] == "nvarchar" && rows.Any(r => r[i] != null && Db.Str(r[i]).Length > 4000);
        foreach (var r in rows)
        {
            bw.Write((byte)0xD1);
            for (int i = 0; i < r.Length; i++) Value(bw, types[i], max[i], r[i]);
        }
        w.Write((byte)0x81); w.Write((ushort)names.Length);
        for (int i = 0; i < names.Length; i++)
        {
            w.Write(0); w.Write((ushort)0x09);
            switch (types[i])
            {
                case "int": w.Write(new byte[] { 0x26, 4 }); break;
                case "bigint": w.Write(new byte[] { 0x26, 8 }); break;
                case "bit": w.Write(new byte[] { 0x68, 1 }); break;
                case "guid": w.Write(new byte[] { 0x24, 16 }); break;
                case "datetime": w.Write(new byte[] { 0x6F, 8 }); break;
                case "float": w.Write(new byte[] { 0x6D, 8 }); break;
                default: w.Write((byte)0xE7); w.Write((ushort)(max[i] ? 0xFFFF : 8000)); w.Write(Coll); break;
            }
            BStr(w, names[i]);
        }
        w.Write(st.ToArray());
        Done(0x10, 0xC1, rows.Count);
    }

    static void Value(BinaryWriter w, string type, bool max, object v)
    {
        if (v == null) { if (type != "nvarchar") w.Write((byte)0); else if (max) w.Write(ulong.MaxValue); else w.Write((ushort)0xFFFF); return; }
        var ci = CultureInfo.InvariantCulture;
        switch (type)
        {
            case "int": w.Write((byte)4); w.Write(v is string si ? int.Parse(si, ci) : Convert.ToInt32(v, ci)); break;
            case "bigint": w.Write((byte)8); w.Write(v is string sl ? long.Parse(sl, ci) : Convert.ToInt64(v, ci)); break;
            case "float": w.Write((byte)8); w.Write(Convert.ToDouble(v, ci)); break;
            case "bit": w.Write((byte)1); w.Write((byte)(v is string sb ? (sb == "1" || sb.Equals("true", StringComparison.OrdinalIgnoreCase) ? 1 : 0) : Convert.ToDouble(v, ci) != 0 ? 1 : 0)); break;
            case "guid": w.Write((byte)16); w.Write((v is byte[] g ? new Guid(g) : Guid.Parse(Db.Str(v))).ToByteArray()); break;
            case "datetime":
                {
                    var d = DateTime.Parse(Db.Str(v), ci);
                    int days = (d.Date - new DateTime(1900, 1, 1)).Days, t = (int)Math.Round(d.TimeOfDay.Ticks * 3 / 100000.0);
                    if (t >= 25920000) { days++; t = 0; }
                    w.Write((byte)8); w.Write(days); w.Write(t); break;
                }
            default:
                var b = Encoding.Unicode.GetBytes(Db.Str(v));
                if (!max) { w.Write((ushort)b.Length); w.Write(b); }
                else { w.Write((ulong)b.Length); if (b.Length > 0) { w.Write(b.Length); w.Write(b); } w.Write(0); }
                break;
        }
    }
}

// ---------------------------------------------------------------- T-SQL on SQLite
class Tok
{
    public const int W = 0, STR = 1, QID = 2, NUM = 3, OP = 4;
    public readonly int K; public readonly string S;
    public Tok(int k, string s) { K = k; S = s; }
    public bool Is(string w) => K == W && S.Equals(w, StringComparison.OrdinalIgnoreCase);
    public string Name => K == QID ? S[1..^1] : S;
}

class Db : IDisposable
{
    readonly SqliteConnection conn; public bool InTx;
    readonly Dictionary<string, string> cols = new(StringComparer.OrdinalIgnoreCase); bool colsDirty = true;
    Dictionary<string, object> ps;

    public Db(string path)
    {
        conn = new SqliteConnection($"Data Source={path};Pooling=False;Default Timeout=30");
        conn.Open();
        Exec("PRAGMA busy_timeout=30000");
        conn.CreateFunction("DTNORM", (object v) => v is string s && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var d) ? Fmt(d) : v);
    }
    public void Dispose() => conn.Dispose();

    public static string Fmt(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
    public static string Str(object v) => v is string s ? s : v is byte[] b ? Convert.ToHexString(b) : Convert.ToString(v, CultureInfo.InvariantCulture);

    public void Exec(string sql) { using var c = conn.CreateCommand(); c.CommandText = sql; c.ExecuteNonQuery(); }
    public void Rollback() { if (InTx) try { Exec("ROLLBACK"); } catch (SqliteException) { } InTx = false; }

    public void Reset()
    {
        Rollback();
        var names = new List<string>();
        using (var c = conn.CreateCommand())
        {
            c.CommandText = "SELECT name FROM sqlite_temp_master WHERE type='table'";
            using var r = c.ExecuteReader();
            while (r.Read()) names.Add(r.GetString(0));
        }
        foreach (var n in names) Exec($"DROP TABLE temp.\"{n.Replace("\"", "\"\"")}\"");
    }

    // Runs a T-SQL batch statement by statement; stops at the first error.
    public void Execute(string sql, Dictionary<string, object> p, Out o)
    {
        ps = p;
        try
        {
            var stmts = Split(Lex(sql)); bool skipElse = false;
            for (int i = 0; i < stmts.Count; i++)
            {
                var s = stmts[i]; string kind = s[0].S.ToUpperInvariant();
                if (kind == "IF")
                {
                    // IF governs only the single next statement here. Since BEGIN starts a
                    // statement of its own, a BEGIN ... END block after IF is not skipped as one
                    // unit, as it would be in SQL Server.
                    bool c = Run("SELECT CASE WHEN " + Join(Rewrite(s.GetRange(1, s.Count - 1))) + " THEN 1 ELSE 0 END").Item2[0][0] is long v && v == 1;
                    if (!c) i++;
                    skipElse = c; continue;
                }
                if (kind == "ELSE") { if (skipElse) i++; continue; }
                // SET options, USE and PRINT are skipped. USE does not switch catalogs and PRINT
                // sends no message, unlike SQL Server, and a session stays on the catalog it
                // logged in to.
                if (kind is "SET" or "USE" or "GO" or "PRINT") continue;
                RunStatement(s, kind, o);
            }
        }
        catch (Exception e) { o.Error(e is SqliteException se ? se.Message : e.Message); }
    }

    void RunStatement(List<Tok> s, string kind, Out o)
    {
        if (kind is "CREATE" or "DROP" or "ALTER") colsDirty = true;
        if (kind == "CREATE" && s.Count > 1 && s[1].Is("TABLE")) { Run(CreateTable(s)); o.Done(0, 0, 0); return; }
        var t = Rewrite(s);
        if (kind is "SELECT" or "WITH")
        {
            int into = -1;
            for (int i = 0, d = 0; i < t.Count && into < 0; i++) { d += t[i].S == "(" ? 1 : t[i].S == ")" ? -1 : 0; if (d == 0 && t[i].Is("INTO")) into = i; }
            if (into > 0)
            {
                var name = t[into + 1]; t.RemoveRange(into, 2);
                bool temp = name.Name.StartsWith("#");
                if (temp) Run($"DROP TABLE IF EXISTS temp.{name.S}");
                Run($"CREATE {(temp ? "TEMP " : "")}TABLE {name.S} AS {Join(t)}");
                // SELECT ... INTO reports no row count here, while SQL Server reports the number
                // of rows it inserted.
                colsDirty = true; o.Done(0, 0, 0); return;
            }
        }
        var (names, rows, types, changes) = Run(Join(t));
        if (names.Length > 0) o.Rows(names, types, rows);
        else if (kind is "INSERT" or "UPDATE" or "DELETE") o.Done(0x10, kind == "INSERT" ? 0xC3 : kind == "UPDATE" ? 0xC5 : 0xC4, changes);
        else o.Done(0, 0, 0);
    }

    (string[], List<object[]>, string[], int) Run(string sql)
    {
        using var c = conn.CreateCommand();
        c.CommandText = sql;
        foreach (var (k, v) in ps) c.Parameters.AddWithValue(k, v ?? DBNull.Value);
        using var r = c.ExecuteReader();
        int n = r.FieldCount; var rows = new List<object[]>();
        var names = new string[n]; var decl = new string[n];
        for (int i = 0; i < n; i++)
        {
            names[i] = r.GetName(i);
            if (!Regex.IsMatch(names[i], @"^[\p{L}_#@$][\p{L}\p{N}_#@$]*$")) names[i] = ""; // unnamed expression
            try { decl[i] = r.GetDataTypeName(i); } catch { decl[i] = ""; }
        }
        while (r.Read())
        {
            var row = new object[n];
            for (int i = 0; i < n; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
            rows.Add(row);
        }
        var types = new string[n];
        for (int i = 0; i < n; i++) types[i] = MapType(decl[i]) ?? Infer(rows, i);
        return (names, rows, types, r.RecordsAffected);
    }

    static string MapType(string d)
    {
        if (d is "INTEGER" or "REAL" or "TEXT" or "BLOB" or "NUM" or "" or null) return null; // SQLite's own: no declared type
        d = d.ToLowerInvariant();
        // Declared types other than uniqueidentifier, bit, int and the date types reach the client
        // as nvarchar. A decimal, money, float or varchar column therefore arrives as text, where
        // SQL Server sends its own type.
        return d.Contains("uniqueidentifier") ? "guid" : d == "bit" ? "bit" : d == "int" ? "int" : d.Contains("date") ? "datetime" : "nvarchar";
    }

    static string Infer(List<object[]> rows, int i)
    {
        var vs = rows.Select(r => r[i]).Where(v => v != null).ToList();
        if (vs.Count == 0) return "nvarchar";
        if (vs.All(v => v is long)) return vs.All(v => (long)v is >= int.MinValue and <= int.MaxValue) ? "int" : "bigint";
        if (vs.All(v => v is long || v is double)) return "float";
        if (vs.All(v => v is string s && Guid.TryParseExact(s, "D", out _))) return "guid";
        if (vs.All(v => v is string s && Regex.IsMatch(s, @"^\d{4}-\d\d-\d\d( \d\d:\d\d(:\d\d(\.\d+)?)?)?$"))) return "datetime";
        return "nvarchar";
    }

    string ColType(string name)
    {
        if (colsDirty)
        {
            cols.Clear(); colsDirty = false;
            using var c = conn.CreateCommand();
            c.CommandText = "SELECT p.name, p.type FROM sqlite_master m, pragma_table_info(m.name) p WHERE m.type='table'";
            using var r = c.ExecuteReader();
            while (r.Read()) cols.TryAdd(r.GetString(0), r.GetString(1).ToLowerInvariant());
        }
        return cols.TryGetValue(name, out var t) ? t : "";
    }

    // ---- lexing and splitting
    static List<Tok> Lex(string s)
    {
        var r = new List<Tok>(); int i = 0, n = s.Length;
        while (i < n)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
            // N'...' and '...' become the same string token, so a literal's Unicode prefix has no
            // effect here, unlike SQL Server.
            if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
            if (c == '\'')
            {
                int j = i + 1;
                while (j < n && (s[j] != '\'' || (j + 1 < n && s[j + 1] == '\'' && ++j > 0))) j++;
                r.Add(new Tok(Tok.STR, s.Substring(i, Math.Min(j + 1, n) - i))); i = j + 1; continue;
            }
            if (c == '[' || c == '"')
            {
                int j = s.IndexOf(c == '[' ? ']' : '"', i + 1); if (j < 0) j = n;
                r.Add(new Tok(Tok.QID, "\"" + s.Substring(i + 1, j - i - 1).Replace("\"", "\"\"") + "\"")); i = j + 1; continue;
            }
            if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
            {
                int j = i + 1; while (j < n && (char.IsLetterOrDigit(s[j]) || "_@#$".Contains(s[j]))) j++;
                r.Add(new Tok(Tok.W, s[i..j])); i = j; continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                int j = i + 1; while (j < n && (char.IsLetterOrDigit(s[j]) || s[j] == '.')) j++;
                r.Add(new Tok(Tok.NUM, s[i..j])); i = j; continue;
            }
            string two = i + 1 < n ? s.Substring(i, 2) : "";
            if (two is "<>" or ">=" or "<=" or "!=" or "=*" or "*=" or "||" or "!<" or "!>") { r.Add(new Tok(Tok.OP, two)); i += 2; continue; }
            r.Add(new Tok(Tok.OP, c.ToString())); i++;
        }
        return r;
    }

    static readonly HashSet<string> Starters = new(StringComparer.OrdinalIgnoreCase)
        { "SELECT", "INSERT", "UPDATE", "DELETE", "WITH", "IF", "ELSE", "CREATE", "DROP", "ALTER", "DECLARE", "TRUNCATE", "EXEC", "EXECUTE", "BEGIN", "COMMIT", "ROLLBACK", "USE", "PRINT", "SET", "GO" };

    // A batch into statements: ';' or, at paren depth 0, a keyword that can only begin a new statement.
    static List<List<Tok>> Split(List<Tok> t)
    {
        var res = new List<List<Tok>>(); List<Tok> cur = null; int depth = 0, cases = 0; bool main = false, values = false;
        foreach (var k in t)
        {
            if (depth == 0 && k.S == ";") { cur = null; continue; }
            bool start = cur == null;
            if (!start && depth == 0 && cases == 0 && k.K == Tok.W && Starters.Contains(k.S))
            {
                string kind = cur[0].S.ToUpperInvariant(), w = k.S.ToUpperInvariant(), prev = cur[^1].S.ToUpperInvariant();
                bool open = !main && (kind == "WITH" || kind == "INSERT" && !values);
                start = w switch
                {
                    "SELECT" => !(prev is "UNION" or "ALL" or "EXCEPT" or "INTERSECT") && !open,
                    "INSERT" or "UPDATE" or "DELETE" => prev != "ON" && !(kind == "WITH" && !main),
                    "SET" => !(kind is "UPDATE" or "WITH" or "ALTER" or "CREATE"),
                    "IF" => !(kind is "DROP" or "CREATE"),
                    "WITH" => kind != "CREATE" && kind != "ALTER",
                    _ => true,
                };
            }
            if (start) { cur = new List<Tok>(); res.Add(cur); main = values = false; cases = 0; }
            else if (depth == 0 && (k.Is("SELECT") || k.Is("INSERT") || k.Is("UPDATE") || k.Is("DELETE"))) main = true;
            if (depth == 0 && k.Is("VALUES")) values = true;
            if (k.Is("CASE")) cases++; else if (k.Is("END") && cases > 0) cases--;
            depth += k.S == "(" ? 1 : k.S == ")" ? -1 : 0;
            cur.Add(k);
        }
        return res;
    }

    static string Join(IEnumerable<Tok> t) => string.Join(" ", t.Select(x => x.S));
    static int Match(List<Tok> t, int i) { for (int d = 0; i < t.Count; i++) { if (t[i].S == "(") d++; else if (t[i].S == ")" && --d == 0) return i; } return t.Count - 1; }
    static int MatchBack(List<Tok> t, int i) { for (int d = 0; i >= 0; i--) { if (t[i].S == ")") d++; else if (t[i].S == "(" && --d == 0) return i; } return 0; }
    static Tok Wd(string s) => new(Tok.W, s);

    /// <summary>
    /// NEWID here yields text of random hex digits in GUID layout, and GETDATE yields local time as
    /// text. SQL Server returns uniqueidentifier and datetime values instead.
    /// </summary>
    const string NewId = "(hex(randomblob(4))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(6)))";
    const string GetDate = "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))";
    static readonly HashSet<string> Keywords = new(StringComparer.OrdinalIgnoreCase)
        { "SELECT", "WHERE", "AND", "OR", "ON", "IN", "NOT", "THEN", "ELSE", "WHEN", "AS", "CASE", "EXISTS", "FROM", "BY", "VALUES", "SET", "INTO", "IS", "LIKE", "RECURSIVE", "DISTINCT", "UNION", "ALL", "JOIN", "HAVING" };

    // ---- translation of one statement
    List<Tok> Rewrite(List<Tok> s)
    {
        var t = new List<Tok>();
        for (int i = 0; i < s.Count; i++)
        {
            var k = s[i]; bool call = i + 1 < s.Count && s[i + 1].S == "(";
            if ((k.Is("dbo") || k.S == "\"dbo\"") && i + 1 < s.Count && s[i + 1].S == ".") { i++; continue; }
            if (k.K == Tok.W && k.S.StartsWith('#')) k = new Tok(Tok.QID, "\"" + k.S + "\"");
            else if (k.K == Tok.W && k.S.StartsWith('@') && !k.S.StartsWith("@@")) k = Wd(k.S.ToLowerInvariant());
            else if (k.Is("ISNULL") && call) k = Wd("IFNULL");
            else if (k.Is("LEN") && call) k = Wd("LENGTH");
            else if ((k.Is("GETDATE") || k.Is("NEWID")) && call && i + 2 < s.Count && s[i + 2].S == ")") { k = Wd(k.Is("NEWID") ? NewId : GetDate); i += 2; }
            t.Add(k);
        }
        if (t[0].Is("DELETE") && t.Count > 1 && !t[1].Is("FROM")) t.Insert(1, Wd("FROM"));
        if (t[0].Is("WITH")) t.Insert(1, Wd("RECURSIVE"));
        for (int i = t.Count - 1; i > 0; i--) // SELECT [DISTINCT] TOP n ... -> ... LIMIT n at the end of that select's group
            if (t[i].Is("TOP") && (t[i - 1].Is("SELECT") || t[i - 1].Is("DISTINCT") || t[i - 1].Is("ALL")))
            {
                int e = t[i + 1].S == "(" ? Match(t, i + 1) : i + 1;
                var n = t.GetRange(i + 1, e - i); t.RemoveRange(i, e - i + 1);
                int j = i; for (int d = 0; j < t.Count; j++) { if (t[j].S == "(") d++; else if (t[j].S == ")" && d-- == 0) break; }
                t.Insert(j, Wd("LIMIT")); t.InsertRange(j + 1, n);
            }
        if (t.Any(x => x.S is "=*" or "*=")) OuterJoins(t);
        for (int i = 1; i < t.Count - 1; i++) // '+' joining text -> '||'
            if (t[i].S == "+" && (IsText(t, LeftStart(t, i), i - 1) || IsText(t, i + 1, RightEnd(t, i)))) t[i] = new Tok(Tok.OP, "||");
        Normalize(t);
        return t;
    }

    static int LeftStart(List<Tok> t, int i)
    {
        int j = i - 1;
        if (t[j].S == ")") { j = MatchBack(t, j); if (j > 0 && t[j - 1].K == Tok.W && !Keywords.Contains(t[j - 1].S)) j--; }
        else while (j >= 2 && t[j - 1].S == ".") j -= 2;
        return j;
    }

    static int RightEnd(List<Tok> t, int i)
    {
        int j = i + 1;
        if (j >= t.Count) return t.Count - 1;
        if (t[j].S == "(") return Match(t, j);
        if (t[j].K == Tok.W && j + 1 < t.Count && t[j + 1].S == "(") return Match(t, j + 1);
        while (j + 2 < t.Count && t[j + 1].S == ".") j += 2;
        return j;
    }

    static readonly HashSet<string> NumFn = new(StringComparer.OrdinalIgnoreCase) { "COUNT", "SUM", "AVG", "LENGTH", "ROW_NUMBER", "DATEDIFF", "CHARINDEX", "INSTR", "ABS", "ROUND" };

    // Whether an operand is text: a string literal, a text parameter, a text column, or a group/function holding one.
    bool IsText(List<Tok> t, int a, int b)
    {
        for (int i = a; i <= b && i < t.Count; i++)
        {
            var k = t[i];
            if (k.K == Tok.STR || k.S == "||") return true;
            if (k.Is("FROM") && i > a) return false;
            if (k.S == "(")
            {
                int e = Match(t, i);
                if (!(i > 0 && NumFn.Contains(t[i - 1].S)) && IsText(t, i + 1, e - 1)) return true;
                i = e; continue;
            }
            if (k.K == Tok.W && k.S.StartsWith('@')) { if (ps.TryGetValue(k.S, out var v) && v is string) return true; continue; }
            if ((k.K == Tok.W || k.K == Tok.QID) && !(i > 0 && t[i - 1].Is("AS")) && !(i + 1 < t.Count && (t[i + 1].S is "." or "("))
                && !Keywords.Contains(k.S) && Regex.IsMatch(ColType(k.Name), "char|text")) return true;
        }
        return false;
    }

    // Normaliser for a value stored in / compared with the column t[a..b]: datetime strings to the stored form, GUIDs upper case.
    string Norm(List<Tok> t, int a, int b)
    {
        if (a < 0 || b >= t.Count || !(t[b].K == Tok.W || t[b].K == Tok.QID) || !(a == b || t[b - 1].S == ".")) return null;
        var ty = ColType(t[b].Name);
        return ty.Contains("date") ? "DTNORM" : ty.Contains("uniqueidentifier") ? "UPPER" : null;
    }
    static bool IsValue(List<Tok> t, int a, int b) => a == b && (t[a].K == Tok.STR || t[a].S.StartsWith('@'));

    // A string compared with / assigned to a datetime or uniqueidentifier column is normalised to the stored form.
    void Normalize(List<Tok> t)
    {
        void Wrap(string fn, int a, int b) { t.Insert(b + 1, new Tok(Tok.OP, ")")); t.Insert(a, Wd(fn)); t.Insert(a + 1, new Tok(Tok.OP, "(")); }
        for (int i = 1; i < t.Count - 1; i++)
            if (t[i].S is "=" or "<>" or "!=" or "<" or ">" or "<=" or ">=")
            {
                int a = LeftStart(t, i), b = RightEnd(t, i); string fn;
                if ((fn = Norm(t, a, i - 1)) != null && IsValue(t, i + 1, b)) Wrap(fn, i + 1, b);
                else if ((fn = Norm(t, i + 1, b)) != null && IsValue(t, a, i - 1)) { Wrap(fn, a, i - 1); i += 3; }
            }
        if (!t[0].Is("INSERT")) return;
        int c0 = t.FindIndex(x => x.S == "("), v = t.FindIndex(x => x.Is("VALUES"));
        if (c0 < 0 || v < c0) return;
        var names = t.GetRange(c0 + 1, Match(t, c0) - c0 - 1).Where(x => x.S != ",").ToList();
        for (int g = v + 1; g < t.Count && t[g].S == "("; g = Match(t, g) + 2)
        {
            var items = new List<(int, int)>();
            int e = Match(t, g), st = g + 1;
            for (int j = st, d = 0; j <= e; j++) { if (t[j].S == "(") d++; if (t[j].S == ")") d--; if ((d == 0 && t[j].S == ",") || j == e) { items.Add((st, j - 1)); st = j + 1; } }
            for (int k = items.Count - 1; k >= 0; k--)
                if (k < names.Count && Norm(names, k, k) is string fn && IsValue(t, items[k].Item1, items[k].Item2)) Wrap(fn, items[k].Item1, items[k].Item2);
            if (Match(t, g) + 1 >= t.Count || t[Match(t, g) + 1].S != ",") break;
        }
    }

    // Sybase/old T-SQL  a.x =* b.y  (all rows of b) and  a.x *= b.y  (all rows of a) -> LEFT JOINs.
    static void OuterJoins(List<Tok> t)
    {
        // SQL Server at current compatibility levels rejects *= and =*, but this stub accepts them
        // and rewrites the query.
        int from = -1, where = -1, end = t.Count;
        for (int i = 0, d = 0; i < t.Count; i++)
        {
            d += t[i].S == "(" ? 1 : t[i].S == ")" ? -1 : 0;
            if (d != 0) continue;
            if (from < 0 && t[i].Is("FROM")) from = i;
            else if (from >= 0 && where < 0 && t[i].Is("WHERE")) where = i;
            else if (where >= 0 && (t[i].Is("GROUP") || t[i].Is("ORDER") || t[i].Is("HAVING") || t[i].Is("UNION"))) { end = i; break; }
        }
        if (from < 0 || where < 0) return;
        var items = new List<List<Tok>> { new() };
        foreach (var k in t.GetRange(from + 1, where - from - 1)) if (k.S == ",") items.Add(new()); else items[^1].Add(k);
        int Item(string q) => items.FindIndex(it => it[^1].Name.Equals(q, StringComparison.OrdinalIgnoreCase));
        var conds = new List<List<Tok>> { new() };
        foreach (var k in t.GetRange(where + 1, end - where - 1)) if (k.Is("AND")) conds.Add(new()); else conds[^1].Add(k);
        var joins = new List<(int keep, int opt, List<Tok> on)>();
        foreach (var c in conds.ToList())
        {
            int op = c.FindIndex(x => x.S is "=*" or "*=");
            if (op < 0) continue;
            int l = Item(c[0].Name), r = Item(c[op + 1].Name);
            joins.Add(c[op].S == "=*" ? (r, l, c) : (l, r, c));
            c[op] = new Tok(Tok.OP, "="); conds.Remove(c);
        }
        var order = Enumerable.Range(0, items.Count).Where(i => !joins.Any(j => j.opt == i)).ToList();
        var fromSql = new List<Tok>();
        foreach (var i in order) { if (fromSql.Count > 0) fromSql.Add(new Tok(Tok.OP, ",")); fromSql.AddRange(items[i]); }
        for (bool more = true; more;)
        {
            more = false;
            foreach (var j in joins.Where(j => order.Contains(j.keep) && !order.Contains(j.opt)).ToList())
            {
                if (order.Contains(j.opt)) continue;
                order.Add(j.opt); more = true;
                fromSql.Add(Wd("LEFT JOIN")); fromSql.AddRange(items[j.opt]); fromSql.Add(Wd("ON"));
                foreach (var c in joins.Where(x => x.opt == j.opt)) { if (fromSql[^1].S != "ON") fromSql.Add(Wd("AND")); fromSql.AddRange(c.on); }
            }
        }
        var whereSql = new List<Tok>();
        foreach (var c in conds) { whereSql.Add(Wd(whereSql.Count == 0 ? "WHERE" : "AND")); whereSql.AddRange(c); }
        t.RemoveRange(from + 1, end - from - 1);
        t.InsertRange(from + 1, fromSql.Concat(whereSql));
    }

    // CREATE TABLE: T-SQL column types kept (they drive the TDS types), text and uniqueidentifier columns
    // COLLATE NOCASE (SQL Server's default case-insensitive collation).
    string CreateTable(List<Tok> s)
    {
        var t = Rewrite(s);
        int open = t.FindIndex(x => x.S == "("), close = Match(t, open);
        var defs = new List<List<Tok>> { new() };
        for (int i = open + 1, d = 0; i < close; i++)
        {
            if (t[i].S == "(") d++; if (t[i].S == ")") d--;
            if (d == 0 && t[i].S == ",") defs.Add(new()); else defs[^1].Add(t[i]);
        }
        var outp = new List<string>();
        foreach (var def in defs)
        {
            if (def[0].Is("PRIMARY")) { outp.Add(Join(def)); continue; }
            var type = def[1].Name;
            int rest = 2;
            if (def.Count > 2 && def[2].S == "(") { rest = Match(def, 2) + 1; if (!def[3].Is("max")) type += Join(def.GetRange(2, rest - 2)).Replace(" ", ""); }
            if (Regex.IsMatch(type, "char|uniqueidentifier", RegexOptions.IgnoreCase)) type += " COLLATE NOCASE";
            outp.Add($"{def[0].S} {type} {Join(def.Skip(rest))}");
        }
        return $"CREATE TABLE {Join(t.GetRange(2, open - 2))} ({string.Join(", ", outp)})";
    }
}
