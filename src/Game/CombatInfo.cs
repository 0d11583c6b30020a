namespace DalreLor.Shared.Game
{
	/// <summary>
	/// The damage each side of a combat takes, and the bonuses that changed its attack and defense.
	/// </summary>
	public class CombatInfo
	{
		public int damageToAttacker;
		public int damageToDefender;
		public int bonusToAttacker;
		public int bonusToDefender;
		public CombatResultType result;
	}
}
