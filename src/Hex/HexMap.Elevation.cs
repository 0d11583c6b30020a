using UnityEngine;
using System.Collections.Generic;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Utils;
using DalreLor.Shared.Geom;
using System;
using Random = DalreLor.Shared.Utils.Random;

namespace DalreLor.Shared.Hex
{
	//Based on mapgen2
	public partial class HexMap
	{
		/// <summary>
		/// Signature of the shape test stored in IsInside: it takes a corner point and returns a
		/// single flag.
		/// </summary>
		private delegate bool InsideDelegate(Point pt);

		/// <summary>
		/// Sets each center's elevation to the mean of its corners, e.g. corners at 0.2, 0.4 and
		/// 0.6 give 0.4. A center with no corners divides 0 by 0 and gets NaN.
		/// </summary>
		private void AssignPolygonElevations()
		{
			double elevation;

			foreach(Center p in this.centers)
			{
				elevation = 0.0;
				foreach (Corner c in p.corners)
				{
					elevation += c.elevation;
				}
				p.elevation = elevation / p.corners.Count;
			}
		}

		/*
	 * Change the overall distribution of elevations so that lower
	 * elevations are more common than higher
	 * elevations. Specifically, we want elevation X to have frequency
	 * (1-X).  To do this we will sort the corners, then set each
	 * corner to its desired elevation.
	 */
		private void RedistributeElevations(List<Corner> locations)
		{
			// SCALE_FACTOR increases the mountain area. At 1.0 the maximum
			// elevation barely shows up on the map, so we set it to 1.1.
			double SCALE_FACTOR = 1.1;

			// Sorting ascending makes each corner's list index its elevation rank. The loop below
			// depends on that.
			locations.Sort(new Comparison<Corner>(
				(Corner c1, Corner c2) =>
				{
					return c1.elevation.CompareTo(c2.elevation);
				} // Ascending order
				));

			int length = locations.Count;

			double y;
			double x;

			for(int i=0; i<length; i++ )
			{
				// y is the rank as a fraction from 0 to 1. The lowest corner gets 0 and the
				// highest gets 1.
				y = (double)i / (locations.Count - 1);
				// This inverts the (1-X) frequency curve. With sqrt(1.1) ≈ 1.0488, y = 0.5 gives
				// 1.0488 - sqrt(0.55) ≈ 0.307, and y = 1 gives about 1.049 before the clamp.
				x = Math.Sqrt(SCALE_FACTOR) - Math.Sqrt(SCALE_FACTOR * (1 - y));
				// Only the top fraction of about 0.2% exceeds 1.0 here, and those corners are
				// clamped to 1.0.
				if (x > 1.0) x = 1.0;

				locations[i].elevation = x;
			}
		}

		/*
		 * Determine the ocean, coast and land flags of centers and corners,
		 * following mapgen2.
		 */
		private void AssignOceanCoastAndLand()
		{
			// Seeded with border centers. A center with several border corners is enqueued once
			// per such corner. The flood below only acts on neighbours not yet marked ocean, so
			// the repeats change nothing.
			Queue<Center> queue = new Queue<Center>();
			int numWater;

			foreach (Center p in centers)
			{
				numWater = 0;
				foreach (Corner q in p.corners)
				{
					if (q.border)
					{
						p.border = true;
						p.ocean = true;
						p.water = true;
						queue.Enqueue(p);
					}
					if (q.water)
					{
						numWater++;
					}
				}
				// A center is water if it is ocean, or if at least corners.Count * _lakeThreshold
				// of its corners are water. For example, 6 corners need 6 * _lakeThreshold water
				// corners.
				p.water = (p.ocean || numWater >= p.corners.Count * _lakeThreshold);
			}
			// Ocean spreads only through water centers connected to the border. Water that is
			// never reached stays a lake, with ocean false.
			while (queue.Count > 0)
			{
				Center p = queue.Dequeue();
				foreach (Center r in p.neighbors)
				{
					if(r.water && !r.ocean)
					{
						r.ocean = true;
						queue.Enqueue(r);
					}
				}
			}

			// Set the polygon attribute 'coast' based on its neighbors. If
			// it has at least one ocean and at least one land neighbor,
			// then this is a coastal polygon.
			int numOcean;
			int numLand;
			foreach(Center p in this.centers)
			{
				numOcean = 0;
				numLand = 0;
				foreach(Center r in p.neighbors)
				{
					numOcean += r.ocean ? 1 : 0;
					// Lakes count as neither ocean nor land, so a center bordered only by lakes
					// and land is not coast.
					numLand += r.water ? 0 : 1;
				}
				p.coast = (numOcean > 0) && (numLand > 0);
			}

			// Set the corner attributes based on the computed polygon
			// attributes. If all polygons connected to this corner are
			// ocean, then it's ocean; if all are land, then it's land;
			// otherwise it's coast.
			foreach(Corner q in corners)
			{
				numOcean = 0;
				numLand = 0;
				foreach(Center r in q.touches)
				{
					numOcean += r.ocean ? 1 : 0;
					numLand += r.water ? 0 : 1;
				}
				// A corner with no touching centers counts as ocean, because 0 == 0.
				q.ocean = (numOcean == q.touches.Count);
				q.coast = (numOcean > 0) && (numLand > 0);
				// Border corners are always water. Otherwise a corner is water when it touches at
				// least one water center and is not coast, so a corner between a lake and land is
				// water.
				q.water = q.border || ((numLand != q.touches.Count) && !q.coast);
			}
		}

