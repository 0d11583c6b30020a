using System.Collections.Generic;
using UnityEngine;

namespace DalreLor.Shared.Hex
{
	/// <summary>
	/// Geometry of the world's hex grid (pointy-top hexes, odd rows half a hex to the right, as
	/// HexWorld.HexToPixel3 places them), used to outline zones such as a city's territory.
	/// </summary>
	public class HexGrid
	{
		public int width;
		public int height;
		/// <summary>Corner radius of a hex.</summary>
		public float hexSize;

		/// <summary>Corner offsets, in half hex widths (x) and half hex sizes (z), from the top corner clockwise.</summary>
		private static readonly int[,] _corners = { { 0, 2 }, { 1, 1 }, { 1, -1 }, { 0, -2 }, { -1, -1 }, { -1, 1 } };

		/// <summary>
		/// width and height are the grid's size in hexes. tileSize and pointy describe the grid as the
		/// callers know it (pointy-top hexes, the only layout the map uses); sizes come from hexSize.
		/// </summary>
		public HexGrid(int width, int height, float tileSize, bool pointy, float hexSize)
		{
			this.width = width;
			this.height = height;
			this.hexSize = hexSize;
		}

		/// <summary>
		/// The outline of the hexes (those inside the grid) as a closed loop of their outer corners,
		/// clockwise seen from above. Each point holds a world x and z as (x, z, 0): a RageSpline is
		/// drawn in its own x-y plane, and HexZoneHelper lays it flat on the map. Of several separate
		/// outlines the longest is given; empty when no hex is inside the grid.
		/// </summary>
		public List<Vector3> GetTerritoryForRageSpline(List<HexPoint> pts)
		{
			bool[,] inside = new bool[width, height];
			foreach (HexPoint pt in pts)
			{
				if (IsInGrid(pt.x, pt.y))
				{
					inside[pt.x, pt.y] = true;
				}
			}

			// Every side facing a hex outside the set, from corner k to corner k + 1, keyed by its
			// first corner. Three hexes meet at each corner, so each corner starts at most one side.
			Dictionary<long, long> next = new Dictionary<long, long>();
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					if (!inside[x, y])
					{
						continue;
					}
					for (int dir = 0; dir < 6; dir++)
					{
						HexPoint n = Hex.GetNeighbor(x, y, dir);
						if (!IsInGrid(n.x, n.y) || !inside[n.x, n.y])
						{
							next[CornerKey(x, y, dir)] = CornerKey(x, y, (dir + 1) % 6);
						}
					}
				}
			}

			List<Vector3> outline = new List<Vector3>();
			HashSet<long> done = new HashSet<long>();
			foreach (long start in next.Keys)
			{
				if (done.Contains(start))
				{
					continue;
				}
				List<Vector3> loop = new List<Vector3>();
				for (long key = start; done.Add(key); key = next[key])
				{
					loop.Add(CornerPosition(key));
				}
				if (loop.Count > outline.Count)
				{
					outline = loop;
				}
			}
			return outline;
		}

		private bool IsInGrid(int x, int y)
		{
			return x >= 0 && y >= 0 && x < width && y < height;
		}

		/// <summary>
		/// Corner k of hex (x, y) on the grid of corners, counted in half hex widths and half hex
		/// sizes; the hex's centre is at (2x + 1 + (y odd), 3y + 2).
		/// </summary>
		private static long CornerKey(int x, int y, int k)
		{
			long cx = 2 * x + 1 + (y & 1) + _corners[k, 0];
			long cz = 3 * y + 2 + _corners[k, 1];
			return (cx << 32) | (cz & 0xffffffffL);
		}

		private Vector3 CornerPosition(long key)
		{
			float halfWidth = Mathf.Sqrt(3f) / 2f * hexSize;
			return new Vector3((key >> 32) * halfWidth, (int)(key & 0xffffffffL) * hexSize * 0.5f, 0);
		}
	}
}
