// Stand-in for the Visual Studio .NET 2003 SDK (Microsoft.VisualStudio.Shell.Interop,
// Microsoft.VisualStudio.OLE.Interop and Microsoft.VisualStudio.VSIP.Helper), compiled into
// GroveKit.dll by src/GroveKit.csproj: only the members
// GroveKit calls or implements, with the VS 2003 signatures it uses. The host side (SetSite,
// IOleCommandTarget, Dispose) is what the stand-in IDE in stubs/VsIde drives.
using System;

namespace Microsoft.VisualStudio.OLE.Interop
{
	/// <summary>
	/// This is empty here, whereas the real OLE IServiceProvider declares QueryService; the real
	/// IStream below also has stream methods that this one lacks.
	/// </summary>
	public interface IServiceProvider
	{
	}

	public interface IStream
	{
	}

	public struct OLECMD
	{
		public uint cmdID;
		public uint cmdf;
	}

	/// <summary>
	/// Only SUPPORTED and ENABLED are kept, with their real values; the real OLECMDF also has
	/// LATCHED, NINCHED, INVISIBLE and DEFHIDEONCTXTMENU.
	/// </summary>
	[Flags]
	public enum OLECMDF
	{
		OLECMDF_SUPPORTED=1,
		OLECMDF_ENABLED=2
	}

	/// <summary>
	/// Only hwnd and message of the real MSG are kept; the real MSG also carries wParam, lParam,
	/// time and pt.
	/// </summary>
	public struct MSG
	{
		public IntPtr hwnd;
		public uint message;
	}

	public struct SIZE
	{
		public int cx;
		public int cy;
	}

	/// <summary>The host's way into a package's commands.</summary>
	public interface IOleCommandTarget
	{
		int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText);
		int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut);
	}
}

namespace Microsoft.VisualStudio.Shell.Interop
{
	using Microsoft.VisualStudio.OLE.Interop;

	public interface SVsUIShell
	{
	}

	public enum __VSCREATETOOLWIN
	{
		CTW_fInitNew=1
	}

	public enum __FRAMECLOSE
	{
		FRAMECLOSE_NoSave=0,
		FRAMECLOSE_SaveIfDirty=1
	}

	public interface IVsWindowFrame
	{
		void Show();
		void CloseFrame(uint grfSaveOptions);
	}

	public interface IVsWindowPane
	{
		void SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp);
		void CreatePaneWindow(IntPtr hwndParent, int x, int y, int cx, int cy, out IntPtr hwnd);
		int GetDefaultSize(SIZE[] pSize);
		void ClosePane();
		int LoadViewState(IStream pStream);
		int SaveViewState(IStream pStream);
		int TranslateAccelerator(MSG[] lpmsg);
	}

	public interface IVsUIShell
	{
		void CreateToolWindow(uint grfCTW, uint dwToolWindowId, object punkTool, ref Guid rclsidTool,
			ref Guid rguidPersistenceSlot, ref Guid rguidAutoActivate, Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp,
			string pszCaption, out int pfDefaultPosition, out IVsWindowFrame ppWindowFrame);
	}

	public interface IVsInstalledProduct
	{
		void IdBmpSplash(out uint pIdBmp);
		void OfficialName(out string pbstrName);
		void ProductID(out string pbstrPID);
		void ProductDetails(out string pbstrProductDetails);
		void IdIcoLogoForAboutbox(out uint pIdIco);
	}
}

namespace Microsoft.VisualStudio.VSIP.Helper
{
	using Microsoft.VisualStudio.OLE.Interop;

	/// <summary>
	/// Base of a package: the host sites it (SetSite runs Initialize), routes commands through
	/// IOleCommandTarget to QueryStatus and Exec, asks CreateTool for a frame and disposes it.
	/// </summary>
	public abstract class Package : IOleCommandTarget, IDisposable
	{
		private System.IServiceProvider site;

		public void SetSite(System.IServiceProvider serviceProvider)
		{
			site=serviceProvider;
			Initialize();
		}

		protected virtual void Initialize()
		{
		}

		protected virtual void ResetDefaults(uint flags)
		{
		}

		protected virtual void CreateTool(ref Guid persistenceSlot)
		{
		}

		protected virtual bool QueryClose()
		{
			return true;
		}

		protected virtual int QueryStatus(ref Guid guidCmdGroup, uint cmds, OLECMD[] prgCmds, IntPtr pCmdText)
		{
			return unchecked((int)0x80040104);
		}

		protected virtual int Exec(ref Guid guidCmdGroup, uint cmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			return unchecked((int)0x80040104);
		}

		protected object GetService(Type serviceType)
		{
			return site==null ? null : site.GetService(serviceType);
		}

		int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
		{
			return QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
		}

		int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			return Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
		}

		/// <summary>The host asks before shutting down; the package may refuse.</summary>
		public bool CanClose()
		{
			return QueryClose();
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			site=null;
		}
	}

	/// <summary>
	/// These registration attributes discard every argument, whereas the real ones keep them for
	/// registering the package.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class InstalledProductRegistrationAttribute : Attribute
	{
		public InstalledProductRegistrationAttribute(bool useInterface) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DefaultRegistryRootAttribute : Attribute
	{
		public DefaultRegistryRootAttribute(string root) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class RegisterLoadKeyAttribute : Attribute
	{
		public RegisterLoadKeyAttribute(string minimumEdition, string productVersion, string productName, string companyName, short resourceId) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ProvideMenuResourceAttribute : Attribute
	{
		public ProvideMenuResourceAttribute(short resourceId, int version) { }
	}
}
