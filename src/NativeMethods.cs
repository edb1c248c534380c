using System;
using System.Runtime.InteropServices;

namespace Vsip.GroveKit
{
	/// <summary>
	/// Win32 calls used by the tool window panes.
	/// </summary>
	internal class NativeMethods
	{
		[DllImport("user32.dll")]
		public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
	}
}
