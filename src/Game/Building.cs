namespace DalreLor.Shared.Game
{
	/// <summary>
	/// A building standing in a city; its bonuses are those of its type.
	/// </summary>
	public class Building
	{
		public City city;
		public BuildingType type;

		public Building(City city, BuildingType type)
		{
			this.city = city;
			this.type = type;
		}
	}
}
