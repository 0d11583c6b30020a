namespace DalreLor.Shared.Game
{
	/// <summary>
	/// The goal a technology serves; the computer players pick their research by it.
	/// </summary>
	public enum TechnologyCategoryEnum
	{
		Expansion,
		Money,
		Health,
		Army,
		Search,
		Culture
	}
}
