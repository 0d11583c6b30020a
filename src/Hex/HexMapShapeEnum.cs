namespace DalreLor.Shared.Hex
{
	/// <summary>
	/// Outline of an island's land. The order matters: a random draw of 1 or 2 picks Perlin or
	/// Radial.
	/// </summary>
	public enum HexMapShapeEnum
	{
		Square,
		Perlin,
		Radial,
		Round
	}
}
