// Stand-in for the Visual Studio .NET 2003 IDE (stubs/VsIde): a main window that creates and sites
// the real GroveKit package, routes its Tools menu commands through the package's
// IOleCommandTarget, hosts its tool windows each in a Form of its own, shows the package's About
// answers, and lists the files the tool windows add to the selected project.
// Usage, from the output folder:  MONO_IOMAP=all mono VsIde.exe <project-or-folder> <type>
// e.g.  MONO_IOMAP=all mono VsIde.exe ../../../Sample/Data Sample.Customer
extern alias GK;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GK::Microsoft.VisualStudio.OLE.Interop;
using GK::Microsoft.VisualStudio.Shell.Interop;

namespace VsIde
{
	public class Ide : Form, System.IServiceProvider, GK::Microsoft.VisualStudio.OLE.Interop.IServiceProvider, IVsUIShell
	{
		public static readonly Guid CmdSet=new Guid("c58b5dd7-249f-4813-86de-1006ac8227aa");
		public readonly GK::Vsip.GroveKit.GroveKit Package=new GK::Vsip.GroveKit.GroveKit();
		public readonly Dte Dte;
		public ArrayList Frames=new ArrayList();
		private MenuItem tools=new MenuItem("&Tools");
		private ListBox added=new ListBox();
		private StatusBar statusBar=new StatusBar();

		public Ide(Dte dte)
		{
			Dte=dte;
			Text="VsIde";
			ClientSize=new System.Drawing.Size(520, 260);
			tools.MenuItems.Add(new MenuItem("Grove Tool Kit", new EventHandler(Command)));
			tools.MenuItems[0].Tag=0x100u;
			tools.MenuItems.Add(new MenuItem("Grove Class Members", new EventHandler(Command)));
			tools.MenuItems[1].Tag=0x200u;
			tools.Popup+=new EventHandler(ToolsPopup);
			Menu=new MainMenu(new MenuItem[] {
				new MenuItem("&File", new MenuItem[] {new MenuItem("E&xit", new EventHandler(Exit))}),
				tools,
				new MenuItem("&Help", new MenuItem[] {new MenuItem("&About", new EventHandler(About))})});
			Label label=new Label();
			label.Dock=DockStyle.Top;
			label.Height=40;
			label.Text="Selection: "+Dte.Object.SelectedItems.Item(1).Name+", class "+
				((EnvDTE.CodeClass)Dte.Object.SelectedItems.SelectionContainer.Item(1)).FullName+"\nFiles added to the project:";
			added.Dock=DockStyle.Fill;
			Controls.Add(added);
			Controls.Add(label);
			Controls.Add(statusBar);
			Dte.StatusChanged=delegate(string text) { statusBar.Text=text; };
			Dte.FileAdded=delegate(string file) { added.Items.Add(file); };
			Package.SetSite(this);
		}

		[STAThread]
		static int Main(string[] args)
		{
			if(args.Length!=2)
			{
				Console.Error.WriteLine("usage: VsIde.exe <project-or-folder> <type>");
				return 1;
			}
			// As the IDE does, a command that throws is reported and the IDE goes on.
			Application.ThreadException+=delegate(object sender, System.Threading.ThreadExceptionEventArgs e) { MessageBox.Show(e.Exception.Message, "VsIde"); };
			Application.Run(new Ide(new Dte(args[0], Type.GetType(args[1], true))));
			return 0;
		}

		object System.IServiceProvider.GetService(Type serviceType)
		{
			if(serviceType==typeof(SVsUIShell))
				return this;
			if(serviceType==typeof(EnvDTE._DTE))
				return Dte.Object;
			return null;
		}

		/// <summary>Asks the package about one command, as the shell does for a menu.</summary>
		public int QueryStatus(Guid group, uint cmdID, out uint cmdf)
		{
			OLECMD[] cmds=new OLECMD[1];
			cmds[0].cmdID=cmdID;
			int hr=((IOleCommandTarget)Package).QueryStatus(ref group, 1, cmds, IntPtr.Zero);
			cmdf=cmds[0].cmdf;
			return hr;
		}

		public int Exec(Guid group, uint cmdID)
		{
			return ((IOleCommandTarget)Package).Exec(ref group, cmdID, 0, IntPtr.Zero, IntPtr.Zero);
		}

		private void ToolsPopup(object sender, EventArgs e)
		{
			foreach(MenuItem item in tools.MenuItems)
			{
				uint cmdf;
				item.Enabled=QueryStatus(CmdSet, (uint)item.Tag, out cmdf)==0 && (cmdf&(uint)OLECMDF.OLECMDF_ENABLED)!=0;
			}
		}

		private void Command(object sender, EventArgs e)
		{
			Exec(CmdSet, (uint)((MenuItem)sender).Tag);
		}

		private void About(object sender, EventArgs e)
		{
			string name, id, details;
			IVsInstalledProduct product=(IVsInstalledProduct)Package;
			product.OfficialName(out name);
			product.ProductID(out id);
			product.ProductDetails(out details);
			MessageBox.Show(this, name+" "+id+"\n"+details, "About");
		}

		private void Exit(object sender, EventArgs e)
		{
			Close();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			e.Cancel=!Package.CanClose();
			base.OnClosing(e);
		}

		protected override void OnClosed(EventArgs e)
		{
			Package.Dispose();
			base.OnClosed(e);
		}

		/// <summary>
		/// Sites the pane and docks its control in a Form of its own; no HWND parenting, so
		/// CreatePaneWindow is not called.
		/// </summary>
		public void CreateToolWindow(uint grfCTW, uint dwToolWindowId, object punkTool, ref Guid rclsidTool,
			ref Guid rguidPersistenceSlot, ref Guid rguidAutoActivate, GK::Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp,
			string pszCaption, out int pfDefaultPosition, out IVsWindowFrame ppWindowFrame)
		{
			((IVsWindowPane)punkTool).SetSite(this);
			Frame frame=new Frame((Control)punkTool, pszCaption);
			Frames.Add(frame);
			pfDefaultPosition=0;
			ppWindowFrame=frame;
		}
	}

	/// <summary>A tool window frame: closing its Form by hand only hides it, as for a tool window.</summary>
	public class Frame : IVsWindowFrame
	{
		public readonly Form Form=new Form();
		private bool closing;

		public Frame(Control pane, string caption)
		{
			Form.Text=caption;
			Form.ClientSize=pane.Size;
			pane.Dock=DockStyle.Fill;
			Form.Controls.Add(pane);
			Form.Closing+=delegate(object sender, CancelEventArgs e)
			{
				if(!closing)
				{
					e.Cancel=true;
					Form.Hide();
				}
			};
		}

		public void Show()
		{
			Form.Show();
			Form.Activate();
		}

		public void CloseFrame(uint grfSaveOptions)
		{
			closing=true;
			Form.Close();
		}
	}
}
