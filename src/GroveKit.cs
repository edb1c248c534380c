/*
 * Runs as a shell package that opens two tool windows from menu commands. Exec maps each command
 * ID in the package's command group to a Show method. Each Show method creates its frame on first
 * use through CreateTool, which hands the shell a new control and stores the returned frame in a
 * field; later calls reuse that frame. QueryStatus reports both commands as enabled and returns
 * error codes for other commands or groups, and the IVsInstalledProduct members supply About-box
 * details.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.VSIP.Helper;
using System.Windows.Forms;

namespace Vsip.GroveKit
{	
	[InstalledProductRegistration(true)]
	[DefaultRegistryRoot(@"Software\Microsoft\VisualStudio\7.1")]
	[RegisterLoadKey("Standard","1.0","GroveKit","Brarano",1)]
	[ProvideMenuResource(1000,1)]
	[Guid("32ac8551-099d-41bd-9704-2038a5074110")] 
	public class GroveKit : Package  , IVsInstalledProduct
	{
		/// <summary>
		/// Frame of the Grove Tool Kit window; null until CreateTool fills it through the out
		/// argument of CreateToolWindow.
		/// </summary>
		private IVsWindowFrame  windowFrame=null;
		/// <summary>
		/// Frame of the Grove Class Members window, set the same way by the member-view branch of
		/// CreateTool.
		/// </summary>
		private IVsWindowFrame  memberViewFrame=null;

        [DllImport("user32.dll")]
        static extern int MessageBox(int hWnd, string msg, string title, int type);
        // -------------------------------Constructor-----------------------------------------
		public GroveKit() : base()
		{			
		}

		#region Class Members
		/// <summary>
		/// Creates the member view on the first call; if CreateTool left the frame null, this
		/// throws instead of calling Show on null.
		/// </summary>
		private void ShowClassMemberView()
		{
			if(memberViewFrame==null)
			{
				CreateTool(ref GuidList.guidMemberViewWindowPersistance);
				if(null==memberViewFrame)
					throw new Exception("Failed to create tool");
			}
			memberViewFrame.Show();
		}
		#endregion
		#region GroveToolsCTR
		/// <summary>
		/// Same lazy pattern as ShowClassMemberView, for the Grove Tool Kit window.
		/// </summary>
		private void ShowToolWindow()
		{
			if(null==windowFrame)
			{
				CreateTool(ref GuidList.guidToolWindowPersistance);
				if(null==windowFrame)
					throw new Exception("Failed to create tool");
			}
			windowFrame.Show();
		}
		#endregion
		
		#region "Package Member Overrides"
		protected override void Initialize()
		{
			base.Initialize();
		}
		
		protected override void ResetDefaults(uint flags)
		{
		}
		
		/// <summary>
		/// Chooses a branch by comparing the slot GUID with the two persistence GUIDs; any other
		/// GUID throws NotSupportedException.
		/// </summary>
		protected override void CreateTool(ref System.Guid guidPersistenceSlot)
		{
			if(guidPersistenceSlot==GuidList.guidToolWindowPersistance)
			{
				GroveToolsCTR wind=new GroveToolsCTR();
				int hr;
				Guid persSlot=GuidList.guidToolWindowPersistance;
				Guid cGuid=Guid.Empty;
				IVsUIShell uiShell=(IVsUIShell)GetService(typeof(SVsUIShell));
				// Empty GUIDs are passed for the command UI and tool type; the new frame arrives
				// in windowFrame through the out argument.
				uiShell.CreateToolWindow(	(uint)__VSCREATETOOLWIN.CTW_fInitNew,
					0,
					wind, 
					ref cGuid, 
					ref persSlot,
					ref cGuid, 
					null,	
					"Grove Tool Kit",
					out hr,
					out windowFrame);
				// The control receives its frame and the DTE automation object only after the
				// window has been created.
				wind.Frame=windowFrame;
				wind.ApplicationObject=(EnvDTE._DTE)GetService(typeof(EnvDTE._DTE));//--Init the application object value.
			}
			else if(guidPersistenceSlot==GuidList.guidMemberViewWindowPersistance)
			{
				ClassMembers wind=new ClassMembers();
				int hr;
				Guid persSlot=GuidList.guidMemberViewWindowPersistance;
				Guid cGuid=Guid.Empty;
				IVsUIShell uiShell=(IVsUIShell)GetService(typeof(SVsUIShell));
				uiShell.CreateToolWindow(	(uint)__VSCREATETOOLWIN.CTW_fInitNew,
					0,
					wind, 
					ref cGuid, 
					ref persSlot,
					ref cGuid, 
					null,	
					"Grove Class Members",
					out hr,
					out memberViewFrame);
				wind.Frame=memberViewFrame;
				EnvDTE._DTE applicationObject=(EnvDTE._DTE)GetService(typeof(EnvDTE._DTE));
				// FillMembers runs only when something is selected and item 1 of the selection
				// container is a code class; otherwise the window opens without members filled in.
				if(applicationObject.SelectedItems.Count>0&&
					(applicationObject.SelectedItems.SelectionContainer.Item(1) is EnvDTE.CodeClass))
				{
					EnvDTE.CodeClass selectedClass=(EnvDTE.CodeClass)applicationObject.DTE.SelectedItems.SelectionContainer.Item(1);
					wind.FillMembers(selectedClass);
				}
			}
			else 
				throw new NotSupportedException();
		}

		protected override void Dispose(bool disposing)
		{
			// Closes the tool window frame, saving if dirty, before base disposal.
			if(null!=windowFrame)
				windowFrame.CloseFrame((uint)__FRAMECLOSE.FRAMECLOSE_SaveIfDirty);
			base.Dispose (disposing);
		}
		#endregion
				
		protected override bool QueryClose()
		{			
			return true;
		}
		
		protected override int QueryStatus(ref System.Guid guidCmdGroup, uint cmds, OLECMD[] prgCmds, System.IntPtr pCmdText)
		{
			if  (prgCmds==null)
				throw new System.ArgumentNullException("QueryStatus");
			// Starting from zero flags means an unknown command or group reports cmdf as zero.
			OLECMDF olecmdf = (OLECMDF)0 ;
			int hResult = 0;			
			if(guidCmdGroup==GuidList.guidGroveKitCmdSet)
			{
				// Only the first entry of prgCmds is evaluated and written back, whatever cmds
				// holds.
				switch (prgCmds[0].cmdID)
				{
					case PkgCmdIDList.cmdidGKCmd: 
						olecmdf = OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED; 						
						break;
					case PkgCmdIDList.cmdidGKView: 
						olecmdf = OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED; 
						break; 
					default:
						hResult=unchecked((int)0x80040100); //OLECMDERR_E_NOTSUPPORTED;
						break;
				}
			}
			else
			{
				hResult=unchecked((int) 0x80040104); //OLECMDERR_E_UNKNOWNGROUP
			}
			prgCmds[0].cmdf = (uint)olecmdf;	
			return hResult;
		}
		
		/// <summary>
		/// Returns zero for handled commands; exceptions thrown by the Show methods propagate to
		/// the caller.
		/// </summary>
		protected override int Exec(ref System.Guid guidCmdGroup, uint cmdID, uint nCmdexecopt, System.IntPtr pvaIn, System.IntPtr pvaOut)
		{
			int hResult=0;
			if(guidCmdGroup==GuidList.guidGroveKitCmdSet)
			{
				switch (cmdID)
				{
					case PkgCmdIDList.cmdidGKCmd:
						ShowToolWindow();
						break;
					case PkgCmdIDList.cmdidGKView:
						ShowClassMemberView();
						break;
					default:
						hResult=unchecked((int)0x80040100); //OLECMDERR_E_NOTSUPPORTED;
						break;
				}
			}
			else
			{
				hResult=unchecked((int)0x80040104); //OLECMDERR_E_UNKNOWNGROUP
			}	
			return hResult;
		}

		#region IVsInstalledProduct Members

		public void IdBmpSplash(out uint pIdBmp)
		{
			// Resource ID of the splash bitmap.
			pIdBmp=1002;
		}

		public void ProductDetails(out string pbstrProductDetails)
		{
			pbstrProductDetails="All of GroveKit,please contact support@grove.example for details,Support Site: http://grove.example";
		}

		public void IdIcoLogoForAboutbox(out uint pIdIco)
		{
			// Resource ID of the About-box icon.
			pIdIco=1001;
		}

		public void ProductID(out string pbstrPID)
		{
			pbstrPID="Beta 1.1";
		}

		public void OfficialName(out string pbstrName)
		{
			pbstrName="GroveKit";
		}

		#endregion
	}
}
