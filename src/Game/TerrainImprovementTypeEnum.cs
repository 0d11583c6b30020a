namespace DalreLor.Shared.Game
{
	/// <summary>
	/// An improvement a worker builds on a tile. Saves store it by number, so new values go at the end.
	/// </summary>
	public enum TerrainImprovementTypeEnum
	{
		None,
		Farm,
		Mine,
		Pasture,
		Plantation,
		Camp,
		Quarry,
		FishingBoats,
		Fort,
		Roads,
		Railroads
	}
}
