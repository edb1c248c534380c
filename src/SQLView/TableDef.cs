using System.Collections;
using System.Data;
using System.Drawing;

namespace Vsip.GroveKit.SQLView
{
	/// <summary>
	/// One table box of the query designer. Position is a field so that its X and Y can be set in
	/// place; Width and Height are grown by TableShow when it draws the box, and the header is 18
	/// pixels high, as is each field row.
	/// </summary>
	public class TableDef
	{
		public string		Name;
		public string		Alias;
		public Point		Position;
		public int			Width;
		public int			Height;
		public SizeF		headSize = new SizeF(0, 18);
		public ArrayList	Fields = new ArrayList();
		public ArrayList	SelectedFields = new ArrayList();
		public bool			IsSelecting;

		public TableDef(string name)
		{
			Name = name;
			Alias = name;
		}

		public void FillFields()
		{
			EntityData ds = DataBase.Instance().GetTableItems(Name);
			foreach (DataRow row in ds.Tables[Name + "Columns"].Rows)
				Fields.Add(row["Column_Name"].ToString());
		}

		public void SelectAllFields()
		{
			SelectedFields.Clear();
			SelectedFields.AddRange(Fields);
		}
	}
}
