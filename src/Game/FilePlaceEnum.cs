namespace DalreLor.Shared.Game
{
	/// <summary>
	/// Where a saved game is stored.
	/// </summary>
	public enum FilePlaceEnum
	{
		Local,
		DropBox,
		OneDrive
	}
}
