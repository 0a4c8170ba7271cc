// Stand-in for SQL Server, for development and tests only. SQL Server cannot run on these
// machines, so this server speaks just enough of its wire protocol (TDS 7.4) for the real
// System.Data.SqlClient package and runs every SQL text it receives on one in-memory SQLite
// database. It checks no login and is not a security boundary.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

namespace MigrationLegacy.Stubs.SqlServer
{
    /// <summary>
    /// All client connections share the one SQLite connection, locked per request, so tables
    /// persist across pooled and new connections.
    /// </summary>
    public sealed class TdsServer : IDisposable
    {
        private const byte PACKET_SQL_BATCH = 0x01;
        private const byte PACKET_RPC = 0x03;
        private const byte PACKET_REPLY = 0x04;
        private const byte PACKET_LOGIN7 = 0x10;
        private const byte PACKET_PRELOGIN = 0x12;
        /// <summary>
        /// This size is fixed for every connection: LoginReply announces 4096 whatever the client
        /// asked for in LOGIN7, whereas SQL Server grants the packet size the client requests.
        /// </summary>
        private const int PACKET_SIZE = 4096;

        private const byte TOKEN_COLMETADATA = 0x81;
        private const byte TOKEN_ERROR = 0xAA;
        private const byte TOKEN_LOGINACK = 0xAD;
        private const byte TOKEN_ROW = 0xD1;
        private const byte TOKEN_ENVCHANGE = 0xE3;
        private const byte TOKEN_DONEPROC = 0xFE;
        private const byte TOKEN_DONE = 0xFD;

        private const byte TYPE_INTN = 0x26;
        private const byte TYPE_BITN = 0x68;
        private const byte TYPE_DATETIMN = 0x6F;
        private const byte TYPE_NVARCHAR = 0xE7;

        private static readonly byte[] COLLATION = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly DateTime SQL_EPOCH = new DateTime(1900, 1, 1);

        /// <summary>
        /// Options VERSION, ENCRYPTION (0x02: not supported, so the client does not start TLS),
        /// INSTOPT and MARS, each as token, offset and length, then the terminator and the data.
        /// </summary>
        private static readonly byte[] PRELOGIN_REPLY =
        {
            0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
            15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00
        };

        /// <summary>
        /// SQLite has neither T-SQL's IF nor INFORMATION_SCHEMA, which ToolDb asks for.
        /// </summary>
        private static readonly Regex IF_EXISTS = new Regex(@"^\s*IF\s+EXISTS\s*(\(.*\))\s*SELECT\s+(.*?)\s+ELSE\s+SELECT\s+(.*?)\s*;?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex INFORMATION_SCHEMA_COLUMNS = new Regex(@"INFORMATION_SCHEMA\.columns", RegexOptions.IgnoreCase);
        private const string SQLITE_COLUMNS = "(SELECT m.name AS table_name, p.name AS column_name "
            + "FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table')";

        private readonly SqliteConnection mDatabase;

        private TcpListener mListener;

        public TdsServer(string seedSql)
        {
            mDatabase = new SqliteConnection("Data Source=:memory:");
            mDatabase.Open();
            using (var command = mDatabase.CreateCommand())
            {
                command.CommandText = seedSql;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Listens on 127.0.0.1 and returns the port; port 0 takes a free one.
        /// </summary>
        public int Start(int port)
        {
            mListener = new TcpListener(IPAddress.Loopback, port);
            mListener.Start();
            _ = AcceptClients();
            return ((IPEndPoint)mListener.LocalEndpoint).Port;
        }

        public void Dispose()
        {
            mListener?.Stop();
            lock (mDatabase)
            {
                mDatabase.Dispose();
            }
        }

        private async Task AcceptClients()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await mListener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return; // the listener was stopped
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        var message = ReadMessage(stream, out byte type);
                        WriteReply(stream, Answer(type, message));
                    }
                }
                catch (Exception)
                {
                    // the client closed the connection, or sent what this stand-in cannot read
                }
            }
        }

        /// <summary>
        /// Joins packets until the end-of-message bit; the reset-connection bit is ignored.
        /// </summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            do
            {
                stream.ReadExactly(header);
                type = header[0];
                var body = new byte[(header[2] << 8 | header[3]) - header.Length];
                stream.ReadExactly(body);
                message.Write(body);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static void WriteReply(Stream stream, byte[] reply)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int size = Math.Min(PACKET_SIZE - 8, reply.Length - offset);
                var packet = new byte[size + 8];
                packet[0] = PACKET_REPLY;
                packet[1] = (byte)(offset + size == reply.Length ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = packetId++;
                Array.Copy(reply, offset, packet, 8, size);
                stream.Write(packet);
                offset += size;
            } while (offset < reply.Length);
        }

