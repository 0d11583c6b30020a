/*
 * Lists every unit kind as implicit integers counting up by one from Settler at 0; None is not the
 * first member, so a zero or default value is Settler rather than None.
 */
namespace DalreLor.Shared.Game
{
    /// <summary>
    /// Enum of all the units in the game.
    /// </summary>
    public enum UnitTypeEnum
    {
        Settler,

        Worker,

        WorkBoat,

        Caravan,

        CargoShip,

        Warrior,

        Scout,

        Archer,

        Spearman,

        ChariotArcher,

        Trireme,

        CompositeBowman,

        Catapult,

        Swordsman,

        Horseman,

        Crossbowman,

        Trebuchet,

        Longswordman,

        Pikeman,

        Knight,

        Cannon,

        Musketman,

        Lancer,

        Caravel,

        Frigate,

        Artillery,

        Rifleman,

        Cavalry,

        Ironclad,

        AntiAircraftGun,

        Infantry,

        Destroyer,

        Battleship,

        Carrier,

        Submarine,

        RocketArtillery,

        AntiTankGun,

        MobileSAM,

        Marine,

        Bomber,

        Fighter,

        HelicopterGunship,

        AtomicBomb,

        MechanizedInfantry,

        MissileCruiser,

        NuclearSubmarine,

        ModernArmor,

        MechWarrior,

        StealthBomber,

        JetFighter,

        GuidedMissile,

        NuclearMissile,

        /// <summary>
        /// None is 52, between NuclearMissile at 51 and Tank at 53, so values above it still name
        /// units and a test for None cannot be a greater-than or less-than comparison.
        /// </summary>
        None,

        Tank,

        Triplane
    }
}
