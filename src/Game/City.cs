using System;
using System.Collections.Generic;
using DalreLor.MyCiv;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.UI;
using UnityEngine;

namespace DalreLor.Shared.Game
{
	/// <summary>
	/// A city: the tiles it owns and works, its buildings and trade routes, what it constructs, and
	/// the numbers they give. Its gold and search are counted in its owner's per-turn income.
	/// </summary>
	public class City
	{
		public int id;
		public string name;
		public Player owner;
		public int size;
		public HexPoint position;
		public HexData cityHexData;
		public bool isCapital;
		/// <summary>
		/// Set by an attack; cleared at an end of turn that finds the city back at full hp.
		/// </summary>
		public bool isAttacked;
		public bool hasCoast;
		/// <summary>
		/// Set by a purchase in the city screen; one purchase per city and turn.
		/// </summary>
		public bool alreadyBought;
		public CityManageEnum manage;
		public Tactical tactical;
		/// <summary>
		/// Hexes from the city to the nearest ocean within 3, 0 when there is none.
		/// </summary>
		public int distanceToOcean;
		public int nbCityExpansions;

		/// <summary>
		/// Per-turn yields; gold is net of goldMaintenance, food is before the 2 each citizen eats.
		/// </summary>
		public int food;
		public int production;
		public int gold;
		public int search;
		public int culture;
		public int happy;
		public int defense;
		public int hp;
		public int hpMax;
		public int goldMaintenance;
		/// <summary>
		/// Stored amounts: food toward growth, production toward the construction, culture toward
		/// the next territory expansion.
		/// </summary>
		public int totalFood;
		public int totalProduction;
		public int totalCulture;
		/// <summary>
		/// Percent off the production cost of the units of each dimension, from the buildings.
		/// </summary>
		public int bonusProductionUnitAir;
		public int bonusProductionUnitLand;
		public int bonusProductionUnitNaval;

		public List<HexData> ownedTerrains = new List<HexData>();
		/// <summary>
		/// The city hex, always worked, and at most one tile per point of size.
		/// </summary>
		public List<HexData> workingTerrains = new List<HexData>();
		public List<Building> buildings = new List<Building>();
		public List<Unit> units = new List<Unit>();
		public List<CommercialExchange> commExchanges = new List<CommercialExchange>();
		/// <summary>
		/// Resources of its tiles worked by a matching improvement (kept by the improvement code).
		/// </summary>
		public List<ResourceTypeEnum> resourcesAvailable = new List<ResourceTypeEnum>();

		public ConstructTypeEnum constructType;
		public BuildingType buildingInConstruction;
		public UnitType unitInConstruction;

		public GameObject unityCityObject;
		public GameObject unityHouseObject;
		public GameObject unityShieldObject;
		public UICityInfoHelper cityInfoHelper;
		public CityUIHelper cityUIHelper;

		/// <summary>
		/// Takes the territory hexes, works the best tiles and starts at full hp. The scene objects
		/// may be null (a loaded city gets them later).
		/// </summary>
		public City(string name, Player owner, int size, HexPoint position, GameObject unityCityObject, List<HexPoint> territory, GameObject unityHouseObject)
		{
			lock (Global.lockObject)
			{
				Global.currentCityId++;
				this.id = Global.currentCityId;
			}
			this.name = name;
			this.owner = owner;
			this.size = size;
			this.position = position;
			this.unityCityObject = unityCityObject;
			this.unityHouseObject = unityHouseObject;
			if (unityCityObject != null)
			{
				cityUIHelper = unityCityObject.GetComponentInChildren<CityUIHelper>();
			}
			cityHexData = HexWorld.instance.GetHexData(position);
			hasCoast = cityHexData.hasCoast;
			foreach (HexPoint pt in territory)
			{
				HexData hex = HexWorld.instance.GetHexData(pt);
				hex.territory = this;
				ownedTerrains.Add(hex);
			}
			HexData ocean = HexWorld.instance.GetHexDataInRadius(position, 3).Find(h => h.biome == BiomeEnum.Ocean || h.biome == BiomeEnum.OceanShallow);
			if (ocean != null)
			{
				distanceToOcean = ocean.worldPosition.DistanceTo(position);
			}
			SetManage(manage);
			hp = hpMax;
		}

