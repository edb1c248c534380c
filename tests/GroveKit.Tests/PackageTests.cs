// The package as the stand-in IDE (stubs/VsIde) drives it: command routing to the tool windows, and
// the Class Members window over the stand-in's CodeClass of the sample class.
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Vsip.GroveKit;
using VsIde;
using Xunit;

public class PackageTests
{
	/// <summary>
	/// Climbs five levels from the test output directory to the repository root, then into the
	/// sample project.
	/// </summary>
	static readonly string SampleProject = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/VsIde/Sample");

	static T Part<T>(object owner, string name)
	{
		// Reads a private instance field by name through reflection. A wrong name fails with a
		// null reference, and a wrong type fails at the cast.
		return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
	}

	[Fact]
	public void CommandsOpenTheirWindowsOnce()
	{
		// The Dte is built over the sample project with Sample.Customer as the selected class.
		Ide ide = new Ide(new Dte(SampleProject, typeof(Sample.Customer)));
		try
		{
			uint cmdf;
			// Each command is queried and then executed twice. The second Exec must also succeed,
			// and the frame count below shows it reused the open window instead of adding another.
			foreach (uint cmd in new uint[] { 0x100, 0x200 })
			{
				Assert.Equal(0, ide.QueryStatus(Ide.CmdSet, cmd, out cmdf));
				Assert.Equal(3u, cmdf);
				Assert.Equal(0, ide.Exec(Ide.CmdSet, cmd));
				Assert.Equal(0, ide.Exec(Ide.CmdSet, cmd));
			}
			// One frame per command, in the order the commands were executed.
			Frame[] frames = ide.Frames.Cast<Frame>().ToArray();
			Assert.Equal(new[] { "Grove Tool Kit", "Grove Class Members" }, frames.Select(f => f.Form.Text));
			Assert.All(frames, f => Assert.True(f.Form.Visible));
			// The Class Members window opens on the selected class.
			Assert.Equal(8, Part<ListView>(frames[1].Form.Controls[0], "classMemberView").Items.Count);

			// An id outside the two handled ones gets an error code with the flags cleared. A
			// random command set GUID gets a different error code from both QueryStatus and Exec.
			Assert.Equal(unchecked((int)0x80040100), ide.QueryStatus(Ide.CmdSet, 0x300, out cmdf));
			Assert.Equal(0u, cmdf);
			Assert.Equal(unchecked((int)0x80040100), ide.Exec(Ide.CmdSet, 0x300));
			Assert.Equal(unchecked((int)0x80040104), ide.QueryStatus(Guid.NewGuid(), 0x100, out cmdf));
			Assert.Equal(unchecked((int)0x80040104), ide.Exec(Guid.NewGuid(), 0x100));
		}
		finally
		{
			// The package and every frame's form are disposed even when an assertion fails.
			ide.Package.Dispose();
			foreach (Frame f in ide.Frames)
				f.Form.Dispose();
		}
	}

	[Fact]
	public void ClassMembersListSortAndShowProperties()
	{
		ClassMembers members = new ClassMembers();
		// CreateControl creates the control's handles without showing it.
		members.CreateControl();
		members.FillMembers(Dte.CodeClassOf(typeof(Sample.Customer)));
		ListView view = Part<ListView>(members, "classMemberView");
		Func<int, string[]> column = c => view.Items.Cast<ListViewItem>().Select(i => i.SubItems[c].Text).ToArray();
		// Members start grouped by kind (variables, then properties, then functions), each in
		// declaration order.
		Assert.Equal(new[] { "Variable", "Variable", "Variable", "Property", "Property", "Property", "Function", "Function" }, column(0));
		Assert.Equal(new[] { "id", "company", "created", "CustomerId", "CompanyName", "Since", "Save", "Validate" }, column(1));

		ToolBar toolBar = Part<ToolBar>(members, "toolBar1");
		MethodInfo click = typeof(ClassMembers).GetMethod("toolBar1_ButtonClick", BindingFlags.NonPublic | BindingFlags.Instance);
		// Finds a toolbar button by its tooltip and invokes the private click handler directly
		// with that button.
		Action<string> press = tip => click.Invoke(members, new object[] { toolBar, new ToolBarButtonClickEventArgs(toolBar.Buttons.Cast<ToolBarButton>().First(b => b.ToolTipText == tip)) });
		press("Order by type");
		// Sorting by type orders the kind column alphabetically.
		Assert.Equal(new[] { "Function", "Function", "Property", "Property", "Property", "Variable", "Variable", "Variable" }, column(0));
		press("Order by ABC");
		// The name sort ignores case: "company" comes before "CompanyName", and "id" before
		// "Save".
		Assert.Equal(new[] { "company", "CompanyName", "created", "CustomerId", "id", "Save", "Since", "Validate" }, column(1));

		// Selecting a property fills the text box with its type and name, then one line per
		// attribute.
		view.Items.Cast<ListViewItem>().First(i => i.SubItems[1].Text == "CustomerId").Selected = true;
		string nl = Environment.NewLine;
		Assert.Equal("int CustomerId" + nl + "Description" + nl + "Browsable", Part<RichTextBox>(members, "richTextBox1").Text);
	}
}
