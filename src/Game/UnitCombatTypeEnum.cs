namespace DalreLor.Shared.Game
{
	/// <summary>
	/// How a unit fights; None (the default) matches no ability bonus.
	/// </summary>
	public enum UnitCombatTypeEnum
	{
		None,
		Civilian,
		Melee,
		Ranged,
		Fighter,
		Bomb
	}
}