        private byte[] Answer(byte type, byte[] message)
        {
            switch (type)
            {
                case PACKET_PRELOGIN:
                    return PRELOGIN_REPLY;
                case PACKET_LOGIN7:
                    return LoginReply();
                case PACKET_SQL_BATCH:
                    int headersLength = BitConverter.ToInt32(message, 0);
                    return Execute(Encoding.Unicode.GetString(message, headersLength, message.Length - headersLength),
                        new List<KeyValuePair<string, object>>(), TOKEN_DONE);
                case PACKET_RPC:
                    return AnswerRpc(message);
                default:
                    // An attention (cancel) packet and any other type throw here and end the
                    // connection through Serve's catch, whereas SQL Server answers an attention
                    // with a DONE token.
                    throw new NotSupportedException("Packet type " + type);
            }
        }

        private static byte[] LoginReply()
        {
            var reply = new BinaryWriter(new MemoryStream());
            reply.Write(TOKEN_ENVCHANGE);
            reply.Write((ushort)8);
            reply.Write((byte)7); // SQL collation, which the client needs to compare names
            reply.Write((byte)COLLATION.Length);
            reply.Write(COLLATION);
            reply.Write((byte)0);

            var program = Encoding.Unicode.GetBytes("SQL Server stand-in");
            reply.Write(TOKEN_LOGINACK);
            reply.Write((ushort)(1 + 4 + 1 + program.Length + 4));
            reply.Write((byte)1);
            reply.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            reply.Write((byte)(program.Length / 2));
            reply.Write(program);
            reply.Write(new byte[] { 15, 0, 0x07, 0xD0 });

            var packetSize = Encoding.Unicode.GetBytes(PACKET_SIZE.ToString(CultureInfo.InvariantCulture));
            reply.Write(TOKEN_ENVCHANGE);
            reply.Write((ushort)(3 + packetSize.Length));
            reply.Write((byte)4);
            reply.Write((byte)(packetSize.Length / 2));
            reply.Write(packetSize);
            reply.Write((byte)0);

            WriteDone(reply, TOKEN_DONE, 0, 0, 0);
            return ((MemoryStream)reply.BaseStream).ToArray();
        }

        /// <summary>
        /// A call of sp_executesql: the statement, the declaration list (not needed, since SQLite
        /// binds by name), then the named parameters.
        /// </summary>
        private byte[] AnswerRpc(byte[] message)
        {
            var request = new BinaryReader(new MemoryStream(message));
            request.ReadBytes(request.ReadInt32() - 4); // ALL_HEADERS
            ushort nameLength = request.ReadUInt16();
            request.ReadBytes(nameLength == 0xFFFF ? 2 : nameLength * 2); // ProcID 10 is sp_executesql
            request.ReadUInt16(); // option flags

            var values = new List<KeyValuePair<string, object>>();
            while (request.BaseStream.Position < request.BaseStream.Length)
            {
                var name = Encoding.Unicode.GetString(request.ReadBytes(request.ReadByte() * 2));
                request.ReadByte(); // status flags
                values.Add(new KeyValuePair<string, object>(name, ReadNVarChar(request)));
            }
            // Every RPC is handled as sp_executesql: the first parameter is run as the statement
            // and the second is skipped, whatever procedure was named, whereas SQL Server would
            // run the procedure the request names.
            return Execute((string)values[0].Value, values.Skip(2).ToList(), TOKEN_DONEPROC);
        }

        private static string ReadNVarChar(BinaryReader request)
        {
            if (request.ReadByte() != TYPE_NVARCHAR)
            {
                throw new NotSupportedException("Only NVARCHAR parameters are read");
            }
            ushort maxLength = request.ReadUInt16();
            request.ReadBytes(COLLATION.Length);
            if (maxLength != 0xFFFF)
            {
                ushort length = request.ReadUInt16();
                return length == 0xFFFF ? null : Encoding.Unicode.GetString(request.ReadBytes(length));
            }

            if (request.ReadUInt64() == ulong.MaxValue)
            {
                return null;
            }
            var text = new MemoryStream();
            uint chunkLength;
            while ((chunkLength = request.ReadUInt32()) != 0)
            {
                text.Write(request.ReadBytes((int)chunkLength));
            }
            return Encoding.Unicode.GetString(text.ToArray());
        }

        private static string Translate(string sql)
        {
            sql = INFORMATION_SCHEMA_COLUMNS.Replace(sql, SQLITE_COLUMNS);
            // Only an IF EXISTS ... SELECT ... ELSE SELECT that spans the whole text is rewritten;
            // any other T-SQL reaches SQLite unchanged and comes back as an SQLite error.
            return IF_EXISTS.Replace(sql, "SELECT CASE WHEN EXISTS $1 THEN $2 ELSE $3 END");
        }

