// Stand-in for the Voronoi diagram library that the map generator uses (HexMap.Generate.cs, HexMap.Elevation.cs): Voronoi, Edge, LineSegment, Halfedge, Site, Vertex.
using System;
using System.Collections.Generic;
using DalreLor.Shared.Geom;

namespace DalreLor.Shared.Hex.Generator
{
	/// <summary>
	/// The Voronoi diagram of a set of points, clipped to a rectangle. It is built as the dual of the
	/// points' Delaunay triangulation (Bowyer-Watson): every Delaunay edge is an Edge, whose Voronoi
	/// edge joins the centres of the circles through the two triangles beside it.
	/// </summary>
	public class Voronoi
	{
		/// <summary>One entry per pair of neighbouring sites.</summary>
		public List<Edge> edges = new List<Edge>();
		public Rectangle plotBounds;

		private List<Site> _sites = new List<Site>();
		private Dictionary<Point, Site> _siteAt = new Dictionary<Point, Site>();
		private List<Vertex> _triangles = new List<Vertex>();
		/// <summary>The site nearest to each corner of the bounds, whose cell holds that corner.</summary>
		private Site[] _cornerSites = new Site[4];

		/// <summary>
		/// points must be distinct; colors (a colour per point in the library) is not used.
		/// </summary>
		public Voronoi(List<Point> points, List<uint> colors, Rectangle plotBounds)
		{
			this.plotBounds = plotBounds;
			foreach (Point p in points)
			{
				Site site = Site.Create(p, _sites.Count);
				_sites.Add(site);
				_siteAt[p] = site;
			}
			Triangulate();
			MakeEdges();
			Point[] corners = BoundCorners();
			for (int k = 0; k < 4; k++)
			{
				double best = double.MaxValue;
				foreach (Site s in _sites)
				{
					double dx = s.x - corners[k].x, dy = s.y - corners[k].y;
					if (dx * dx + dy * dy < best)
					{
						best = dx * dx + dy * dy;
						_cornerSites[k] = s;
					}
				}
			}
		}

		/// <summary>
		/// Inserts the sites one by one, lowest y first, each time re-triangulating the hole left by
		/// the triangles whose circle holds the new site. A triangle whose circle lies wholly below
		/// the current site is final, so it leaves the list that is searched.
		/// </summary>
		private void Triangulate()
		{
			double minX = plotBounds.x, minY = plotBounds.y, maxX = plotBounds.right, maxY = plotBounds.bottom;
			foreach (Site s in _sites)
			{
				minX = Math.Min(minX, s.x);
				minY = Math.Min(minY, s.y);
				maxX = Math.Max(maxX, s.x);
				maxY = Math.Max(maxY, s.y);
			}
			// A counter-clockwise triangle far larger than every site; its corners are sites with a
			// negative index, and the triangles that touch them are dropped at the end.
			double m = Math.Max(maxX - minX, maxY - minY) + 1;
			double cx = (minX + maxX) / 2, cy = (minY + maxY) / 2;
			Site s0 = Site.Create(new Point((float)(cx - 20 * m), (float)(cy - 10 * m)), -1);
			Site s1 = Site.Create(new Point((float)(cx + 20 * m), (float)(cy - 10 * m)), -1);
			Site s2 = Site.Create(new Point((float)cx, (float)(cy + 20 * m)), -1);

			List<Vertex> open = new List<Vertex>();
			open.Add(Vertex.Create(s0, s1, s2));
			List<Halfedge> hole = new List<Halfedge>();
			List<Site> order = new List<Site>(_sites);
			order.Sort((p, q) => p.y != q.y ? p.y.CompareTo(q.y) : p.x.CompareTo(q.x));

			foreach (Site s in order)
			{
				for (int i = open.Count - 1; i >= 0; i--)
				{
					Vertex t = open[i];
					bool final = t.top < s.y;
					if (!final && !t.InCircle(s))
					{
						continue;
					}
					open[i] = open[open.Count - 1];
					open.RemoveAt(open.Count - 1);
					if (final)
					{
						_triangles.Add(t);
						continue;
					}
					AddToHole(hole, t.a, t.b);
					AddToHole(hole, t.b, t.c);
					AddToHole(hole, t.c, t.a);
					Vertex._pool.Push(t);
				}
				// The hole's border runs counter-clockwise, so each new triangle does too.
				foreach (Halfedge h in hole)
				{
					open.Add(Vertex.Create(h.from, h.to, s));
					Halfedge._pool.Push(h);
				}
				hole.Clear();
			}
			_triangles.AddRange(open);
			_triangles.RemoveAll(t => t.a.index < 0 || t.b.index < 0 || t.c.index < 0);
		}