		/*
		 * Similar to ocean, coast, and land - but purely based on whether
		 * it is inside or outside the winding line defined by the painted
		 * circle.
		 */
		private void DivideIntoLandAndWater()
		{
			foreach (Corner q in corners)
			{
				if (q.border)
				{
					q.water = q.ocean = true;
				}
				else
				{
					// The raw corner point is passed to IsInside unscaled, and a true result is
					// taken directly as water.
					q.water = IsInside(q.point);
				}
			}

			Queue<Center> queue = new Queue<Center>();
			foreach (Center p in centers)
			{
				if (p.border)
				{
					p.water = p.ocean = true;
					queue.Enqueue(p);
				}
				else
				{
					int numWater = 0;
					foreach (Corner q in p.corners)
					{
						if (q.water)
						{
							numWater++;
						}
					}
					// This is the same threshold rule as in AssignOceanCoastAndLand. Border
					// centers are handled above and always become ocean.
					p.water = (numWater >= p.corners.Count * _lakeThreshold);
				}
			}

			while (queue.Count > 0)
			{
				Center p = queue.Dequeue();
				foreach (Center r in p.neighbors)
				{
					if (r.water && !r.ocean)
					{
						r.ocean = true;
						queue.Enqueue(r);
					}
				}
			}

			foreach (Center p in centers)
			{
				// Only land centers get coast set here. Water centers keep whatever coast value
				// they already had.
				if(!p.water)
				{
					// Land, but there isn't a water connected to it
					Center oceanCenter = p.neighbors.Find(delegate(Center c) {
						return c.ocean;
					});
					p.coast = (oceanCenter != null);
				}
				// Not processed (coast and ocean stays false)
			}

			// Next, compute the water and coast flags for Corners. A corner is ocean only if
			// ALL its centers are ocean, coast if some are ocean and some are not.
			foreach(Corner q in corners)
			{
				if(q.water) // Corners are either ocean or coast
				{
					// This block runs for non-border water corners. Such a corner becomes ocean
					// when at least one touching center is ocean.
					if(q.ocean == false)
					{
						// It's coast!
						q.water = true;
						bool isOcean = false;
						foreach (Center p in q.touches)
						{
							isOcean |= p.ocean;
						}
						q.ocean = isOcean;
					}
				}
				else // All non-water corners should be coast
				{
					bool allWater = true;
					foreach(Center p in q.touches)
					{
						allWater &= p.water;
					}
					// A land corner whose touching centers are all water becomes water. A corner
					// with no touching centers also passes this test.
					if(allWater)
					{
						// This corner is within a lake - mark it as water
						if(q.ocean == false)
						{
							q.water = true;
							bool isOcean = false;
							foreach (Center p in q.touches)
							{
								isOcean |= p.ocean;
							}
							q.ocean = isOcean;
						}
					}
					else
					{
						// It's coast!
						bool isOcean = false;
						foreach (Center p in q.touches)
						{
							isOcean |= p.ocean;
						}
						// Coast is set only next to ocean, so a land corner beside a lake alone is
						// not coast.
						q.coast = isOcean;	
					}
				}
			}
		}

