// The Grove Tool Kit window's previews and dialogs and the Entity Class Manager, against the sample
// database of the SQL Server stand-in.
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Vsip.GroveKit;
using Xunit;

public class ToolWindowTests
{
	static T Part<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
	}

	[Fact]
	public void EntityClassMarksKeysAndMapsTypes()
	{
		// Takes the column DataSet from GetTableItems, a namespace and the table name. The output
		// begins directly with the namespace line.
		string code = new EntityCodeBuilder(DataBase.Instance().GetTableItems("Orders"), "Sample.Data", "Orders").Generate();
		Assert.StartsWith("namespace Sample.Data", code);
		Assert.Contains("[DataTable(\"Orders\")]", code);
		Assert.Contains("[KeyField(\"OrderId\")]", code);
		Assert.Contains("[ForeignKeyField(\"CustomerId\")]", code);
		Assert.Contains("[DataField(\"OrderDate\")]", code);
		// Field types follow the same mapping as GetTableColumnDataType, so the decimal Amount
		// becomes a string property.
		Assert.Contains("\t\tint _OrderId;", code);
		Assert.Contains("\t\tDateTime _OrderDate;", code);
		Assert.Contains("\t\tfloat _Weight;", code);
		Assert.Contains("public string Amount", code);
	}

	[Fact]
	public void XmlDefinitionListsTheColumns()
	{
		string xml = new XmlDefCodeBuilder(DataBase.Instance().GetTableItems("Customers"), "Customers").Generate();
		Assert.Contains("<TableName>Customers</TableName>", xml);
		// The expected text is written with \r\n and converted to Environment.NewLine, so it
		// matches on any platform.
		Assert.Contains("\t<DataField Name=\"CustomerId\" MapName=\"CustomerId\" IsKey=\"false\" />\r\n\t<DataField Name=\"Name\"".Replace("\r\n", System.Environment.NewLine), xml);
		Assert.EndsWith("</DataFields>" + System.Environment.NewLine + "</Entity>", xml);
	}

	[Fact]
	public void PropFormOkSavesTheStringAndReloadsTheTables()
	{
		// The original string is restored in finally because OK writes the configuration that
		// every other test reads.
		string saved = ToolUtil.Instance().GetDbConnString();
		try
		{
			GroveToolsCTR ctr = new GroveToolsCTR(new VsIde.Dte("../../../../../stubs/VsIde/Sample", typeof(Sample.Customer)).Object);
			PropForm form = new PropForm(ctr);
			form.Show();
			// Appending a timeout keeps the string valid, so the table reload after OK can still
			// reach the database.
			Part<TextBox>(form, "connString").Text = saved + ";Connect Timeout=20";
			Part<Button>(form, "okButton").PerformClick();
			Assert.Equal(saved + ";Connect Timeout=20", ToolUtil.Instance().GetDbConnString());
			Assert.Contains("Orders", Part<ListBox>(ctr, "tablelist").Items.Cast<object>().Select(o => o.ToString()));
		}
		finally
		{
			ToolUtil.Instance().SaveDbConnString(saved);
		}
	}

	[Fact]
	public void CodePreviewAddsItsFileToTheSelectedFolder()
	{
		// Builds a fresh temporary project with an empty P.csproj and a Data folder, which the Dte
		// reports as selected.
		string project = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gk" + System.Guid.NewGuid().ToString("N"), "P");
		System.IO.Directory.CreateDirectory(project + "/Data");
		System.IO.File.WriteAllText(project + "/P.csproj", "");
		VsIde.Dte dte = new VsIde.Dte(project + "/Data", typeof(Sample.Customer));
		CodePreview preview = new CodePreview(new XmlDefCodeBuilder(DataBase.Instance().GetTableItems("Customers"), "Customers"), dte.Object);
		preview.Show();
		// The window title is the builder's file name.
		Assert.Equal("Customers.xml", preview.Text);
		Part<Button>(preview, "addButton").PerformClick();
		// Add writes the file into the selected folder and hands the DTE its path with
		// backslashes. The file holds exactly the preview text.
		Assert.Equal(new object[] { (project + "/Data/Customers.xml").Replace('/', '\\') }, dte.Added.ToArray());
		Assert.Equal(Part<TextBox>(preview, "codeText").Text, System.IO.File.ReadAllText(project + "/Data/Customers.xml"));
	}

	[Fact]
	public void NamespaceOfANestedFolderKeepsEachFolder()
	{
		string project = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gk" + System.Guid.NewGuid().ToString("N"), "P");
		System.IO.Directory.CreateDirectory(project + "/Data/Sub");
		System.IO.File.WriteAllText(project + "/P.csproj", "");
		EnvDTE._DTE dte = new VsIde.Dte(project + "/Data/Sub", typeof(Sample.Customer)).Object;
		// Both functions join the project name with every folder down to the selected one: P,
		// Data, Sub.
		Assert.Equal("P.Data.Sub", ToolUtil.GetCurrentNameSpace(dte));
		Assert.Equal("P.Data.Sub", ToolUtil.GetCurrentNameSpace2(dte));
	}

	[Fact]
	public void EntityClassManagerShowsTheSelectedTablesClass()
	{
		using(EntityClassManager manager = new EntityClassManager())
		{
			ListBox tables = Part<ListBox>(manager, "tableList");
			Assert.Contains("Customers", tables.Items.Cast<object>().Select(o => o.ToString()));
			// Choosing a table and then setting the namespace regenerates codeText, so the text
			// read afterwards reflects both changes.
			tables.SelectedItem = "Customers";
			Part<TextBox>(manager, "nameSpaceBox").Text = "Shop";
			string code = Part<TextBox>(manager, "codeText").Text;
			Assert.StartsWith("namespace Shop", code);
			Assert.Contains("public class Customers", code);
			Assert.Contains("[KeyField(\"CustomerId\")]", code);
		}
	}
}
