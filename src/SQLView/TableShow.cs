/*
 * Keeps the table and relation definitions of a query diagram, paints them onto a Graphics surface
 * and hit-tests mouse points against them. Draw paints relation lines first and then tables from
 * the last index to index 0, so index 0 ends up on top. CheckTableDefOnPosition moves a hit table
 * to index 0, so the clicked table paints topmost on the next paint. DrawRelationLines stores each
 * relation's endpoints in its RelationDef, and the relation hit test reads those stored points, so
 * relations must be painted before they can be hit. Both hit tests read the parent control's
 * AutoScrollPosition, so they need the constructor that takes the control.
 */
using System;
using System.Collections;

using System.Drawing;


namespace Vsip.GroveKit.SQLView
{
	public class TableShow
	{
		private ArrayList _tableDefs;
		private ArrayList _relationDefs;
		/// <summary>
		/// Only the hit tests read this; it stays null unless the control-taking constructor was
		/// used.
		/// </summary>
		private System.Windows.Forms.ContainerControl parentForm;

		/// <summary>
		/// Keeps a reference to the caller's list rather than copying it; the relation list stays
		/// the empty one created by this().
		/// </summary>
		public TableShow(ArrayList tableDefs):this()
		{
			_tableDefs=tableDefs;
		}
		public TableShow()
		{
			_tableDefs=new ArrayList();
			_relationDefs=new ArrayList();
		}
		public TableShow(System.Windows.Forms.ContainerControl parent):this()
		{
			parentForm=parent;
		}

		public ArrayList TableDefs
		{
			get
			{
				return _tableDefs;
			}
			set
			{
				_tableDefs=value;
			}
		}
		public ArrayList RelationDefs
		{
			get
			{
				return _relationDefs;
			}
			set
			{
				_relationDefs=value;
			}
		}
		public void AddDef(TableDef tableDef)
		{

			this.TableDefs.Add(tableDef);			
		}
		public void AddRelation(RelationDef relationDef)
		{

			this.RelationDefs.Add(relationDef);			
		}
		public void DrawRelationLines(System.Drawing.Graphics g,Point ptOffset)
		{

			// An empty relation list simply skips the loop.
			if(this.TableDefs==null || this.TableDefs.Count<=0 || this.RelationDefs==null)return;

			Pen pn;
			string[] st;
			Point ptTo,ptFrom;
			SolidBrush brush;
			Pen pen;
			int x,y;
			SolidBrush whitebrush;
			StringFormat sf;
			TableDef tdTo;
			TableDef tdFrom;
			for(int i=0;i<this.RelationDefs.Count;i++)
			{
				RelationDef rd=(RelationDef)this.RelationDefs[i];
				string name=rd.Name;

				// Relation names have the form "fromAlias:toAlias"; the limit of 2 splits "a:b:c"
				// into "a" and "b:c", and names without a colon are not drawn.
				st=name.Split(":".ToCharArray(),2);

				if(st.Length==2)
				{
				tdFrom = this.GetTableDefByAlias(st[0]);
				tdTo = this.GetTableDefByAlias(st[1]);

				// The line joins the centres of the two tables, for example a table at (10,20)
				// that is 100 by 54 gives (60,47).
				ptTo = new Point(tdTo.Position.X+tdTo.Width/2,tdTo.Position.Y+tdTo.Height/2);
				ptFrom = new Point(tdFrom.Position.X+tdFrom.Width/2,tdFrom.Position.Y+tdFrom.Height/2);
				ptFrom.Offset(ptOffset.X,ptOffset.Y);
				ptTo.Offset(ptOffset.X,ptOffset.Y);
				if(rd.IsSelecting)
				{
				  pn= new Pen(Color.MidnightBlue,2);
				}
				else
				{
					pn= new Pen(Color.Gray,2);
				}
				g.DrawLine(pn,ptFrom,ptTo);

				// These stored points are what CheckRelationDefOnPosition later tests against.
				rd.StartPosition = ptFrom;
				rd.EndPosition = ptTo;

				if(rd.IsSelecting)
				{
				pen = new Pen(Color.MidnightBlue,1);
				brush = new SolidBrush(Color.MidnightBlue);
				}
				else
				{
					pen = new Pen(Color.Gray,1);
					brush = new SolidBrush(Color.Silver);
				}
				// Midpoint of the line, truncated by integer division; for example, (60,47) to
				// (260,147) gives (160,97).
				x = rd.StartPosition.X+(rd.EndPosition.X-rd.StartPosition.X)/2;
				y = rd.StartPosition.Y+(rd.EndPosition.Y - rd.StartPosition.Y)/2;
				// The join marker is a half square on the side facing the from table for LEFT
				// OUTER, facing the to table for RIGHT OUTER, and a full square for FULL OUTER.
				// INNER JOIN and any other string draw no square. The circle drawn next covers the
				// middle of the square.
				switch(rd.RelationType)
				{
					case "INNER JOIN":
						break;
					case "LEFT OUTER JOIN":
						if(rd.StartPosition.X<=rd.EndPosition.X)
							g.DrawRectangle(pen,x-8,y-8,8,16);
						else
							g.DrawRectangle(pen,x,y-8,8,16);
						break;
					case "RIGHT OUTER JOIN":
						if(rd.StartPosition.X<=rd.EndPosition.X)
							g.DrawRectangle(pen,x,y-8,8,16);
						else
							g.DrawRectangle(pen,x-8,y-8,8,16);

						break;
					case "FULL OUTER JOIN":
						g.DrawRectangle(pen,x-8,y-8,16,16);
						break;
				}
				g.FillEllipse(brush,x-8,y-8,16,16);
				g.DrawEllipse(pen,x-8,y-8,16,16);

				whitebrush = new SolidBrush(Color.White);
				sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;

				// The circle shows how many RelationDetail entries the relation has.
				g.DrawString(rd.RelationDetails.Count.ToString(),new Font("Arial",9),whitebrush,x,y-8,sf);

			}
		}
		}

