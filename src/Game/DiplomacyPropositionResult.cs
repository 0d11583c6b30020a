namespace DalreLor.Shared.Game
{
	/// <summary>
	/// A player's answer to a diplomacy proposition: accepted or not, the message shown, and the
	/// relation it sets (null when it sets none).
	/// </summary>
	public struct DiplomacyPropositionResult
	{
		public bool result;
		public string message;
		public DiplomacyTypeEnum? diplomacyResult;
	}
}
