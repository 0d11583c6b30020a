namespace DalreLor.Shared.Game
{

    /// <summary>
    /// Enum for of the civilization abilities.
    /// </summary>
    public enum CivilizationAbilityEnum
    {
        /// <summary>
        /// Merchant is 0, so it is the value of an unset field.
        /// </summary>
        Merchant,

        LandedElite,

        Worker,

        WarriorCode,

        MilitaryTradition,

        FreeThought,

        MaritimInfra,

        MerchantNavy,

        CulturalCenters
    }
}
