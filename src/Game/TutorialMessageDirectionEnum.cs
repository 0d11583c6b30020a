namespace DalreLor.Shared.Game
{
	/// <summary>
	/// Where a tutorial message's arrow points; UITutorial2DHelper has one arrow per value, in this order.
	/// </summary>
	public enum TutorialMessageDirectionEnum
	{
		Up,
		Down,
		Left
	}
}
