namespace DalreLor.Shared.Game
{
	/// <summary>
	/// A unit type with its score (stats per cost), sorted by the computer players to choose a unit.
	/// </summary>
	public class SortedUnitForConstruction
	{
		public float pt;
		public UnitType ut;
	}
}
