// Stand-in for SQL Server, for development and tests only: it speaks the server side of TDS (MS-TDS) on
// 127.0.0.1 as far as the project's SqlClient calls need it, and hands the SQL to PostgreSQL, which does
// the real work. Sign-in is not rebuilt: the login's password is not checked.
// Usage: SqlServer <port> [PostgreSQL connection string without the database]
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

// Accepts loopback clients forever and gives each one a background thread and its own Session. A
// Session reads one whole TDS message, builds the full reply in a memory buffer and sends it split
// into packets of the size the client asked for at login. One PostgreSQL connection, opened at
// login, serves every later batch and procedure call of that client.
int port = int.Parse(args[0]);
string postgres = args.Length > 1 ? args[1] : "Host=127.0.0.1;Username=ahora;Password=ahora";
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
while (true) {
    var client = listener.AcceptTcpClient();
    new Thread(() => new Session(client, postgres).Run()) { IsBackground = true }.Start();
}

class Session(TcpClient client, string postgres) {
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];   // Latin1_General, case-insensitive
    readonly NetworkStream stream = client.GetStream();
    NpgsqlConnection? pg;
    int packetSize = 4096;
    string procName = "";
    MemoryStream output = new();
    BinaryWriter w = new(Stream.Null);

    public void Run() {
        try {
            while (Receive(out byte type, out byte[] data)) {
                output = new MemoryStream();
                w = new BinaryWriter(output);
                switch (type) {
                    case 0x12: PreLogin(); break;
                    case 0x10: Login(data); break;
                    case 0x01: Batch(data); break;
                    case 0x03: Rpc(data); break;
                    case 0x06: Done(0xFD, 0x20, 0, 0); break;
                    default: Message(0xAA, 50000, 16, $"TDS packet type 0x{type:X2} is not supported"); Done(0xFD, 0x02, 0, 0); break;
                }
                Send();
            }
        } catch (IOException) {
        } finally {
            pg?.Dispose();
            client.Dispose();
        }
    }

    bool Receive(out byte type, out byte[] data) {
        var message = new MemoryStream();
        var header = new byte[8];
        type = 0;
        do {
            if (!ReadExactly(header)) { data = []; return false; }
            type = header[0];
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            if (!ReadExactly(body)) { data = []; return false; }
            message.Write(body);
        } while ((header[1] & 0x01) == 0);
        data = message.ToArray();
        return true;
    }

    bool ReadExactly(byte[] buffer) {
        try { stream.ReadExactly(buffer); return true; } catch (EndOfStreamException) { return false; }
    }

    void Send() {
        byte[] all = output.ToArray();
        int chunk = packetSize - 8, offset = 0;
        byte id = 1;
        do {
            int length = Math.Min(chunk, all.Length - offset);
            bool last = offset + length >= all.Length;
            stream.Write([0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, id++, 0]);
            stream.Write(all, offset, length);
            offset += length;
        } while (offset < all.Length);
    }

    void PreLogin() {
        // VERSION, ENCRYPTION (not supported, so the login comes in clear), INSTOPT, MARS; then the terminator and data.
        w.Write([0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF]);
        w.Write([12, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00]);
    }

    static string LoginText(byte[] data, int at) =>
        Encoding.Unicode.GetString(data, BitConverter.ToUInt16(data, at), BitConverter.ToUInt16(data, at + 2) * 2);

    void Login(byte[] data) {
        packetSize = BitConverter.ToInt32(data, 8);
        string user = LoginText(data, 40), database = LoginText(data, 68);
        try {
            pg = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(postgres) { Database = database }.ConnectionString);
            // PostgreSQL notices reach the client as informational messages with number 0 and
            // severity 0.
            pg.Notice += (_, e) => Message(0xAB, 0, 0, e.Notice.MessageText);
            pg.Open();
        } catch (Exception e) {
            Console.WriteLine($"login refused: {user} to {database}: {Text(e)}");
            Message(0xAA, 18456, 14, Text(e));   // login failed: SqlClient does not retry
            Done(0xFD, 0x02, 0, 0);
            return;
        }
        Console.WriteLine($"login: {user} to {database}");
        EnvChange(1, BVarChar(database), BVarChar("master"));
        EnvChange(4, BVarChar(packetSize.ToString()), BVarChar("4096"));
        EnvChange(7, [5, .. Collation], [0]);
        byte[] name = BVarChar("SQL Server stand-in");
        w.Write((byte)0xAD);
        w.Write((ushort)(1 + 4 + name.Length + 4));
        w.Write([1, 0x74, 0x00, 0x00, 0x04]);   // T-SQL interface, TDS 7.4
        w.Write(name);
        w.Write([12, 0, 0x07, 0xD0]);
        Done(0xFD, 0, 0, 0);
    }

    void Batch(byte[] data) {
        int headers = BitConverter.ToInt32(data, 0);
        string sql = Encoding.Unicode.GetString(data, headers, data.Length - headers);
        // Only a batch that is one whole SELECT TOP n statement is rewritten, to LIMIT n; any
        // other T-SQL goes to PostgreSQL unchanged, so syntax that SQL Server accepts may fail
        // here.
        var top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s+(\d+)\s+(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        if (top.Success) sql = $"SELECT {top.Groups[2].Value} LIMIT {top.Groups[1].Value}";
        procName = "";
        try {
            using var command = new NpgsqlCommand(sql, pg);
            using var reader = command.ExecuteReader();
            do {
                if (reader.FieldCount > 0) ResultSet(reader);
            } while (reader.NextResult());
            int affected = reader.RecordsAffected;
            Done(0xFD, affected >= 0 ? 0x10 : 0, 0xC3, Math.Max(affected, 0));
        } catch (Exception e) {
            // Every failure is sent as error 50000, severity 16, with PostgreSQL's message text,
            // not with the error number SQL Server would give.
            Message(0xAA, 50000, 16, Text(e));
            Done(0xFD, 0x02, 0, 0);
        }
    }

    void Rpc(byte[] data) {
        int at = BitConverter.ToInt32(data, 0);
        int nameLength = BitConverter.ToUInt16(data, at);
        procName = Encoding.Unicode.GetString(data, at + 2, nameLength * 2);
        at += 2 + nameLength * 2 + 2;
        try {
            var values = new List<object?>();
            while (at < data.Length) {
                // Parameter names and status flags are skipped, so arguments bind by position and
                // no output parameter values come back, unlike SQL Server, which binds by name and
                // returns output values.
                at += 1 + data[at] * 2 + 1;   // parameter name, status flags
                values.Add(ReadValue(data, ref at));
            }
            string arguments = string.Join(", ", values.Select((_, i) => "$" + (i + 1)));
            using var command = new NpgsqlCommand($"SELECT {procName}({arguments})", pg);
            foreach (var value in values) command.Parameters.Add(new NpgsqlParameter { Value = value ?? DBNull.Value });
            object? result = command.ExecuteScalar();
            w.Write((byte)0x79);
            // The return status is the function's result when it is an integer and 0 otherwise,
            // whereas SQL Server takes it from the procedure's RETURN statement.
            w.Write(result is int or short or long ? Convert.ToInt32(result) : 0);
            Done(0xFE, 0, 0xE0, 0);
        } catch (Exception e) {
            Message(0xAA, 50000, 16, Text(e));
            Done(0xFE, 0x02, 0xE0, 0);
        }
    }

    static object? ReadValue(byte[] data, ref int at) {
        byte type = data[at++];
        switch (type) {
            case 0x26: case 0x68: case 0x6D: {   // INTN, BITN, FLTN
                int length = data[at + 1];
                at += 2 + length;
                int start = at - length;
                if (length == 0) return null;
                if (type == 0x68) return data[start] != 0;
                if (type == 0x6D) return length == 4 ? BitConverter.ToSingle(data, start) : BitConverter.ToDouble(data, start);
                return length switch { 1 => (object)data[start], 2 => BitConverter.ToInt16(data, start), 4 => BitConverter.ToInt32(data, start), _ => BitConverter.ToInt64(data, start) };
            }
            case 0xE7: case 0xA7: {   // NVARCHAR, VARCHAR
                var encoding = type == 0xE7 ? Encoding.Unicode : Encoding.Latin1;
                bool plp = BitConverter.ToUInt16(data, at) == 0xFFFF;
                at += 2 + 5;
                if (!plp) {
                    int length = BitConverter.ToUInt16(data, at);
                    at += 2;
                    if (length == 0xFFFF) return null;
                    at += length;
                    return encoding.GetString(data, at - length, length);
                }
                ulong total = BitConverter.ToUInt64(data, at);
                at += 8;
                if (total == ulong.MaxValue) return null;
                var text = new MemoryStream();
                for (int chunk; (chunk = BitConverter.ToInt32(data, at)) > 0; at += chunk) text.Write(data, at += 4, chunk);
                at += 4;
                return encoding.GetString(text.ToArray());
            }
            default:
                throw new NotSupportedException($"The stand-in does not take parameters of TDS type 0x{type:X2}");
        }
    }

    void ResultSet(NpgsqlDataReader reader) {
        int count = reader.FieldCount;
        var kinds = new char[count];
        w.Write((byte)0x81);
        w.Write((ushort)count);
        for (int i = 0; i < count; i++) {
            Type type = reader.GetFieldType(i);
            // Columns go out only as integers, bits, 8-byte floats or NVARCHAR(MAX) text, so
            // decimals arrive as double and dates or other types as strings, not as SQL Server's
            // own column types.
            kinds[i] = type == typeof(short) || type == typeof(int) || type == typeof(long) ? 'i'
                : type == typeof(bool) ? 'b'
                : type == typeof(float) || type == typeof(double) || type == typeof(decimal) ? 'f' : 's';
            w.Write(0u);               // user type
            w.Write((ushort)0x0001);   // nullable
            switch (kinds[i]) {
                case 'i': w.Write([0x26, (byte)(type == typeof(short) ? 2 : type == typeof(int) ? 4 : 8)]); break;
                case 'b': w.Write([0x68, 1]); break;
                case 'f': w.Write([0x6D, 8]); break;
                default: w.Write([0xE7, 0xFF, 0xFF, .. Collation]); break;   // NVARCHAR(MAX)
            }
            w.Write(BVarChar(reader.GetName(i)));
        }
        long rows = 0;
        while (reader.Read()) {
            w.Write((byte)0xD1);
            for (int i = 0; i < count; i++) {
                object value = reader.GetValue(i);
                bool isNull = value is DBNull;
                switch (kinds[i]) {
                    case 'i':
                        int size = value is short ? 2 : value is int ? 4 : 8;
                        w.Write((byte)(isNull ? 0 : size));
                        if (!isNull) w.Write(BitConverter.GetBytes(Convert.ToInt64(value)), 0, size);
                        break;
                    case 'b':
                        w.Write((byte)(isNull ? 0 : 1));
                        if (!isNull) w.Write((bool)value);
                        break;
                    case 'f':
                        w.Write((byte)(isNull ? 0 : 8));
                        if (!isNull) w.Write(Convert.ToDouble(value));
                        break;
                    default:
                        if (isNull) { w.Write(ulong.MaxValue); break; }
                        byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)!);
                        w.Write((ulong)text.Length);
                        if (text.Length > 0) { w.Write(text.Length); w.Write(text); }
                        w.Write(0);
                        break;
                }
            }
            rows++;
        }
        Done(0xFD, 0x11, 0xC1, rows);   // more results follow, with this set's row count
    }

    void Message(byte token, int number, byte severity, string text) {
        var body = new MemoryStream();
        var b = new BinaryWriter(body);
        b.Write(number);
        b.Write((byte)1);
        b.Write(severity);
        if (text.Length > 4000) text = text[..4000];
        b.Write((ushort)text.Length);
        b.Write(Encoding.Unicode.GetBytes(text));
        b.Write(BVarChar("stand-in"));
        b.Write(BVarChar(procName));
        b.Write(0);
        w.Write(token);
        w.Write((ushort)body.Length);
        w.Write(body.ToArray());
    }

    void EnvChange(byte type, byte[] newValue, byte[] oldValue) {
        w.Write((byte)0xE3);
        w.Write((ushort)(1 + newValue.Length + oldValue.Length));
        w.Write(type);
        w.Write(newValue);
        w.Write(oldValue);
    }

    void Done(byte token, int status, int command, long rows) {
        w.Write(token);
        w.Write((ushort)status);
        w.Write((ushort)command);
        w.Write(rows);
    }

    static byte[] BVarChar(string text) => [(byte)text.Length, .. Encoding.Unicode.GetBytes(text)];

    static string Text(Exception e) => e is PostgresException p ? p.MessageText : e.Message;
}
