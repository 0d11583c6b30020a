namespace DalreLor.Shared.Game
{
	/// <summary>
	/// The kind of bonus a unit ability gives.
	/// </summary>
	public enum UnitAbilityTypeEnum
	{
		BonusAgainstUnitType,
		RangedBonus,
		NoDefenseBonus,
		CityBonus,
		IgnoreTerrainCost
	}
}
