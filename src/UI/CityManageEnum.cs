namespace DalreLor.Shared.UI
{
    /// <summary>
    /// How a city chooses the tiles it works; Custom leaves the choice to the player.
    /// </summary>
    public enum CityManageEnum
    {
        Balanced,
        Custom,
        Expansion,
        Production,
        Gold
    }
}
