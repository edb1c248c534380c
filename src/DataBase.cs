/*
 * Gives the rest of the program one way to read schema metadata and run SQL against either SQL
 * Server or an OLE DB source. DataBase.Instance looks at the connection string and returns a
 * SqlDataBase or an OleDataBase, and callers then use the shared abstract members without knowing
 * which one they have. SqlDataBase answers metadata questions by querying INFORMATION_SCHEMA views
 * through a data adapter, while OleDataBase reads the provider's schema tables and filters them in
 * memory with DataTable.Select. Neither keeps a connection between calls: each method opens its
 * own from the stored connection string and closes it on return, except the data-reader methods,
 * which hand the open connection to the returned reader. DbBase repeats the SQL Server helpers as
 * a standalone class.
 */
namespace Vsip.GroveKit
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Data.OleDb;
	using System.Data.SqlClient;

	public abstract class DataBase:IDataBase,IDisposable
	{
		/// <summary>
		/// Set once by the constructor and read by every subclass method to open a fresh
		/// connection; Dispose sets it to null, after which later calls have no connection string
		/// to use.
		/// </summary>
		protected string _connectionString;

		/// <summary>
		/// Provider hooks: ExecDataSet fills rows into the given EntityData, ExecDataReader returns
		/// an open reader, and DeriveParameters asks the server for a stored procedure's
		/// parameters.
		/// </summary>
		protected abstract int ExecDataSet(string commandText, EntityData entity,string tableName);
		protected abstract IDataReader ExecDataReader(string commandText);
		protected abstract ArrayList DeriveParameters(string spName);
		/// <summary>
		/// In both subclasses the EntityData queries name their result tables UserTables, the table
		/// name plus Columns, PFKs, SPs and execSQLResult.
		/// </summary>
		public abstract EntityData GetUserTables();
		public abstract EntityData GetTableItems(string tableName);
		public abstract string GetTableColumnDataType(string tableName, string columnName);
		public abstract EntityData GetPFKs(string tableName);
		public abstract EntityData execSQL(string strsql);
		public abstract EntityData GetSPs();
		public abstract ArrayList GetSPParameters(string spName);
		protected DataBase(string connectionString)
		{
			_connectionString=connectionString;
		}

		/// <summary>
		/// Escapes single quotes so a value can be placed inside a quoted literal.
		/// </summary>
		protected static string QuoteValue(string value)
		{
			// A null name passes through as null, and concatenating null into the query text
			// yields an empty literal ''.
			if(value==null)
				return null;
			// For example it's becomes it''s, which both SQL and DataTable.Select read back as
			// it's.
			return value.Replace("'","''");
		}

		/// <summary>
		/// Chooses the provider by a case-insensitive search for "provider=": "Provider=X;Data
		/// Source=y.db" gives an OleDataBase, and "Server=.;Database=d" gives a SqlDataBase. A null
		/// string throws NullReferenceException from ToLower.
		/// </summary>
		public static DataBase Instance(string connectionString)
		{

			if(connectionString.ToLower().IndexOf("provider=")>-1)
				return new OleDataBase(connectionString);
			else	
				return new SqlDataBase(connectionString);
		}
		/// <summary>
		/// Applies the same choice to the connection string returned by ToolUtil.
		/// </summary>
		public static DataBase Instance()
		{
			return Instance(ToolUtil.Instance().GetDbConnString());
		}
		/// <summary>
		/// Only clears the stored connection string; the object holds no connection or reader, so
		/// there is nothing else to release.
		/// </summary>
		public void Dispose()
		{
			_connectionString=null;
		}
	}

	public class SqlDataBase:DataBase
	{
		public SqlDataBase(string connectionString):base(connectionString)
		{
		}


		/// <summary>
		/// Returns the row count reported by Fill. Fill opens and closes the connection itself, so
		/// no explicit Open is needed. A null tableName lets the adapter use its default table
		/// name, "Table".
		/// </summary>
		protected override int ExecDataSet(string commandText, EntityData entity,string tableName)
		{
			int i=-1;
			using(SqlConnection conn = new SqlConnection(_connectionString))
			{
				using(SqlCommand cmd = new SqlCommand(commandText, conn))
				{
					SqlDataAdapter sqlda=new SqlDataAdapter(cmd);
					if(tableName==null)
						i=sqlda.Fill(entity);
					else
						i= sqlda.Fill(entity,tableName);
				}
			}
			return i;
		}
		protected override IDataReader ExecDataReader(string commandText)
		{
			// Created outside any using block so that it is not disposed when the method returns.
			SqlConnection conn = new SqlConnection(_connectionString);
			using ( SqlCommand cmd = new SqlCommand(commandText, conn)) 
			{
				// The connection stays open for the caller; closing the reader closes it.
				conn.Open();
				return cmd.ExecuteReader(CommandBehavior.CloseConnection);
			}
		}

		protected override ArrayList DeriveParameters(string spName)
		{
			using(SqlConnection conn = new SqlConnection(_connectionString))
			{
				using(SqlCommand cmd=new SqlCommand(spName,conn))
				{
					conn.Open();
					cmd.CommandType=CommandType.StoredProcedure;
					// Needs the connection opened above and CommandType.StoredProcedure; it
					// queries the server and fills cmd.Parameters.
					SqlCommandBuilder.DeriveParameters(cmd);
					// Drops the first derived entry, the @RETURN_VALUE parameter that
					// SqlCommandBuilder places first, so callers get only the declared parameters.
					// A procedure with no parameters therefore yields an empty list.
					cmd.Parameters.RemoveAt(0);
					// Copies the remaining parameters, in server order, into the list that
					// GetSPParameters returns.
					ArrayList arrayp=new ArrayList(cmd.Parameters.Count);
					for(int i=0;i<cmd.Parameters.Count;i++)
						arrayp.Add(cmd.Parameters[i]);
					return arrayp;
				}
			}
		}

		public override EntityData GetUserTables()
		{
			EntityData ds=new EntityData();
			// Keeps base tables and views and drops the two named system objects.
			ExecDataSet("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE (TABLE_NAME<>'sysconstraints' and TABLE_NAME<>'syssegments') and (TABLE_TYPE='BASE TABLE' or TABLE_TYPE='VIEW')" ,ds,"UserTables");
			return ds;
		}
		public override EntityData GetTableItems(string tableName)
		{
			EntityData ds=new EntityData();
			// Returns one row per column with its name, type name and maximum character length,
			// which is null for non-character types; for example, Orders gives a table named
			// OrdersColumns.
			string sqlstring="SELECT Column_Name,Data_Type,Character_maximum_length FROM INFORMATION_SCHEMA.Columns where Table_Name='"+QuoteValue(tableName)+"'";
			ExecDataSet(sqlstring,ds,tableName+"Columns");
			return ds;
		}
		public override string GetTableColumnDataType(string tableName, string columnName)
		{

			string sqlstring="SELECT Column_Name,Data_Type,Character_maximum_length FROM INFORMATION_SCHEMA.Columns where Table_Name='"+QuoteValue(tableName)+"' and Column_Name='" +QuoteValue(columnName) + "'";
			EntityData ds=new EntityData();
			ExecDataSet(sqlstring,ds,tableName+"ColumnType");
			// This default is returned when the column is not found or its type is not listed
			// below.
			string _type="string";
			if(ds.Tables[tableName+"ColumnType"].Rows.Count>0)
			{
				_type=ds.Tables[tableName+"ColumnType"].Rows[0]["Data_Type"].ToString();
				// Maps SQL Server type names to C# names: "nvarchar" gives string, "smallint"
				// gives int and "money" gives Decimal. An unlisted type such as "bigint" or "bit"
				// falls to the final else and also gives string.
				if(_type=="varchar" || _type=="nvarchar" || _type=="nchar" || _type=="char" || _type=="string")
					_type="string";
				else if(_type=="int" || _type=="tinyint" || _type=="smallint")
					_type="int";
				else if(_type=="smalldatetime" || _type=="datetime")
					_type="DateTime";
				else if(_type=="money")
					_type="Decimal";
				else if(_type=="float")
					_type="float";
				else
					_type="string";
				return _type;
			}
			else
				return _type;
		}
		
			
		public override EntityData GetPFKs(string tableName)
		{
			EntityData ds=new EntityData();
			// Returns all KEY_COLUMN_USAGE columns for the table's constraint columns, which
			// covers primary-key, foreign-key and unique constraints.
			string sqlstring= "select * from INFORMATION_SCHEMA.KEY_COLUMN_USAGE where table_name='"+QuoteValue(tableName)+"'";
			ExecDataSet(sqlstring,ds,"PFKs");
			return ds;

		}

		public override EntityData GetSPs()
		{
			EntityData ds=new EntityData();
			// Also returns each procedure's definition text, catalog, schema and creation time.
			string sqlstring="SELECT ROUTINE_NAME,ROUTINE_DEFINITION,ROUTINE_CATALOG,ROUTINE_SCHEMA,CREATED FROM INFORMATION_SCHEMA.ROUTINES WHERE (ROUTINE_TYPE = 'PROCEDURE') AND (ROUTINE_NAME not like 'dt_%') ORDER BY ROUTINE_NAME";
			ExecDataSet(sqlstring,ds,"SPs");
			return ds;
		}
		public override ArrayList GetSPParameters(string spName)
		{
			return DeriveParameters(spName);
		}

		public override EntityData execSQL(string strsql)
		{
			EntityData ds=new EntityData();
			// Runs the caller's SQL as given; by the adapter's naming rule, extra result sets land
			// in execSQLResult1, execSQLResult2 and so on.
			ExecDataSet(strsql, ds,"execSQLResult");
			return ds;
		}

	}

	public class OleDataBase:DataBase
	{
		public OleDataBase(string connectionString):base(connectionString)
		{
		}


		/// <summary>
		/// Follows the same flow as the SQL Server version, through the OLE DB adapter.
		/// </summary>
		protected override int ExecDataSet(string commandText, EntityData entity,string tableName)
		{
			int i=-1;
			using(OleDbConnection conn = new OleDbConnection(_connectionString))
			{
				using(OleDbCommand cmd = new OleDbCommand(commandText, conn))
				{
					OleDbDataAdapter sqlda=new OleDbDataAdapter(cmd);
					if(tableName==null)
						i=sqlda.Fill(entity);
					else
						i= sqlda.Fill(entity,tableName);
				}
			}
			return i;
		}
		protected override IDataReader ExecDataReader(string commandText)
		{
			// The caller must close the returned reader; with CloseConnection that also closes
			// this connection, which nothing else here closes.
			OleDbConnection conn = new OleDbConnection(_connectionString);
			using (OleDbCommand cmd = new OleDbCommand(commandText, conn)) 
			{
				conn.Open();
				return cmd.ExecuteReader(CommandBehavior.CloseConnection);
			}
		}

		protected override ArrayList DeriveParameters(string spName)
		{
			using(OleDbConnection conn = new OleDbConnection(_connectionString))
			{
				using(OleDbCommand cmd=new OleDbCommand(spName,conn))
				{
					conn.Open();
					cmd.CommandType=CommandType.StoredProcedure;
					OleDbCommandBuilder.DeriveParameters(cmd);
					// Drops the first derived parameter, as the SQL Server version does, before
					// copying the rest.
					cmd.Parameters.RemoveAt(0);
					ArrayList arrayp=new ArrayList(cmd.Parameters.Count);
					for(int i=0;i<cmd.Parameters.Count;i++)
						arrayp.Add(cmd.Parameters[i]);
					return arrayp;
				}
			}
		}

		public override EntityData GetUserTables()
		{
			using (OleDbConnection conn = new OleDbConnection(_connectionString)) 
			{
				conn.Open();
				// Null restrictions return schema rows for every table-like object the provider
				// reports, including system tables, and the Select below keeps only TABLE and
				// VIEW.
				DataTable userTable=conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables,null);
				// Clone copies the columns without rows. Matching rows are added by value because
				// a DataRow cannot belong to two tables.
				DataTable table =userTable.Clone();
				table.TableName = "UserTables";
				EntityData ds=new EntityData() ;
				DataRow[] rows = userTable.Select("TABLE_TYPE='TABLE' or TABLE_TYPE='VIEW'");
				foreach(DataRow row in rows)
				{
					table.Rows.Add(row.ItemArray);
				}
				ds.Tables.Add(table);
				return ds;
			}
		}
		public override EntityData GetTableItems(string tableName)
		{
			using (OleDbConnection conn = new OleDbConnection(_connectionString)) 
			{
				conn.Open();
				// Reads column metadata for every table, then filters in memory to one table and
				// orders the rows by ORDINAL_POSITION.
				DataTable columns=conn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns,null);
                EntityData ds = new EntityData();
				DataTable table=columns.Clone();
				table.TableName = tableName+"Columns";
				DataRow[] rows = columns.Select("TABLE_NAME='"+QuoteValue(tableName)+"'","ORDINAL_POSITION");
				// The clone is still empty, so its Data_Type column can be retyped to object; this
				// lets the rows below store an OleDbType name string in place of the provider's
				// numeric code.
				table.Columns["Data_Type"].DataType =typeof(object); 
				foreach(DataRow row in rows)
				{
					object[] items=row.ItemArray;
					// Enum.GetName turns the numeric code into its OleDbType member name, for
					// example "VarWChar"; a code with no matching member gives null.
					items[11] = Enum.GetName(typeof(OleDbType), row["Data_Type"]);
                    table.Rows.Add(items);
				}
                ds.Tables.Add(table);
                return ds;
			}
		}

		/// <summary>
		/// 定义类型名称的哈希表
		/// </summary>
		private static Hashtable htTypes;
		/// <summary>
		/// Looks the column up in the provider's column schema, turns its numeric type into an
		/// OleDbType name, maps that name to a code through htTypes, and maps the code to a .NET
		/// type name. A VarWChar column gives code 33 and "String", while a TinyInt column gives 14
		/// and "SByte". A missing column, or a name absent from htTypes, returns the lower-case
		/// default "string".
		/// </summary>
		public override string GetTableColumnDataType(string tableName, string columnName)
		{
			// Built on the first call and, because the field is static, shared by every
			// OleDataBase instance afterwards.
			if(htTypes==null)
			{
				htTypes=new Hashtable(72,0.5F);
				htTypes.Add("Empty",0);
                htTypes.Add("SmallInt",1);
                htTypes.Add("Integer",2);
                htTypes.Add("Single",3);
                htTypes.Add("Double",4);
                htTypes.Add("Currency",5);
                htTypes.Add("Date",6);
                htTypes.Add("BSTR",7);
                htTypes.Add("IDispatch",8);
                htTypes.Add("Error",9);
                htTypes.Add("Boolean",10);
                htTypes.Add("Variant",11);
                htTypes.Add("IUnknown",12);
                htTypes.Add("Decimal",13);
                htTypes.Add("TinyInt",14);
                htTypes.Add("UnsignedTinyInt",15);
                htTypes.Add("UnsignedSmallInt",16);
                htTypes.Add("UnsignedInt",17);
                htTypes.Add("BigInt",18);
                htTypes.Add("UnsignedBigInt",19);
                htTypes.Add("Filetime",20);
                htTypes.Add("Guid",21);
                htTypes.Add("Binary",22);
                htTypes.Add("Char",23);
                htTypes.Add("WChar",24);
                htTypes.Add("Numeric",25);
                htTypes.Add("DBDate",26);
                htTypes.Add("DBTime",27);
                htTypes.Add("DBTimeStamp",28);
                htTypes.Add("PropVariant",29);
                htTypes.Add("VarNumeric",30);
                htTypes.Add("VarChar",31);
                htTypes.Add("LongVarChar",32);
                htTypes.Add("VarWChar",33);
                htTypes.Add("VarBinary",34);
                htTypes.Add("LongVarBinary",35);


			}


			using (OleDbConnection conn = new OleDbConnection(_connectionString)) 
			{
				conn.Open();
				DataTable columns=conn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns,null);

				// Builds a Select filter on the schema table, with both names quoted so that an
				// apostrophe in a name stays inside the literal.
				string sqlstring="TABLE_NAME='"+QuoteValue(tableName)+"' and COLUMN_NAME='"+QuoteValue(columnName)+"'";
				DataRow[] rows=columns.Select(sqlstring);
				string _type="string";
				if(rows.Length>0)
				{
					string  oletype = Enum.GetName(typeof(OleDbType), rows[0]["Data_Type"]);

					if(oletype!=null && htTypes[oletype]!=null)
					{
					// Codes are the ones assigned in htTypes above, not the OleDbType enum values;
					// codes 0 and 9 throw NotSupportedException instead of returning a name.
					switch((int)htTypes[oletype])
					{
						case 0: // Empty
							throw new NotSupportedException("本版本Grove暂不支持此类型"); 
						case 1: // SmallInt
							_type="Int16";
							break;
						case 2: // Integer
							_type="Int32";
							break;
						case 3: // Single
							_type="Single";
							break;
						case 4: // Double
							_type="Double";
							break;
						case 5: // Currency
							_type="Decimal";
							break;
						case 6: // Date
							_type="DateTime";
							break;
						case 7: // String
							_type="String";
							break;
						case 8: // Object
							_type="Object";
							break;
						case 9: // Error
							throw new NotSupportedException("本版本Grove暂不支持此类型");
						case 10: // Bool
							_type="Boolean";
							break;
						case 11: // Object
							_type="Object";
							break;
						case 12: // Object
							_type="Object";
							break;
						case 13: // Decimal
							_type="Decimal";
							break;
						case 14: // SByte
							_type="SByte";
							break;
						case 15: // Byte
							_type="Byte";
							break;
						case 16: // UInt16
							_type="UInt16";
							break;
						case 17: // UInt32
							_type="UInt32";
							break;
						case 18: // Int64
							_type="Int64";
							break;
						case 19: // UInt64
							_type="UInt64";
							break;
						case 20: // DateTime
							_type="DateTime";
							break;
						case 21: // Guid
							_type="Guid";
							break;
						case 22: // ByteArray
							_type="Byte[]";
							break;
						case 23: // String
							_type="String";
							break;
						case 24: // String
							_type="String";
							break;
						case 25: // Decimal
							_type="Decimal";
							break;
						case 26: // DateTime
							_type="DateTime";
							break;
						case 27: // TimeSpan
							_type="TimeSpan";
							break;
						case 28: // DateTime
							_type="DateTime";
							break;
						case 29: // Object
							_type="Object";
							break;
						case 30: // Decimal
							_type="Decimal";
							break;
						case 31: // String
							_type="String";
							break;
						case 32: // String
							_type="String";
							break;
						case 33: // String
							_type="String";
							break;
						case 34: // ByteArray
							_type="Byte[]";
							break;
						case 35: // ByteArray
							_type="Byte[]";
							break;
						default:
							break;
					}
					}
					
				}
				return _type;

			}

		}
		
			
		public override EntityData GetPFKs(string tableName)
		{
			using (OleDbConnection conn = new OleDbConnection(_connectionString)) 
			{
				conn.Open();
				// Built by hand with three columns so that primary-key and foreign-key rows share
				// one shape.
				DataTable results=new DataTable("PFKs");
				DataTable primaryKeys=conn.GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys,null);
				DataRow[] rows  =primaryKeys.Select("TABLE_NAME='"+ QuoteValue(tableName) + "'");

				DataTable foreignKeys=conn.GetOleDbSchemaTable(OleDbSchemaGuid.Foreign_Keys,null);
				// Foreign keys are matched on the referencing side, so keys in other tables that
				// point at this table are not included.
				DataRow[] foreignKeyRows  =foreignKeys.Select("FK_TABLE_NAME='"+ QuoteValue(tableName) + "'");

				//column names
				results.Columns.Add("TABLE_NAME");
				results.Columns.Add("COLUMN_NAME");
				results.Columns.Add("CONSTRAINT_NAME");

				//add primary key columns to the result table
				foreach(DataRow row in rows)
				{
					// Primary-key rows come first, with PK_NAME as the constraint. A column that
					// is both a primary and a foreign key appears once in each part.
					object[] items=new object[3]{row["TABLE_NAME"],row["COLUMN_NAME"],row["PK_NAME"]};
					results.Rows.Add(items);
				}
				//add foreign key columns to the result table
				foreach(DataRow row in foreignKeyRows)
				{
					object[] items=new object[3]{row["FK_TABLE_NAME"],row["FK_COLUMN_NAME"],row["FK_NAME"]};
					results.Rows.Add(items);

				}
				EntityData ds=new EntityData();
				ds.Tables.Add(results);
				return ds;
			}


		}

		public override EntityData GetSPs()
		{
			using (OleDbConnection conn = new OleDbConnection(_connectionString)) 
			{
				conn.Open();
				// Returns the provider's procedures schema table with only its name changed, so
				// its columns are the provider's, not the ROUTINE_* columns of the SQL Server
				// version.
				DataTable userTable=conn.GetOleDbSchemaTable(OleDbSchemaGuid.Procedures,null);
				userTable.TableName="SPs";
				EntityData ds=new EntityData();
				ds.Tables.Add(userTable);
				
				return ds;
			}
		}
		public override ArrayList GetSPParameters(string spName)
		{
			return DeriveParameters(spName);
		}

		public override EntityData execSQL(string strsql)
		{
			EntityData ds=new EntityData();
			// Same as the SQL Server execSQL, run through the OLE DB adapter.
			ExecDataSet(strsql, ds,"execSQLResult");
			return ds;
		}

	}




	/// <summary>
	/// A SQL Server-only helper that exposes the same data methods as SqlDataBase publicly; it does
	/// not derive from DataBase.
	/// </summary>
	public class DbBase
	{
		private string _connectionString;
		private DbBase(string connectionString)
		{
			_connectionString=connectionString;
		}
		/// <summary>
		/// The constructor is private, so instances come only from this factory, which creates a
		/// new object on each call.
		/// </summary>
		public static DbBase Instance(string connectionString)
		{
			return new DbBase(connectionString);
		}
		public int ExecDataSet(string commandText, EntityData entity,string tableName)
		{
			int i=-1;
			using(SqlConnection conn = new SqlConnection(_connectionString))
			{
				using(SqlCommand cmd = new SqlCommand(commandText, conn))
				{
					SqlDataAdapter sqlda=new SqlDataAdapter(cmd);
					if(tableName==null)
						i=sqlda.Fill(entity);
					else
						i= sqlda.Fill(entity,tableName);
				}
			}
			return i;
		}
		/// <summary>
		/// Returns the concrete SqlDataReader; closing it closes the connection opened here.
		/// </summary>
		public SqlDataReader ExecDataReader(string commandText)
		{
			SqlConnection conn = new SqlConnection(_connectionString);
			using ( SqlCommand cmd = new SqlCommand(commandText, conn)) 
			{
				conn.Open();
				return cmd.ExecuteReader(CommandBehavior.CloseConnection);
			}
		}

		public ArrayList DeriveParameters(string spName)
		{
			using(SqlConnection conn = new SqlConnection(_connectionString))
			{
				using(SqlCommand cmd=new SqlCommand(spName,conn))
				{
					conn.Open();
					cmd.CommandType=CommandType.StoredProcedure;
					SqlCommandBuilder.DeriveParameters(cmd);
					// Drops the return-value parameter, as in SqlDataBase.
					cmd.Parameters.RemoveAt(0);
					ArrayList arrayp=new ArrayList(cmd.Parameters.Count);
					for(int i=0;i<cmd.Parameters.Count;i++)
						arrayp.Add(cmd.Parameters[i]);
					return arrayp;
				}
			}
		}

		/// <summary>
		/// Only clears the connection string; each method opens and closes its own connection.
		/// </summary>
		public void Dispose()
		{
			_connectionString=null;
		}
	}

}
