namespace DalreLor.Shared.Hex.Generator
{
	/// <summary>
	/// Terrain of a hex. Ocean must stay 0, because HexWorld reads "(int)biome == 0" as open sea.
	/// Sea, Water and OceanShallow are the names some rules use for that same sea (the generator
	/// only makes Ocean and Lake water), so they share Ocean's value.
	/// </summary>
	public enum BiomeEnum
	{
		Ocean,
		Lake,
		Marsh,
		Ice,
		Desert,
		Plain,
		Grassland,
		Tundra,
		Forest,
		Jungle,
		Hill,
		Mountain,
		Sea = Ocean,
		Water = Ocean,
		OceanShallow = Ocean
	}
}
