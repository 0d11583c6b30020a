namespace DalreLor.Shared.Game
{
    /// <summary>
    /// Enum of the civilizations in the game.
    /// </summary>
    public enum CivilizationEnum
    {
        /// <summary>
        /// American is 0 and the default; values follow declaration order.
        /// </summary>
        American,

        English,

        French,

        German,

        Russian,

        Chinese,

        Egyptian,

        Greek,

        Indian,

        Japanese,

        Portuguese,

        Roman,

        Spanish
    }
}
