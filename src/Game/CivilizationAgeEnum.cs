namespace DalreLor.Shared.Game
{
	/// <summary>
	/// The age of a civilization, in order; it sets the city models.
	/// </summary>
	public enum CivilizationAgeEnum
	{
		Ancien,
		Classical,
		Medieval
	}
}