        /// <summary>
        /// Runs the SQL and answers with its result sets; an SQLite error becomes an ERROR token,
        /// which the client throws as SqlException.
        /// </summary>
        private byte[] Execute(string sql, List<KeyValuePair<string, object>> parameters, byte doneToken)
        {
            var reply = new BinaryWriter(new MemoryStream());
            lock (mDatabase)
            {
                try
                {
                    using (var command = mDatabase.CreateCommand())
                    {
                        command.CommandText = Translate(sql);
                        foreach (var parameter in parameters)
                        {
                            command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? (object)DBNull.Value);
                        }
                        using (var reader = command.ExecuteReader())
                        {
                            do
                            {
                                if (reader.FieldCount > 0)
                                {
                                    WriteResultSet(reply, reader);
                                }
                            } while (reader.NextResult());
                            int affected = reader.RecordsAffected;
                            WriteDone(reply, doneToken, (ushort)(affected >= 0 ? 0x10 : 0), 0, Math.Max(affected, 0));
                        }
                    }
                }
                catch (SqliteException e)
                {
                    WriteError(reply, e.Message);
                    WriteDone(reply, doneToken, 0x02, 0, 0);
                }
            }
            return ((MemoryStream)reply.BaseStream).ToArray();
        }

        private static void WriteResultSet(BinaryWriter reply, SqliteDataReader reader)
        {
            var rows = new List<object[]>();
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }

            var types = new byte[reader.FieldCount];
            reply.Write(TOKEN_COLMETADATA);
            reply.Write((ushort)types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                types[i] = ColumnType(reader.GetDataTypeName(i), rows.Select(r => r[i]).FirstOrDefault(v => !(v is DBNull)));
                reply.Write(0u); // user type
                reply.Write((ushort)0x0001); // nullable
                reply.Write(types[i]);
                if (types[i] == TYPE_NVARCHAR)
                {
                    reply.Write((ushort)0xFFFF);
                    reply.Write(COLLATION);
                }
                else
                {
                    reply.Write((byte)(types[i] == TYPE_INTN ? 4 : types[i] == TYPE_BITN ? 1 : 8));
                }
                // SQLite names an expression column after its text; a longer name breaks the stream.
                var name = reader.GetName(i);
                WriteBVarChar(reply, name.Length > 128 ? name.Substring(0, 128) : name);
            }

            foreach (var row in rows)
            {
                reply.Write(TOKEN_ROW);
                for (int i = 0; i < types.Length; i++)
                {
                    WriteValue(reply, types[i], row[i]);
                }
            }
            WriteDone(reply, TOKEN_DONE, 0x11, 0xC1, rows.Count);
        }

        /// <summary>
        /// By the declared type; a column without one (an expression) by its first value.
        /// </summary>
        private static byte ColumnType(string declaredType, object firstValue)
        {
            declaredType = declaredType.ToUpperInvariant();
            if (declaredType.Contains("BIT"))
            {
                return TYPE_BITN;
            }
            if (declaredType.Contains("DATE"))
            {
                return TYPE_DATETIMN;
            }
            return declaredType.Contains("INT") || firstValue is long ? TYPE_INTN : TYPE_NVARCHAR;
        }

        private static void WriteValue(BinaryWriter reply, byte type, object value)
        {
            if (value is DBNull)
            {
                if (type == TYPE_NVARCHAR)
                {
                    reply.Write(ulong.MaxValue);
                }
                else
                {
                    reply.Write((byte)0);
                }
                return;
            }

            switch (type)
            {
                case TYPE_INTN:
                    reply.Write((byte)4);
                    reply.Write(Convert.ToInt32(value, CultureInfo.InvariantCulture));
                    break;
                case TYPE_BITN:
                    reply.Write((byte)1);
                    reply.Write((byte)(Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0 ? 1 : 0));
                    break;
                case TYPE_DATETIMN:
                    // SQLite holds the text; SQL Server sends days since 1900 and 1/300 seconds.
                    var time = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    reply.Write((byte)8);
                    reply.Write((time.Date - SQL_EPOCH).Days);
                    reply.Write((uint)Math.Round(time.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond));
                    break;
                default:
                    var text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    reply.Write((ulong)text.Length);
                    if (text.Length > 0)
                    {
                        reply.Write((uint)text.Length);
                        reply.Write(text);
                    }
                    reply.Write(0u);
                    break;
            }
        }

        private static void WriteBVarChar(BinaryWriter reply, string text)
        {
            reply.Write((byte)text.Length);
            reply.Write(Encoding.Unicode.GetBytes(text));
        }

        private static void WriteError(BinaryWriter reply, string message)
        {
            var text = Encoding.Unicode.GetBytes(message);
            reply.Write(TOKEN_ERROR);
            reply.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + 1 + 4));
            // Every SQLite failure comes back as error 50000, state 1, class 16 with SQLite's
            // message, where SQL Server gives the number of the specific error, such as 208 for a
            // missing table.
            reply.Write(50000); // number
            reply.Write((byte)1); // state
            reply.Write((byte)16); // class: an error the client throws
            reply.Write((ushort)message.Length);
            reply.Write(text);
            reply.Write((byte)0); // server name
            reply.Write((byte)0); // procedure name
            reply.Write(1); // line number
        }

        private static void WriteDone(BinaryWriter reply, byte token, ushort status, ushort command, long rowCount)
        {
            reply.Write(token);
            reply.Write(status);
            reply.Write(command);
            reply.Write((ulong)rowCount);
        }
    }
}
