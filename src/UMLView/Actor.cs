using System.Drawing;

namespace Vsip.GroveKit.UMLView
{
	/// <summary>
	/// An actor of the UML view; UMLShow draws it at Position.
	/// </summary>
	public class Actor
	{
		public Point Position;
	}
}