		/// <summary>
		/// Recomputes the numbers from the worked tiles, trade routes, buildings and construction,
		/// and moves the change of gold and search into the owner's per-turn income. Building
		/// bonuses flagged as percent apply to the total of the others.
		/// </summary>
		public void UpdateNumbers()
		{
			owner.goldPerTurn -= gold;
			owner.searchPointPerTurn -= search;
			// food, production, gold, search, culture, happy, defense: each citizen above 4 is unhappy.
			int[] values = { 0, 0, 0, 0, 0, 4 - size, 2 + size };
			int[] percents = new int[values.Length];
			foreach (HexData hex in workingTerrains)
			{
				int f, p, g, s;
				hex.GetFoodProductionGold(out f, out p, out g, out s);
				values[0] += f;
				values[1] += p;
				values[2] += g;
				values[3] += s;
			}
			// Each side of a route lists what its city gives.
			foreach (CommercialExchange comm in commExchanges)
			{
				CommercialExchangeSide given = comm.fromCity.city == this ? comm.fromCity : comm.toCity;
				CommercialExchangeSide received = given == comm.fromCity ? comm.toCity : comm.fromCity;
				values[0] += received.food - given.food;
				values[1] += received.production - given.production;
				values[2] += received.gold - given.gold;
				values[3] += received.search - given.search;
			}
			goldMaintenance = 0;
			bonusProductionUnitLand = bonusProductionUnitNaval = bonusProductionUnitAir = 0;
			hpMax = 10 + 5 * size;
			foreach (Building building in buildings)
			{
				BuildingType t = building.type;
				int[] bonus = { t.food, t.production, t.gold, t.search, t.culture, t.happy, t.defense };
				bool[] isPercent = { t.foodIsPercent, t.productionIsPercent, t.goldIsPercent, t.searchIsPercent, t.cultureIsPercent, t.happyIsPercent, t.defenseIsPercent };
				for (int i = 0; i < values.Length; i++)
				{
					if (isPercent[i])
					{
						percents[i] += bonus[i];
					}
					else
					{
						values[i] += bonus[i];
					}
				}
				goldMaintenance += t.maintenanceCost;
				bonusProductionUnitLand += t.bonusProductionUnitLand;
				bonusProductionUnitNaval += t.bonusProductionUnitNaval;
				bonusProductionUnitAir += t.bonusProductionUnitAir;
			}
			for (int i = 0; i < values.Length; i++)
			{
				values[i] += values[i] * percents[i] / 100;
			}
			// Roads and railroads on the territory cost their upkeep too.
			foreach (HexData hex in ownedTerrains)
			{
				if (hex.urbanImprovement != null)
				{
					goldMaintenance += hex.urbanImprovement.goldMaintenance;
				}
			}
			food = values[0];
			// At least 1, so every construction ends.
			production = Math.Max(1, values[1]);
			gold = values[2] - goldMaintenance;
			search = values[3];
			culture = values[4];
			happy = values[5];
			defense = values[6];
			// Wealth and Science are never finished: while one is built, the production goes to
			// gold or search.
			if (IsConstructing(BuildingTypeEnum.Wealth))
			{
				gold += production;
			}
			else if (IsConstructing(BuildingTypeEnum.Science))
			{
				search += production;
			}
			hp = Math.Min(hp, hpMax);
			owner.goldPerTurn += gold;
			owner.searchPointPerTurn += search;
		}