		public void Draw(System.Drawing.Graphics g,Point ptOffset)
		{
			// Lines go first so that the table boxes cover their ends.
			this.DrawRelationLines(g,ptOffset);
			for(int i=this.TableDefs.Count-1;i>=0;i--)
				this.DrawTableDef(g,(TableDef)this.TableDefs[i]);
		}
		public void DrawTableDef(System.Drawing.Graphics g,TableDef td)
		{

			SolidBrush blackbrush = new SolidBrush(Color.Black);
			SolidBrush graybrush;
			if(td.IsSelecting)
				graybrush = new SolidBrush(Color.White);
			else
				graybrush=new SolidBrush(Color.Gray);
			SolidBrush whitebrush = new SolidBrush(Color.White);
			SolidBrush mediumbluebrush;
			if(td.IsSelecting)
				mediumbluebrush = new SolidBrush(Color.MidnightBlue);
			else
				mediumbluebrush=new SolidBrush(Color.Silver);
			Pen pnt = new Pen(Color.Gray,1);
			Pen pnt1 = new Pen(Color.Silver,1);


			// The size is recalculated on every paint so that Width and Height match the current
			// field list.
			this.AutoCalculateTableDefSize(g,td);

			// The Silver outline offset by one pixel is drawn before the fill, so only its right
			// and bottom edges remain visible as a shadow.
			g.DrawRectangle(pnt1,td.Position.X+1,td.Position.Y+1,td.Width,td.headSize.Height);
			g.FillRectangle(mediumbluebrush,td.Position.X,td.Position.Y,td.Width,td.headSize.Height);
			g.DrawRectangle(pnt,td.Position.X,td.Position.Y,td.Width,td.headSize.Height);

			g.DrawRectangle(pnt1,td.Position.X+1,td.Position.Y+1+td.headSize.Height,td.Width,td.Height);
			g.FillRectangle(whitebrush,td.Position.X,td.Position.Y+td.headSize.Height,td.Width,td.Height);
			g.DrawRectangle(pnt,td.Position.X,td.Position.Y+td.headSize.Height,td.Width,td.Height);

			System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
			string asmpath = asm.Location;
			// TrimEnd strips trailing characters found in the file name; it stops at the last
			// backslash because the name holds none, leaving the assembly's directory.
			string[] ArrayPath = asmpath.Split("\\".ToCharArray());
			string lastFolderName = ArrayPath[ArrayPath.Length - 1];
			asmpath = asmpath.TrimEnd(lastFolderName.ToCharArray());
			System.Drawing.Bitmap bp = new System.Drawing.Bitmap(asmpath + @"table.bmp");
			g.DrawImageUnscaled(bp,td.Position.X+4,td.Position.Y+3);
			// Disposing right after drawing releases the bitmap file, which is reloaded on each
			// paint.
			bp.Dispose();


			StringFormat sf = new StringFormat();
			g.DrawString(td.Alias,new Font("Arial",9),graybrush,new RectangleF(td.Position.X+16,td.Position.Y+1,td.Width,td.Height),sf);
			// Each field row is 18 pixels high, and the first one sits 19 pixels below the table's
			// top. A check mark is drawn in front of fields whose text appears in SelectedFields.
			for(int i=0;i<td.Fields.Count;i++)
			{
				sf.Alignment = StringAlignment.Near;
				if(td.SelectedFields.Contains(td.Fields[i].ToString()))
					g.DrawString("√",new Font("Tahoma",10),blackbrush,new RectangleF(td.Position.X,td.Position.Y+1+(i+1)*18 ,td.Width,td.Height),sf);
				g.DrawString(td.Fields[i].ToString(),new Font("Arial",9),blackbrush,new RectangleF(td.Position.X+16,td.Position.Y+1+(i+1)*18 ,td.Width,td.Height),sf);

			}
		}

