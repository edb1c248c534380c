using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using System.ComponentModel;
using System.Configuration.Install;
using System.Collections;
namespace Vsip.GroveKit
{
	/// <summary>
	/// Runs after the setup copies files, hooking AfterInstall to register the package.
	/// </summary>
	[RunInstaller(true)]
	public class GroveKitInstaller : System.Configuration.Install.Installer
	{
		public GroveKitInstaller():base()
		{
			this.AfterInstall+=new InstallEventHandler(GroveKitInstaller_AfterInstall);
		}

		private void GroveKitInstaller_AfterInstall(object sender, InstallEventArgs e)
		{
			// VS71COMNTOOLS ends with a trailing backslash, so appending "..\IDE\devenv.exe"
			// reaches the IDE folder; if the variable is unset the check fails and the install
			// aborts.
			string vsPath=System.Environment.GetEnvironmentVariable("VS71COMNTOOLS");
			if(!File.Exists(vsPath+@"..\IDE\devenv.exe"))
				throw new Exception("ERROR:  VisualStudio .NET 2003 is not installed on this machine."+vsPath+@"..\IDE\devenv.exe");
			else
			{
				string productpath=ToolUtil.GetInstallPath();

				// Registers the package DLL and waits for it, then runs devenv /setup so the IDE
				// rebuilds its menus; devenv is started without waiting for it to finish.
				using(Process reg=Process.Start("\""+productpath+@"\VSIPRegPkg.exe"+"\"","\""+productpath+@"\GroveKit.dll"+"\""))
					reg.WaitForExit();
				Process.Start("\""+vsPath+@"..\IDE\devenv.exe"+"\"","/setup").Dispose();		
			}
		}

		public override void Install(System.Collections.IDictionary stateSaver)
		{
			// The base call must run first so the install log and directory exist.
			base.Install (stateSaver);//--Must make sure the parent has be run,otherwise log file and directory;will not be found.
		}
	}
}