		/// <summary>
		/// One turn of the city: growth (not while a Worker is built; an unhappy city does not
		/// grow; an empty food store shrinks it, down to 0 where the world destroys it), production
		/// (a finished unit is placed on the city, a finished building added, and the queue is left
		/// empty for the owner to choose again), culture (each threshold adds a tile to the territory)
		/// and healing (1 hp plus the buildings' healing).
		/// </summary>
		public void DoEndOfTurn()
		{
			UpdateNumbers();
			int oldSize = size;
			if (!(constructType == ConstructTypeEnum.Unit && unitInConstruction.type == UnitTypeEnum.Worker))
			{
				totalFood += food - size * 2;
				int foodRequired = HexWorld.instance.FoodRequiredForCitySize(size);
				if (totalFood < 0)
				{
					totalFood = 0;
					size--;
				}
				else if (totalFood >= foodRequired && happy >= 0)
				{
					totalFood -= foodRequired;
					size++;
				}
			}

			bool converts = IsConstructing(BuildingTypeEnum.Wealth) || IsConstructing(BuildingTypeEnum.Science);
			if (!converts)
			{
				totalProduction += production;
			}
			if (constructType == ConstructTypeEnum.Unit && totalProduction >= GetUnitCost(unitInConstruction))
			{
				totalProduction -= GetUnitCost(unitInConstruction);
				constructType = ConstructTypeEnum.None;
				HexWorld.instance.PlaceUnit(unitInConstruction.type, position, owner, this);
				unitInConstruction = null;
			}
			else if (constructType == ConstructTypeEnum.Building && !converts && totalProduction >= buildingInConstruction.constructionCost)
			{
				totalProduction -= buildingInConstruction.constructionCost;
				constructType = ConstructTypeEnum.None;
				AddBuilding(new Building(this, buildingInConstruction));
				buildingInConstruction = null;
			}

			totalCulture += culture;
			if (culture > 0 && totalCulture >= GetCultureRequiredToGrowth() && ExpandTerritory())
			{
				totalCulture -= GetCultureRequiredToGrowth();
				nbCityExpansions++;
			}

			hp = Math.Min(hpMax, hp + 1 + GetHealing());
			isAttacked &= hp < hpMax;
			alreadyBought = false;

			if (size != oldSize)
			{
				owner.population += size - oldSize;
				if (size > 0 && unityCityObject != null)
				{
					HexWorld.instance.UpdateCityObject(this, oldSize, size);
					HexWorld.instance.UpdateCitySize(this);
				}
			}
			WorkTerrains();
			UpdateNumbers();
			if (cityUIHelper != null)
			{
				cityUIHelper.UpdateHealthBar();
				cityUIHelper.UpdateDefense();
			}
			if (cityInfoHelper != null)
			{
				cityInfoHelper.UpdateInfo();
			}
		}

		/// <summary>
		/// The culture stored for the next territory expansion: 20, then 10 more per expansion.
		/// </summary>
		public int GetCultureRequiredToGrowth()
		{
			return 20 + 10 * nbCityExpansions;
		}

		/// <summary>
		/// The city's weight in the power of its owner and in diplomacy.
		/// </summary>
		public int GetCityPoints()
		{
			return size + defense + buildings.Count;
		}

		/// <summary>
		/// Sets the manage mode; any mode but Custom chooses again the tiles worked.
		/// </summary>
		public void SetManage(CityManageEnum manage)
		{
			this.manage = manage;
			if (manage != CityManageEnum.Custom)
			{
				workingTerrains.Clear();
			}
			WorkTerrains();
			UpdateNumbers();
		}

		/// <summary>
		/// Ignored when the city has it or cannot build it now (see GetAvailableBuildings).
		/// </summary>
		public void StartBuildingConstruction(BuildingType buildingType)
		{
			if (IsAvailable(buildingType))
			{
				buildingInConstruction = buildingType;
				unitInConstruction = null;
				constructType = ConstructTypeEnum.Building;
				ConstructionChanged();
			}
		}

		/// <summary>
		/// Ignored when the city cannot build it now (see GetAvailableUnits).
		/// </summary>
		public void StartUnitConstruction(UnitType unitType)
		{
			if (IsAvailable(unitType))
			{
				unitInConstruction = unitType;
				buildingInConstruction = null;
				constructType = ConstructTypeEnum.Unit;
				ConstructionChanged();
			}
		}

		/// <summary>
		/// The owner's buildings that this city lacks, without wonders already built; each is marked
		/// isAvailableForCity when the city has the building, resources and tile improvement it
		/// requires (the city screen greys the others).
		/// </summary>
		public List<BuildingType> GetAvailableBuildings()
		{
			List<BuildingType> available = owner.availableBuildings.FindAll(t => t != null
				&& !buildings.Exists(b => b.type.type == t.type)
				&& !Global.uniqueBuildings.Contains(t)
				&& !(t.isUniqueInCivilization && owner.uniqueBuildings.Exists(b => b.type.type == t.type)));
			available.ForEach(t => t.isAvailableForCity = IsAvailable(t));
			return available;
		}