		/// <summary>
		/// Width only ever grows: it becomes the largest of its current value, the alias width plus
		/// 24, and each field width plus 12 plus the marker width. For example, an alias measuring
		/// 60.4 gives 84. Height becomes 18 per field, or keeps its value when there are no fields.
		/// </summary>
		private void  AutoCalculateTableDefSize(System.Drawing.Graphics g,TableDef td)
		{

			SizeF strSize=new SizeF();
			strSize =g.MeasureString(td.Alias,new Font("Arial",9));
			int w=(int)strSize.Width+2+12+10;
			td.Width = td.Width>w?td.Width:w;
			if(td.Fields.Count>0)
				td.Height =td.Fields.Count*18;
			SizeF strSize2=new SizeF();
			SizeF markerSize=new SizeF();
			for(int i=0;i<td.Fields.Count;i++)
			{
				strSize2 =g.MeasureString(td.Fields[i].ToString(),new Font("Arial",9));
				markerSize = g.MeasureString("R",new Font("Wingdings 2",12));
				int w2=(int)strSize2.Width+2+10+(int)markerSize.Width;
				td.Width = td.Width>w2?td.Width:w2;

			}
		}

		public TableDef CheckTableDefOnPosition(Point pt)
		{

			TableDef td=null;
			// The scan runs from index 0, which is painted topmost, so overlapping tables resolve
			// to the one on top. The bounds include the header height.
			for(int i=0;i<this.TableDefs.Count;i++)
			{
				td=(TableDef)this.TableDefs[i];
				Point location=new Point(td.Position.X,td.Position.Y);
				location.Offset(this.parentForm.AutoScrollPosition);
				Rectangle rectBounds = new Rectangle(location,new Size(td.Width,td.Height+(int)td.headSize.Height));
				if(rectBounds.Contains(pt))
				{
					this.TableDefs.RemoveAt(i);
					this.TableDefs.Insert(0,td);
					return td;
				}
			}
			return null;
		}
		public RelationDef CheckRelationDefOnPosition(Point pt)
		{
			RelationDef rd=null;
			for(int i=0;i<this.RelationDefs.Count;i++)
			{
				rd=(RelationDef)this.RelationDefs[i];
				
				Point pt1 = new Point(rd.StartPosition.X,rd.StartPosition.Y);
				pt1.Offset(this.parentForm.AutoScrollPosition);
				Point pt2 = new Point(rd.EndPosition.X,rd.EndPosition.Y);
				pt2.Offset(this.parentForm.AutoScrollPosition);

				// The line test applies only inside the box spanned by the endpoints. Outside it,
				// the 16 by 16 marker circle at the midpoint can still match.
				if(!(pt.X<pt1.X && pt.X<pt2.X))
					if(!(pt.X>pt1.X && pt.X>pt2.X))
						if(!(pt.Y<pt1.Y && pt.Y<pt2.Y))
							if(!(pt.Y>pt1.Y && pt.Y>pt2.Y))
								if(CheckSpotOnLine(pt.X,pt.Y,pt1.X,pt1.Y,pt2.X,pt2.Y))
									return rd;


				int x = rd.StartPosition.X+(rd.EndPosition.X-rd.StartPosition.X)/2;
				int y = rd.StartPosition.Y+(rd.EndPosition.Y - rd.StartPosition.Y)/2;
				Rectangle rt= new Rectangle(new Point(x-8,y-8),new Size(16,16));
				if(rt.Contains(pt))
					return rd;


			}
			return null;

		}
		/// <summary>
		/// Returns true when the point shares a row or column with both endpoints. Otherwise it
		/// compares the slopes from the point to each endpoint. For (50,25) between (0,0) and
		/// (100,50), both slopes are 0.5, so it matches. A zero denominator gives infinity or NaN,
		/// which fails the 0.02 test.
		/// </summary>
		private bool CheckSpotOnLine(int x,int y,int x1,int y1,int x2,int y2)
		{
			if(y==y1 && y==y2)
				return true;
			else if(x==x1 && x==x2)
				return true;
			else
			{
				float k1 = ((float)y-(float)y1)/((float)x-(float)x1);
				float k2 = ((float)y-(float)y2)/((float)x-(float)x2);
				float k3 = Math.Abs(k1-k2);
				if( k3 < 0.02)
					return true;
				else
					return false;
			}

		}

