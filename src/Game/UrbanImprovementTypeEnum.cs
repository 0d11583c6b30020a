namespace DalreLor.Shared.Game
{
	/// <summary>
	/// A road network type. Saves store it by number, so new values go at the end.
	/// </summary>
	public enum UrbanImprovementTypeEnum
	{
		None,
		Roads,
		Railroads
	}
}
