namespace DalreLor.Shared.Hex
{
	/// <summary>
	/// Island dimensions per HexMapSizeEnum and the neighbour layout shared by the map, the
	/// generator and the tiles.
	/// </summary>
	public static class Hex
	{
		/// <summary>
		/// Column and row steps to the six neighbours, for even rows then odd rows (odd rows sit half
		/// a hex to the right). Direction 0 is north-east, then clockwise: east, south-east,
		/// south-west, west, north-west; north is +y.
		/// </summary>
		private static readonly int[,] _evenSteps = { { 0, 1 }, { 1, 0 }, { 0, -1 }, { -1, -1 }, { -1, 0 }, { -1, 1 } };
		private static readonly int[,] _oddSteps = { { 1, 1 }, { 1, 0 }, { 1, -1 }, { 0, -1 }, { -1, 0 }, { 0, 1 } };

		/// <summary>
		/// Hexes in an island: a square of 12 x 12 for Small, and twice the side at each step up, so
		/// a Medium covers 2 x 2 Small cells of the world, a Large 4 x 4 and an ExtraLarge 8 x 8.
		/// Nothing and MapEmpty hold no hex.
		/// </summary>
		public static int GetNumPointsFromHexMapSize(HexMapSizeEnum size)
		{
			int side = GetSideFromHexMapSize(size);
			return side * side;
		}

		/// <summary>
		/// Side, in generator units, of the square in which the island's Voronoi graph is built:
		/// 50 units per hex, so neighbouring corners never share a unit cell.
		/// </summary>
		public static int GetSizeFromHexMapSize(HexMapSizeEnum size)
		{
			return GetSideFromHexMapSize(size) * 50;
		}

		/// <summary>
		/// The hex next to (x, y) in the given direction (0 to 5, see above). It may lie outside the
		/// map, so callers check the coordinates.
		/// </summary>
		public static HexPoint GetNeighbor(int x, int y, int direction)
		{
			int[,] steps = (y & 1) == 0 ? _evenSteps : _oddSteps;
			return new HexPoint(x + steps[direction, 0], y + steps[direction, 1]);
		}

		private static int GetSideFromHexMapSize(HexMapSizeEnum size)
		{
			switch (size)
			{
				case HexMapSizeEnum.Small:
					return 12;
				case HexMapSizeEnum.Medium:
					return 24;
				case HexMapSizeEnum.Large:
					return 48;
				case HexMapSizeEnum.ExtraLarge:
					return 96;
				default:
					return 0;
			}
		}
	}
}
