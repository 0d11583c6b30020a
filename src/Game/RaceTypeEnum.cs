namespace DalreLor.Shared.Game
{
	/// <summary>
	/// The race of a player.
	/// </summary>
	public enum RaceTypeEnum
	{
		None
	}
}
