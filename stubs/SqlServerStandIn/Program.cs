// SQL Server stand-in: SQL Server can't be had on this machine, so this small TDS 7.4 server takes what Mono's
// System.Data.SqlClient sends (PRELOGIN without encryption, LOGIN7, SQL batches, stored-procedure and sp_executesql
// RPCs) and hands the login, each batch and each call on to MariaDB through MySqlConnector; the result sets, row
// counts, output values and errors come back as TDS tokens. Nothing else of the protocol is spoken.
// Usage: SqlServerStandIn [port, 1433] [MariaDB port on 127.0.0.1, 3306]
using System.Data;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MySqlConnector;

int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
int mariaDbPort = args.Length > 1 ? int.Parse(args[1]) : 3306;
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}, handing on to MariaDB on 127.0.0.1:{mariaDbPort}");
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    client.NoDelay = true;
    new Thread(() => new TdsSession(client, mariaDbPort).Run()) { IsBackground = true }.Start();
}

sealed class TdsSession(TcpClient client, int mariaDbPort)
{
    const byte IntN = 0x26, DateTimeN = 0x6F, NVarChar = 0xE7, VarChar = 0xA7;
    const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    const int PacketSize = 4096;
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    static readonly DateTime SqlEpoch = new(1900, 1, 1);

    readonly NetworkStream stream = client.GetStream();
    MySqlConnection? db;
    byte packetId;

