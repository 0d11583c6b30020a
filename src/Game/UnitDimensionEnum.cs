namespace DalreLor.Shared.Game
{
	/// <summary>
	/// Where a unit moves; None (the default) matches no ability bonus.
	/// </summary>
	public enum UnitDimensionEnum
	{
		None,
		Land,
		Naval,
		Air,
		/// <summary>
		/// Other names of Land, read by the embark and move-cost code.
		/// </summary>
		Ground = Land,
		Bottom = Land
	}
}
