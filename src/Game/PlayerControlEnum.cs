namespace DalreLor.Shared.Game
{
    /// <summary>
    /// Enum representing if the controller of a player is human or IA.
    /// </summary>
    public enum PlayerControlEnum
    {
        /// <summary>
        /// Human is 0, so an unset controller reads as human.
        /// </summary>
        Human,

        IA
    }
}
