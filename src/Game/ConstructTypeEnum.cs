namespace DalreLor.Shared.Game
{
	/// <summary>
	/// What a city is constructing.
	/// </summary>
	public enum ConstructTypeEnum
	{
		None,
		Unit,
		Building,
		/// <summary>
		/// Another name of None: the city screen and a capture write Nothing, the computer players and the
		/// empty-queue notice read None, and both mean the queue is empty.
		/// </summary>
		Nothing = None
	}
}
