using DalreLor.Shared.Geom;

namespace DalreLor.Shared.Hex.Generator
{
	/// <summary>
	/// An edge of the generator's graph: the two cells it separates (d0, d1) and the Voronoi edge
	/// between them (v0 to v1).
	/// </summary>
	public class GraphEdge
	{
		public int index;
		public Center d0, d1;
		public Corner v0, v1;
		public Point midpoint;
		/// <summary>Number of river paths along this edge.</summary>
		public int river;
	}
}