		/*
		 * Determine elevations and water at Voronoi corners. By
		 * construction, we have no local minima. This is important for
		 * the downslope vectors later, which are used in the river
		 * construction algorithm. Also by construction, inlets/bays
		 * push low elevation areas inland, which means many rivers end
		 * up flowing out through them. Also by construction, lakes
		 * often end up on river paths because they don't raise the
		 * elevation as much as other terrain does.
		 */
		private void AssignCornerElevations()
		{
			Queue<Corner> queue = new Queue<Corner>();
			int size = Hex.GetSizeFromHexMapSize(_mapSize);

			foreach(Corner q in corners)
			{
				// Maps the corner from 0..size into -1..1 before the shape test. For example, with
				// size 100, x = 75 gives 2 * (0.75 - 0.5) = 0.5. Points outside the shape are
				// water. Square accepts every point, so no corner is water.
				q.water = !IsInside(new Point((float)(2 * ((q.point.x / size) - 0.5)), (float)(2 * ((q.point.y / size) - 0.5))));
				if(q.border)
				{
					// Border corners seed the search at 0. All other corners start at
					// Double.MaxValue so that any reachable path lowers them.
					q.elevation = 0.0;
					queue.Enqueue(q);
				}
				else
				{
					q.elevation = Double.MaxValue;
				}
			}

			// Step costs differ, so a corner can be enqueued again whenever a cheaper path
			// appears. The loop ends when nothing improves. Each corner then sits at least 0.01
			// above the neighbour that set it, which means no corner is a local minimum.
			while(queue.Count > 0)
			{
				Corner q = queue.Dequeue();

				foreach(Corner s in q.adjacent)
				{
					// Every step up is epsilon over water or 1 over land. The
					// number doesn't matter because we'll rescale the
					// elevations later.
					double newElevation = 0.01 + q.elevation;

					// The land step is added only when both corners are land.
					if(!q.water && !s.water)
					{
						newElevation++;
						if(needsMoreRandomness)
						{
							// HACK: the map looks nice because of randomness of
							// points, randomness of rivers, and randomness of
							// edges. Without the random point selection, I
							// needed to inject some more randomness to make
							// maps look nicer. I'm doing it here, with
							// elevations, but I think there must be a better
							// way. This hack is only used with square/hexagon
							// constrained point selection.
							newElevation += _random.NextDouble();
						}
					}

					if(newElevation < s.elevation)
					{
						s.elevation = newElevation;
						queue.Enqueue(s);
					}
				}
			}
		}

		/*
		 * Lloyd relaxation moves the points so that they could be more evenly
		 * distributed
		 */
		private void ImproveCorners()
		{
			// newP is indexed by q.index. This relies on each corner's index equalling its
			// position in corners, which MakeCorner guarantees.
			Point[] newP = new Point[corners.Count];
			foreach(Corner q in corners)
			{
				if(q.border)
				{
					newP[q.index] = q.point;
				}
				else
				{
					Point point = new Point(0, 0);
					foreach (Center r in q.touches)
					{
						point.x += r.point.x;
						point.y += r.point.y;
					}
					point.x /= q.touches.Count;
					point.y /= q.touches.Count;
					newP[q.index] = point;
				}
			}

			// Now we've moved the corners, move the midpoint of edges accordingly
			for (int i = 0; i < corners.Count; i++)
			{
				corners[i].point = newP[i];
			}

			foreach(GraphEdge e in edges)
			{
				// Edges with a missing end keep their previous midpoint.
				if(e.v0 != null && e.v1 != null)
				{
					e.midpoint = Point.interpolate(e.v0.point, e.v1.point, 0.5f);
				}
			}
		}

