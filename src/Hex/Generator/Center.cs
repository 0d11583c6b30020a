using System.Collections.Generic;
using DalreLor.Shared.Geom;
using UnityEngine;

namespace DalreLor.Shared.Hex.Generator
{
	/// <summary>
	/// One cell of the generator's Voronoi graph, which becomes one hex of the island: its graph
	/// links, terrain data and the per-vertex mesh data of the hex.
	/// </summary>
	public class Center
	{
		public int index;
		/// <summary>Position in the row-major list of hexes.</summary>
		public int hexIndex;
		/// <summary>First vertex of this hex in its mesh.</summary>
		public int vertexIndex;
		/// <summary>Column and row of the hex in its island.</summary>
		public int x, y;
		public Point point;

		public bool water, ocean, coast, border;
		public bool isOdd;
		/// <summary>Set once a mountain's seams have been welded to its neighbours.</summary>
		public bool isWeld;
		public BiomeEnum biome;
		public double elevation, moisture;

		public List<Center> neighbors;
		public List<GraphEdge> borders;
		public List<Corner> corners;

		/// <summary>For a water hex, whether each side (0 to 5, as Hex.GetNeighbor) faces land.</summary>
		public bool[] isCoast = new bool[6];
		/// <summary>Whether the beach along each side has been drawn.</summary>
		public bool[] coastIsDrawn = new bool[6];
		/// <summary>Terrain blend of the hex's seven vertices (six corners and the centre).</summary>
		public Color[] colors = new Color[7];
		public Vector2[] uvs = new Vector2[7];

		/// <summary>
		/// The hex next to this one in a direction from 0 (north-east) clockwise to 5; it may lie
		/// outside the island.
		/// </summary>
		public HexPoint GetNeighbor(int dir)
		{
			return Hex.GetNeighbor(x, y, dir);
		}

		/// <summary>The six neighbouring hexes, indexed by direction.</summary>
		public List<HexPoint> GetNeighborsHex()
		{
			List<HexPoint> points = new List<HexPoint>();
			for (int dir = 0; dir < 6; dir++)
			{
				points.Add(GetNeighbor(dir));
			}
			return points;
		}
	}
}
