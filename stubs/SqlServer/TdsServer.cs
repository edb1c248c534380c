// Stand-in for SQL Server: a small TDS server on 127.0.0.1, on the port that the connection string in the
// config file (first argument) names, handing every statement on to MariaDB (port: second argument) through
// MySqlConnector, in the database that the login names, with sql_mode=MSSQL so that [bracket] identifiers
// pass. Where SQL Server answers otherwise than MariaDB it answers as SQL Server does: INFORMATION_SCHEMA
// shows the login's catalog only, a primary key's CONSTRAINT_NAME is PK_<table>, and the RPC that
// SqlCommandBuilder.DeriveParameters sends gets the procedure-parameters rowset (first @RETURN_VALUE).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using MySqlConnector;

class TdsServer
{
	static int mariaPort;

	static void Main(string[] args)
	{
		string conn = XDocument.Load(args[0]).Descendants("add").First(e => (string)e.Attribute("key") == "DBConnString").Attribute("value").Value;
		string source = (string)new DbConnectionStringBuilder { ConnectionString = conn }["Data Source"];
		mariaPort = int.Parse(args[1]);
		// Only the port after the comma in Data Source is used; the host part is dropped and the
		// listener binds to the loopback address alone, whatever host the connection string names.
		TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(source.Split(',')[1]));
		listener.Start();
		Console.WriteLine("TDS stand-in on " + listener.LocalEndpoint + ", MariaDB on 127.0.0.1:" + mariaPort);
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
		}
	}

	class Session
	{
		const byte DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;
		static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
		static readonly Dictionary<string, string> SchemaColumn = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			["TABLES"] = "TABLE_SCHEMA", ["COLUMNS"] = "TABLE_SCHEMA", ["VIEWS"] = "TABLE_SCHEMA", ["TABLE_CONSTRAINTS"] = "TABLE_SCHEMA",
			["KEY_COLUMN_USAGE"] = "TABLE_SCHEMA", ["ROUTINES"] = "ROUTINE_SCHEMA", ["PARAMETERS"] = "SPECIFIC_SCHEMA",
		};
		// SQL Server's KEY_COLUMN_USAGE columns; MariaDB names every primary key PRIMARY.
		const string KeyColumns = "CONSTRAINT_CATALOG,CONSTRAINT_SCHEMA,CASE CONSTRAINT_NAME WHEN 'PRIMARY' THEN CONCAT('PK_',TABLE_NAME) ELSE CONSTRAINT_NAME END AS CONSTRAINT_NAME,TABLE_CATALOG,TABLE_SCHEMA,TABLE_NAME,COLUMN_NAME,ORDINAL_POSITION";
		const string ParamsSql = "SELECT '@RETURN_VALUE',4,'int',NULL,10,0,NULL,0 FROM INFORMATION_SCHEMA.ROUTINES WHERE ROUTINE_SCHEMA=DATABASE() AND ROUTINE_TYPE='PROCEDURE' AND ROUTINE_NAME=@name"
			+ " UNION ALL SELECT CONCAT('@',PARAMETER_NAME),CASE PARAMETER_MODE WHEN 'IN' THEN 1 WHEN 'INOUT' THEN 2 ELSE 3 END,DATA_TYPE,CHARACTER_MAXIMUM_LENGTH,NUMERIC_PRECISION,NUMERIC_SCALE,DATETIME_PRECISION,ORDINAL_POSITION"
			+ " FROM INFORMATION_SCHEMA.PARAMETERS WHERE SPECIFIC_SCHEMA=DATABASE() AND ROUTINE_TYPE='PROCEDURE' AND SPECIFIC_NAME=@name ORDER BY 8";
		static readonly string[] ParamsNames = { "PARAMETER_NAME", "PARAMETER_TYPE", "MANAGED_DATA_TYPE", "CHARACTER_MAXIMUM_LENGTH", "NUMERIC_PRECISION", "NUMERIC_SCALE", "TYPE_NAME", "SS_DATETIME_PRECISION" };
		static readonly Type[] ParamsTypes = { typeof(string), typeof(short), typeof(short), typeof(int), typeof(short), typeof(short), typeof(string), typeof(int) };

		readonly TcpClient client;
		readonly NetworkStream net;
		readonly MemoryStream o = new MemoryStream();
		readonly BinaryWriter w;
		int packetSize = 4096;
		byte packetId;
		MySqlConnection db;

		public Session(TcpClient client)
		{
			this.client = client;
			net = client.GetStream();
			w = new BinaryWriter(o, Encoding.Unicode);
		}

		public void Run()
		{
			try
			{
				byte type;
				byte[] m;
				bool open = true;
				while (open && (m = Read(out type)) != null)
				{
					if (type == 0x12)
						PreLogin();
					else if (type == 0x10)
						open = Login(m);
					else if (type == 0x01)
						Batch(Encoding.Unicode.GetString(m, Headers(m), m.Length - Headers(m)));
					else if (type == 0x03)
						Rpc(m);
					else if (type == 0x06)
						Done(0xFD, 0x20, 0, 0);
					else
						Console.WriteLine("unhandled packet type " + type);
					Flush();
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
			db?.Dispose();
			client.Dispose();
		}

		byte[] Read(out byte type)
		{
			MemoryStream msg = new MemoryStream();
			byte[] h = new byte[8];
			type = 0;
			do
			{
				if (!Fill(h))
					return null;
				byte[] body = new byte[(h[2] << 8 | h[3]) - 8];
				if (!Fill(body))
					return null;
				msg.Write(body, 0, body.Length);
				type = h[0];
			}
			while ((h[1] & 1) == 0);
			return msg.ToArray();
		}

		bool Fill(byte[] b)
		{
			for (int n = 0, r; n < b.Length; n += r)
				if ((r = net.Read(b, n, b.Length - n)) == 0)
					return false;
			return true;
		}

		void Flush()
		{
			byte[] all = o.ToArray();
			for (int at = 0; at < all.Length; at += packetSize - 8)
			{
				int n = Math.Min(packetSize - 8, all.Length - at);
				// Bytes 4 and 5 of the header are the SPID, and every session here reports 0x0033,
				// whereas SQL Server gives each session its own SPID.
				byte[] h = { 4, (byte)(at + n == all.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0x33, ++packetId, 0 };
				net.Write(h, 0, 8);
				net.Write(all, at, n);
			}
			o.SetLength(0);
		}

		// Skips the ALL_HEADERS block that TDS 7.2+ puts before a batch's text or an RPC.
		static int Headers(byte[] m) => BitConverter.ToInt32(m, 0);

		void PreLogin()
		{
			// VERSION 11.0.3000, ENCRYPTION not supported, INSTOPT ok, MARS off.
			w.Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 11, 0, 0x0B, 0xB8, 0, 0, 2, 0, 0 });
		}

		bool Login(byte[] m)
		{
			Func<int, string> field = at => Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, at), BitConverter.ToUInt16(m, at + 2) * 2);
			byte[] pw = new byte[BitConverter.ToUInt16(m, 46) * 2];
			for (int i = 0; i < pw.Length; i++)
			{
				int b = m[BitConverter.ToUInt16(m, 44) + i] ^ 0xA5;
				pw[i] = (byte)(b << 4 | b >> 4);
			}
			string user = field(40), database = field(68);
			try
			{
				db = new MySqlConnection(new MySqlConnectionStringBuilder { Server = "127.0.0.1", Port = (uint)mariaPort, UserID = user, Password = Encoding.Unicode.GetString(pw), Database = database, AllowUserVariables = true, Pooling = false }.ConnectionString);
				db.Open();
				new MySqlCommand("SET sql_mode='MSSQL'", db).ExecuteNonQuery();
			}
			catch (MySqlException e)
			{
				// MariaDB's reason is appended to the message, whereas SQL Server's error 18456
				// tells the client only that login failed for the user.
				Error(18456, 14, "Login failed for user '" + user + "'. " + e.Message);
				Done(0xFD, DoneError, 0, 0);
				return false;
			}
			Console.WriteLine("login " + user + " to " + database);
			EnvChange(1, database, "master");
			Token(0xE3, t => { t.Write((byte)7); t.Write((byte)5); t.Write(Collation); t.Write((byte)0); });
			// LOGINACK echoes the client's own TDS version and sends the program name given here,
			// whereas SQL Server sends its own product name and the TDS version it agrees to.
			Token(0xAD, t => { t.Write((byte)1); t.Write(new[] { m[7], m[6], m[5], m[4] }); BVarChar(t, "SQL Server stand-in"); t.Write(new byte[] { 11, 0, 0x0B, 0xB8 }); });
			packetSize = BitConverter.ToInt32(m, 8);
			EnvChange(4, packetSize.ToString(), "4096");
			Done(0xFD, 0, 0, 0);
			return true;
		}

		void Batch(string sql)
		{
			Console.WriteLine("batch: " + sql);
			long count = -1;
			try
			{
				using (MySqlCommand cmd = new MySqlCommand(Rewrite(sql), db))
				using (MySqlDataReader r = cmd.ExecuteReader())
				{
					do
					{
						if (r.FieldCount == 0)
							continue;
						var schema = r.GetColumnSchema();
						List<object[]> rows = new List<object[]>();
						while (r.Read())
						{
							object[] row = new object[r.FieldCount];
							r.GetValues(row);
							rows.Add(row);
						}
						Result(schema.Select(c => c.ColumnName).ToArray(), schema.Select(c => c.DataType).ToArray(), schema.Select(c => c.NumericScale ?? 0).ToArray(), rows);
						Done(0xFD, DoneMore | DoneCount, 0xC1, rows.Count);
					}
					while (r.NextResult());
					count = r.RecordsAffected;
				}
			}
			catch (Exception e)
			{
				Failed(e);
				Done(0xFD, DoneError, 0, 0);
				return;
			}
			Done(0xFD, (ushort)(count >= 0 ? DoneCount : 0), 0, count >= 0 ? count : 0);
		}

		// INFORMATION_SCHEMA.X becomes a derived table X that holds only the login's database's rows.
		static string Rewrite(string sql) => Regex.Replace(sql, @"\bINFORMATION_SCHEMA\s*\.\s*\[?(\w+)\]?", m =>
		{
			string view = m.Groups[1].Value.ToUpperInvariant(), column;
			if (!SchemaColumn.TryGetValue(view, out column))
				return m.Value;
			return "(SELECT " + (view == "KEY_COLUMN_USAGE" ? KeyColumns : "*") + " FROM INFORMATION_SCHEMA." + view + " WHERE " + column + "=DATABASE()) `" + view + "`";
		}, RegexOptions.IgnoreCase);

		void Rpc(byte[] m)
		{
			int p = Headers(m), len = BitConverter.ToUInt16(m, p);
			string name = len == 0xFFFF ? "#" + BitConverter.ToUInt16(m, p + 2) : Encoding.Unicode.GetString(m, p + 2, len * 2);
			p += len == 0xFFFF ? 6 : 4 + len * 2;
			Console.WriteLine("rpc: " + name);
			// Only this procedure is served. A parameterized SqlCommand or a
			// CommandType.StoredProcedure call reaches the server as an RPC, and sp_executesql
			// arrives as #10, so each of them gets error 50000 here, while SQL Server runs them.
			if (!name.EndsWith("[sp_procedure_params_100_managed]"))
			{
				Error(50000, 16, "The SQL Server stand-in answers no RPC but sp_procedure_params_100_managed, not " + name + ".");
				Done(0xFE, DoneError, 0, 0);
				return;
			}
			// The first parameter, @procedure_name nvarchar: name, status, type, max length, collation, value.
			p += 1 + m[p] * 2 + 2;
			string procedure = Encoding.Unicode.GetString(m, p + 9, BitConverter.ToUInt16(m, p + 7));
			List<object[]> rows = new List<object[]>();
			try
			{
				using (MySqlCommand cmd = new MySqlCommand(ParamsSql, db))
				{
					cmd.Parameters.AddWithValue("@name", procedure);
					using (MySqlDataReader r = cmd.ExecuteReader())
						while (r.Read())
							rows.Add(new object[] { r.GetString(0), Convert.ToInt16(r[1]), SqlType(r.GetString(2)), r.IsDBNull(3) ? null : (object)(int)Math.Min(Convert.ToInt64(r[3]), int.MaxValue), Small(r[4]), Small(r[5]), r.GetString(2), r.IsDBNull(6) ? null : (object)Convert.ToInt32(r[6]) });
				}
			}
			catch (Exception e)
			{
				Failed(e);
				Done(0xFE, DoneError, 0, 0);
				return;
			}
			Result(ParamsNames, ParamsTypes, new int[ParamsNames.Length], rows);
			Done(0xFF, DoneCount, 0xC1, rows.Count);
			Token(0x79, null);
			w.Write(0);
			Done(0xFE, 0, 0xE0, 0);
		}

		static object Small(object v) => v is DBNull ? null : (object)Convert.ToInt16(v);

		// The SqlDbType of a MariaDB DATA_TYPE, under SQL Server's name where MariaDB has its own.
		static short SqlType(string type)
		{
			switch (type)
			{
				case "double": type = "float"; break;
				case "mediumint": type = "int"; break;
				case "timestamp": type = "datetime"; break;
				case "year": type = "smallint"; break;
				case "tinytext": case "mediumtext": case "longtext": type = "text"; break;
				case "tinyblob": case "blob": case "mediumblob": case "longblob": type = "varbinary"; break;
			}
			SqlDbType t;
			return (short)(Enum.TryParse(type, true, out t) ? t : SqlDbType.VarChar);
		}

		void Result(string[] names, Type[] types, int[] scales, List<object[]> rows)
		{
			// The column metadata is not SQL Server's. Every column is flagged nullable, every
			// string is nvarchar(max) and every decimal is decimal(38,s), whatever the declared
			// type, and any type that Kind and Size don't know goes out as a string.
			w.Write((byte)0x81);
			w.Write((ushort)names.Length);
			for (int i = 0; i < names.Length; i++)
			{
				w.Write(0);
				w.Write((ushort)1); // nullable
				char k = Kind(types[i]);
				if (k == 'd')
					w.Write(new byte[] { 0x6A, 17, 38, (byte)scales[i] });
				else if (k == 't')
					w.Write(new byte[] { 0x6F, 8 });
				else if (k == 'b')
					w.Write(new byte[] { 0xA5, 0xFF, 0xFF });
				else if (k == 's')
				{
					w.Write(new byte[] { 0xE7, 0xFF, 0xFF });
					w.Write(Collation);
				}
				else
					w.Write(new byte[] { k == 'f' ? (byte)0x6D : k == '?' ? (byte)0x68 : (byte)0x26, (byte)Size(types[i]) });
				BVarChar(w, names[i]);
			}
			foreach (object[] row in rows)
			{
				w.Write((byte)0xD1);
				for (int i = 0; i < row.Length; i++)
					Value(Kind(types[i]), Size(types[i]), scales[i], row[i]);
			}
		}

		// 'i' integer (INTN), '?' bit, 'f' FLTN, 'd' DECIMALN, 't' DATETIMN, 'b' varbinary(max), 's' nvarchar(max).
		static char Kind(Type t)
		{
			if (t == typeof(bool))
				return '?';
			if (t == typeof(float) || t == typeof(double))
				return 'f';
			if (t == typeof(decimal))
				return 'd';
			if (t == typeof(DateTime))
				return 't';
			if (t == typeof(byte[]))
				return 'b';
			return Size(t) > 0 ? 'i' : 's';
		}

		static int Size(Type t)
		{
			if (t == typeof(byte) || t == typeof(bool))
				return 1;
			if (t == typeof(sbyte) || t == typeof(short))
				return 2;
			if (t == typeof(ushort) || t == typeof(int) || t == typeof(float))
				return 4;
			if (t == typeof(uint) || t == typeof(long) || t == typeof(ulong) || t == typeof(double))
				return 8;
			return 0;
		}

		void Value(char k, int size, int scale, object v)
		{
			if (v == null || v is DBNull)
			{
				if (k == 's' || k == 'b')
					w.Write(ulong.MaxValue);
				else
					w.Write((byte)0);
				return;
			}
			if (k == 's' || k == 'b')
			{
				byte[] b = k == 'b' ? (byte[])v : Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
				w.Write((ulong)b.Length);
				if (b.Length > 0)
				{
					w.Write(b.Length);
					w.Write(b);
				}
				w.Write(0);
				return;
			}
			if (k == 'd')
			{
				SqlDecimal d = SqlDecimal.ConvertToPrecScale(new SqlDecimal(Convert.ToDecimal(v)), 38, scale);
				w.Write((byte)17);
				w.Write((byte)(d.IsPositive ? 1 : 0));
				foreach (int part in d.Data)
					w.Write(part);
				return;
			}
			w.Write((byte)(k == 't' ? 8 : size));
			if (k == 't')
			{
				DateTime t = Convert.ToDateTime(v);
				w.Write((t.Date - new DateTime(1900, 1, 1)).Days);
				w.Write((uint)Math.Min(Math.Round(t.TimeOfDay.Ticks * 3 / 100000.0), 25919999));
			}
			else if (k == 'f' && size == 4)
				w.Write(Convert.ToSingle(v));
			else if (k == 'f')
				w.Write(Convert.ToDouble(v));
			else if (size == 1)
				w.Write(Convert.ToByte(v));
			else if (size == 2)
				w.Write(Convert.ToInt16(v));
			else if (size == 4)
				w.Write(Convert.ToInt32(v));
			else
				w.Write(v is ulong ? unchecked((long)(ulong)v) : Convert.ToInt64(v));
		}

		void Failed(Exception e)
		{
			Console.WriteLine("error: " + e.Message);
			MySqlException me = e as MySqlException;
			Error(me != null ? me.Number : 50000, 16, e.Message);
		}

		void Error(int number, byte severity, string message)
		{
			Token(0xAA, t =>
			{
				t.Write(number);
				t.Write((byte)1);
				t.Write(severity);
				t.Write((ushort)message.Length);
				t.Write(Encoding.Unicode.GetBytes(message));
				BVarChar(t, "GROVE");
				BVarChar(t, "");
				t.Write(1);
			});
		}

		void Done(byte token, ushort status, ushort command, long count)
		{
			w.Write(token);
			w.Write(status);
			w.Write(command);
			w.Write(count);
		}

		void EnvChange(byte type, string value, string old)
		{
			Token(0xE3, t => { t.Write(type); BVarChar(t, value); BVarChar(t, old); });
		}

		// Writes a token with a 16-bit length, or (no body) just the token byte.
		void Token(byte token, Action<BinaryWriter> body)
		{
			w.Write(token);
			if (body == null)
				return;
			long at = o.Position;
			w.Write((ushort)0);
			body(w);
			long end = o.Position;
			o.Position = at;
			w.Write((ushort)(end - at - 2));
			o.Position = end;
		}

		static void BVarChar(BinaryWriter t, string s)
		{
			t.Write((byte)s.Length);
			t.Write(Encoding.Unicode.GetBytes(s));
		}
	}
}