		/// <summary>Adds the side from p to q to the hole's border, unless the triangle beside it is also in the hole.</summary>
		private static void AddToHole(List<Halfedge> hole, Site p, Site q)
		{
			for (int i = 0; i < hole.Count; i++)
			{
				if (hole[i].from == q && hole[i].to == p)
				{
					Halfedge._pool.Push(hole[i]);
					hole[i] = hole[hole.Count - 1];
					hole.RemoveAt(hole.Count - 1);
					return;
				}
			}
			hole.Add(Halfedge.Create(p, q));
		}

		/// <summary>Makes one Edge per side shared by the triangles, then clips their Voronoi edges.</summary>
		private void MakeEdges()
		{
			Dictionary<long, Edge> byPair = new Dictionary<long, Edge>();
			foreach (Vertex t in _triangles)
			{
				AddSide(byPair, t, t.a, t.b);
				AddSide(byPair, t, t.b, t.c);
				AddSide(byPair, t, t.c, t.a);
			}
			foreach (Edge e in edges)
			{
				e.Clip(plotBounds);
			}
		}

		private void AddSide(Dictionary<long, Edge> byPair, Vertex t, Site p, Site q)
		{
			long key = (long)Math.Min(p.index, q.index) * _sites.Count + Math.Max(p.index, q.index);
			Edge e;
			if (byPair.TryGetValue(key, out e))
			{
				e.right = t;
				return;
			}
			e = Edge.Create(p, q, t);
			byPair[key] = e;
			edges.Add(e);
			p.edges.Add(e);
			q.edges.Add(e);
		}

		private Point[] BoundCorners()
		{
			Rectangle r = plotBounds;
			return new Point[] { new Point(r.x, r.y), new Point(r.right, r.y), new Point(r.right, r.bottom), new Point(r.x, r.bottom) };
		}

		/// <summary>
		/// The corners of the cell of the site at p, clipped to the bounds, counter-clockwise; empty
		/// when p is not one of the points.
		/// </summary>
		public List<Point> region(Point p)
		{
			List<Point> points = new List<Point>();
			Site site;
			if (!_siteAt.TryGetValue(p, out site))
			{
				return points;
			}
			foreach (Edge e in site.edges)
			{
				LineSegment v = e.voronoiEdge();
				foreach (Point end in new Point[] { v.p0, v.p1 })
				{
					if (end != null && !points.Contains(end))
					{
						points.Add(end);
					}
				}
			}
			Point[] corners = BoundCorners();
			for (int k = 0; k < 4; k++)
			{
				if (_cornerSites[k] == site)
				{
					points.Add(corners[k]);
				}
			}
			points.Sort((a, b) => Math.Atan2(a.y - p.y, a.x - p.x).CompareTo(Math.Atan2(b.y - p.y, b.x - p.x)));
			return points;
		}

		/// <summary>Hands the diagram's objects back to their pools for the next diagram.</summary>
		public void dispose()
		{
			foreach (Edge e in edges)
			{
				Edge._pool.Push(e);
			}
			foreach (Site s in _sites)
			{
				Site._pool.Push(s);
			}
			foreach (Vertex t in _triangles)
			{
				Vertex._pool.Push(t);
			}
			edges.Clear();
			_sites.Clear();
			_siteAt.Clear();
			_triangles.Clear();
		}
	}

	/// <summary>One of the points a diagram is made of, with the Delaunay edges that reach it.</summary>
	public class Site
	{
		/// <summary>Released sites, reused by the next diagram.</summary>
		public static Stack<Site> _pool = new Stack<Site>();

		/// <summary>The point as the caller gave it.</summary>
		public Point coord;
		public double x, y;
		/// <summary>Position among the diagram's points; negative for the corners of the starting triangle.</summary>
		public int index;
		public List<Edge> edges = new List<Edge>();

		public static Site Create(Point coord, int index)
		{
			Site s = _pool.Count > 0 ? _pool.Pop() : new Site();
			s.coord = coord;
			s.x = coord.x;
			s.y = coord.y;
			s.index = index;
			s.edges.Clear();
			return s;
		}
	}

	/// <summary>
	/// A Voronoi vertex: the centre of the circle through a Delaunay triangle's three sites, listed
	/// counter-clockwise.
	/// </summary>
	public class Vertex
	{
		/// <summary>Released triangles, reused as new ones are made.</summary>
		public static Stack<Vertex> _pool = new Stack<Vertex>();

		public Site a, b, c;
		public double x, y;
		/// <summary>The circle's squared radius, and the y of its highest point.</summary>
		public double radius2, top;
		private Point _coord;

		public static Vertex Create(Site a, Site b, Site c)
		{
			Vertex v = _pool.Count > 0 ? _pool.Pop() : new Vertex();
			v.a = a;
			v.b = b;
			v.c = c;
			v._coord = null;
			// Worked relative to a, which keeps the sums small next to the large starting triangle.
			double bx = b.x - a.x, by = b.y - a.y, cx = c.x - a.x, cy = c.y - a.y;
			double d = 2 * (bx * cy - by * cx);
			double b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
			double ux = (cy * b2 - by * c2) / d, uy = (bx * c2 - cx * b2) / d;
			v.x = a.x + ux;
			v.y = a.y + uy;
			v.radius2 = ux * ux + uy * uy;
			v.top = v.y + Math.Sqrt(v.radius2);
			return v;
		}

