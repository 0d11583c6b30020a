namespace DalreLor.Shared.Hex
{
	/// <summary>
	/// Island sizes, each four times the area of the one before it. The order matters: random
	/// draws of 0 to 5 are cast to it, and a map that is too big shrinks one step at a time until
	/// the value reaches 0.
	/// </summary>
	public enum HexMapSizeEnum
	{
		Nothing,
		Small,
		Medium,
		Large,
		ExtraLarge,
		MapEmpty
	}
}
