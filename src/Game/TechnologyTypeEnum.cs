namespace DalreLor.Shared.Game
{
	/// <summary>
	/// A technology of the research tree; None is the entry that stands for "nothing being researched".
	/// </summary>
	public enum TechnologyTypeEnum
	{
		None,
		Agriculture,
		Pottery,
		AnimalHusbandry,
		Archery,
		Mining,
		Writing
	}
}