		/// <summary>Whether s lies strictly inside the circle.</summary>
		public bool InCircle(Site s)
		{
			double dx = s.x - x, dy = s.y - y;
			return dx * dx + dy * dy < radius2;
		}

		/// <summary>The centre as a Point, the same object for every edge that ends here.</summary>
		public Point coord
		{
			get
			{
				if (_coord == null)
				{
					_coord = new Point((float)x, (float)y);
				}
				return _coord;
			}
		}
	}

	/// <summary>A directed side of a triangle, from one site to the next: a piece of the border of the hole a new site opens.</summary>
	public class Halfedge
	{
		/// <summary>Released sides, reused for the next holes.</summary>
		public static Stack<Halfedge> _pool = new Stack<Halfedge>();

		public Site from, to;

		public static Halfedge Create(Site from, Site to)
		{
			Halfedge h = _pool.Count > 0 ? _pool.Pop() : new Halfedge();
			h.from = from;
			h.to = to;
			return h;
		}
	}

	/// <summary>
	/// A Delaunay edge between two neighbouring sites and its dual Voronoi edge, the part of their
	/// shared border that lies inside the bounds.
	/// </summary>
	public class Edge
	{
		/// <summary>Released edges, reused by the next diagram.</summary>
		public static Stack<Edge> _pool = new Stack<Edge>();

		public Site site0, site1;
		/// <summary>The triangles left and right of site0 to site1; right is null on the outer hull.</summary>
		public Vertex left, right;
		private Point _p0, _p1;

		public static Edge Create(Site site0, Site site1, Vertex left)
		{
			Edge e = _pool.Count > 0 ? _pool.Pop() : new Edge();
			e.site0 = site0;
			e.site1 = site1;
			e.left = left;
			e.right = null;
			e._p0 = e._p1 = null;
			return e;
		}

		/// <summary>The two sites, as the points the diagram was given.</summary>
		public LineSegment delaunayLine()
		{
			return new LineSegment(site0.coord, site1.coord);
		}

		/// <summary>The Voronoi edge inside the bounds; both ends are null when none of it is inside.</summary>
		public LineSegment voronoiEdge()
		{
			return new LineSegment(_p0, _p1);
		}

		/// <summary>
		/// Cuts the Voronoi edge to the bounds (Liang-Barsky). On the hull it is a ray from the
		/// triangle's centre, outwards on the right of site0 to site1. An end cut by a side lies
		/// exactly on it, so Rectangle.liesOnAxes finds it.
		/// </summary>
		public void Clip(Rectangle r)
		{
			double x0 = left.x, y0 = left.y, dx, dy, t1;
			if (right != null)
			{
				dx = right.x - x0;
				dy = right.y - y0;
				t1 = 1;
			}
			else
			{
				dx = site1.y - site0.y;
				dy = site0.x - site1.x;
				t1 = double.PositiveInfinity;
			}
			double t0 = 0;
			int side0 = -1, side1 = -1;
			double[] p = { -dx, dx, -dy, dy };
			double[] q = { x0 - r.x, r.right - x0, y0 - r.y, r.bottom - y0 };
			for (int k = 0; k < 4; k++)
			{
				if (p[k] == 0)
				{
					if (q[k] < 0)
					{
						return;
					}
					continue;
				}
				double t = q[k] / p[k];
				if (p[k] < 0)
				{
					if (t > t1)
					{
						return;
					}
					if (t > t0)
					{
						t0 = t;
						side0 = k;
					}
				}
				else
				{
					if (t < t0)
					{
						return;
					}
					if (t < t1)
					{
						t1 = t;
						side1 = k;
					}
				}
			}
			_p0 = side0 < 0 ? left.coord : At(r, x0 + t0 * dx, y0 + t0 * dy, side0);
			_p1 = side1 < 0 ? right.coord : At(r, x0 + t1 * dx, y0 + t1 * dy, side1);
		}

		private static Point At(Rectangle r, double x, double y, int side)
		{
			Point p = new Point((float)x, (float)y);
			switch (side)
			{
				case 0:
					p.x = r.x;
					break;
				case 1:
					p.x = r.right;
					break;
				case 2:
					p.y = r.y;
					break;
				case 3:
					p.y = r.bottom;
					break;
			}
			return p;
		}
	}

	/// <summary>A segment between two points; either may be null.</summary>
	public class LineSegment
	{
		public Point p0, p1;

		public LineSegment(Point p0, Point p1)
		{
			this.p0 = p0;
			this.p1 = p1;
		}
	}
}
