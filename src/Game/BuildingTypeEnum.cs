/*
 * Lists every building kind as an enum whose members take implicit integer values counting up by
 * one from None at 0, so a zero or default value is None, and inserting or reordering members
 * renumbers every member after the change.
 */
namespace DalreLor.Shared.Game
{
    /// <summary>
    /// the enum of all the buildings in the game.
    /// </summary>
    public enum BuildingTypeEnum
    {
        /// <summary>
        /// if no building
        /// </summary>
        None,

        /// <summary>
        /// Palace is 1 and each member below adds one, so Spaceship_Factory is 44.
        /// </summary>
        Palace,

        Barracks,

        Circus,

        Granary,

        Library,

        Monument,

        Stone_Works,

        Walls,

        Water_Mill,

        Aqueduct,

        Colosseum,

        Courthouse,

        Lighthouse,

        Market,

        Mint,

        Stable,

        Temple,

        Armory,

        Castle,

        Forge,

        Garden,

        Harbor,

        Workshop,

        Arsenal,

        Observatory,

        Opera_House,

        Seaport,

        Theatre,

        Windmill,

        Factory,

        Hospital,

        Hydro_plant,

        Military_Academy,

        Museum,

        Public_School,

        Stock_Exchange,

        Broadcast_Tower,

        Military_Base,

        Research_Lab,

        Stadium,

        Medical_Lab,

        Nuclear_Plant,

        Solar_Plant,

        Spaceship_Factory,

        /// <summary>
        /// WW_Temple_of_Artemis through WW_United_Nations hold 45 through 73, but WW_Globe_Theatre
        /// and WW_Hubble_Telescope sit later at 79 and 81, so the WW_ names do not form one numeric
        /// range.
        /// </summary>
        WW_Temple_of_Artemis,

        WW_Great_Library,

        WW_Pyramids,

        WW_Stonehenge,

        WW_Colossus,

        WW_Great_Lighthouse,

        WW_Great_Wall,

        WW_Hanging_Gardens,

        WW_Angkor_Wat,

        WW_Chichen_Itza,

        WW_Hagia_Sophia,

        WW_Machu_Picchu,

        WW_Notre_Dame,

        WW_Forbidden_Palace,

        WW_Himeji_Castle,

        WW_Porcelain_Tower,

        WW_Sistine_Chapel,

        WW_Taj_Mahal,

        WW_Big_Ben,

        WW_Bradenburg_Gate,

        WW_Louvre,

        WW_Effel_Tower,

        WW_Kremlin,

        WW_Statue_Of_Liberty,

        WW_Cristo_Redentor,

        WW_Pentagon,

        WW_Sydney_Opera_House,

        WW_International_Space_Station,

        WW_United_Nations,

        /// <summary>
        /// Amphitheater through Caravansary take 74 through 84, making Caravansary the highest
        /// value.
        /// </summary>
        Amphitheater,

        University,

        U_Ironworks,

        Bank,

        Zoo,

        WW_Globe_Theatre,

        U_Manhattan_Project,

        WW_Hubble_Telescope,

        Wealth,

        Science,

        Caravansary
    };
}
