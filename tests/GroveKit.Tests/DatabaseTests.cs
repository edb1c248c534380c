// The database jobs of the windows, through DataBase.Instance() and SQLCommand.Instance() with the connection
// string of GroveToolKit.config, against the SQL Server stand-in and its sample database
// (stubs/SqlServer/start.sh, stubs/SqlServer/sample.sql).
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Vsip.GroveKit;
using Xunit;

public class DatabaseTests
{
	/// <summary>
	/// The bracketed identifiers and the ORDER BY fix the rows both execSQL tests expect: orders
	/// 10, 11 and 12, each paired with its customer's name.
	/// </summary>
	const string Join = "SELECT [o].[OrderId],[c].[Name] FROM [Orders] [o] INNER JOIN [Customers] [c] ON [o].[CustomerId]=[c].[CustomerId] ORDER BY [o].[OrderId]";

	/// <summary>
	/// Turns one column into strings in row order so it can be compared with an array. A DBNull
	/// becomes the empty string, which is why some expected values further down end in a space.
	/// </summary>
	static string[] Column(DataTable table, string column)
	{
		return table.Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
	}

	[Fact]
	public void UserTablesAreTheSampleTablesAndView()
	{
		// GetUserTables returns a DataSet whose table is named "UserTables". The names are sorted
		// ordinally before comparing, so uppercase 'T' (84) sorts before lowercase 's' (115),
		// putting CustomerTotals ahead of Customers.
		DataTable tables = DataBase.Instance().GetUserTables().Tables["UserTables"];
		Assert.Equal(new[] { "CustomerTotals", "Customers", "Orders" }, Column(tables, "TABLE_NAME").OrderBy(n => n, System.StringComparer.Ordinal));
	}

	[Fact]
	public void TableItemsGiveNameTypeAndLength()
	{
		// The column metadata comes back in a table named after the table plus "Columns".
		DataTable columns = DataBase.Instance().GetTableItems("Customers").Tables["CustomersColumns"];
		// Character_maximum_length is null for int and datetime, so those rows end in a bare
		// space, for example "CustomerId int ".
		Assert.Equal(new[] { "CustomerId int ", "Name varchar 50", "City char 20", "Created datetime " },
			columns.Rows.Cast<DataRow>().Select(r => r["Column_Name"] + " " + r["Data_Type"] + " " + r["Character_maximum_length"]));
	}

	[Fact]
	public void ColumnDataTypeMapsSqlTypesToCodeTypes()
	{
		IDataBase db = DataBase.Instance();
		// Each call looks up one column and returns the type name that generated code uses, not
		// the SQL type name.
		Assert.Equal("int", db.GetTableColumnDataType("Orders", "OrderId"));
		Assert.Equal("DateTime", db.GetTableColumnDataType("Orders", "OrderDate"));
		Assert.Equal("float", db.GetTableColumnDataType("Orders", "Weight"));
		// decimal is not among the mapped types.
		Assert.Equal("string", db.GetTableColumnDataType("Orders", "Amount"));
	}

	[Fact]
	public void KeysTellPrimaryFromForeign()
	{
		// CheckPK and CheckFK each test one column against the "PFKs" table. OrderId is reported
		// only as primary, and CustomerId only as foreign.
		DataTable keys = DataBase.Instance().GetPFKs("Orders").Tables["PFKs"];
		Assert.True(ToolUtil.CheckPK("OrderId", keys));
		Assert.False(ToolUtil.CheckFK("OrderId", keys));
		Assert.True(ToolUtil.CheckFK("CustomerId", keys));
		Assert.False(ToolUtil.CheckPK("CustomerId", keys));
	}

	[Fact]
	public void StoredProceduresComeWithTheirText()
	{
		DataTable sps = DataBase.Instance().GetSPs().Tables["SPs"];
		// The names must come back in this order, so Rows[0] is AddCustomer, whose definition
		// holds the INSERT.
		Assert.Equal(new[] { "AddCustomer", "GetCustomerOrders" }, Column(sps, "ROUTINE_NAME"));
		Assert.Contains("INSERT INTO Customers", sps.Rows[0]["ROUTINE_DEFINITION"].ToString());
	}

	[Fact]
	public void ProcedureParametersLeaveOutTheReturnValue()
	{
		// The result is an ArrayList of SqlParameter. Exactly three entries are expected, with no
		// return-value entry, and @NewId keeps its Output direction.
		ArrayList parameters = DataBase.Instance().GetSPParameters("AddCustomer");
		Assert.Equal(new[] { "@Name Input VarChar", "@City Input Char", "@NewId Output Int" },
			parameters.Cast<SqlParameter>().Select(p => p.ParameterName + " " + p.Direction + " " + p.SqlDbType));
	}

	[Fact]
	public void QueryClassIsBuiltFromTheProcedureParameters()
	{
		// The builder takes the parameters, a namespace and the procedure name. The result class
		// is named after the procedure plus "_QueryResult".
		string code = new SPQueryCodeBuilder(DataBase.Instance().GetSPParameters("GetCustomerOrders"), "Shop", "GetCustomerOrders").Generate();
		Assert.Contains("[DataTable(\"GetCustomerOrders_QueryResult\",SelectStoredProcedure=\"GetCustomerOrders\")]", code);
		// Line endings are reduced to \n before matching, so the check holds for either CRLF or LF
		// output. Fields are indented by one tab and properties by two.
		Assert.Contains("\tint _CustomerId;\n\tDateTime _Since;\n\t\tpublic int CustomerId\n", code.Replace("\r\n", "\n"));
		Assert.Contains("\t\tpublic DateTime Since\n\t\t{\n\t\t\tget{return this._Since;}\n", code.Replace("\r\n", "\n"));
	}

	[Fact]
	public void BracketedJoinRuns()
	{
		// execSQL puts its rows in a table named "execSQLResult".
		DataTable result = DataBase.Instance().execSQL(Join).Tables["execSQLResult"];
		Assert.Equal(new[] { "10", "11", "12" }, Column(result, "OrderId"));
		Assert.Equal(new[] { "Alice", "Alice", "Bob" }, Column(result, "Name"));
	}

	[Fact]
	public void SqlCommandReadsTheJoin()
	{
		SQLCommand command = SQLCommand.Instance();
		DataTable result = command.execSQL(Join).Tables["execSQLResult"];
		// The command is disposed before the rows are checked. The rows stay readable because the
		// DataSet is filled completely before it is returned.
		command.Dispose();
		Assert.Equal(new[] { "Alice", "Alice", "Bob" }, Column(result, "Name"));
	}

	[Fact]
	public void DbBaseReaderReadsTheCustomers()
	{
		var names = new System.Collections.Generic.List<string>();
		// DbBase takes the connection string explicitly. The using block closes the reader after
		// every row has been read.
		using (SqlDataReader reader = DbBase.Instance(ToolUtil.Instance().GetDbConnString()).ExecDataReader("SELECT Name FROM Customers ORDER BY CustomerId"))
			while (reader.Read())
				names.Add(reader.GetString(0));
		Assert.Equal(new[] { "Alice", "Bob", "Carol" }, names);
	}

	[Fact]
	public void WrongConnectionStringThrows()
	{
		// The tool window answers this exception with "Please validate database connection string".
		IDataBase db = DataBase.Instance("Data Source=127.0.0.1,14330;Initial Catalog=GroveSample;User ID=grove;Password=wrong");
		// Creating the instance with the bad password does not throw. The SqlException only
		// appears once the first query needs the connection.
		Assert.Throws<SqlException>(() => db.GetUserTables());
	}
}