		private void BuildGraph(List<Point> points, Voronoi voronoi)
		{
			Center p;
			List<Edge> libedges = voronoi.edges;
			Dictionary<Point, Center> centerLookup = new Dictionary<Point, Center>();

			// Build Center objects for each of the points, and a lookup map
			// to find those Center objects again as we build the graph
			foreach(Point point in points)
			{
				p = new Center();
				p.index = centers.Count;
				p.point = point;
				p.neighbors = new List<Center>();
				p.borders = new List<GraphEdge>();
				p.corners = new List<Corner>();
				centers.Add(p);
				centerLookup[point] = p;
			}

			// Workaround for Voronoi lib bug: we need to call region()
			// before Edges or neighboringSites are available
			foreach (Center c in centers)
			{
				voronoi.region(c.point);
			}

			Dictionary<int, Corner> cornerMap = new Dictionary<int, Corner>();

			foreach(Edge libedge in libedges)
			{
				LineSegment dedge = libedge.delaunayLine();
				LineSegment vedge = libedge.voronoiEdge();

				GraphEdge edge = new GraphEdge();
				edge.index = edges.Count;
				edge.river = 0;
				edges.Add(edge);

				// Voronoi edges can have a null end. Such an edge gets no midpoint, and the
				// matching corner below is null.
				if(vedge.p0 != null && vedge.p1 != null)
				{
					edge.midpoint = Point.interpolate(vedge.p0, vedge.p1, 0.5f);
				}

				edge.v0 = MakeCorner(vedge.p0, cornerMap, voronoi.plotBounds);
				edge.v1 = MakeCorner(vedge.p1, cornerMap, voronoi.plotBounds);
				// If a Delaunay end is not among the input points, TryGetValue sets d0 or d1 to
				// null. Every link below skips null.
				centerLookup.TryGetValue(dedge.p0, out edge.d0);
				centerLookup.TryGetValue(dedge.p1, out edge.d1);

				// Centers point to edges. Edges point to centers.
				if(edge.d0 != null) { edge.d0.borders.Add(edge); }
				if(edge.d1 != null) { edge.d1.borders.Add(edge); }
				
				// Corners point to edges.
				if(edge.v0 != null) { edge.v0.protrudes.Add(edge); }
				if(edge.v1 != null) { edge.v1.protrudes.Add(edge); }

				// Centers point to centers
				if(edge.d0 != null && edge.d1 != null)
				{
					// The AddTo helpers skip duplicates, so a pair of centers or corners met
					// through several edges is linked only once.
					AddToCenterList(edge.d0.neighbors, edge.d1);
					AddToCenterList(edge.d1.neighbors, edge.d0);
				}

				// Corners point to corners
				if(edge.v0 != null && edge.v1 != null)
				{
					AddToCornerList(edge.v0.adjacent, edge.v1);
					AddToCornerList(edge.v1.adjacent, edge.v0);
				}

				// Centers point to corners
				if(edge.d0 != null)
				{
					AddToCornerList(edge.d0.corners, edge.v0);    
					AddToCornerList(edge.d0.corners, edge.v1);
				}
				if(edge.d1 != null)
				{
					AddToCornerList(edge.d1.corners, edge.v0);    
					AddToCornerList(edge.d1.corners, edge.v1);
				}
				
				// Corners point to centers
				if(edge.v0 != null)
				{
					AddToCenterList(edge.v0.touches, edge.d0);    
					AddToCenterList(edge.v0.touches, edge.d1);
				}
				if(edge.v1 != null)
				{
					AddToCenterList(edge.v1.touches, edge.d0);    
					AddToCenterList(edge.v1.touches, edge.d1);
				}
			}

		}

		/// <summary>
		/// Ignores null and items already present. IndexOf makes each add linear in the list
		/// length.
		/// </summary>
		private void AddToCornerList(List<Corner> v, Corner x)
		{
			if(x != null && v.IndexOf(x) < 0) { v.Add(x); }
		}

		private void AddToCenterList(List<Center> v, Center x)
		{
			if(x != null && v.IndexOf(x) < 0) { v.Add(x); }
		}
		 
