// Stand-in for SQL Server, which no registry serves: a small TDS 7.4 listener for the part of the
// protocol that Mono's System.Data.SqlClient uses (PRELOGIN, LOGIN7, SQL batch, RPC sp_executesql).
// It hands each statement on to PostgreSQL (the InfoSendSystem database of InfoSendSystem.sql),
// rewriting only [name] and "select top N", and sends the result sets back.
// Arguments: [port, default 1433] [PostgreSQL connection string].
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

// Each connection gets a TdsSession on its own task, which reads whole TDS messages, answers each
// with one token stream cut into packets, and keeps one PostgreSQL connection from login until the
// client disconnects.
int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
string pgConnection = args.Length > 1 ? args[1] : "Host=127.0.0.1;Port=5432;Database=infosendsystem;Username=infosend;Password=infosend";
TcpListener listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("SQL Server stand-in on 127.0.0.1:" + port);
while (true) {
    TcpClient client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => new TdsSession(client, pgConnection).Serve());
}

class TdsSession(TcpClient client, string pgConnection) {
    readonly NetworkStream stream = client.GetStream();
    NpgsqlConnection db;

    public void Serve() {
        using (client) {
            try {
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null) {
                    TokenWriter reply = new TokenWriter();
                    switch (type) {
                        case 0x12: PreLogin(reply); break;
                        case 0x10: Login(reply); break;
                        case 0x01: Execute(reply, Encoding.Unicode.GetString(message, HeadersLength(message), message.Length - HeadersLength(message)), []); break;
                        case 0x03: Rpc(reply, message); break;
                        case 0x06: reply.Done(0x20, 0, 0); break;
                    }
                    Send(reply.ToArray());
                }
            }
            catch (IOException) { }
            finally { db?.Dispose(); }
        }
    }

    byte[] ReadMessage(out byte type) {
        MemoryStream message = new MemoryStream();
        byte[] header = new byte[8];
        type = 0;
        while (true) {
            if (!ReadFull(header)) return null;
            type = header[0];
            byte[] payload = new byte[(header[2] << 8 | header[3]) - 8];
            if (!ReadFull(payload)) return null;
            message.Write(payload);
            if ((header[1] & 0x01) != 0) return message.ToArray();
        }
    }

    bool ReadFull(byte[] buffer) {
        for (int read = 0, n; read < buffer.Length; read += n) {
            if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0) return false;
        }
        return true;
    }

    void Send(byte[] data) {
        int offset = 0;
        byte packetId = 1;
        do {
            int length = Math.Min(4088, data.Length - offset);
            bool last = offset + length == data.Length;
            stream.Write([0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0]);
            stream.Write(data, offset, length);
            offset += length;
        } while (offset < data.Length);
    }

    static int HeadersLength(byte[] message) => BitConverter.ToInt32(message, 0);

    static void PreLogin(TokenWriter reply) {
        // Option entries (token, offset, length), then their data: version, no encryption, instance,
        // thread id (empty), no MARS.
        reply.Bytes(0x00, 0, 26, 0, 6, 0x01, 0, 32, 0, 1, 0x02, 0, 33, 0, 1, 0x03, 0, 34, 0, 0, 0x04, 0, 34, 0, 1, 0xFF,
            0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00, 0x02, 0x00, 0x00);
    }

    /// <summary>
    /// The LOGIN7 payload is never read: user, password and requested database are ignored and
    /// every login succeeds, whereas SQL Server checks the credentials.
    /// </summary>
    void Login(TokenWriter reply) {
        db = new NpgsqlConnection(pgConnection);
        db.Open();
        reply.EnvChange(1, "InfoSendSystem", "master");
        // The collation (Latin1_General_CI_AS), which the client needs to send string parameters.
        reply.Bytes(0xE3, 8, 0, 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0);
        TokenWriter ack = new TokenWriter();
        ack.Bytes(0x01, 0x74, 0x00, 0x00, 0x04);
        ack.BVarChar("Microsoft SQL Server");
        ack.Bytes(0x0F, 0x00, 0x07, 0xD0);
        reply.Bytes(0xAD);
        reply.UShort(ack.Length);
        reply.Bytes(ack.ToArray());
        reply.EnvChange(4, "4096", "4096");
        reply.Done(0, 0, 0);
    }

    /// <summary>
    /// Every RPC is run as sp_executesql whatever procedure name or id it carries, where SQL Server
    /// would run the named procedure.
    /// </summary>
    void Rpc(TokenWriter reply, byte[] message) {
        int at = HeadersLength(message);
        if (BitConverter.ToUInt16(message, at) == 0xFFFF) {
            at += 4;
        }
        else {
            at += 2 + 2 * BitConverter.ToUInt16(message, at);
        }
        at += 2;
        List<(string Name, object Value)> parameters = [];
        while (at < message.Length) {
            string name = Encoding.Unicode.GetString(message, at + 1, 2 * message[at]);
            at += 1 + 2 * message[at] + 1;
            parameters.Add((name, ReadValue(message, ref at)));
        }
        // sp_executesql: the statement, its declarations, then the values.
        Execute(reply, (string)parameters[0].Value, parameters.Skip(2).ToList());
    }

    static object ReadValue(byte[] message, ref int at) {
        byte type = message[at++];
        if (type == 0x26) {
            at++;
            int length = message[at++];
            object value = length switch {
                0 => DBNull.Value,
                1 => (object)(int)message[at],
                2 => (int)BitConverter.ToInt16(message, at),
                4 => BitConverter.ToInt32(message, at),
                _ => BitConverter.ToInt64(message, at)
            };
            at += length;
            return value;
        }
        // Only intn and nvarchar parameters are read; any other type, such as datetime or bit,
        // throws here, while SQL Server accepts them.
        if (type != 0xE7) throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
        int maxLength = BitConverter.ToUInt16(message, at);
        at += 2 + 5;
        if (maxLength != 0xFFFF) {
            int length = BitConverter.ToUInt16(message, at);
            at += 2;
            if (length == 0xFFFF) return DBNull.Value;
            at += length;
            return Encoding.Unicode.GetString(message, at - length, length);
        }
        if (BitConverter.ToUInt64(message, at) == ulong.MaxValue) {
            at += 8;
            return DBNull.Value;
        }
        at += 8;
        MemoryStream text = new MemoryStream();
        for (int chunk; (chunk = BitConverter.ToInt32(message, at)) != 0; at += chunk) {
            at += 4;
            text.Write(message, at, chunk);
        }
        at += 4;
        return Encoding.Unicode.GetString(text.ToArray());
    }

    void Execute(TokenWriter reply, string sql, List<(string Name, object Value)> parameters) {
        sql = Regex.Replace(sql, @"\[(\w+)\]", "$1");
        sql = Regex.Replace(sql, @"^\s*select\s+top\s+(\d+)\s+(.*?);?\s*$", "select $2 limit $1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        List<TokenWriter> results = [];
        try {
            using NpgsqlCommand command = new NpgsqlCommand(sql, db);
            foreach ((string name, object value) in parameters) {
                command.Parameters.AddWithValue(name.TrimStart('@'), value);
            }
            using NpgsqlDataReader reader = command.ExecuteReader();
            do {
                if (reader.FieldCount > 0) {
                    results.Add(ResultSet(reader));
                }
            } while (reader.NextResult());
        }
        catch (Exception e) when (e is NpgsqlException || e is InvalidOperationException || e is NotSupportedException) {
            Console.Error.WriteLine(e.Message + "\n  in: " + sql);
            // The error goes out as number 50000 with PostgreSQL's message, not SQL Server's own
            // error numbers and texts.
            reply.Error(e.Message);
            reply.Done(0x02, 0, 0);
            return;
        }
        if (results.Count == 0) {
            reply.Done(0, 0, 0);
        }
        for (int i = 0; i < results.Count; i++) {
            reply.Bytes(results[i].ToArray());
            reply.Done((ushort)(0x10 | (i < results.Count - 1 ? 0x01 : 0)), 0xC1, results[i].Rows);
        }
    }

    static TokenWriter ResultSet(NpgsqlDataReader reader) {
        TokenWriter result = new TokenWriter();
        Type[] types = new Type[reader.FieldCount];
        result.Bytes(0x81);
        result.UShort(reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++) {
            types[i] = reader.GetFieldType(i);
            result.Bytes(0, 0, 0, 0, 0x01, 0x00);
            // Only int, bigint and date/time columns keep a type; all others, bool and numeric
            // included, go out as nvarchar(max) text, where SQL Server sends each column's own
            // type.
            if (types[i] == typeof(int)) result.Bytes(0x26, 4);
            else if (types[i] == typeof(long)) result.Bytes(0x26, 8);
            else if (types[i] == typeof(DateTime)) result.Bytes(0x6F, 8);
            else result.Bytes(0xE7, 0xFF, 0xFF, 0x09, 0x04, 0xD0, 0x00, 0x34);
            result.BVarChar(reader.GetName(i));
        }
        while (reader.Read()) {
            result.Rows++;
            result.Bytes(0xD1);
            for (int i = 0; i < types.Length; i++) {
                object value = reader.GetValue(i);
                if (types[i] == typeof(int) || types[i] == typeof(long)) {
                    int size = types[i] == typeof(int) ? 4 : 8;
                    result.Bytes((byte)(value is DBNull ? 0 : size));
                    if (!(value is DBNull)) result.Bytes(BitConverter.GetBytes(Convert.ToInt64(value))[..size]);
                }
                else if (types[i] == typeof(DateTime)) {
                    if (value is DBNull) {
                        result.Bytes(0);
                        continue;
                    }
                    DateTime time = (DateTime)value;
                    result.Bytes(8);
                    result.Bytes(BitConverter.GetBytes((int)(time.Date - new DateTime(1900, 1, 1)).TotalDays));
                    result.Bytes(BitConverter.GetBytes((uint)Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3)));
                }
                else if (value is DBNull) {
                    result.Bytes(0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF);
                }
                else {
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    result.Bytes(BitConverter.GetBytes((long)text.Length));
                    if (text.Length > 0) {
                        result.Bytes(BitConverter.GetBytes(text.Length));
                        result.Bytes(text);
                    }
                    result.Bytes(0, 0, 0, 0);
                }
            }
        }
        return result;
    }
}

