/*
 * Contract for a disposable database source returning EntityData from GetUserTables,
 * GetTableItems, GetPFKs, GetSPs and execSQL, plus a column's data type name.
 */
using System;
using System.Data.OleDb;
using System.Collections;

namespace Vsip.GroveKit
{	
	public interface IDataBase: IDisposable
	{		
		EntityData GetUserTables();

		EntityData GetTableItems(string tableName);

		string GetTableColumnDataType(string tableName,string columnName);

		EntityData GetPFKs(string tableName);

		EntityData execSQL(string strsql);

		EntityData GetSPs();

		ArrayList GetSPParameters(string spName);
	}
}
