namespace DalreLor.Shared.Hex
{
	/// <summary>
	/// Vertices of one hex in the terrain mesh: six corners, or six corners and the centre.
	/// </summary>
	public enum HexTypeEnum
	{
		SevenVertices,
		SixVertices
	}
}
