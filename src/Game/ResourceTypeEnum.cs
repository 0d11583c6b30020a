namespace DalreLor.Shared.Game
{
	/// <summary>
	/// A resource a tile can hold; saves store it by name.
	/// </summary>
	public enum ResourceTypeEnum
	{
		None,
		Horse,
		Iron,
		Coal,
		Oil,
		Aluminium,
		Uranium,
		Stone,
		Marble,
		Wheat,
		Cattle,
		Sheep,
		Deer,
		Fish,
		Whales,
		Gold,
		Silver,
		Gems,
		Wine,
		Cotton,
		Silk,
		Spices,
		Sugar,
		Furs,
		Ivory,
		Dyes,
		Incense,
		Pearls
	}
}