		/// <summary>
		/// The owner's units, each marked isAvailableForCity when the city has the coast, building
		/// and resource it requires.
		/// </summary>
		public List<UnitType> GetAvailableUnits()
		{
			List<UnitType> available = owner.availableUnits.FindAll(t => t != null);
			available.ForEach(t => t.isAvailableForCity = IsAvailable(t));
			return available;
		}

		/// <summary>
		/// Gold to finish the building in construction: the production still missing times
		/// Global.constructionCostRatio.
		/// </summary>
		public int GetPriceToBuyBuilding(BuildingType buildingType)
		{
			return Math.Max(0, buildingType.constructionCost - totalProduction) * Global.constructionCostRatio;
		}

		/// <summary>
		/// Gold to finish the unit in construction, from its cost less the city's bonus.
		/// </summary>
		public int GetPriceToBuyUnit(UnitType unitType)
		{
			return Math.Max(0, GetUnitCost(unitType) - totalProduction) * Global.constructionCostRatio;
		}

		/// <summary>
		/// The Palace makes the city the capital. A wonder unique in the world can no longer be
		/// built elsewhere: the other cities building it stop, and the user is told for his.
		/// </summary>
		public void AddBuilding(Building building)
		{
			BuildingType type = building.type;
			buildings.Add(building);
			if (type.type == BuildingTypeEnum.Palace)
			{
				isCapital = true;
				owner.capital = this;
			}
			if (type.isUniqueInCivilization || type.isUniqueInWorld)
			{
				owner.uniqueBuildings.Add(building);
			}
			if (type.isUniqueInWorld)
			{
				Global.uniqueBuildings.Add(type);
				foreach (Player player in Global.players)
				{
					foreach (City city in player.cities)
					{
						if (city != this && city.IsConstructing(type.type))
						{
							city.constructType = ConstructTypeEnum.None;
							city.buildingInConstruction = null;
							if (player == Global.userPlayer)
							{
								HexWorld.instance.notificationHelper.AddNotification(HexWorld.instance.GetNotification(NotificationTypeEnum.WWConstructedByOther), null, city);
							}
						}
					}
				}
			}
			UpdateNumbers();
		}

		public void DeleteBuilding(Building building)
		{
			buildings.Remove(building);
			owner.uniqueBuildings.Remove(building);
			UpdateNumbers();
		}

		public void AddCommercialExchange(CommercialExchange comm)
		{
			commExchanges.Add(comm);
			UpdateNumbers();
		}

		public void RemoveCommercialExchange(CommercialExchange comm)
		{
			commExchanges.Remove(comm);
			UpdateNumbers();
		}

		/// <summary>
		/// The route between this city and that one, or null.
		/// </summary>
		public CommercialExchange GetCommercialExchange(City city)
		{
			return commExchanges.Find(c => c.fromCity.city == city || c.toCity.city == city);
		}

		bool IsConstructing(BuildingTypeEnum type)
		{
			return constructType == ConstructTypeEnum.Building && buildingInConstruction.type == type;
		}

		/// <summary>
		/// The production cost of a unit, less the percent bonus of its dimension.
		/// </summary>
		int GetUnitCost(UnitType unitType)
		{
			int bonus = unitType.dimension == UnitDimensionEnum.Land ? bonusProductionUnitLand : unitType.dimension == UnitDimensionEnum.Naval ? bonusProductionUnitNaval : unitType.dimension == UnitDimensionEnum.Air ? bonusProductionUnitAir : 0;
			return bonus > 0 ? (int)(unitType.cost / 100f * (100 - bonus)) : unitType.cost;
		}

		bool IsAvailable(UnitType unitType)
		{
			return (unitType.dimension != UnitDimensionEnum.Naval || hasCoast) && HasBuilding(unitType.buildingRequired) && HasResource(unitType.resourceRequired);
		}

