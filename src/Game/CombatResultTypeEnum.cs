namespace DalreLor.Shared.Game
{
	/// <summary>
	/// The outcome of a combat.
	/// </summary>
	public enum CombatResultTypeEnum
	{
		None
	}
}