class TokenWriter {
    readonly MemoryStream data = new MemoryStream();
    public long Rows;

    public int Length => (int)data.Length;

    public byte[] ToArray() => data.ToArray();

    public void Bytes(params byte[] bytes) => data.Write(bytes);

    public void UShort(int value) => Bytes((byte)value, (byte)(value >> 8));

    public void BVarChar(string text) {
        Bytes((byte)text.Length);
        Bytes(Encoding.Unicode.GetBytes(text));
    }

    public void EnvChange(byte type, string newValue, string oldValue) {
        TokenWriter change = new TokenWriter();
        change.Bytes(type);
        change.BVarChar(newValue);
        change.BVarChar(oldValue);
        Bytes(0xE3);
        UShort(change.Length);
        Bytes(change.ToArray());
    }

    public void Error(string message) {
        TokenWriter error = new TokenWriter();
        error.Bytes(BitConverter.GetBytes(50000));
        error.Bytes(1, 16);
        error.UShort(message.Length);
        error.Bytes(Encoding.Unicode.GetBytes(message));
        error.BVarChar("");
        error.BVarChar("");
        error.Bytes(0, 0, 0, 0);
        Bytes(0xAA);
        UShort(error.Length);
        Bytes(error.ToArray());
    }

    public void Done(ushort status, ushort command, long rows) {
        Bytes(0xFD);
        UShort(status);
        UShort(command);
        Bytes(BitConverter.GetBytes(rows));
    }
}