		private Corner MakeCorner(Point point, Dictionary<int, Corner> cornerMap, Rectangle bounds)
		{
			if(point == null) return null;
			// Truncates the coordinates so that points in the same unit cell share one Corner, and
			// the first point seen is kept. For example, with bounds.width 100, point (12.7, 3.2)
			// gives key 12 + 3 * 200 = 612. The 2 * width factor keeps rows apart while x stays
			// below that.
			int key = (int)((int)point.x + (int)point.y * bounds.width * 2);

			Corner v;
			if(!cornerMap.TryGetValue(key, out v))
			{
				v = new Corner();
				v.point = point;
				v.border = bounds.liesOnAxes(point);
				// index always equals the corner's position in corners. ImproveCorners indexes
				// newP by it.
				v.index = corners.Count;
				v.adjacent = new List<Corner>();
				v.protrudes = new List<GraphEdge>();
				v.touches = new List<Center>();
				corners.Add(v);
				cornerMap[key] = v;
			}
			return v;
		}

		// Clear all the maps, as we need to start from scratch
		private void reset()
		{
			if(edges != null) { edges.Clear(); } else { edges = new List<GraphEdge>(); }
			if(centers != null) { centers.Clear(); } else { centers = new List<Center>(); }
			if(corners != null) { corners.Clear(); } else { corners = new List<Corner>(); }
			
			// These arrays are rebuilt on every reset so they always match the current width and
			// height.
			centersCoord = new Center[width, height];
			ptHexes = new HexData[width, height];
						
			if(lstBorders != null) { lstBorders.Clear(); }
			else { lstBorders = new List<List<HexData>>(); }

			if(lstHexes != null) {lstHexes.Clear(); }
			else { lstHexes = new List<HexData>(); }

			// The pools belong to the types rather than to this map, so clearing them affects
			// every user of those types.
			Edge._pool.Clear();
			Halfedge._pool.Clear();
			Site._pool.Clear();
			Vertex._pool.Clear();
		}

		/*
		 * This is where you would put in the other shapes
		 */
		private void GenerateShapePoints()
		{
			// Any other value leaves IsInside as it already was.
			switch(_shape)
			{
				case HexMapShapeEnum.Square:
					IsInside = InsideSquare;
					break;
				case HexMapShapeEnum.Perlin:
					MakePerlin();
					IsInside = InsidePerlin;
					break;
				case HexMapShapeEnum.Radial:
					MakeRadial();
					IsInside = InsideRadial;
					break;
				case HexMapShapeEnum.Round:
					MakeRound();
					IsInside = InsideRound;
					break;
			}
		}

		// Square default (works fine)
		private bool InsideSquare(Point pt)
		{
			return true;
		}

		// Based on mapgen2
		private void MakePerlin()
		{
			Random r = new Random();
			r.seed = _islandSeed;
			_perlinXOffset = r.NextDouble() * 1000;
			_perlinYOffset = r.NextDouble() * 1000;
		}

		private bool InsidePerlin(Point pt)
		{
			// Only the offset is divided by the map extent and scaled by 4. pt.x and pt.y are
			// added unchanged. Noise below 0.35 counts as inside.
			float xv = pt.x + (float)_perlinXOffset / (width * _tile_s) * 4f;
			float yv = pt.y + (float)_perlinYOffset / (height * _tile_s) * 4f;

			return Mathf.PerlinNoise(xv, yv) < 0.35f;
		}

		/*
		 * Based on bumps around the circle, and the remainder outside has a fixed radius
		 * The following function produces a winding line around the circle.
		 */
		private void MakeRadial()
		{
			Random r = new Random();
			r.seed = _islandSeed;
			// _dipWidth is an angle in radians, drawn between 0.2 and 0.7.
			_bumps = (int)(r.NextIntRange(1, 6));
			_startAngle = r.NextDoubleRange(0, 2 * Math.PI);
			_dipAngle = r.NextDoubleRange(0, 2 * Math.PI);
			_dipWidth = r.NextDoubleRange(0.2, 0.7);
		}

