/*
 * Keeps a list of Actor objects and paints each as a stick figure, shifted by the given offset.
 */
using System.Collections;
using System.Drawing;

namespace Vsip.GroveKit.UMLView
{
	public class UMLShow
	{
		private ArrayList _actors;
		public UMLShow()
		{
			_actors = new ArrayList();
		}

		


		public ArrayList Actors
		{
			get
			{
				return _actors;
			}
			set
			{
				_actors = value;
			}
		}
		public void Draw(System.Drawing.Graphics g,Point ptOffset)
		{
			if(this.Actors.Count>0) 
				this.DrawActors(g,ptOffset);
		}
		/// <summary>
		/// Each figure is 12 pixels wide and 36 high, with a head circle, a body down to 24, arms
		/// at 16 and legs to 36. A pen is created and disposed for every actor.
		/// </summary>
		private void DrawActors(System.Drawing.Graphics g,Point ptOffset)
		{
			for(int i=0;i<this.Actors.Count;i++)
			{
				Actor actor = (Actor)this.Actors[i];
				int px = actor.Position.X+ptOffset.X;
				int py = actor.Position.Y+ptOffset.Y;

				Pen pen = new Pen(Color.Black);
				g.DrawEllipse(pen,px,py,12,12);
				g.DrawLine(pen,new Point(px+6,py+12),new Point(px+6,py+24));
				g.DrawLine(pen,new Point(px,py+16),new Point(px+12,py+16));
				g.DrawLine(pen,new Point(px+6,py+24),new Point(px+12,py+36));
				g.DrawLine(pen,new Point(px+6,py+24),new Point(px,py+36));
				pen.Dispose();
			}
		}
	}
}
