/*
 * Serializable yield data for a resource improvement, which can be turned into a terrain
 * improvement type.
 */
namespace DalreLor.Shared.Game
{
    [System.Serializable]
    public class ResourceImprovement
    {
        public string name;
        public TerrainImprovementTypeEnum improvement;
        public int production;
        public int food;
        public int gold;
        public int search;

        /// <summary>
        /// Builds a new TerrainImprovementType by copying the name, the four yields and the enum
        /// kind. Icon, object, rotation and scale keep that type's defaults: random rotation on and
        /// scale 1.
        /// </summary>
        public TerrainImprovementType ToTerrainImprovementType()
        {
            var terrainImprovement = new TerrainImprovementType()
            {
                name = this.name,
                food = this.food,
                production = this.production,
                gold = this.gold,
                search = this.search,
                type = this.improvement
            };
            return terrainImprovement;
        }
    }
}