		private bool InsideRadial(Point pt)
		{
			double angle = Math.Atan2(pt.y, pt.x);
			// Averages the max-axis distance with the Euclidean length, giving a shape between a
			// square and a circle. For example, (0.6, 0.8) gives 0.5 * (0.8 + 1.0) = 0.9.
			double length = 0.5 * (Math.Max(Math.Abs(pt.x), Math.Abs(pt.y)) + pt.length());

			double start = _startAngle;
			double dip = _dipAngle;
			int bumps = _bumps;
			double width = _dipWidth;

			double r1 = 0.5 + 0.40 * Math.Sin(start + bumps * angle + Math.Cos((bumps + 3) * angle));
			double r2 = 0.7 - 0.20 * Math.Sin(start + bumps * angle - Math.Sin((bumps + 2) * angle));
			// Atan2 returns angles in -π..π. Testing dip ± 2π as well lets the dip span the
			// wrap-around.
			if (Math.Abs(angle - dip) < width || Math.Abs(angle - dip + 2 * Math.PI) < width || Math.Abs(angle - dip - 2 * Math.PI) < width)
			{
				r1 = r2 = 0.2;
			}
			// A point is inside within the inner radius r1, or in the ring between r1 *
			// _islandFactor and r2.
			return (length < r1 || (length > r1 * _islandFactor && length < r2));
		}

		private bool InsideRadial_New(Point pt)
		{
			double dx = pt.x / (width * _tile_s) - 0.5;
			double dy = pt.y / (height * _tile_s) - 0.5;
			double sq = dx * dx + dy * dy;
			double angle = Math.Atan2(dy, dx);
			double r1, r2;

			if(Math.Abs(angle - _dipAngle) < _dipWidth)
			{
				r1 = r2 = 0.2;
			}
			else
			{
				r1 = _lakeThreshold + 0.2 * Math.Sin(_startAngle + _bumps * angle + Math.Cos((_bumps + 3) * angle));
				r2 = 0.4 + 0.1 * Math.Sin(_startAngle + _bumps * angle - Math.Sin((_bumps + 2) * angle));
			}
			// sq is a squared distance, so the radii are squared before comparing.
			r1 *= r1;
			r2 *= r2;

			return sq > r1 && (sq <= r1 * _islandFactor || sq >= r2 );
		}

		/*
		 * Create an array of pointy hexagon points, based on the given size.
		 * All coordinates are offset by 1/2.
		 */
		private List<Point> GeneratePointyHexagon(int size)
		{
			// Builds one point per cell in row-major order, giving width * height points. The
			// first column sits at x = 0 and the last at x = size, so the outer points lie on the
			// bounds.
			List<Point> hexagon = new List<Point>();

			for (int r = 0; r < height; r++)
			{
				for (int q = 0; q < width; q++)
				{
					float xOffset = 0;
					if (q > 0)
					{
						if (q == width - 1)
						{
							xOffset = size;
						}
						// Only increase every other row by 0.5; add 1/4 to every other row to center-ish the hexagons within the map.
						else
						{
							// For example, with width 10 and size 100, row 1, column 3 gives (0.25
							// + 0.5 + 3) / 10 * 100 = 37.5.
							xOffset = (0.25f + (0.5f * (r % 2)) + q) / width * size;
						}
					}

					if (r == 0)
					{
						hexagon.Add(new Point(xOffset, 0));
					}
					else if (r == height - 1)
					{
						hexagon.Add(new Point(xOffset, size));
					}
					else
					{
						// Start with 1/2 to point the center of the hexagon (since we start at 0, 0) and use width to keep everything in the map bounds
						hexagon.Add(new Point(xOffset, (0.5f + r) / width * size));
					}
				}
			}
			return hexagon;
		}

		/// <summary>
		/// The Round shape needs no precomputed state.
		/// </summary>
		private void MakeRound()
	    {
	    }
	    
		private bool InsideRound(Point pt)
		{
			double dx = pt.x / (width * _tile_s) - 0.5;
			double dy = pt.y / (height * _tile_s) - 0.5;

			// Normalised to -0.5..0.5 around the middle. True only outside the inscribed circle of
			// radius 0.5: the middle gives false, and a map corner gives 0.5, which is true.
			return ((dx * dx + dy * dy) >= 0.25);
		}
	
	}
}
