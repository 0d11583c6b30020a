namespace DalreLor.Shared.Game
{
	/// <summary>
	/// The relation between two players; saves store it by name.
	/// </summary>
	public enum DiplomacyTypeEnum
	{
		None,
		Unknown,
		War,
		Civil,
		Friend,
		Ally
	}
}
