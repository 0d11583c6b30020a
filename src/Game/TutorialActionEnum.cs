namespace DalreLor.Shared.Game
{
	/// <summary>
	/// What a tutorial step waits for before the next step.
	/// </summary>
	public enum TutorialActionEnum
	{
		ShowMessage,
		SelectUnit,
		SelectUnitAction,
		ChooseTechnology,
		EndOfTurnWaitCreation,
		ClickOnNotification
	}
}
