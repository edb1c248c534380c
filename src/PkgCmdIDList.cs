/*
 * Command IDs that QueryStatus and Exec match within the package's command group.
 */
using Microsoft.VisualStudio.VSIP.Helper;

namespace Vsip.GroveKit
{
	internal class PkgCmdIDList
	{
		public const uint cmdidGKCmd=0x100;  
		public const uint cmdidGKView=0x200; 
	}
}
