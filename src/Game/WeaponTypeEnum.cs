namespace DalreLor.Shared.Game
{
	/// <summary>
	/// The projectile a unit launches when it attacks; None launches nothing.
	/// </summary>
	public enum WeaponTypeEnum
	{
		None,
		Arrow
	}
}
