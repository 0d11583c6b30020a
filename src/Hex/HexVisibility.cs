namespace DalreLor.Shared.Hex
{
	/// <summary>
	/// What the player sees of a hex. Saves store the number: 1 visible, 2 fog of war, anything
	/// else unexplored.
	/// </summary>
	public enum HexVisibility
	{
		Unexplored,
		Visible,
		FogOfWar
	}
}
