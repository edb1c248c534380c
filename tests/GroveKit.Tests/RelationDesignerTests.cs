/*
 * Drives the relationship query designer the way a user would: tables are added by name, moved by
 * dragging their headers, and related by dragging from one table's field rows onto another, which
 * opens a detail dialog that a timer answers. The designer's TableDefs and RelationDefs lists hold
 * the diagram, and each change rewrites the owning window's sqlText, which the tests compare and
 * then run through runButton into resultGrid. The code builders read the same two lists to produce
 * the relation entity class and its XML definition. The last test checks that UMLShow.Draw shifts
 * each actor by the origin it is given.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Vsip.GroveKit;
using Vsip.GroveKit.SQLView;
using Vsip.GroveKit.UMLView;
using Xunit;

namespace GroveKit.Tests
{
	// "Build Relationship Query": the diagram inside EntityRelationQueryBuilder, driven with
	// its own mouse handlers and dialogs, against the sample database.
	public class RelationDesignerTests : IDisposable
	{
		static readonly string NL = Environment.NewLine;
		/// <summary>
		/// The window under test. Open creates it, and xUnit calls Dispose after each test.
		/// </summary>
		EntityRelationQueryBuilder w;

		public void Dispose() => w?.Dispose();

		RelationBuilderHelpForm Open()
		{
			w = new EntityRelationQueryBuilder(null);
			// Showing the window creates its child controls, so the designer can be found by name.
			w.Show();
			return (RelationBuilderHelpForm)w.Controls.Find("RelationBuilderHelpForm", true)[0];
		}

		static Control Find(Form f, string name) => f.Controls.Find(name, true)[0];

		/// <summary>
		/// Invokes the protected OnMouse handler by reflection with a left-button event, so the
		/// coordinates are in the control's own client space.
		/// </summary>
		static void Mouse(Control c, string what, int x, int y) =>
			typeof(Control).GetMethod("OnMouse" + what, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });

		static void Drag(Control c, int x1, int y1, int x2, int y2)
		{
			// Down, Move and Up in this order make one drag. A drag that ends where it started
			// acts as a click.
			Mouse(c, "Down", x1, y1);
			Mouse(c, "Move", x2, y2);
			Mouse(c, "Up", x2, y2);
		}

		// Drags from a table's field rows onto another table and answers the detail dialog that opens
		// with CustomerId = CustomerId.
		static void Relate(Control d, int x1, int y1, int x2, int y2)
		{
			// The timer is started before the drag because the detail dialog appears while
			// mouse-up is being handled. It stops on the first tick that finds the dialog, so each
			// call answers exactly one dialog.
			var t = new Timer { Interval = 50 };
			t.Tick += (s, e) =>
			{
				foreach (Form f in Application.OpenForms)
					if (f is RelationDetailHelpForm)
					{
						t.Stop();
						((ComboBox)Find(f, "leftField")).SelectedItem = "CustomerId";
						((ComboBox)Find(f, "rightField")).SelectedItem = "CustomerId";
						((Button)Find(f, "okButton")).PerformClick();
						return;
					}
			};
			t.Start();
			Drag(d, x1, y1, x2, y2);
		}

		// Customers at (0,0), Orders at (10,10) moved by its header to (210,10), then related to Customers.
		RelationBuilderHelpForm Related()
		{
			var d = Open();
			d.AddTableDef("Customers");
			d.AddTableDef("Orders");
			// Orders was placed at (10,10), so (15,15) is on its header. Moving it 200 pixels
			// right leaves it at (210,10), clear of Customers.
			Drag(d, 15, 15, 215, 15);
			// Starts on Orders' field rows at y=40 and drops inside Customers at x=5, so Orders
			// becomes the FROM table.
			Relate(d, 215, 40, 5, 40);
			return d;
		}

		[Fact]
		public void SqlTextFollowsTablesRelationFieldsAndJoinType()
		{
			var d = Related();
			var orders = (TableDef)d.TableDefs[1];
			Assert.Equal("Orders", orders.Alias);
			Assert.Equal(new Point(210, 10), orders.Position);

			// Checking OrderId and Amount and pressing OK replaces * with those two columns, in
			// that order.
			var tp = new TablePropertyForm(orders, d);
			tp.Show();
			var fields = (CheckedListBox)Find(tp, "fieldList");
			fields.SetItemChecked(fields.Items.IndexOf("OrderId"), true);
			fields.SetItemChecked(fields.Items.IndexOf("Amount"), true);
			((Button)Find(tp, "okButton")).PerformClick();

			// Closing the relation dialog after choosing RIGHT OUTER JOIN changes the join keyword
			// in sqlText.
			var rp = new RelationPropertyHelpForm((RelationDef)d.RelationDefs[0], d);
			rp.Show();
			((ComboBox)Find(rp, "joinType")).SelectedItem = "RIGHT OUTER JOIN";
			((Button)Find(rp, "closeButton")).PerformClick();

			Assert.Equal("SELECT [Orders].[OrderId],[Orders].[Amount] " + NL + "FROM [Orders] " + NL +
				"RIGHT OUTER JOIN [Customers] ON [Orders].[CustomerId] = [Customers].[CustomerId]", Find(w, "sqlText").Text);

			((Button)Find(w, "runButton")).PerformClick();
			var rows = (System.Data.DataTable)((DataGrid)Find(w, "resultGrid")).DataSource;
			Assert.Equal(4, rows.Rows.Count);
		}

		// Customers_1 related to Orders, whose alias is already joined, then to Customers: a triangle.
		[Fact]
		public void LaterRelationJoinsOnlyItsNewTableKeepingTheOuterSide()
		{
			var d = Related();
			d.AddTableDef("Customers");
			// Moves the new table 200 pixels down, below the others.
			Drag(d, 15, 15, 15, 215);
			// Relates the new table first to Orders, then to Customers. Both relations fold into a
			// single join on Customers_1, joined by AND.
			Relate(d, 15, 240, 215, 40);
			Relate(d, 15, 240, 5, 40);
			((RelationDef)d.RelationDefs[1]).RelationType = "LEFT OUTER JOIN";
			d.SetParentFormSQLText();
			Assert.Equal("SELECT * " + NL + "FROM [Orders] " + NL + "INNER JOIN [Customers] ON [Orders].[CustomerId] = [Customers].[CustomerId] " + NL +
				"RIGHT OUTER JOIN [Customers] [Customers_1] ON [Customers_1].[CustomerId] = [Orders].[CustomerId] AND [Customers_1].[CustomerId] = [Customers].[CustomerId]",
				Find(w, "sqlText").Text);
			((Button)Find(w, "runButton")).PerformClick();
			Assert.Equal(4, ((System.Data.DataTable)((DataGrid)Find(w, "resultGrid")).DataSource).Rows.Count);
		}

		[Fact]
		public void TableAddedTwiceGetsNumberedAlias()
		{
			var d = Open();
			d.AddTableDef("Orders");
			d.AddTableDef("Orders");
			// Adding the same table twice gives TableDefs[0] the alias Orders_1. Without a
			// relation, the two are combined by CROSS JOIN.
			Assert.Equal("Orders_1", ((TableDef)d.TableDefs[0]).Alias);
			Assert.Equal("SELECT * " + NL + "FROM [Orders] [Orders_1] " + NL + "CROSS JOIN [Orders]", Find(w, "sqlText").Text);
		}

		[Fact]
		public void DeletingTableDropsAllItsRelations()
		{
			var d = Related();
			d.AddTableDef("Customers");
			Drag(d, 15, 15, 15, 215);
			// Also relates Orders to the second Customers, so Orders takes part in both relations.
			Relate(d, 215, 40, 15, 240);
			Assert.Equal(2, d.RelationDefs.Count);

			// A zero-length drag on Orders' header selects it for the private delete handler
			// called next.
			Drag(d, 215, 15, 215, 15);
			typeof(RelationBuilderHelpForm).GetMethod("OnDelete", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(d, new object[] { null, EventArgs.Empty });
			// Both relations involve Orders, so both are removed, and the two remaining Customers
			// tables fall back to CROSS JOIN.
			Assert.Empty(d.RelationDefs);
			Assert.Equal("SELECT * " + NL + "FROM [Customers] [Customers_1] " + NL + "CROSS JOIN [Customers]", Find(w, "sqlText").Text);
		}

		[Fact]
		public void RelationEntityClassAndXmlComeFromDiagram()
		{
			var d = Related();
			((TableDef)d.TableDefs[1]).SelectAllFields();

			// SelectAllFields on Orders is what brings OrderDate and Weight into the output. The
			// class attribute names the first table plus "RelationQuery".
			string cs = new RelationEntityQueryCodeBuilder("OrderQuery", "Sample", d.RelationDefs, d.TableDefs).Generate();
			Assert.Contains("[RelationTable(\"OrdersRelationQuery\",BeginWithTable=\"Orders\")]", cs);
			Assert.Contains("[RelationReflect(\"Orders\",\"Customers\")]" + NL + "\t\t[RelationField(\"CustomerId\",\"CustomerId\")]", cs);
			Assert.Contains("[DataField(\"OrderDate\",TableName=\"Orders\")]" + NL + "\t\tpublic DateTime OrderDate", cs);

			var xmlBuilder = new RelationXmlDefQueryCodeBuilder("OrderQuery", "Sample", d.RelationDefs, d.TableDefs);
			// The file name is the class name plus ".xml", and it is known before Generate runs.
			Assert.Equal("OrderQuery.xml", xmlBuilder.CurrentFileName);
			string xml = xmlBuilder.Generate();
			Assert.Contains("<TableName>OrderQuery</TableName>", xml);
			Assert.Contains("<RelationReflect Table=\"Orders\" SourceTable=\"Customers\">" + NL +
				"\t\t<Relation Field=\"CustomerId\" SourceField=\"CustomerId\" Compare=\"=\" />", xml);
			Assert.Contains("<DataField TableName=\"Orders\" Name=\"Weight\" MapName=\"Weight\" />", xml);
		}

		[Fact]
		public void UmlShowDrawsActor()
		{
			var bmp = new Bitmap(40, 60);
			var uml = new UMLShow();
			uml.Actors.Add(new Actor { Position = new Point(10, 10) });
			// On a 40 by 60 bitmap, an actor at (10,10) drawn with an empty origin covers pixel
			// (16,28).
			uml.Draw(Graphics.FromImage(bmp), Point.Empty);
			Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(16, 28).ToArgb());
			bmp = new Bitmap(40, 60);
			uml.Actors[0] = new Actor { Position = new Point(0, 10) };
			// The actor sits 10 pixels further left but is drawn with origin (10,0). The same
			// pixel turning black shows that Draw adds the origin to each position.
			uml.Draw(Graphics.FromImage(bmp), new Point(10, 0));
			Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(16, 28).ToArgb());
		}
	}
}
