// Stand-in for the point type of the Voronoi library that the map generator uses (a flash.geom.Point-like class).
using System;

namespace DalreLor.Shared.Geom
{
	/// <summary>
	/// A mutable 2D point. It has no value equality: the generator uses points as dictionary keys by
	/// identity.
	/// </summary>
	public class Point
	{
		public float x, y;

		public Point(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>Distance from the origin.</summary>
		public float length()
		{
			return (float)Math.Sqrt(x * x + y * y);
		}

		/// <summary>The point a fraction f of the way from b to a (f = 1 gives a, f = 0 gives b).</summary>
		public static Point interpolate(Point a, Point b, float f)
		{
			return new Point(b.x + (a.x - b.x) * f, b.y + (a.y - b.y) * f);
		}
	}
}