		bool IsAvailable(BuildingType buildingType)
		{
			return !buildings.Exists(b => b.type.type == buildingType.type) && HasBuilding(buildingType.buildingRequired)
				&& buildingType.resourcesRequired.TrueForAll(HasResource)
				&& (buildingType.terrainImprovementRequired == TerrainImprovementTypeEnum.None
					|| ownedTerrains.Exists(h => h.terrainImprovement != null && h.terrainImprovement.type == buildingType.terrainImprovementRequired));
		}

		bool HasBuilding(BuildingTypeEnum type)
		{
			return type == BuildingTypeEnum.None || buildings.Exists(b => b.type.type == type);
		}

		/// <summary>
		/// A resource of the city's tiles, or one a trade route brings.
		/// </summary>
		bool HasResource(ResourceTypeEnum resource)
		{
			return resource == ResourceTypeEnum.None || resourcesAvailable.Contains(resource)
				|| commExchanges.Exists(c => (c.fromCity.city == this ? c.toCity : c.fromCity).resources.Contains(resource));
		}

		/// <summary>
		/// Healing per turn from the buildings; a percent one heals that share of hpMax.
		/// </summary>
		int GetHealing()
		{
			int heal = 0;
			foreach (Building building in buildings)
			{
				heal += building.type.hpIsPercent ? hpMax * building.type.hp / 100 : building.type.hp;
			}
			return heal;
		}

		void ConstructionChanged()
		{
			UpdateNumbers();
			if (cityInfoHelper != null)
			{
				cityInfoHelper.UpdateInfo();
			}
		}

		/// <summary>
		/// Keeps the city hex worked and at most one tile per point of size, dropping tiles no longer
		/// owned. Except in Custom, the free tiles (mountains excepted) then fill the places, best
		/// first for the manage mode: food counts double in Balanced, its stat four times in the others.
		/// </summary>
		void WorkTerrains()
		{
			workingTerrains.RemoveAll(h => h.territory != this);
			if (!workingTerrains.Contains(cityHexData))
			{
				workingTerrains.Insert(0, cityHexData);
			}
			while (workingTerrains.Count > Math.Max(size, 0) + 1)
			{
				workingTerrains.RemoveAt(workingTerrains.Count - 1);
			}
			if (manage == CityManageEnum.Custom)
			{
				return;
			}
			List<HexData> free = ownedTerrains.FindAll(h => !workingTerrains.Contains(h) && h.biome != BiomeEnum.Mountain);
			free.Sort((a, b) => Score(b).CompareTo(Score(a)));
			for (int i = 0; i < free.Count && workingTerrains.Count < size + 1; i++)
			{
				workingTerrains.Add(free[i]);
			}
		}

		int Score(HexData hex)
		{
			int f, p, g, s;
			hex.GetFoodProductionGold(out f, out p, out g, out s);
			switch (manage)
			{
				case CityManageEnum.Expansion:
					return 4 * f + p + g + s;
				case CityManageEnum.Production:
					return f + 4 * p + g + s;
				case CityManageEnum.Gold:
					return f + p + 4 * g + s;
				default:
					return 2 * f + p + g + s;
			}
		}

		/// <summary>
		/// Adds to the territory the free tile touching it (within 5 of the city) with the best
		/// yields; false when there is none.
		/// </summary>
		bool ExpandTerritory()
		{
			HexData best = null;
			foreach (HexData hex in HexWorld.instance.GetHexDataInRadius(position, 5))
			{
				if (hex.territory == null && Array.Exists(hex.neighbors, n => n != null && n.territory == this)
					&& (best == null || Score(hex) > Score(best)))
				{
					best = hex;
				}
			}
			if (best == null)
			{
				return false;
			}
			AddTerrain(best);
			return true;
		}

		/// <summary>
		/// Adds the tile to the territory and redraws the city's borders and, for the user, the big map.
		/// </summary>
		public void AddTerrain(HexData hex)
		{
			hex.territory = this;
			ownedTerrains.Add(hex);
			if (unityCityObject != null)
			{
				HexWorld.instance.UpdateCityBorders(this);
			}
			if (owner == Global.userPlayer)
			{
				HexWorld.instance.miniMapHelper.UpdateBigMap(hex);
			}
		}
	}
}
