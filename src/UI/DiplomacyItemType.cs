namespace DalreLor.Shared.UI
{
    /// <summary>
    /// Enum of the diplomacy items that a player can add in offered deal.
    /// </summary>
    public enum DiplomacyItemType
    {
        /// <summary>
        /// None is 0, the value of an unset item type.
        /// </summary>
        None,

        Gold,

        Technology,

        Treaty,

        Resource,

        Unit,

        City
    }
}
