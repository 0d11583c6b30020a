/*
 * Builds a 9x9 hex world in memory with one computer-controlled player, then checks city growth,
 * construction, buy prices and build requirements by calling City and Player methods directly and
 * asserting on their state. The constructor clears the engine and the static Global and HexWorld
 * state before anything is built, so each test starts from an empty world. The helpers create a
 * city at a hex and register each building or unit type with both the world and the player before
 * it is built. Turns runs the city's end of turn a set number of times, and it is the only way
 * time passes here.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// City rules on a bare 9x9 world (no scene): grassland around a plain hex at (4, 4), so a size 1
	/// city makes 3 food (2 eaten) and 1 production.
	/// </summary>
	public class CityRulesTests
	{
		readonly HexWorld world;
		readonly Player player;

		public CityRulesTests()
		{
			// Statics are shared between tests, so players or unique buildings left by an earlier
			// test would otherwise change counts and availability here.
			Engine.Reset();
			HexWorld.instance = null;
			Global.players.Clear();
			Global.uniqueBuildings.Clear();
			Global.userPlayer = null;
			player = new Player("P", new Race(), Color.red, PlayerControlEnum.IA);
			Global.players.Add(player);
			world = new GameObject("World").AddComponent<HexWorld>();
			// The new component is also published as HexWorld.instance, set only after the earlier
			// reset to null.
			HexWorld.instance = world;
			world.worldParam = new HexWorldParam() { isUnitsAnimated = false, useFogOfWar = false };
			world.allUnitsObj = new GameObject("Units");
			world.unitTypes = new List<UnitType>();
			world.buildingTypes = new List<BuildingType>();
			world._hexes = new HexData[9, 9];
			// Both size fields are non-public, so reflection writes 9 into each.
			foreach (string field in new[] { "_worldHexWidth", "_worldHexHeight" })
			{
				typeof(HexWorld).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(world, 9);
			}
			for (int x = 0; x < 9; x++)
			{
				for (int y = 0; y < 9; y++)
				{
					// The constructor is skipped, so only the fields set below hold values chosen
					// by the test.
					HexData hex = (HexData)RuntimeHelpers.GetUninitializedObject(typeof(HexData));
					hex.worldPosition = new HexPoint(x, y);
					// The centre (4, 4) is the only plain hex; every other hex is grassland.
					hex.biome = x == 4 && y == 4 ? BiomeEnum.Plain : BiomeEnum.Grassland;
					hex.units = new List<Unit>();
					world._hexes[x, y] = hex;
				}
			}
			// Neighbours are linked in a second pass because every hex must exist before
			// GetHexData can return it.
			foreach (HexData hex in world._hexes)
			{
				hex.neighbors = new HexData[6];
				for (int dir = 0; dir < 6; dir++)
				{
					HexPoint pt = DalreLor.Shared.Hex.Hex.GetNeighbor(hex.worldPosition.x, hex.worldPosition.y, dir);
					hex.neighbors[dir] = world.GetHexData(pt.x, pt.y);
				}
			}
		}

		City NewCity(int x = 4, int y = 4)
		{
			// The city's terrains are the hexes within radius 1 of its position: 7 for any hex
			// away from the edge.
			City city = new City("C", player, 1, new HexPoint(x, y), null, world.GetHexDataInRadius(new HexPoint(x, y), 1).ConvertAll(h => h.worldPosition), null);
			player.AddCity(city);
			return city;
		}

		BuildingType NewBuilding(BuildingTypeEnum type, int cost)
		{
			// An empty resource list keeps resources from gating the building.
			BuildingType building = new BuildingType() { name = type.ToString(), type = type, constructionCost = cost, resourcesRequired = new List<ResourceTypeEnum>() };
			world.buildingTypes.Add(building);
			player.availableBuildings.Add(building);
			return building;
		}

		UnitType NewUnit(UnitTypeEnum type, int cost, UnitDimensionEnum dimension)
		{
			GameObject model = new GameObject(type.ToString());
			model.AddComponent<MeshRenderer>();
			// Each unit type gets its own model object with a MeshRenderer, 10 hp and no
			// abilities.
			UnitType unit = new UnitType() { name = type.ToString(), type = type, cost = cost, dimension = dimension, hp = 10, unitObject = model, abilities = new List<UnitAbility>() };
			world.unitTypes.Add(unit);
			player.availableUnits.Add(unit);
			return unit;
		}

		void Turns(City city, int count)
		{
			for (int i = 0; i < count; i++)
			{
				city.DoEndOfTurn();
			}
		}

		[Fact]
		public void GrowthFollowsTheFoodStore()
		{
			City city = NewCity();
			// Two worked hexes give 3 food against 2 eaten, so the store gains 1 a turn.
			Assert.Equal(2, city.workingTerrains.Count);
			Assert.Equal(3, city.food);

			// 15 food to grow from size 1, one surplus a turn.
			Turns(city, 14);
			Assert.Equal(1, city.size);
			// The fifteenth turn fills the store: the city reaches size 2, the store resets to 0,
			// a third hex is worked and the owner's population follows.
			Turns(city, 1);
			Assert.Equal(2, city.size);
			Assert.Equal(0, city.totalFood);
			Assert.Equal(3, city.workingTerrains.Count);
			Assert.Equal(2, player.population);

			// A Worker in construction holds the food store.
			city.StartUnitConstruction(NewUnit(UnitTypeEnum.Worker, 100, UnitDimensionEnum.Land));
			// Two turns with the Worker queued leave the store at 0 despite the surplus.
			Turns(city, 2);
			Assert.Equal(0, city.totalFood);

			// Working the city hex alone (1 food for 4 eaten) empties the store: a citizen is lost.
			city.SetManage(CityManageEnum.Custom);
			// Custom management keeps the city from reassigning hexes; removing two of the three
			// leaves only the city hex.
			city.workingTerrains.RemoveRange(1, 2);
			city.StartUnitConstruction(NewUnit(UnitTypeEnum.Warrior, 100, UnitDimensionEnum.Land));
			Turns(city, 1);
			Assert.Equal(1, city.size);
			Assert.Equal(1, player.population);

			// Short of food, the computer player swaps a worked hex only for an owned gold hex with more food.
			HexData hill = world._hexes[4, 3];
			// A hill with a gold improvement is not taken (food stays 1); as grassland it replaces
			// the city hex, and food rises to 2.
			hill.biome = BiomeEnum.Hill;
			hill.terrainImprovement = new TerrainImprovementType() { gold = 1 };
			player.ChangeCitiesProductionForFood();
			Assert.Equal(1, city.food);
			hill.biome = BiomeEnum.Grassland;
			player.ChangeCitiesProductionForFood();
			Assert.Equal(2, city.food);
		}

		[Fact]
		public void FinishedConstructionsJoinTheCityAndEmptyTheQueue()
		{
			City city = NewCity();
			BuildingType monument = NewBuilding(BuildingTypeEnum.Monument, 3);
			monument.culture = 2;
			monument.maintenanceCost = 1;
			city.StartBuildingConstruction(monument);
			// At 1 production a cost of 3 needs three turns: nothing after two, the monument on
			// the third.
			Turns(city, 2);
			Assert.Empty(city.buildings);
			Turns(city, 1);
			Assert.Equal(monument, Assert.Single(city.buildings).type);
			Assert.Equal(ConstructTypeEnum.None, city.constructType);
			Assert.Equal(0, city.totalProduction);
			Assert.Equal(2, city.culture);
			// Gold is net of upkeep, and the owner's income follows it.
			Assert.Equal(-1, city.gold);
			Assert.Equal(-1, player.goldPerTurn);

			// A barracks halves the cost of land units: the 4-production warrior takes 2 turns.
			NewBuilding(BuildingTypeEnum.Barracks, 1).bonusProductionUnitLand = 50;
			// AddBuilding puts the barracks straight into the city, with no construction turns.
			city.AddBuilding(new Building(city, world.GetBuildingType(BuildingTypeEnum.Barracks)));
			city.StartUnitConstruction(NewUnit(UnitTypeEnum.Warrior, 4, UnitDimensionEnum.Land));
			Turns(city, 1);
			Assert.Empty(city.units);
			Turns(city, 1);
			Unit warrior = Assert.Single(city.units);
			Assert.Contains(warrior, player.units);
			Assert.Contains(warrior, world._hexes[4, 4].units);
			Assert.Equal(ConstructTypeEnum.None, city.constructType);
		}

		[Fact]
		public void ThePriceToBuyIsTheMissingProductionTimesTheRatio()
		{
			City city = NewCity();
			city.totalProduction = 10;
			// Walls: 40 cost minus the 10 already stored leaves 30 to pay for; the temple's 8 is
			// already covered, so its price is 0 rather than negative.
			Assert.Equal(30 * Global.constructionCostRatio, city.GetPriceToBuyBuilding(NewBuilding(BuildingTypeEnum.Walls, 40)));
			Assert.Equal(0, city.GetPriceToBuyBuilding(NewBuilding(BuildingTypeEnum.Temple, 8)));

			BuildingType barracks = NewBuilding(BuildingTypeEnum.Barracks, 1);
			barracks.bonusProductionUnitLand = 25;
			city.AddBuilding(new Building(city, barracks));
			// The 25 bonus brings the land unit's 40 down to 30, minus 10 stored gives 20; the
			// naval trireme gets no bonus, so 40 minus 10 gives 30.
			Assert.Equal(20 * Global.constructionCostRatio, city.GetPriceToBuyUnit(NewUnit(UnitTypeEnum.Spearman, 40, UnitDimensionEnum.Land)));
			Assert.Equal(30 * Global.constructionCostRatio, city.GetPriceToBuyUnit(NewUnit(UnitTypeEnum.Trireme, 40, UnitDimensionEnum.Naval)));
		}

		[Fact]
		public void OnlyWhatTheCityHasTheRequirementsForCanBeBuilt()
		{
			City city = NewCity();
			BuildingType monument = NewBuilding(BuildingTypeEnum.Monument, 10);
			BuildingType temple = NewBuilding(BuildingTypeEnum.Temple, 10);
			temple.buildingRequired = BuildingTypeEnum.Monument;
			BuildingType pyramids = NewBuilding(BuildingTypeEnum.WW_Pyramids, 10);
			pyramids.isUniqueInWorld = true;

			// The temple is listed before its required monument exists but is flagged unavailable,
			// and starting it leaves the queue empty.
			Assert.Equal(new[] { monument, temple, pyramids }, city.GetAvailableBuildings());
			Assert.False(temple.isAvailableForCity);
			city.StartBuildingConstruction(temple);
			Assert.Equal(ConstructTypeEnum.None, city.constructType);

			city.AddBuilding(new Building(city, monument));
			Assert.Equal(new[] { temple, pyramids }, city.GetAvailableBuildings());
			Assert.True(temple.isAvailableForCity);

			// A world wonder built elsewhere stops the other cities building it, and leaves the lists.
			city.StartBuildingConstruction(pyramids);
			City other = NewCity(1, 1);
			// Another city finishing the wonder cancels this city's construction of it and removes
			// it from the list.
			other.AddBuilding(new Building(other, pyramids));
			Assert.Equal(ConstructTypeEnum.None, city.constructType);
			Assert.Equal(new[] { temple }, city.GetAvailableBuildings());

			// Naval units need a coast; a unit needing a resource waits for it.
			UnitType trireme = NewUnit(UnitTypeEnum.Trireme, 10, UnitDimensionEnum.Naval);
			UnitType horseman = NewUnit(UnitTypeEnum.Horseman, 10, UnitDimensionEnum.Land);
			horseman.resourceRequired = ResourceTypeEnum.Horse;
			// Both units are listed, but the trireme is flagged unavailable in this inland city,
			// as is the horseman without Horse.
			Assert.Equal(new[] { trireme, horseman }, city.GetAvailableUnits());
			Assert.False(trireme.isAvailableForCity);
			Assert.False(horseman.isAvailableForCity);
			city.StartUnitConstruction(horseman);
			Assert.Equal(ConstructTypeEnum.None, city.constructType);
			city.resourcesAvailable.Add(ResourceTypeEnum.Horse);
			// The availability flag is refreshed by this call once Horse is added.
			city.GetAvailableUnits();
			Assert.True(horseman.isAvailableForCity);
		}
	}
}
