/*
 * Provides a canvas for building a SQL join query visually. A TableShow instance holds the table
 * and relation lists, paints them and does hit-testing. The mouse handlers select an object, move
 * a table by its header, or create a relation when a table's body is dropped on another table.
 * Context menus open property dialogs, flip outer-join sides, select columns or delete objects.
 * After edits that change the query, ParseSQL rebuilds a SELECT text from both lists and passes it
 * to the owning EntityRelationQueryBuilder through SetSQLText.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using Vsip.GroveKit.SQLView;
namespace Vsip.GroveKit 
{
	public class RelationBuilderHelpForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Receives every regenerated SQL text and opens the add-table dialog.
		/// </summary>
		private EntityRelationQueryBuilder	parentForm;
		/// <summary>
		/// Set once in the constructor; it owns both lists and does all painting and hit-testing.
		/// </summary>
		private TableShow					ts;
		/// <summary>
		/// The table under the last mouse press, or null when the press hit a relation or empty
		/// space; MouseMove moves it and MouseUp uses it as the relation source.
		/// </summary>
		private	object						draggedObject;
		/// <summary>
		/// True only while a left press that began on a table header is being dragged.
		/// </summary>
		private	bool						dragMode;
		/// <summary>
		/// Last mouse point seen during a move, replaced on every move so each step adds only the
		/// new offset.
		/// </summary>
		private System.Drawing.Point		dragStartPosition;
		/// <summary>
		/// The table or relation under the last press; every context-menu command acts on it.
		/// </summary>
		private	object						selectedObject;
		/// <summary>
		/// Holds the newest popup so Dispose can free it.
		/// </summary>
		private System.Windows.Forms.ContextMenu popMenu = null;

		public RelationBuilderHelpForm(EntityRelationQueryBuilder erqb ) 
		{
			InitializeComponent();
			parentForm = erqb;
			ts = new TableShow(this);
			// Double-buffered user painting keeps the full clear-and-redraw in Draw from
			// flickering on each Refresh during a drag.
			SetStyle(
				ControlStyles.DoubleBuffer |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.UserPaint, true);
		}

		public System.Collections.ArrayList RelationDefs
		{
			get
			{
				// With no TableShow a fresh empty list is returned, so anything added to it is not
				// kept.
				if (ts != null)
					return ts.RelationDefs;
				else
					return new System.Collections.ArrayList();
			}
			set
			{
				if (ts != null)
					ts.RelationDefs = value;
			}
		}

		public System.Collections.ArrayList TableDefs
		{
			get
			{
				if (ts != null)
					return ts.TableDefs;
				else
					return new System.Collections.ArrayList();
			}
			set
			{
				if (ts != null)
					ts.TableDefs = value;
			}
		}
		
		private void Draw(object sender, PaintEventArgs e)
		{
			// The whole surface is cleared and repainted each time; AutoScrollPosition lets
			// TableShow offset drawing by the scroll amount.
			e.Graphics.Clear(Color.White);
			Graphics	g = e.Graphics;
			if (ts != null)
			{
				ts.Draw(g, this.AutoScrollPosition);
			}
		}
		
		//contextmenu 
		private void OnProperty(object sender, System.EventArgs e)
		{
			// Both dialogs are modal and disposed once closed; no SQL refresh happens here.
			if (selectedObject != null)
			{
				if (selectedObject is TableDef)
				{
					TablePropertyForm	tp = new TablePropertyForm((TableDef)selectedObject, this);
					tp.ShowDialog();
					tp.Dispose();
				}
				else if (selectedObject is RelationDef)
				{
					RelationPropertyHelpForm	rp = new RelationPropertyHelpForm((RelationDef)selectedObject, this);
					rp.ShowDialog();
					rp.Dispose();
				}
			}
		}
		
		private void OnDelete(object sender, System.EventArgs e)
		{
			if (selectedObject != null)
			{
				if (selectedObject is TableDef)
				{
					// The alias is read first because relations refer to tables by alias on either
					// side of the colon in Name.
					string	sa = ((TableDef)selectedObject).Alias;
					if (ts.TableDefs.Contains (selectedObject))
						ts.TableDefs.Remove(selectedObject);

					// Matching relations are collected first and removed afterwards so the list is
					// not changed while it is being indexed.
					ArrayList	al = new ArrayList();					
					for (int i=0; i<ts.RelationDefs.Count; i++)
					{
						RelationDef	rd = (RelationDef)ts.RelationDefs[i];
						string[] ss = rd.Name.Split(new char[]{':'}, 2);
						if (ss[0] == sa || ss[1] == sa)
						{
							al.Add(ts.RelationDefs[i]);
						}
					}
					
					for (int i=0; i<al.Count; i++)
					{
						ts.RelationDefs.Remove(al[i]);
					}
				}
				else if (selectedObject is RelationDef)
				{
					if (ts.RelationDefs.Contains (selectedObject))
						ts.RelationDefs.Remove(selectedObject);
				}
			}
				
			// Repaint and SQL regeneration run even when nothing was selected.
			this.Refresh();
			SetParentFormSQLText();
		}

        private void OnAddTable ( object sender, System.EventArgs e)
		{
			parentForm.ShowAddTableForm();
		}

		private void OnAbout ( object sender, System.EventArgs e)
		{
			MessageBox.Show (ToolUtil.Instance().GetAboutString(), ToolUtil.Instance().GetAboutTitleString());
		}

		/// <summary>
		/// Flips only the left table's "keep all rows" side: INNER becomes LEFT OUTER, RIGHT OUTER
		/// becomes FULL, and the reverse; any other type string is left as is. The cast holds
		/// because this item is only added for relations.
		/// </summary>
		private void OnSelectLeftRows( object sender, System.EventArgs e)
		{
			switch(((RelationDef)selectedObject).RelationType)
			{
				case "RIGHT OUTER JOIN" :
					((RelationDef)selectedObject).RelationType = "FULL OUTER JOIN";
					break;
				case "LEFT OUTER JOIN" :
					((RelationDef)selectedObject).RelationType = "INNER JOIN";
					break;
				case "INNER JOIN" :
					((RelationDef)selectedObject).RelationType = "LEFT OUTER JOIN";
					break;
				case "FULL OUTER JOIN" :
					((RelationDef)selectedObject).RelationType = "RIGHT OUTER JOIN";
					break;
			}
			this.Refresh();
			SetParentFormSQLText();
		}
		
		/// <summary>
		/// Mirror of OnSelectLeftRows for the right table: INNER becomes RIGHT OUTER, LEFT OUTER
		/// becomes FULL, and the reverse.
		/// </summary>
		private void OnSelectRightRows( object sender, System.EventArgs e)
		{
			switch(((RelationDef)selectedObject).RelationType)
			{
				case "RIGHT OUTER JOIN" :
					((RelationDef)selectedObject).RelationType = "INNER JOIN";
					break;
				case "LEFT OUTER JOIN" :
					((RelationDef)selectedObject).RelationType = "FULL OUTER JOIN";
					break;
				case "INNER JOIN" :
					((RelationDef)selectedObject).RelationType = "RIGHT OUTER JOIN";
					break;
				case "FULL OUTER JOIN" :
					((RelationDef)selectedObject).RelationType = "LEFT OUTER JOIN";
					break;
			}
			this.Refresh();
			SetParentFormSQLText();
		}

		private void OnSelectTableColumns( object sender, System.EventArgs e)
		{
			if (selectedObject != null && selectedObject is TableDef)
			{
				((TableDef)selectedObject).SelectAllFields();
				this.Refresh();
				SetParentFormSQLText();
			}
		}

		private void OnCancelSelectedTableColumns( object sender, System.EventArgs e)
		{
			if (selectedObject != null && selectedObject is TableDef)
			{
				((TableDef)selectedObject).SelectedFields.Clear();
				this.Refresh();
				SetParentFormSQLText();
			}
		}

		/// <summary>
		/// A new menu is built on each right click, with items that depend on what was hit.
		/// </summary>
		private void OnContextMenu(System.Drawing.Point ptStart , object	o)
		{   
			ContextMenu			cm = new ContextMenu();
			string				strDest = "";
			MenuItem			pm;
			if (o != null)			//在Table or Relation上的right popup menu
			{
				if (o is TableDef)
					strDest = "Table";
				else if (o is RelationDef)
					strDest = "Relation";
				
				pm = new MenuItem(strDest + " Property(&O)", new System.EventHandler(OnProperty));
				cm.MenuItems.Add(pm);
				pm = new MenuItem("-");
				cm.MenuItems.Add(pm);

				if (o is RelationDef)
				{
					// Labels use the two aliases from Name; the join-side items appear only when
					// Name contains a colon.
					string[] tn = ((RelationDef)o).Name.Split(new char[]{':'}, 2);
					if (tn.Length == 2)
					{
						pm = new MenuItem("Select all rows from " + tn[0] + "(&S)", new System.EventHandler(OnSelectLeftRows));
						// The check marks show the current type: the left item is checked for LEFT
						// or FULL OUTER, the right item for RIGHT or FULL OUTER.
						if ( ((RelationDef)o).RelationType == "FULL OUTER JOIN" || ((RelationDef)o).RelationType == "LEFT OUTER JOIN")
							pm.Checked = true;
						cm.MenuItems.Add(pm);
						pm = new MenuItem("Select all rows from " + tn[1] + "(&E)", new System.EventHandler(OnSelectRightRows));
						if ( ((RelationDef)o).RelationType == "FULL OUTER JOIN" || ((RelationDef)o).RelationType == "RIGHT OUTER JOIN")
							pm.Checked = true;
						cm.MenuItems.Add(pm);
						pm = new MenuItem("-");
						cm.MenuItems.Add(pm);
					}
				}
				else if (o is TableDef)
				{
					TableDef	td = (TableDef)o;
					// Column items appear only for tables that have fields.
					if (td.Fields.Count >0 )
					{
						pm = new MenuItem("Select all columns(&A)", new System.EventHandler(OnSelectTableColumns));
						cm.MenuItems.Add(pm);
						pm = new MenuItem("Cancel all selected columns(&C)", new System.EventHandler(OnCancelSelectedTableColumns));
						cm.MenuItems.Add(pm);
						pm = new MenuItem("-");
						cm.MenuItems.Add(pm);
					}

				}

				pm = new MenuItem("Delete(&R)", new System.EventHandler(OnDelete));
				cm.MenuItems.Add(pm);
			}
			else					//在没有Table or Relation上的 right popup menu
			{
				pm = new MenuItem("Add Table..", new System.EventHandler(OnAddTable));
				cm.MenuItems.Add(pm);
				pm = new MenuItem("-");
				cm.MenuItems.Add(pm);

				pm = new MenuItem("About.", new System.EventHandler(OnAbout));
				cm.MenuItems.Add(pm);
			}
			// The most recent menu is kept in popMenu; the one before it is disposed.
			if (popMenu != null)
				popMenu.Dispose();
			// The reference is kept so the last menu is still freed when the form is disposed.
			popMenu = cm;
			cm.Show(this,ptStart);
		}

		/// <summary>
		/// Clears highlight flags left by the previous press before the next hit test sets new
		/// ones.
		/// </summary>
		private void SetDraggedObjectNotSelected()
		{
			if (draggedObject != null && draggedObject is TableDef)
				((TableDef)draggedObject).IsSelecting = false;
			if (selectedObject != null && selectedObject is TableDef)
				((TableDef)selectedObject).IsSelecting = false;
			if (selectedObject != null && selectedObject is RelationDef)
				((RelationDef)selectedObject).IsSelecting = false;
		}

		/// <summary>
		/// Tables are hit-tested before relations. A left press on a table's header starts a move
		/// (dragMode); a press on its field rows only marks it as dragged, so that Form_MouseUp can
		/// relate it to the table it is dropped on while it stays in place.
		/// </summary>
		private void Form_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Point	pt = new Point(e.X, e.Y);
			SetDraggedObjectNotSelected();
			TableDef	td = ts.CheckTableDefOnPosition(pt);
			RelationDef	rd = null;
			if (td != null)
				td.IsSelecting = true;
			else
			{
				rd = ts.CheckRelationDefOnPosition(pt);
				if (rd != null)
					rd.IsSelecting = true;
			}
			// A table wins over a relation. Only tables become draggedObject, so a press on a
			// relation clears the drag source.
			selectedObject = td != null ? (object)td : rd;
			draggedObject = td;
			dragMode = false;
			this.Refresh();

			if (e.Button == System.Windows.Forms.MouseButtons.Right)
				OnContextMenu(pt, selectedObject);
			else if (e.Button == System.Windows.Forms.MouseButtons.Left && td != null)
			{
				// Only a press above the header's bottom edge moves the table. For Position.Y 40
				// and header height 20, a press at Y 55 moves it and one at Y 70 does not.
				dragMode = e.Y < td.Position.Y + td.headSize.Height;
				dragStartPosition = pt;
			}
		}

		/// <summary>
		/// Moves by the change since the last event. From (100,50) to (105,48) the table shifts X
		/// by +5 and Y by -2.
		/// </summary>
		private void Form_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (dragMode && draggedObject != null)
			{
				TableDef	td = (TableDef)draggedObject;
				td.Position.X += e.X - dragStartPosition.X;
				td.Position.Y += e.Y - dragStartPosition.Y;
				dragStartPosition = new Point(e.X, e.Y);
				this.Refresh();
			}
		}

		private void Form_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			TableDef	dropObject = null;
			if (e.Button == System.Windows.Forms.MouseButtons.Left)  
			{
				// Only a left release counts; the release point is tested for a target table.
				dropObject = ts.CheckTableDefOnPosition(new Point(e.X, e.Y));
				TableDef	td = (TableDef)draggedObject;
				if (dropObject != null)
				{
					dragMode = false;
					if(td != null && td !=dropObject)
					{
						// Both orders are checked so A:B and B:A count as the same pair, and one
						// pair never gets two relations.
						string	tn = td.Alias + ":" + dropObject.Alias;
						string	tnm = dropObject.Alias + ":" + td.Alias;

						if (!ts.ContainsRelationDefs(tn) && !ts.ContainsRelationDefs(tnm))
						{
							if (dropObject.Alias != td.Alias)
							{
								// A new relation gets the dragged table on the left, is added, and
								// its detail dialog opens at once; if the pair is already related,
								// its property dialog opens instead.
								RelationDef rd = new RelationDef(tn);
								// Real table names are kept in the same order as the aliases in
								// Name, which ParseSQL relies on when it pairs them.
								rd.RealTablesName = td.Name + ":" + dropObject.Name;
								ts.AddRelation(rd);
								RelationDetailHelpForm	dp = new RelationDetailHelpForm(rd, this);
								dp.ShowDialog();
								dp.Dispose();
							}
						}
						else
						{
							if (dropObject.Alias != td.Alias)
							{
								RelationDef rd = ts.GetRelationDefByName(tn);
								if (rd == null)
								rd = ts.GetRelationDefByName(tnm);
								if (rd != null)
								{
									RelationPropertyHelpForm	rp = new RelationPropertyHelpForm(rd, this);
									rp.ShowDialog();
									rp.Dispose();
								}
							}
						}
					}
				}
				// The move always ends on left release, whether or not a table was hit.
				dragMode = false;
            }
		}

		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Frees the designer components and the last popup menu.
			if( disposing )
			{
				if(components != null)
					components.Dispose();
				if(popMenu != null)
					popMenu.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RelationBuilderHelpForm));
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(488, 309);
            this.ControlBox = false;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "RelationBuilderHelpForm";
            this.Text = "Relation Analyst";
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Draw);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);

		}
		#endregion

		private bool  IsExistTableAlias (string alias)
		{
			for (int i=0; i<ts.TableDefs.Count; i++)
			{
				TableDef	t = (TableDef)ts.TableDefs[i];
				// Case-insensitive, so "orders_1" and "ORDERS_1" clash.
				if (t.Alias.ToUpper() == alias.ToUpper())
					return true;
			}
			return false;
		}
		
		public void AddTableDef(string name)
		{
			// Counts tables whose name or alias equals the new name, ignoring case; the count
			// gives the first suffix to try.
			int	num = 0 ;		// number of tablename exist in current Diagram
			int	exnum = 0 ;
			for (int i=0; i<ts.TableDefs.Count; i++)
			{
				TableDef	t = (TableDef)ts.TableDefs[i];
				if (t.Name.ToUpper() == name.ToUpper() || t.Alias.ToUpper() == name.ToUpper())
					num++;
			}
			exnum = num;

			TableDef	tableDef = new TableDef(name);
			
			// With only Orders present, num is 1 and the alias is Orders_1. With aliases Orders
			// and Orders_2 present, Orders_2 is taken, so num drops to 1 and the alias becomes
			// Orders_1.
			if (num > 0)
			{
				tableDef.Alias = name + "_" + num.ToString();
				while (IsExistTableAlias(tableDef.Alias))
				{
					num--;
					tableDef.Alias = name + "_" + num.ToString();
				}
				
				// if alias is tablename_num
				if (num <=0 )
				{
					exnum++;
					tableDef.Alias = tableDef.Name + "_" + exnum.ToString();
				}
			}
			else
				tableDef.Alias = tableDef.Name;
			// Steps diagonally by 10 from (0,0) until no table sits at exactly that point; only
			// exact coordinates count, not overlap.
			int	nx=0;
			int ny=0;
			while (IsHaveTableInPoint(nx, ny))
			{
				nx += 10;
				ny += 10;
			}
			tableDef.Position.X = nx;
			tableDef.Position.Y = ny;
			tableDef.FillFields();

			// New tables go first, so with no relations the newest table opens the FROM clause.
			ts.TableDefs.Insert(0, tableDef);
			this.Refresh();
			SetParentFormSQLText();
		}

		private bool IsHaveTableInPoint(int x, int y)
		{
			for (int i=0; i<ts.TableDefs.Count; i++)
			{
				TableDef	td = (TableDef)ts.TableDefs[i];
				if (td.Position.X == x && td.Position.Y == y)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Called after each change that alters the query, so the owner's SQL text stays in step
		/// with the diagram.
		/// </summary>
		public void SetParentFormSQLText()
		{
			parentForm.SetSQLText(this.ParseSQL());
		}

		/// <summary>
		/// Returns an empty string when there are no tables. A table whose alias differs from its
		/// name is written as "[name] [alias]".
		/// </summary>
		private string ParseSQL()
		{
			StringBuilder	sb = new StringBuilder();
			string			newLine = Environment.NewLine;
			
			if (ts.TableDefs.Count >0 )
			{
				sb.Append("SELECT * " + newLine);
				sb.Append("FROM ");
				// Without relations the tables are cross-joined in list order, e.g. "FROM
				// [Customers] CROSS JOIN [Orders]".
				if (ts.RelationDefs.Count == 0)
				{
					TableDef	td = (TableDef)ts.TableDefs[0];
					sb.Append("[" + td.Name + "]");
					if (td.Alias != td.Name)
						sb.Append(" [" + td.Alias + "]");
					for (int i=1; i<ts.TableDefs.Count; i++)
					{
						td = (TableDef)ts.TableDefs[i];
						sb.Append(" " + newLine + "CROSS JOIN [" + td.Name + "]");
						if (td.Alias != td.Name)
							sb.Append(" [" + td.Alias + "]");
					}
				}
				else
				{
					if (ts.RelationDefs.Count >0)
					{
						// tnames records the aliases already in the FROM clause; tables that
						// appear in no relation are not written when relations exist.
						ArrayList	tnames = new ArrayList();

						for (int i=0; i<ts.RelationDefs.Count; i++)
						{
							RelationDef	rel = (RelationDef)ts.RelationDefs[i];
							string[] abbrs = rel.Name.Split(new char[] {':'}, 2);
							string[] tns = rel.RealTablesName.Split(new char[] {':'}, 2);

							// The first relation's left table opens the FROM clause.
							if ( i == 0)
							{
								if (tns[0] != abbrs[0])
									sb.Append("[" + tns[0] + "] ");
								sb.Append( "[" + abbrs[0] + "]");
								tnames.Add(abbrs[0]);
							}
							string	rightname = "";
							bool	joined = true;
							// Each relation joins whichever of its two aliases is not yet listed
							// in tnames. If the right alias is already there, the left one is
							// joined instead, with LEFT and RIGHT swapped to keep the same outer
							// side, so relations can chain in either direction. If both are
							// there, its conditions are added to the last ON.
							if (!tnames.Contains(abbrs[1]))
							{
								if (tns[1] != abbrs[1])
									rightname =" [" + tns[1] + "]";
								sb.Append(" " + newLine + rel.RelationType + rightname + " [" + abbrs[1] + "]");
								tnames.Add(abbrs[1]);
							}
							else if (!tnames.Contains(abbrs[0]))
							{
								if (tns[0] != abbrs[0])
									rightname = " [" + tns[0] + "]";
								// Example: relation A:B is LEFT OUTER and B is already listed, so
								// A is joined as "RIGHT OUTER JOIN [A]", which still keeps all of
								// A's rows.
								string	joinType = rel.RelationType == "LEFT OUTER JOIN" ? "RIGHT OUTER JOIN" : rel.RelationType == "RIGHT OUTER JOIN" ? "LEFT OUTER JOIN" : rel.RelationType;
								sb.Append(" " + newLine + joinType + rightname + " [" + abbrs[0] + "]");
								tnames.Add(abbrs[0]);
							}
							else
								joined = false;
							// A newly joined table opens with ON; a relation whose tables are both
							// listed adds its conditions to the previous clause with AND.
							if (rel.RelationDetails.Count >0)
								sb.Append(joined ? " ON " : " AND ");
							for (int k=0; k<rel.RelationDetails.Count; k++)
							{
								RelationDetail	rd = (RelationDetail)rel.RelationDetails[k];
								string[] fields = rd.FieldsName.Split(new char[] {':'}, 2);
								if (k>0)
									sb.Append(" AND ");
								// Conditions always put the Name's left alias first; FieldsName
								// "Id:OrderId" with compare "=" gives "[A].[Id] = [B].[OrderId]".
								sb.Append( "[" + abbrs[0] + "].[" + fields[0] + "] " + rd.Compare.Trim() + " [" + abbrs[1] + "].[" + fields[1] + "]");
							}
						}
					}
				}
			}
			

			//add selected fields after select
			StringBuilder	fieldsName = new StringBuilder();
			// Every selected field of every table, in list order, becomes "[alias].[field],".
			for (int i=0; i<ts.TableDefs.Count; i++)
			{
				TableDef	td = (TableDef)ts.TableDefs[i];
				for (int j=0; j<td.SelectedFields.Count; j++)
				{
					fieldsName.Append("[" + td.Alias + "].[" + td.SelectedFields[j].ToString() + "],");
				}
			}

			string selectedFields = fieldsName.ToString();
			if (selectedFields != "" && selectedFields.Length > 0)
			{
				// Drops the trailing comma, then the list replaces "*"; with no selected fields
				// the query stays SELECT *.
				selectedFields = selectedFields.Remove(selectedFields.Length - 1, 1);
				sb.Replace("*", selectedFields);
			}
			return sb.ToString();
		}

		private bool IsExistTable(ArrayList existTables, string tableName)
		{
			return existTables.Contains(tableName);
		}
	}
}
