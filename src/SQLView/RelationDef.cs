using System.Collections;
using System.Drawing;

namespace Vsip.GroveKit.SQLView
{
	/// <summary>
	/// A join between two table boxes: Name is "leftAlias:rightAlias" and RealTablesName
	/// "leftName:rightName". TableShow stores the drawn line's ends in StartPosition and
	/// EndPosition for hit testing.
	/// </summary>
	public class RelationDef
	{
		public string		Name;
		public string		RealTablesName;
		public string		RelationType = "INNER JOIN";
		public ArrayList	RelationDetails = new ArrayList();
		public bool			IsSelecting;
		public Point		StartPosition;
		public Point		EndPosition;

		public RelationDef(string name)
		{
			Name = name;
		}
	}
}
