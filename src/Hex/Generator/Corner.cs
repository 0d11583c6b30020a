using System.Collections.Generic;
using DalreLor.Shared.Geom;

namespace DalreLor.Shared.Hex.Generator
{
	/// <summary>
	/// A corner of the generator's Voronoi graph, where cells meet: it carries the elevation,
	/// moisture and rivers from which the cells' terrain is made.
	/// </summary>
	public class Corner
	{
		public int index;
		public Point point;
		public bool ocean, water, coast, border;
		public double elevation, moisture;
		/// <summary>Number of river paths through this corner.</summary>
		public int river;
		/// <summary>The lowest adjacent corner (or this one), where water flows.</summary>
		public Corner downslope;

		public List<Center> touches;
		public List<GraphEdge> protrudes;
		public List<Corner> adjacent;
	}
}