		/// <summary>
		/// Exact, case-sensitive name match.
		/// </summary>
		public bool ContainsRelationDefs(string name)
		{
			for(int i=0;i<this.RelationDefs.Count;i++)
				if(((RelationDef)this.RelationDefs[i]).Name==name)
					return true;
			return false;
			

		}
		
		/// <summary>
		/// Returns the first table with this alias, or null.
		/// </summary>
		public TableDef GetTableDefByAlias(string alias)
		{
			TableDef td=null;
			for(int i=0;i<this.TableDefs.Count;i++)
			{
				td = (TableDef)this.TableDefs[i];
				if(td.Alias==alias)
					return td;
			}
			return null;

		}

		public RelationDef GetRelationDefByName(string name)
		{
			RelationDef rd=null;
			for(int i=0;i<this.RelationDefs.Count;i++)
			{
				rd = (RelationDef)this.RelationDefs[i];
				if(rd.Name==name)
					return rd;
			}
			return null;

		}

		/// <summary>
		/// The colon in the test keeps alias "a" from matching "ab:c". For "a:a", only
		/// StartPosition changes, because of the else.
		/// </summary>
		public void SetRelationDefsPoint(string name,Point pt)
		{
			RelationDef rd=null;
			for(int i=0;i<this.RelationDefs.Count;i++)
			{
				rd = (RelationDef)this.RelationDefs[i];
				if(rd.Name.StartsWith(name+":"))
					rd.StartPosition=pt;
				else if(rd.Name.EndsWith(":"+name))
					rd.EndPosition=pt;
			}

		}
	}
}
