namespace DalreLor.Shared.Game
{
	/// <summary>
	/// The effect shown where a weapon or an attack hits.
	/// </summary>
	public enum ExplosionTypeEnum
	{
		None,
		Small,
		Big,
		Nuclear
	}
}
