namespace DalreLor.Shared.Game
{
	/// <summary>
	/// A resource a tile can hold; saves store it by name.
	/// </summary>
	public enum ResourceTypeEnum
	{
		None,
		Horse,
		Coal,
		Aluminium,
		Uranium,
		Stone,
		Marble
	}
}
