/*
 * Reads SQL Server schema details (user tables, columns, stored procedures, key columns) and runs
 * ad hoc queries through a DbBase built from the connection string that ToolUtil reads from the
 * tool's config file. Each query method fills a new EntityData under a fixed or table-derived
 * table name, and callers must use that name to find the rows. Instance returns a new object on
 * every call, and Dispose passes disposal on to the DbBase.
 */
using System;
using System.Data.SqlClient ;
using System.Data.OleDb ;
using System.Collections;
using System.Windows.Forms;
namespace Vsip.GroveKit
{
	public class SQLCommand
	{
		private DbBase db = null;
		private string connectionString = "";
		private SQLCommand()
		{
			connectionString = ToolUtil.Instance().GetDbConnString();
			db = DbBase.Instance(connectionString);
		}
		public static SQLCommand Instance()
		{
			return new SQLCommand();
		}
		/// <summary>
		/// Doubling each single quote lets the value sit inside a '...' SQL literal, e.g. O'Hara
		/// becomes O''Hara; null becomes an empty string.
		/// </summary>
		private static string Quote(string value)
		{
			return value == null ? "" : value.Replace("'", "''");
		}
		public EntityData GetUserTables()
		{
			EntityData e = new EntityData();
			// Only base tables are listed, so views are left out; rows land in the "UserTables"
			// table.
			db.ExecDataSet("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE='BASE TABLE'",e,"UserTables");
			return e;
		}
		public EntityData GetTableItems(string tableName)
		{
			EntityData e = new EntityData();
			string sql = "SELECT Column_Name,Data_Type,Character_maximum_length FROM INFORMATION_SCHEMA.Columns where Table_Name='" + Quote(tableName) + "'";
			// The result table is named after the input, e.g. "Orders" gives "OrdersColumns".
			db.ExecDataSet(sql,e,tableName + "Columns");
			return e;
		}
		public string GetTableColumnDataType(string tableName,string columnName)
		{
			string sql = "SELECT Column_Name,Data_Type,Character_maximum_length FROM INFORMATION_SCHEMA.Columns where Table_Name='" + Quote(tableName) + "' and Column_Name='" + Quote(columnName) + "'";
			EntityData e = new EntityData();
			db.ExecDataSet(sql,e,tableName + "ColumnType");
			// "string" is the fallback when no matching column row comes back.
			string dataType = "string";
			if(e.Tables[tableName + "ColumnType"].Rows.Count > 0)
			{
				dataType = e.Tables[tableName + "ColumnType"].Rows[0]["Data_Type"].ToString();
				// Maps SQL type names to C# type names, e.g. "smallint" gives "int" and "money"
				// gives "Decimal"; any unlisted type, such as "bit", also becomes "string".
				if(dataType == "varchar" || dataType == "nvarchar" || dataType == "nchar" || dataType == "char" || dataType == "string")
					dataType = "string";
				else if (dataType == "int" || dataType == "tinyint" || dataType == "smallint")
					dataType = "int";
				else if (dataType == "smalldatetime" || dataType == "datetime")
					dataType = "DateTime";
				else if (dataType == "money")
					dataType = "Decimal";
				else if (dataType == "float")
					dataType = "float";
				else
					dataType = "string";
				
				return dataType;
			}
			else
				return dataType;
		}
		public EntityData GetSPs()
		{
			EntityData e = new EntityData();
			// In LIKE the underscore matches any single character, so every name that starts with
			// "dt" and has at least one more character is excluded.
			string sql = "SELECT ROUTINE_NAME,ROUTINE_DEFINITION,ROUTINE_CATALOG,ROUTINE_SCHEMA,CREATED FROM INFORMATION_SCHEMA.ROUTINES WHERE (ROUTINE_TYPE = 'PROCEDURE') AND (ROUTINE_NAME not like 'dt_%') ORDER BY ROUTINE_NAME";
			db.ExecDataSet(sql,e,"SPs");
			return e;
		}
		public ArrayList GetSPParameters(string spName)
		{
			return db.DeriveParameters(spName);
		}
		public EntityData GetPFKs(string tableName)
		{
			EntityData e = new EntityData();
			// The COLUMN_NAME and CONSTRAINT_NAME columns of these rows are what ToolUtil.CheckPK
			// and CheckFK read.
			string sql = "select * from INFORMATION_SCHEMA.KEY_COLUMN_USAGE where table_name='" + Quote(tableName) + "'";
			db.ExecDataSet(sql,e,"PFKs");
			return e;
		}
		public EntityData execSQL(string strsql )
		{
			EntityData e = new EntityData();
			// The statement runs exactly as passed, with no quoting, and its rows go into
			// "execSQLResult".
			db.ExecDataSet(strsql,e,"execSQLResult");
			return e;
		}
		public void Dispose()
		{
			db.Dispose();
		}
	}
}
