namespace DalreLor.Shared.Game
{
	/// <summary>
	/// An action a player takes toward another.
	/// </summary>
	public enum PlayerActionTypeEnum
	{
		None
	}
}
