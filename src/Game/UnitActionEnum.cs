namespace DalreLor.Shared.Game
{
    /// <summary>
    /// Enum for of the possible actions for a unit on a tile.
    /// </summary>
    public enum UnitActionEnum
    {
        /// <summary>
        /// City is 0 and the default, not None or Nothing, which are separate members.
        /// </summary>
        City,

        Move,

        Nothing,

        Disband,

        Attack,

        Rest,

        Bombarde,

        Improve,

        Repair,

        Clean,

        Trade,

        Defend,

        None,

        Die,

        GoForEmbark,

        WaitOnUnit,

        Sentry,

        GoForDesembark,

        Alert
    }
}
