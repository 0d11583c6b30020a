// Stand-in for the rectangle type of the Voronoi library that the map generator uses (a flash.geom.Rectangle-like class).
using DalreLor.Shared.Geom;

namespace DalreLor.Shared.Hex.Generator
{
	/// <summary>
	/// An axis-aligned rectangle from (x, y) to (x + width, y + height): the bounds a Voronoi diagram
	/// is clipped to.
	/// </summary>
	public class Rectangle
	{
		public float x, y, width, height;

		public Rectangle(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float right
		{
			get { return x + width; }
		}

		public float bottom
		{
			get { return y + height; }
		}

		/// <summary>Whether the point lies exactly on one of the rectangle's sides.</summary>
		public bool liesOnAxes(Point p)
		{
			return p.x == x || p.y == y || p.x == right || p.y == bottom;
		}
	}
}