    public void Run()
    {
        try
        {
            // Message types other than prelogin, login, SQL batch and RPC throw and end the
            // connection, whereas SQL Server also handles others such as attention requests.
            while (ReadMessage(out byte type) is byte[] message)
            {
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: if (!Login(message)) return; break;
                    case 0x01: Batch(message); break;
                    case 0x03: Rpc(message); break;
                    default: throw new NotSupportedException($"TDS packet type 0x{type:X2}");
                }
            }
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
        }
        finally
        {
            db?.Dispose();
            client.Dispose();
        }
    }

    // One message: the payloads of its packets, up to the one marked end of message.
    byte[]? ReadMessage(out byte type)
    {
        var message = new MemoryStream();
        byte[] header = new byte[8];
        type = 0;
        do
        {
            if (stream.ReadAtLeast(header, 8, throwOnEndOfStream: false) < 8)
                return null;
            type = header[0];
            byte[] payload = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(payload);
            message.Write(payload);
        } while ((header[1] & 0x01) == 0);
        return message.ToArray();
    }

    void Send(MemoryStream tokens)
    {
        byte[] data = tokens.ToArray();
        int offset = 0;
        do
        {
            int length = Math.Min(PacketSize - 8, data.Length - offset);
            bool last = offset + length == data.Length;
            stream.Write([0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, ++packetId, 0]);
            stream.Write(data, offset, length);
            offset += length;
        } while (offset < data.Length);
    }

    /// <summary>
    /// The client's prelogin options are not read, and encryption is always refused, so no TLS is
    /// ever set up, unlike SQL Server, which can negotiate encryption.
    /// </summary>
    void PreLogin()
    {
        // VERSION at offset 11 (6 bytes), ENCRYPTION at 17 (1 byte): 2, not supported.
        Send(new MemoryStream([0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 0x02]));
    }

    bool Login(byte[] m)
    {
        string Field(int at) => Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, at), BitConverter.ToUInt16(m, at + 2) * 2);
        byte[] password = m.AsSpan(BitConverter.ToUInt16(m, 44), BitConverter.ToUInt16(m, 46) * 2).ToArray();
        for (int i = 0; i < password.Length; i++)
        {
            int b = password[i] ^ 0xA5;
            password[i] = (byte)(b << 4 | b >> 4);
        }
        var settings = new MySqlConnectionStringBuilder
        {
            Server = "127.0.0.1", Port = (uint)mariaDbPort, UserID = Field(40),
            Password = Encoding.Unicode.GetString(password), Database = Field(68),
        };
        var tokens = new MemoryStream();
        var w = new BinaryWriter(tokens);
        try
        {
            db = new MySqlConnection(settings.ConnectionString);
            db.Open();
            // As in SQL Server, a backslash in a string literal is plain text.
            new MySqlCommand("SET sql_mode = CONCAT(@@sql_mode, ',NO_BACKSLASH_ESCAPES')", db).ExecuteNonQuery();
        }
        catch (MySqlException e)
        {
            Error(w, 18456, $"Login failed for user '{settings.UserID}'. {e.Message}");
            WriteDone(w, Done, 0x02, 0);
            Send(tokens);
            return false;
        }
        // After login, only a collation change and LOGINACK are sent; SQL Server also reports
        // changes of database, language and packet size.
        Token(w, 0xE3, t => { t.Write((byte)7); t.Write((byte)Collation.Length); t.Write(Collation); t.Write((byte)0); });
        Token(w, 0xAD, t => { t.Write((byte)1); t.Write([0x74, 0, 0, 0x04]); BVarChar(t, "TDS stand-in"); t.Write([16, 0, 0, 0]); });
        WriteDone(w, Done, 0, 0);
        Send(tokens);
        return true;
    }

    void Batch(byte[] m)
    {
        int start = BitConverter.ToInt32(m, 0);
        // The ALL_HEADERS block is skipped, not read, and the text goes to MariaDB unchanged, so
        // T-SQL that MariaDB does not accept fails there.
        Run(new MySqlCommand(Encoding.Unicode.GetString(m, start, m.Length - start), db), [], Done);
    }

    void Rpc(byte[] m)
    {
        var r = new BinaryReader(new MemoryStream(m));
        r.BaseStream.Position = r.ReadInt32();
        int nameLength = r.ReadUInt16();
        string? procedure = nameLength == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
        // Only sp_executesql may be called by ID, where SQL Server accepts its other system
        // procedure IDs; the option flags read next are ignored.
        if (procedure == null && r.ReadUInt16() != 10)
            throw new NotSupportedException("only sp_executesql is called by ID");
        r.ReadUInt16();
        var parameters = new List<(string Name, bool Output, byte[] TypeInfo, object? Value)>();
        while (r.BaseStream.Position < m.Length)
        {
            string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            bool output = (r.ReadByte() & 0x01) != 0;
            var (typeInfo, value) = ReadValue(r);
            parameters.Add((name, output, typeInfo, value));
        }
        // sp_executesql: the statement, then the declaration of its parameters, then the parameters.
        var command = procedure == null
            ? new MySqlCommand((string?)parameters[0].Value, db)
            : new MySqlCommand(procedure, db) { CommandType = CommandType.StoredProcedure };
        var outputs = new List<(string Name, byte[] TypeInfo, MySqlParameter Parameter)>();
        foreach (var p in procedure == null ? parameters.Skip(2) : parameters)
        {
            var parameter = command.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
            if (p.Output)
            {
                parameter.Direction = ParameterDirection.Output;
                outputs.Add((p.Name, p.TypeInfo, parameter));
            }
        }
        Run(command, outputs, DoneProc);
    }

    // Runs the command on MariaDB and sends back its result sets, output values and row count, or its error.
    void Run(MySqlCommand command, List<(string Name, byte[] TypeInfo, MySqlParameter Parameter)> outputs, byte done)
    {
        var tokens = new MemoryStream();
        var w = new BinaryWriter(tokens);
        try
        {
            int affected;
            using (command)
            using (var reader = command.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount > 0)
                        WriteResultSet(w, reader, done == Done ? Done : DoneInProc);
                } while (reader.NextResult());
                affected = reader.RecordsAffected;
            }
            for (int i = 0; i < outputs.Count; i++)
            {
                var (name, typeInfo, parameter) = outputs[i];
                w.Write((byte)0xAC);
                w.Write((ushort)i);
                BVarChar(w, name);
                w.Write((byte)0x01);
                w.Write(0u);
                w.Write((ushort)0x0001);
                w.Write(typeInfo);
                WriteValue(w, typeInfo[0], typeInfo[1], parameter.Value);
            }
            WriteDone(w, done, (ushort)(affected >= 0 ? 0x10 : 0), Math.Max(affected, 0));
        }
        catch (MySqlException e)
        {
            Error(w, e.Number, e.Message);
            WriteDone(w, done, 0x02, 0);
        }
        Send(tokens);
    }

    static void WriteResultSet(BinaryWriter w, MySqlDataReader reader, byte done)
    {
        var columns = new (byte Type, int Length)[reader.FieldCount];
        w.Write((byte)0x81);
        w.Write((ushort)columns.Length);
        for (int i = 0; i < columns.Length; i++)
        {
            Type t = reader.GetFieldType(i);
            // Every type other than these integers and DateTime goes back as nvarchar text, where
            // SQL Server sends decimals, bits, floats and binaries in their own types.
            columns[i] = t == typeof(long) || t == typeof(ulong) || t == typeof(uint) ? (IntN, 8)
                : t == typeof(int) || t == typeof(short) || t == typeof(ushort) || t == typeof(byte) || t == typeof(sbyte) ? (IntN, 4)
                : t == typeof(DateTime) ? (DateTimeN, 8)
                : (NVarChar, 8000);
            w.Write(0u);
            w.Write((ushort)0x0001);
            w.Write(columns[i].Type);
            if (columns[i].Type == NVarChar)
            {
                w.Write((ushort)columns[i].Length);
                w.Write(Collation);
            }
            else
                w.Write((byte)columns[i].Length);
            BVarChar(w, reader.GetName(i));
        }
        long rows = 0;
        for (; reader.Read(); rows++)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < columns.Length; i++)
                WriteValue(w, columns[i].Type, columns[i].Length, reader.IsDBNull(i) ? null : reader.GetValue(i));
        }
        WriteDone(w, done, 0x11, rows);
    }

    // A parameter's TYPE_INFO as it came (echoed in its RETURNVALUE), and its value.
    static (byte[] TypeInfo, object? Value) ReadValue(BinaryReader r)
    {
        byte type = r.ReadByte();
        switch (type)
        {
            case IntN:
            {
                byte size = r.ReadByte();
                byte length = r.ReadByte();
                object? value = length switch { 0 => null, 1 => r.ReadByte(), 2 => r.ReadInt16(), 4 => r.ReadInt32(), _ => r.ReadInt64() };
                return ([type, size], value);
            }
            case DateTimeN:
            {
                byte size = r.ReadByte();
                if (r.ReadByte() == 0)
                    return ([type, size], null);
                DateTime day = SqlEpoch.AddDays(r.ReadInt32());
                return ([type, size], day.AddMilliseconds(r.ReadUInt32() * 10 / 3.0));
            }
            case NVarChar or VarChar:
            {
                byte[] typeInfo = [type, .. r.ReadBytes(7)];
                int length = r.ReadUInt16();
                if (length == 0xFFFF)
                    return (typeInfo, null);
                byte[] text = r.ReadBytes(length);
                return (typeInfo, type == NVarChar ? Encoding.Unicode.GetString(text) : Encoding.Latin1.GetString(text));
            }
            default:
                // Parameters of any other type, such as decimal, bit or varbinary, end the
                // connection, while SQL Server accepts them.
                throw new NotSupportedException($"TDS parameter type 0x{type:X2}");
        }
    }

    // The value of a column or output parameter of that type; length is the size of an integer.
    static void WriteValue(BinaryWriter w, byte type, int length, object? value)
    {
        if (type == NVarChar || type == VarChar)
        {
            if (value == null || value == DBNull.Value)
            {
                w.Write((ushort)0xFFFF);
                return;
            }
            string text = Convert.ToString(value, CultureInfo.InvariantCulture)!;
            byte[] bytes = type == NVarChar ? Encoding.Unicode.GetBytes(text) : Encoding.Latin1.GetBytes(text);
            w.Write((ushort)bytes.Length);
            w.Write(bytes);
        }
        else if (value == null || value == DBNull.Value)
            w.Write((byte)0);
        else if (type == DateTimeN)
        {
            DateTime time = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            w.Write((byte)8);
            w.Write((time.Date - SqlEpoch).Days);
            w.Write((uint)Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3));
        }
        else
        {
            long number = Convert.ToInt64(value, CultureInfo.InvariantCulture);
            w.Write((byte)length);
            w.Write(BitConverter.GetBytes(number), 0, length);
        }
    }

    static void Error(BinaryWriter w, int number, string message)
    {
        Token(w, 0xAA, t =>
        {
            t.Write(number);
            t.Write((byte)1);
            t.Write((byte)16);
            t.Write((ushort)message.Length);
            t.Write(Encoding.Unicode.GetBytes(message));
            BVarChar(t, "");
            BVarChar(t, "");
            t.Write(0);
        });
    }

    static void WriteDone(BinaryWriter w, byte token, ushort status, long count)
    {
        w.Write(token);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(count);
    }

    // A token with a two-byte length ahead of its body.
    static void Token(BinaryWriter w, byte type, Action<BinaryWriter> body)
    {
        var part = new MemoryStream();
        body(new BinaryWriter(part));
        w.Write(type);
        w.Write((ushort)part.Length);
        w.Write(part.ToArray());
    }

    static void BVarChar(BinaryWriter w, string text)
    {
        w.Write((byte)text.Length);
        w.Write(Encoding.Unicode.GetBytes(text));
    }
}
