/*
 * Holds one player's empire (cities, units, technologies, gold, research points, diplomacy and
 * attack plans) and runs the computer player's decisions for it each turn. The end-of-turn methods
 * first fix shortfalls by changing which hexes cities work or what they build, then add research
 * points, grant finished technologies through EarnTechnology, and pick the next one by category.
 * DoUnitsAction moves every unit along paths from the pathfinder and calls DoUnitAction and
 * UnitChooseNextAction, which use the Find... searches to give settlers, workers, boats and combat
 * units a target. Cities choose builds through ChooseCityConstruction and the Construct...
 * helpers. PrepareAttack and CheckTacticals gather units into Tactical plans against a rival city,
 * SetDiplomacy keeps relations the same on both sides, and the proposal methods score offers with
 * random chances; most world data comes from the HexWorld.instance singleton and the Global lists.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Pathfinding;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.UI;
using DalreLor.Shared.Utils;
using DalreLor.MyCiv;

namespace DalreLor.Shared.Game
{
	/// <summary>
	/// One participant in the game together with the AI routines that play it; fields are public
	/// and are read and written by the world and UI as well as by the methods below.
	/// </summary>
	public class Player
	{
		/// <summary>
		/// Replaced by the civilization's leader name in ChooseRandomCivilization when that name is
		/// not empty.
		/// </summary>
		public string name;
		public Race race;
		public Color color;
		public Material unitSymbolMaterial;
		public PlayerControlEnum control;
		public List<City> cities;
		public List<Unit> units;
		/// <summary>
		/// Acquired technologies; EarnTechnology refuses duplicates, GetAvailableSearches builds
		/// the research frontier from it, and its count adds one point per technology to GetPower.
		/// </summary>
		public List<TechnologyType> technologies = new List<TechnologyType>();
		/// <summary>
		/// Wonders and other unique buildings this player owns; WorkerImproveHex looks here for the
		/// Pyramids to shorten improvement work.
		/// </summary>
		public List<Building> uniqueBuildings = new List<Building>();
		public City capital;
		/// <summary>
		/// Gold grows by goldPerTurn in DoEndOfTurn with no lower bound; a negative goldPerTurn
		/// makes the turn start with ChangeCitiesProductionForGold.
		/// </summary>
		public int gold;
		public int goldPerTurn;
		/// <summary>
		/// Research points gathered toward currentSearch; any excess over the technology's cost
		/// carries into the next research.
		/// </summary>
		public int searchPoint;
		public int searchPointPerTurn;
		/// <summary>
		/// Sum of city sizes as added through AddCity; divided by the city count it gives the
		/// average size used as the settler chance in ChooseCityConstruction and
		/// ChooseUnitToConstruct.
		/// </summary>
		public int population;
		/// <summary>
		/// Buildings this player may construct; starts with the Palace and grows in EarnTechnology,
		/// which leaves out anything listed in Global.uniqueBuildings.
		/// </summary>
		public List<BuildingType> availableBuildings = new List<BuildingType>();
		public List<UnitType> availableUnits = new List<UnitType>();
		public List<TerrainImprovementType> terrainImprovements = new List<TerrainImprovementType>();
		/// <summary>
		/// Technology being researched; DoEndOfTurn marks "nothing" with the None technology, while
		/// DoEndOfTurn_New marks it with null.
		/// </summary>
		public TechnologyType currentSearch;
		/// <summary>
		/// Pixel-space bounding box of hexes passed to SetMinMax, which only ever widens it.
		/// </summary>
		public Vector2 minVector;
		public Vector2 maxVector;
		/// <summary>
		/// Only moves forward: EarnTechnology replaces it only with an age that sits later in
		/// HexWorld.instance.ages.
		/// </summary>
		public CivilizationAge civilizationAge;
		/// <summary>
		/// One entry per other player; GetDiplomacy reads the entry's relation directly, so an
		/// entry must exist for every player it is asked about.
		/// </summary>
		public List<PlayerDiplomacy> diplomacy = new List<PlayerDiplomacy>();
		/// <summary>
		/// Attack plans created by PrepareAttack, checked each call of CheckTacticals and removed
		/// by CancelTactic.
		/// </summary>
		public List<Tactical> tacticals = new List<Tactical>();
		public List<CivilizationAbility> abilities = new List<CivilizationAbility>();
		public TechnologyCategoryEnum techDirection;
		/// <summary>
		/// True while any diplomacy entry is War; kept current by CheckIfAtWar and SetDiplomacy and
		/// read by research choice, city builds and unit orders.
		/// </summary>
		public bool isAtWar;
		public PlayerActionType nextActionType;
		public List<PlayersDiplomacyProposition> diplomacyPropositions;
		/// <summary>
		/// UI entry for this player; SetDiplomacy refreshes it when the other side of a change is
		/// the user player.
		/// </summary>
		public UIPlayerInfoHelper playerInfoHelper;
		/// <summary>
		/// Source of the leader name and of the city name list used by GetNewCityName.
		/// </summary>
		public Civilization civilization;
		public string deviceId;
		
		/// <summary>
		/// Starts an empty empire with zero gold, research and population. The world-dependent
		/// setup runs only when HexWorld.instance exists; otherwise the symbol material, starting
		/// technology, age and current research stay unset.
		/// </summary>
		public Player(string name, Race race, Color color, PlayerControlEnum control)
		{
			this.name = name;
			this.race = race;
			this.color = color;
			this.control = control;
			cities = new List<City>();
			units = new List<Unit>();
			diplomacyPropositions = new List<PlayersDiplomacyProposition>();
			population = 0;
			gold = 0;
			goldPerTurn = 0;
			searchPoint = 0;
			searchPointPerTurn = 0;
			
			if(HexWorld.instance != null)
			{
				// The Palace is granted directly, as no technology unlocks it here.
				availableBuildings.Add(HexWorld.instance.GetBuildingType(BuildingTypeEnum.Palace));
				
				// A new Material built from the shared one, so tinting it with the player colour
				// leaves the shared material and other players unchanged.
				unitSymbolMaterial = new Material(HexWorld.instance.unitSymbolMaterial);
				unitSymbolMaterial.color = color;
				
				// Runs before civilizationAge is assigned, so EarnTechnology compares against a
				// null age; IndexOf(null) gives -1, any found age counts as newer, and the next
				// statement then sets the Ancien age anyway.
				EarnTechnology(TechnologyTypeEnum.Agriculture);
				civilizationAge = HexWorld.instance.GetCivilizationAge(CivilizationAgeEnum.Ancien);
				// The None technology stands for "no research", which DoEndOfTurn relies on
				// because it reads currentSearch.type without a null check.
				currentSearch = HexWorld.instance.GetTechnologyType(TechnologyTypeEnum.None);
			}
		}

		// Civilization és képességei
		public void ChooseRandomAbilities()
		{
			// Spends a budget of six points on distinct abilities: a value-1 ability costs 1
			// point, a value-2 ability costs 2, and MilitaryTradition is always value 1 but costs
			// 2. Example: first draw value 1 (5 left), MilitaryTradition (3 left), a value-2
			// ability (1 left), then only a value-1 draw can finish. The loop ends only when the
			// budget reaches zero, so Global.abilities must hold enough distinct abilities to
			// spend all six points.
			int count = 6;
			while(count > 0)
			{
				int rand = Random.Range(0, Global.abilities.Count);
				CivilizationAbility ca = Global.abilities[rand];
				if(abilities.Exists(a => a.ability == ca.ability) == false)
				{
					if(ca.ability == CivilizationAbilityEnum.MilitaryTradition && count >= 2)
					{
						abilities.Add(new CivilizationAbility() { ability = CivilizationAbilityEnum.MilitaryTradition, value = 1 });
						count -= 2;
					}
					else
					{
						// Integer Random.Range excludes the upper bound, so this yields 1 or 2
						// with equal chance; a draw of 2 with one point left adds nothing and the
						// loop draws again.
						rand = Random.Range(1, 3);
						if(rand == 1)
						{
							if(count >= 1)
							{
								abilities.Add(new CivilizationAbility() { ability = ca.ability, value = 1 });
								count--;
							}
						}
						else
						{
							if(count >= 2)
							{
								abilities.Add(new CivilizationAbility() { ability = ca.ability, value = 2 });
								count -= 2;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Picks one civilization uniformly from civs, which must not be empty, stores it and takes
		/// its leader name when one is set; the chosen entry is also returned.
		/// </summary>
		public Civilization ChooseRandomCivilization(List<Civilization> civs)
		{
			int rand = Random.Range(0, civs.Count);
			civilization = civs[rand];

			if(string.IsNullOrEmpty(civilization.leaderName) == false)
			{
				name = civilization.leaderName;
			}
			return civilization;
		}

		// Player ToolMethods

		public int GetPower()
		{
			// Overall strength used to compare players in diplomacy: city points plus unit points
			// plus one per known technology.
			int points = 0;
			for(int i = 0; i < cities.Count; i++)
			{
				points += cities[i].GetCityPoints();
			}
			for(int i = 0; i < units.Count; i++)
			{
				points += units[i].GetUnitPoints();
			}
			points += technologies.Count;

			return points;
		}

		/// <summary>
		/// Military strength only, the unit half of GetPower; DiplomacyAnalyse compares it to
		/// decide whether to press a weaker player.
		/// </summary>
		public int GetArmyPower()
		{
			int points = 0;
			for (int i = 0; i < units.Count; i++)
			{
				points += units[i].GetUnitPoints();
			}

			return points;
		}

		/// <summary>
		/// Converts the hex to its pixel position and stretches the bounding box to include it;
		/// each axis is checked on its own.
		/// </summary>
		public void SetMinMax(int x, int y)
		{
			Vector2 pixel = HexWorld.instance.HexToPixel(x, y);
			if (pixel.x < minVector.x)
				minVector.x = pixel.x;
			
			if (pixel.y < minVector.y)
				minVector.y = pixel.y;
			
			if (pixel.x > maxVector.x)
				maxVector.x = pixel.x;
			
			if (pixel.y > maxVector.y)
				maxVector.y = pixel.y;
		}

		public void SetMinMax(HexPoint pt)
		{
			SetMinMax(pt.x, pt.y);
		}

		/// <summary>
		/// Adds the city's size at the moment of adding to population; growth of the city
		/// afterwards is not reflected by this method.
		/// </summary>
		public void AddCity(City city)
		{
			cities.Add(city);
			population += city.size;
		}
		
		public void AddUnit(Unit unit)
		{
			units.Add(unit);
		}

		/// <summary>
		/// Grants a technology once and applies what it unlocks: buildings (except unique ones),
		/// unit types, terrain improvements, and possibly a later civilization age. The technology
		/// object comes from HexWorld.instance, so the same reference is used for the Contains
		/// check and in the list.
		/// </summary>
		public void EarnTechnology(TechnologyTypeEnum tech)
		{
			TechnologyType t = HexWorld.instance.GetTechnologyType(tech);
			// Returning early on a known technology keeps the unlock lists from receiving the same
			// entries twice.
			if(technologies.Contains(t))
				return;
		
			technologies.Add(t);
			
			// Buildings
			for(int i = 0; i < t.buildings.Count; i++)
			{
				BuildingType bt = HexWorld.instance.GetBuildingType(t.buildings[i]);
				// Buildings found in Global.uniqueBuildings are not offered through research.
				if(Global.uniqueBuildings.Exists(ub => ub == bt) == false)
				{
					availableBuildings.Add(bt);
				}
			}
			
			// Units
			for(int i = 0; i < t.units.Count; i++)
			{
				UnitType ut = HexWorld.instance.GetUnitType(t.units[i]);
				availableUnits.Add(ut);
			}
			
			// Improvements
			for(int i = 0; i < t.improvements.Count; i++)
			{
				terrainImprovements.Add(HexWorld.instance.GetTerrainImprovement(t.improvements[i]));
			}
					
			// Age change is one-way: positions in HexWorld.instance.ages are compared. Example:
			// ages ordered A, B, C with B current; a technology of age A gives index 0, below 1,
			// so B is kept; one of age C gives 2 and the player moves to C.
			CivilizationAge newAge = HexWorld.instance.GetCivilizationAge(t.civilizationAge);
			if(newAge != civilizationAge)
			{
				int newAgeIndex = HexWorld.instance.ages.IndexOf(newAge);
				int oldAgeIndex = HexWorld.instance.ages.IndexOf(civilizationAge);
				
				if(newAgeIndex > oldAgeIndex)
				{
					civilizationAge = newAge;
					// City objects are refreshed only when the age actually advances.
					HexWorld.instance.UpdateAllCitiesObject(this);
				}
			}
		}

		/// <summary>
		/// Builds the research frontier: every technology reached from a known one through leadsTo
		/// that is not yet known and whose required technologies are all known. The result follows
		/// the order of technologies and of each leadsTo list, which matters because the
		/// end-of-turn choice falls back to its first entry.
		/// </summary>
		public List<TechnologyType> GetAvailableSearches()
		{
			List<TechnologyType> available = new List<TechnologyType>();
			for(int i = 0; i < technologies.Count; i++)
			{
				TechnologyType tech = technologies[i];
				for(int j = 0; j < tech.leadsTo.Count; j++)
				{
					TechnologyTypeEnum techLeadEnum = tech.leadsTo[j];
					TechnologyType techLeadType = HexWorld.instance.GetTechnologyType(techLeadEnum);
					if(technologies.Exists(tl => tl == techLeadType) == false)
					{
						bool add = true;
						// One missing prerequisite is enough to reject the candidate, so the scan
						// stops at it.
						for(int k = 0; k < techLeadType.requiredTechs.Count; k++)
						{
							TechnologyTypeEnum techReqTypeEnum = techLeadType.requiredTechs[k];
							TechnologyType techReqType = HexWorld.instance.GetTechnologyType(techReqTypeEnum);
							
							if(technologies.Exists(tr => tr == techReqType) == false)
							{
								add = false;
								break;
							}
						}
						
						// Two known technologies may lead to the same one, so duplicates are
						// filtered here.
						if(add && available.Exists(tt => tt == techLeadType) == false)
						{
							available.Add(techLeadType);
						}
					}
				}
			}
			return available;
		}

		/// <summary>
		/// Turn step with the same gold, food and research logic as DoEndOfTurn but with null as
		/// "no research"; unlike DoEndOfTurn it does not refresh isAtWar, run the city actions, or
		/// add goldPerTurn to gold.
		/// </summary>
		public void DoEndOfTurn_New()
		{
			// Do gold
			if(goldPerTurn < 0)
			{
				ChangeCitiesProductionForGold();
			}
			
			// End Turn Action
			int foodGrowth = 0;
			if(cities.Count > 0)
			{
				int foodCheck = CheckCitiesGrowth();
				// Average food surplus per city, with integer division. Example: a total surplus
				// of 5 over 3 cities gives 1, below 2, so city work is changed toward food.
				foodGrowth = foodCheck / cities.Count;
				if(foodGrowth < 2)
				{
					ChangeCitiesProductionForFood();
				}
			}
			
			// Do search
			if(currentSearch != null)
			{
				searchPoint += searchPointPerTurn;
				
				// Overflow is kept: cost 30 with 28 stored plus 5 per turn gives 33, the
				// technology is earned and 3 points remain.
				if(searchPoint >= currentSearch.cost)
				{
					searchPoint -= currentSearch.cost;
					EarnTechnology(currentSearch.type);
					currentSearch = null;
				}
			}
			
			if(currentSearch == null)
			{
				TechnologyCategoryEnum tCat = TechnologyCategoryEnum.Expansion;
				List<TechnologyType> searches = GetAvailableSearches();
				
				if(searches.Count > 0)
				{
					// Category priority: Money when income is zero or negative, then Health when
					// food growth is low, then Army at war; otherwise Expansion, which is rerolled
					// below.
					if(goldPerTurn <= 0)
					{
						tCat = TechnologyCategoryEnum.Money;
					}
					else if(foodGrowth < 2)
					{
						tCat = TechnologyCategoryEnum.Health;
					}
					else if(isAtWar)
					{
						tCat = TechnologyCategoryEnum.Army;
					}
					
					// A three-way roll keeps Expansion one time in three and otherwise turns it
					// into Search or Culture.
					if(tCat == TechnologyCategoryEnum.Expansion)
					{
						int rand = Random.Range(0, 3);
						
						switch(rand)
						{
						case 0:
							tCat = TechnologyCategoryEnum.Expansion;
							break;
						case 1:
							tCat = TechnologyCategoryEnum.Search;
							break;
						case 2:
							tCat = TechnologyCategoryEnum.Culture;
							break;
						}
					}
					
					// A kept Expansion first starts culture buildings through
					// ImproveCitiesExpansion and is then always replaced by one of five other
					// categories, so Expansion itself never becomes the research category.
					if(tCat == TechnologyCategoryEnum.Expansion)
					{
						ImproveCitiesExpansion();
						int rand = Random.Range(0, 5);
						
						switch(rand)
						{
						case 0:
							tCat = TechnologyCategoryEnum.Army;
							break;
						case 1:
							tCat = TechnologyCategoryEnum.Search;
							break;
						case 2:
							tCat = TechnologyCategoryEnum.Culture;
							break;
						case 3:
							tCat = TechnologyCategoryEnum.Health;
							break;
						case 4:
							tCat = TechnologyCategoryEnum.Money;
							break;
						}
					}
					
					// No break here, so the last matching technology in the list is chosen, not
					// the first.
					for(int i = 0; i < searches.Count; i++)
					{
						TechnologyType t = searches[i];
						if(t.category == tCat)
						{
							currentSearch = t;
						}
					}
					
					// With no technology in the wanted category, the first available one is
					// researched.
					if(currentSearch == null)
					{
						currentSearch = searches[0];
					}
				}
			}
		}

		/// <summary>
		/// Recomputes isAtWar from scratch: true as soon as any diplomacy entry is War.
		/// </summary>
		void CheckIfAtWar()
		{
			isAtWar = false;
			for(int i = 0; i < diplomacy.Count; i++)
			{
				if(diplomacy[i].diplomacy == DiplomacyTypeEnum.War)
				{
					isAtWar = true;
					break;
				}
			}
		}

		/// <summary>
		/// Main turn step for a player: refreshes the war flag, lets the world process this
		/// player's cities, fixes gold and food shortfalls, banks income, adds research and picks
		/// new research. currentSearch must never be null here, since its type is read directly.
		/// </summary>
		public void DoEndOfTurn()
		{
			CheckIfAtWar();
			
			// City actions run before the gold check and the shortfall fixes, so those see the
			// cities as they are after this turn's city processing.
			HexWorld.instance.DoCitiesActions(this);
			
			// Do gold
			if(goldPerTurn < 0)
			{
				ChangeCitiesProductionForGold();
			}
			
			// Income is banked after ChangeCitiesProductionForGold has changed city work, with no
			// floor, so gold can go negative.
			gold += goldPerTurn;
			
			// End Turn Action
			int foodGrowth = 0;
			if(cities.Count > 0)
			{
				int foodCheck = CheckCitiesGrowth();
				// Same average surplus as in DoEndOfTurn_New; cities with no surplus lead to
				// food-oriented tile and building changes.
				foodGrowth = foodCheck / cities.Count;
				if(foodGrowth < 2)
				{
					ChangeCitiesProductionForFood();
				}
			}
			
			// Do search
			if(currentSearch.type != TechnologyTypeEnum.None)
			{
				// Research points are added only while a real technology is being researched.
				searchPoint += searchPointPerTurn;
				
				if(searchPoint >= currentSearch.cost)
				{
					searchPoint -= currentSearch.cost;
					EarnTechnology(currentSearch.type);
					// Resetting to the None technology makes the choice block below run in this
					// same turn.
					currentSearch = HexWorld.instance.GetTechnologyType(TechnologyTypeEnum.None);
				}
			}
			
			// Chooses new research either because one just finished or because none was set.
			if(currentSearch.type == TechnologyTypeEnum.None)
			{
				TechnologyCategoryEnum tCat = TechnologyCategoryEnum.Expansion;
				List<TechnologyType> searches = GetAvailableSearches();
				
				if(searches.Count > 0)
				{
					// Money, Health and Army are checked in that order, so a player short of gold
					// researches Money even while starving or at war.
					if(goldPerTurn <= 0)
					{
						tCat = TechnologyCategoryEnum.Money;
					}
					else if(foodGrowth < 2)
					{
						tCat = TechnologyCategoryEnum.Health;
					}
					else if(isAtWar)
					{
						tCat = TechnologyCategoryEnum.Army;
					}
					
					// Expansion survives this roll one time in three; Search and Culture take the
					// other cases.
					if(tCat == TechnologyCategoryEnum.Expansion)
					{
						int rand = Random.Range(0, 3);
						
						switch(rand)
						{
						case 0:
							tCat = TechnologyCategoryEnum.Expansion;
							break;
						case 1:
							tCat = TechnologyCategoryEnum.Search;
							break;
						case 2:
							tCat = TechnologyCategoryEnum.Culture;
							break;
						}
					}
					
					// Expansion triggers culture building through ImproveCitiesExpansion and is
					// then replaced, so the final category is Army, Search, Culture, Health or
					// Money.
					if(tCat == TechnologyCategoryEnum.Expansion)
					{
						ImproveCitiesExpansion();
						int rand = Random.Range(0, 5);
						
						switch(rand)
						{
						case 0:
							tCat = TechnologyCategoryEnum.Army;
							break;
						case 1:
							tCat = TechnologyCategoryEnum.Search;
							break;
						case 2:
							tCat = TechnologyCategoryEnum.Culture;
							break;
						case 3:
							tCat = TechnologyCategoryEnum.Health;
							break;
						case 4:
							tCat = TechnologyCategoryEnum.Money;
							break;
						}
					}
					
					// The last technology in the category wins because the loop does not stop at a
					// match.
					for(int i = 0; i < searches.Count; i++)
					{
						TechnologyType t = searches[i];
						if(t.category == tCat)
						{
							currentSearch = t;
						}
					}
					
					// Still None means no technology of the category is available, so the first
					// one on the frontier is taken.
					if(currentSearch.type == TechnologyTypeEnum.None)
					{
						currentSearch = searches[0];
					}
				}
			}
		}
		
		//Player Diplomacy
		public void SetDiplomacy(Player player, DiplomacyTypeEnum newDipl)
		{
			// Changes the relation between two players on both sides at once. When the user player
			// meets someone while the relation is still Unknown, a UI helper is added first; this
			// must happen before the relation is changed, because the check reads the old value.
			if(this == Global.userPlayer)
			{
				DiplomacyTypeEnum dipl = GetDiplomacy(player);
				if(dipl == DiplomacyTypeEnum.Unknown)
				{
					HexWorld.instance.uiPlayersHelper.AddPlayerHelper(player);
				}
			}
			else if(player == Global.userPlayer)
			{
				DiplomacyTypeEnum dipl = player.GetDiplomacy(this);
				if(dipl == DiplomacyTypeEnum.Unknown)
				{
					HexWorld.instance.uiPlayersHelper.AddPlayerHelper(this);
				}
			}
			
			// Unchanged relations return here, which also ends the chain of recursive calls made
			// for allies below.
			if(GetDiplomacy(player) == newDipl)
				return;
			
			// Both entries must exist; the two Find calls assume the players know each other.
			PlayerDiplomacy pdipl = diplomacy.Find(d => d.player == player);
			pdipl.diplomacy = newDipl;
			
			pdipl = player.diplomacy.Find(d => d.player == this);
			pdipl.diplomacy = newDipl;
			
			// Going to war flags both players and drags every ally of this player into war with
			// the same opponent through a recursive call.
			if(newDipl == DiplomacyTypeEnum.War)
			{
				isAtWar = true;
				player.isAtWar = true;
				
				foreach(PlayerDiplomacy pd in diplomacy)
				{
					if(pd.player != this && pd.player != player && pd.diplomacy == DiplomacyTypeEnum.Ally)
					{
						pd.player.SetDiplomacy(player, DiplomacyTypeEnum.War);
					}
				}
			
				// Trade routes between the two players are removed; the index steps back so the
				// entry that moves into this slot after removal from allCommExchanges is still
				// checked.
				for(int i = 0; i < HexWorld.instance.allCommExchanges.Count; i++)
				{
					CommercialExchange comm = HexWorld.instance.allCommExchanges[i];
					if(comm.fromCity.city.owner == this || comm.toCity.city.owner == this)
					{
						if(comm.fromCity.city.owner == player || comm.toCity.city.owner == player)
						{
							HexWorld.instance.RemoveCommercialExchange(comm);
							i--;
						}
					}
				}
			}
			else
			{
				// For any other relation the war flag of each player is recomputed from all of its
				// entries, since a player may still be at war with someone else.
				isAtWar = false;
				for(int i = 0; i < diplomacy.Count; i++)
				{
					if(diplomacy[i].diplomacy == DiplomacyTypeEnum.War)
					{
						isAtWar = true;
						break;
					}
				}
				player.isAtWar = false;
				
				for(int i = 0; i < player.diplomacy.Count; i++)
				{
					if(player.diplomacy[i].diplomacy == DiplomacyTypeEnum.War)
					{
						player.isAtWar = true;
						break;
					}
				}
			}
			
			// Only the user player's view of the other side is refreshed.
			if(this == Global.userPlayer)
			{
				player.playerInfoHelper.UpdateInfo();
			}
			else if(player == Global.userPlayer)
			{
				playerInfoHelper.UpdateInfo();
			}
		}

		//Unit Actions
		private TerrainImprovementTypeEnum SelectBestImprovement(HexData hex, List<TerrainImprovementType> improvements)
		{
			// Chooses the improvement for a worker's hex from the needs of that hex: food is
			// needed when its territory food is zero or less, gold when gold minus maintenance is
			// zero or less. The list must not be empty; callers check this before calling.
			bool needFood = false;
			bool needGold = false;
			
			if(hex.territory.food <= 0)
			{
				needFood = true;
			}
			
			if(hex.territory.gold - hex.territory.goldMaintenance <= 0)
			{
				needGold = true;
			}
			
			// The first improvement is the starting choice and a later one replaces it only when
			// strictly better, so ties keep the earlier entry.
			TerrainImprovementType selectedImp = improvements[0];
			for(int i = 1; i < improvements.Count; i++)
			{
				TerrainImprovementType ti = improvements[i];
				// Needing food, more food wins; when gold is needed too, the challenger also must
				// not lower gold. Example: A food 1 gold 0, B food 2 gold 0, C food 0 gold 3, with
				// only food needed, gives B.
				if(needFood)
				{
					if(ti.food > selectedImp.food)
					{
						if(needGold)
						{
							if(ti.gold >= selectedImp.gold)
							{
								selectedImp = ti;
							}
						}
						else
						{
							selectedImp = ti;
						}
					}
				}
				else if(needGold)
				{
					if(ti.gold > selectedImp.gold)
					{
						selectedImp = ti;
					}
				}
				else
				{
					// With no need, the highest sum of food, gold, production and search wins.
					int currentValue = selectedImp.food + selectedImp.gold + selectedImp.production + selectedImp.search;
					int newValue = ti.food + ti.gold + ti.production + ti.search;
					
					if(newValue > currentValue)
					{
						selectedImp = ti;
					}
				}
			}
			
			return selectedImp.type;
		}

		/// <summary>
		/// Returns the hexes a unit should walk through toward targetPosition, or null when it has
		/// no target, when its dimension is neither Land nor Naval, or when no path exists.
		/// </summary>
		public List<HexData> GetUnitPath(Unit unit)
		{
			if(unit.targetPosition == null)
			{
				return null;
			}
			
			HexData start = unit.unitHexData;
			HexData end = HexWorld.instance.GetHexData(unit.targetPosition.Value);
			HexPath<HexData> path = null;
			
			if(unit.type.dimension == UnitDimensionEnum.Land)
			{
				path = HexPathFinder.FindLandPath(start, end, unit);
				
			}
			else if(unit.type.dimension == UnitDimensionEnum.Naval)
			{
				path = HexPathFinder.FindWaterPath(start, end, unit);
			}
			
			if(path == null)
				return null;
			
			List<HexData> paths = path.GetPath();
			// The first entry of the returned list is dropped, so the caller walks only the hexes
			// after it.
			paths.RemoveAt(0);
			
			return paths;
		}

		/// <summary>
		/// Puts a worker or work boat into the Improve action for eight turns, six when the player
		/// owns the Pyramids.
		/// </summary>
		private void WorkerImproveHex(Unit unit, TerrainImprovementTypeEnum imp)
		{
			unit.currentAction = UnitActionEnum.Improve;
			unit.improvement = imp;
			unit.turnsForEndingAction = 8;
			
			if(uniqueBuildings.Exists(b => b.type.type == BuildingTypeEnum.WW_Pyramids))
			{
				unit.turnsForEndingAction = 6;
			}
			
			// The animation is only cosmetic and depends on the world setting.
			if(HexWorld.instance.worldParam.isUnitsAnimated)
			{
				HexWorld.instance.PlayUnitAnimation(unit, UnitActionEnum.Improve);
			}
		}

		/// <summary>
		/// Runs every unit of this player for one turn: its own end-of-turn step, removal when
		/// dead, choice of action, movement along a path, its type action, and finally refilled
		/// move points.
		/// </summary>
		public void DoUnitsAction()
		{
			for(int i = 0; i < units.Count; i++)
			{
				Unit unit = units[i];
				
				// Do an EndOfTurn move
				unit.DoEndOfTurn();
				
				// if it's dead we continue
				if(unit.currentHitPoints <= 0)
				{
					// DeleteUnit takes the unit out of units, so the index steps back to avoid
					// skipping the unit that moves into this slot.
					HexWorld.instance.DeleteUnit(unit);
					i--;
					continue;
				}
				
				// Choose the unit're next action
				if(unit.currentAction == UnitActionEnum.None)
					UnitChooseNextAction(unit);
				
				// Create the path (if isn't sentry) and move the unit to it's destination
				List<HexData> paths = null;
				// Caps the move-and-choose cycle at ten passes per unit, so a unit that keeps
				// switching targets cannot stall the turn.
				int maxLoop = 0;
				while(unit.currentAction == UnitActionEnum.Move)
				{
					// targetPosition is nullable; equality with position means the unit has
					// arrived.
					if(unit.targetPosition != unit.position)
					{
						// A unit without move points keeps its Move action and continues next
						// turn.
						if(unit.currentMovePoints <= 0)
							break;
						
						if(paths == null)
						{
							paths = GetUnitPath(unit);
							
							// With no path, the unit gets one new choice; if that choice is also
							// unreachable it is set to Nothing and stops.
							if(paths == null)
							{
								unit.currentAction = UnitActionEnum.None;
								unit.targetPosition = null;
								UnitChooseNextAction(unit);
								
								if(unit.currentAction == UnitActionEnum.Move)
								{
									paths = GetUnitPath(unit);
									
									if(paths == null)
									{
										unit.currentAction = UnitActionEnum.Nothing;
										break;
									}
								}
							}
						}
						
						if(paths != null)
						{
							// Move the unit to his destination
							foreach(HexData hex in paths)
							{
								// Move points are checked before each step; the loop relies on
								// MoveUnitToHex using them up.
								if(unit.currentMovePoints <= 0)
									break;
								
								// if we arrive to an hex where is an ennemi we stop
								if(hex.worldPosition == unit.targetPosition.Value)
								{
									// Only the final hex is checked for an enemy: a hostile city
									// or unit of a player at war there stops the unit short, and
									// it chooses a new action instead of entering.
									if(hex.city != null)
									{
										if(hex.city.owner != unit.owner)
										{
											DiplomacyTypeEnum diplomacy = unit.owner.GetDiplomacy(hex.city.owner);
											if(diplomacy == DiplomacyTypeEnum.War)
											{
												UnitChooseNextAction(unit);
												break;
											}
										}
									}
									else if(hex.units.Count > 0)
									{
										if(hex.units[0].owner != unit.owner)
										{
											DiplomacyTypeEnum diplomacy = unit.owner.GetDiplomacy(hex.units[0].owner);
											if(diplomacy == DiplomacyTypeEnum.War)
											{
												UnitChooseNextAction(unit);
												break;
											}
										}
									}
								}
								
								// The last argument is passed as true for every step of the AI's
								// own movement.
								HexWorld.instance.MoveUnitToHex(unit, hex, true);
							}
						}
					}
					else
					{
						// On arrival the action and target are cleared before deciding what comes
						// next.
						unit.currentAction = UnitActionEnum.None;
						unit.targetPosition = null;
						paths = null;
						
						// Unit is at is'n final destination
						switch(unit.type.type)
						{
						// Settlers, workers and work boats act right away at their destination:
						// found a city or start an improvement.
						case UnitTypeEnum.Settler:
						case UnitTypeEnum.Worker:
						case UnitTypeEnum.WorkBoat:
							DoUnitAction(unit);
							break;
						// Other units pick a new action at once and may get a new path, so they
						// keep moving in the same pass while move points remain.
						default:
							UnitChooseNextAction(unit);
							if(unit.currentAction == UnitActionEnum.Move)
							{
								paths = GetUnitPath(unit);
								if(paths == null)
								{
									unit.currentAction = UnitActionEnum.Nothing;
									break;
								}
							}
							break;
						}
					}
					
					// The counter rises every pass of the loop, whether or not the unit moved.
					maxLoop++;
					if(maxLoop >= 10)
					{
						Debug.Log("Error Loop Infinity");
						break;
					}
				}
				
				// Someone has killed it when he moved
				if(unit.currentHitPoints <= 0)
				{
					// The unit may have died while moving, so it is checked again before acting.
					HexWorld.instance.DeleteUnit(unit);
					i--;
					continue;
				}
				
				// Units that are not moving now either pick an action or carry out their current
				// one.
				if(unit.currentAction != UnitActionEnum.Move)
				{
					if(unit.currentAction == UnitActionEnum.None)
						UnitChooseNextAction(unit);
					else
					{
						// Civilian types are skipped because they already acted on arrival.
						switch(unit.type.type)
						{
						case UnitTypeEnum.Settler:
						case UnitTypeEnum.Worker:
						case UnitTypeEnum.WorkBoat:
							break;
						default:
							DoUnitAction(unit);
							break;
						}
					}
				}
				
				// A third check, since the unit's action may have killed it.
				if(unit.currentHitPoints <= 0)
				{
					HexWorld.instance.DeleteUnit(unit);
					i--;
					continue;
				}
				
				// Only surviving units get full move points back for the next turn.
				unit.currentMovePoints = unit.movePoints;
			}
		}

		/// <summary>
		/// Carries out the type-specific action of a unit standing on its chosen hex: settlers
		/// found a city or look for a new site, workers and work boats start an improvement or look
		/// for another hex; caravans, cargo ships and other types do nothing here.
		/// </summary>
		public void DoUnitAction(Unit unit)
		{
			switch(unit.type.type)
			{
			case UnitTypeEnum.Settler:
				
				// build city
				bool canBuild = SettlerCanBuild(unit.position);
				
				// verify if ennemi territory is near
				if(canBuild)
				{
					// Any neighbouring hex held by another player who is not at war with us blocks
					// founding, so settlers do not settle against a peaceful border; our own
					// neighbouring territory does not block here.
					HexData[] hexes = unit.unitHexData.neighbors;
					for(int j = 0; j < hexes.Length; j++)
					{
						HexData hex = hexes[j];
						if(hex != null && hex.territory != null)
						{
							if(hex.territory.owner != this)
							{
								if(GetDiplomacy(hex.territory.owner) != DiplomacyTypeEnum.War)
								{
									canBuild = false;
									break;
								}
							}
						}
					}
				}
				
				// After founding, the city gets its first build and the settler's hit points drop
				// to zero, so DoUnitsAction deletes it on its next check.
				if(canBuild)
				{
					City city = SettlerBuildCity(unit);
					ChooseCityConstruction(city);
					
					unit.currentHitPoints = 0;
				}
				else
				{
					// Same site search as UnitChooseNextAction: a site on the current hex that
					// cannot be used is excluded and searched again, then a coastal search is
					// tried if nothing was found.
					HexData hd = FindBestPlaceForSettler(unit.position, 10);
					if(hd != null && hd.worldPosition == unit.position)
					{
						if(SettlerCanBuild(hd.worldPosition) == false)
						{
							// Find a new place if settler sit is'n good
							hd = FindBestPlaceForSettler(unit.position, 10, false, hd);
						}
					}
					
					if(hd == null)
					{
						hd = FindBestPlaceForSettler(unit.position, 10, true, hd);
					}
					
					if(hd != null)
					{
						// Get the best position relatively to his position
						unit.currentAction = UnitActionEnum.Move;
						unit.targetPosition = hd.worldPosition;
					}
					else
					{
						unit.currentAction = UnitActionEnum.Nothing;
					}
					
					// Counts fruitless placement attempts for the settler.
					unit.nbTimesFindingNoPlace++;
				}
				
				break;
			case UnitTypeEnum.Worker:
				
				// Workers only improve hexes inside their owner's territory.
				if(unit.unitHexData.territory != null && unit.unitHexData.territory.owner == unit.owner)
				{
					List<TerrainImprovementType> improvements = unit.unitHexData.GetAvailableImprovements(unit.owner);
					
					if(improvements.Count == 0)
					{
						// he can't improve
						UnitChooseNextAction(unit);
						unit.nbTimesFindingNoPlace++;
					}
					else
					{
						// is another unit improving ?
						if(unit.unitHexData.units.Count > 1)
						{
							// Another worker of ours already improving this hex sends this one
							// elsewhere; called on arrival, this unit's own action was reset to
							// None, so it never matches itself.
							for(int i = 0; i < unit.unitHexData.units.Count; i++)
							{
								Unit u = unit.unitHexData.units[i];
								if(u.owner == unit.owner && u.type.type == UnitTypeEnum.Worker && u.currentAction == UnitActionEnum.Improve)
								{
									UnitChooseNextAction(unit);
									return;
								}
							}
						}
						
						TerrainImprovementTypeEnum imp = SelectBestImprovement(unit.unitHexData, improvements);
						WorkerImproveHex(unit, imp);
						
						// A successful start resets the failure counter.
						unit.nbTimesFindingNoPlace = 0;
					}
				}
				else
				{
					UnitChooseNextAction(unit);
					unit.nbTimesFindingNoPlace++;
				}
				
				break;
			case UnitTypeEnum.WorkBoat:
				
				if(unit.unitHexData.territory != null && unit.unitHexData.territory.owner == unit.owner)
				{
					// Work boats act only on hexes with a resource, and unlike workers they take
					// the first available improvement instead of calling SelectBestImprovement.
					if(unit.unitHexData.resourceType != ResourceTypeEnum.None)
					{
						List<TerrainImprovementType> improvements = unit.unitHexData.GetAvailableImprovements(unit.owner);
		
						if(improvements.Count == 0)
						{
							// he can't improve
							UnitChooseNextAction(unit);
							unit.nbTimesFindingNoPlace++;
						}
						else
						{
							// is another unit improving ?
							if(unit.unitHexData.units.Count > 1)
							{
								for(int i = 0; i < unit.unitHexData.units.Count; i++)
								{
									Unit u = unit.unitHexData.units[i];
									if(u.owner == unit.owner && u.type.type == UnitTypeEnum.WorkBoat && u.currentAction == UnitActionEnum.Improve)
									{
										UnitChooseNextAction(unit);
										return;
									}
								}
							}
		
							WorkerImproveHex(unit, improvements[0].type);
						}
					}
					else
					{
						// he can't improve
						UnitChooseNextAction(unit);
						unit.nbTimesFindingNoPlace++;
					}
				}
				else
				{
					UnitChooseNextAction(unit);
				}
				
				break;
			// Caravans and cargo ships have no action here.
			case UnitTypeEnum.Caravan:
				break;
			case UnitTypeEnum.CargoShip:
				break;
			}
		}

		/// <summary>
		/// A site is refused when its centre lies in our own territory or when any city stands
		/// within two hexes, centre included. The first entry of the radius list is treated as the
		/// centre, as elsewhere in this class where index 0 is skipped as the unit's own hex.
		/// </summary>
		public bool SettlerCanBuild(HexPoint pt)
		{
			bool canBuild = true;
			List<HexData> hexdata = HexWorld.instance.GetHexDataInRadius(pt, 2);
			if(hexdata[0].territory != null)
			{
				if(hexdata[0].territory.owner == this)
				{
					return false;
				}
			}
			
			// Enemy territory does not refuse a site here; DoUnitAction checks neighbouring
			// borders separately.
			for(int i = 0; i < hexdata.Count; i++)
			{
				if(hexdata[i].city != null)
				{
					canBuild = false;
					break;
				}
			}
			
			return canBuild;
		}

		/// <summary>
		/// Returns the first name from the civilization's list that no city of ours uses; if all
		/// are taken, the first name with " New" added that is free. Example: list A, B with city A
		/// existing gives B; with both existing gives "A New".
		/// </summary>
		public string GetNewCityName()
		{
			string cityName = string.Empty;
			if(civilization != null)
			{
				// Find a city with no name
				int i = 0;
				while(i < civilization.cities.Count)
				{
					if(cities.Exists(n => n.name == civilization.cities[i]) == false)
					{
						cityName = civilization.cities[i];
						break;
					}
					i++;
				}
				
				// if not we find a name
				if(cityName == string.Empty)
				{
					// If every " New" variant is taken too, the last one tried is still returned;
					// an empty name list leaves the result empty.
					for(i = 0; i < civilization.cities.Count; i++)
					{
						cityName = civilization.cities[i];
						cityName += " New";
						if(cities.Exists(n => n.name == cityName) == false)
						{
							break;
						}
					}
				}
			}
			else
			{
				// Without a civilization every city gets the same name.
				cityName = "New City";
			}
			return cityName;
		}

		/// <summary>
		/// Founds a size-1 city at the settler's hex in the owner's current age and refreshes its
		/// yields at once.
		/// </summary>
		private City SettlerBuildCity(Unit unit)
		{
			// Create a new City
			string cityName = GetNewCityName();
			Vector3 pos = HexWorld.instance.HexToPixel3(unit.position.x, unit.position.y);
			
			City city = HexWorld.instance.PlaceCity(pos, unit.position, unit.owner.civilizationAge.age, 1, cityName, unit.owner);
			city.UpdateNumbers();
			
			return city;
		}

		/// <summary>
		/// Picks the next action and target of a unit. Targets are cleared first, so every branch
		/// starts clean and a branch that finds nothing leaves the unit with no target.
		/// </summary>
		public void UnitChooseNextAction(Unit unit)
		{
			unit.currentAction = UnitActionEnum.None;
			unit.targetPosition = null;
			unit.targetCity = null;
			unit.targetUnit = null;
			
			// Settlers look within ten hexes for a site; the current hex is excluded and searched
			// again when founding there is impossible, and a coastal-only search is tried when
			// nothing was found.
			if(unit.type.type == UnitTypeEnum.Settler)
			{
				// Get the best position relatively to his position
				HexData hd = FindBestPlaceForSettler(unit.position, 10);
				if(hd != null && hd.worldPosition == unit.position)
				{
					if(SettlerCanBuild(hd.worldPosition) == false)
					{
						// Find a new place if settler sit is'n good
						hd = FindBestPlaceForSettler(unit.position, 10, false, hd);
					}
				}
				
				if(hd == null)
				{
					hd = FindBestPlaceForSettler(unit.position, 10, true, hd);
				}
				
				if(hd != null)
				{
					// Get the best position relatively to his position
					unit.targetPosition = hd.worldPosition;
					unit.currentAction = UnitActionEnum.Move;
				}
				else
				{
					unit.currentAction = UnitActionEnum.Nothing;
				}
				
				// The settler's counter rises on every choice, successful or not.
				unit.nbTimesFindingNoPlace++;
			}
			else if(unit.type.type == UnitTypeEnum.Worker)
			{
				// Workers search around unit.origin's position instead of their own and skip the
				// hex they stand on, so they keep returning to work near that origin.
				HexData hd = FindBestPlaceToImprove(unit.origin.position, unit.position, 5);
				
				if(hd != null)
				{
					// Get the best position relatively to his position
					unit.currentAction = UnitActionEnum.Move;
					unit.targetPosition = hd.worldPosition;
				}
				else
				{
					unit.currentAction = UnitActionEnum.Nothing;
				}
				
				unit.nbTimesFindingNoPlace++;
			}
			else if(unit.type.type == UnitTypeEnum.WorkBoat)
			{
				// Work boats take the first improvable water hex within five that they can reach.
				HexData hd = FindNearestPlaceToImproveWater(unit, unit.position, 5);
				
				if(hd != null)
				{
					// Get the best position relatively to his position
					unit.currentAction = UnitActionEnum.Move;
					unit.targetPosition = hd.worldPosition;
				}
				else
				{
					unit.currentAction = UnitActionEnum.Nothing;
				}
				
				unit.nbTimesFindingNoPlace++;
			}
			else if(unit.type.type == UnitTypeEnum.Caravan)
			{
				// Caravans and cargo ships are given no automatic orders.
				unit.currentAction = UnitActionEnum.Nothing;
			}
			else if(unit.type.type == UnitTypeEnum.CargoShip)
			{
				unit.currentAction = UnitActionEnum.Nothing;
			}
			else
			{
				// At war, combat units gather candidate decisions and take the highest-scoring
				// one; without any, land units wander.
				if(isAtWar)
				{
					// Attack the ennemi near the unit up to 10 hexdata
					List<UnitDecision> decisions = new List<UnitDecision>();
					// Below 20% health a unit also considers defending itself. Example: 10 hit
					// points maximum and 1 left gives 1 < 2, so the option is added.
					if(unit.currentHitPoints < unit.hitPoints * 0.2f)
					{
						decisions.Add(UnitDecision.DefendItSelf(unit));
					}
					
					// Land units scan ten hexes around, skipping index 0, their own hex.
					if(unit.type.dimension == UnitDimensionEnum.Land)
					{
						List<HexData> hexdatas = HexWorld.instance.GetHexDataInRadius(unit.position, 10);
						for(int i = 1; i < hexdatas.Count; i++)
						{
							HexData hd = hexdatas[i];
							
							if(hd.biome == BiomeEnum.Ocean)
							{
								// Enemy ships are targets only for ranged land units, and only
								// when land lies within the unit's ranged distance of the ship.
								if(unit.rangedAttack > 0 && hd.units.Count > 0)
								{
									Unit ennemi = hd.units[0];
									if(unit.owner != ennemi.owner && GetDiplomacy(ennemi.owner) == DiplomacyTypeEnum.War)
									{
										List<HexData> cityAround = HexWorld.instance.GetHexDataInRadius(ennemi.position, unit.rangedAttackDistance);
										for(int j = 0; j < cityAround.Count; j++)
										{
											HexData hcity = cityAround[j];
											if(hcity.biome != BiomeEnum.Ocean)
											{
												// hd is an ennemi
												decisions.Add(UnitDecision.AttackUnit(unit, hd.GetBestDefendingUnit(unit)));
												break;
											}
										}
									}
								}
							}
							else if(hd.units.Count > 0)
							{
								// Enemy units on land count only when we are at war with their
								// owner and they are on the same map as this unit.
								Unit ennemi = hd.units[0];
								if(unit.owner != ennemi.owner)
								{
									if(GetDiplomacy(ennemi.owner) == DiplomacyTypeEnum.War)
									{
										if(unit.unitHexData.map == hd.map)
										{
											// hd is an ennemi
											decisions.Add(UnitDecision.AttackUnit(unit, hd.GetBestDefendingUnit(unit)));
										}
									}
								}
								else
								{
									// Try the defend an ennemi that attacked
									for(int j = 0; j < hd.units.Count; j++)
									{
										// On our own unit stacks, a unit that was attacked last
										// turn is chosen for protection; allied units are not
										// included.
										ennemi = hd.units[j];
										if(ennemi.lastTurnAttacked)
										{
											// hd is an ennemi that attacked an own unit
											decisions.Add(UnitDecision.DefendUnit(unit, ennemi));
											break;
										}
									}
								}
							}
							else if(hd.city != null)
							{
								// Enemy cities at war on the same map become attack options, and
								// our own cities under attack become defence options.
								if(hd.city.owner != unit.owner)
								{
									if(GetDiplomacy(hd.city.owner) == DiplomacyTypeEnum.War)
									{
										if(unit.unitHexData.map == hd.map)
										{
											// hd is an ennemi
											decisions.Add(UnitDecision.AttackCity(unit, hd.city));
										}
									}
								}
								else if(hd.city.isAttacked)
								{
									decisions.Add(UnitDecision.DefendCity(unit, hd.city));
								}
							}
						}
					}
					else if(unit.type.dimension == UnitDimensionEnum.Naval)
					{
						// if the boat is on a city, and he was do something special we do'n change his decision
						if(unit.unitHexData.city != null && unit.unitHexData.city.owner == unit.owner)
						{
							// A boat in our own city waits when another of our units there waits
							// on it: its move points are zeroed and no other decision is made.
							for(int i = 0; i < unit.unitHexData.units.Count; i++)
							{
								Unit u = unit.unitHexData.units[i];
								if(u.owner == unit.owner && u.currentAction == UnitActionEnum.WaitOnUnit)
								{
									unit.currentAction = UnitActionEnum.WaitOnUnit;
									unit.currentMovePoints = 0;
									return;
								}
							}
						}
						
						// Nothing is the default; it is replaced only if a decision is taken
						// below.
						unit.currentAction = UnitActionEnum.Nothing;
						// Ranged boats reach targets further inland than melee boats, so the two
						// cases use different reach tests.
						List<HexData> hexdatas = HexWorld.instance.GetHexDataInRadius(unit.position, 10);
						// if it has a ranged attack she will attack first
						if(unit.rangedAttackDistance > 1)
						{
							// Enemy ships are targets, and our own or allied ships that were
							// attacked last turn are protected.
							for(int i = 1; i < hexdatas.Count; i++)
							{
								HexData hd = hexdatas[i];
								if(hd.biome == BiomeEnum.Ocean)
								{
									if(hd.units.Count > 0)
									{
										DiplomacyTypeEnum diplomacy = GetDiplomacy(hd.units[0].owner);
										if(diplomacy == DiplomacyTypeEnum.War)
										{
											// hd is an ennemi
											decisions.Add(UnitDecision.AttackUnit(unit, hd.GetBestDefendingUnit(unit)));
										}
										else if(hd.units[0].owner == unit.owner || diplomacy == DiplomacyTypeEnum.Ally)
										{
											for(int j = 0; j < hd.units.Count; j++)
											{
												Unit u = hd.units[j];
												if(u.lastTurnAttacked)
												{
													decisions.Add(UnitDecision.DefendUnit(unit, u));
													break;
												}
											}
										}
									}
								}
								else
								{
									if(hd.units.Count > 0)
									{
										DiplomacyTypeEnum diplomacy = GetDiplomacy(hd.units[0].owner);
										if(diplomacy == DiplomacyTypeEnum.War)
										{
											// Land units are targets for a ranged boat when some
											// other water hex lies within its ranged distance of
											// them.
											List<HexData> hdAround = HexWorld.instance.GetHexDataInRadius(hd.worldPosition, unit.rangedAttackDistance);
											for(int j = 1; j < hdAround.Count; j++)
											{
												if(hdAround[j].biome == BiomeEnum.Ocean)
												{
													// hd is an ennemi
													decisions.Add(UnitDecision.AttackUnit(unit, hd.GetBestDefendingUnit(unit)));
													break;
												}
											}
										}
									}
									else if(hd.city != null)
									{
										if(GetDiplomacy(hd.city.owner) == DiplomacyTypeEnum.War)
										{
											// Cities are reachable when their distance to ocean is
											// positive and within ranged distance.
											if(hd.city.distanceToOcean > 0 && hd.city.distanceToOcean <= unit.rangedAttackDistance)
											{
												// hd is an ennemi
												decisions.Add(UnitDecision.AttackCity(unit, hd.city));
											}
										}
									}
								}
							}
						}
						else
						{
							// Melee boats need direct contact: land units must stand next to water
							// and cities must be exactly one hex from the ocean.
							for(int i = 1; i < hexdatas.Count; i++)
							{
								HexData hd = hexdatas[i];
								if(hd.biome == BiomeEnum.Ocean)
								{
									if(hd.units.Count > 0)
									{
										DiplomacyTypeEnum diplomacy = GetDiplomacy(hd.units[0].owner);
										if(diplomacy == DiplomacyTypeEnum.War)
										{
											// hd is an ennemi
											decisions.Add(UnitDecision.AttackUnit(unit, hd.GetBestDefendingUnit(unit)));
										}
										else if(hd.units[0].owner == unit.owner || diplomacy == DiplomacyTypeEnum.Ally)
										{
											for(int j = 0; j < hd.units.Count; j++)
											{
												Unit u = hd.units[j];
												if(u.lastTurnAttacked)
												{
													decisions.Add(UnitDecision.DefendUnit(unit, u));
													break;
												}
											}
										}
									}
								}
								else
								{
									if(hd.units.Count > 0)
									{
										DiplomacyTypeEnum diplomacy = GetDiplomacy(hd.units[0].owner);
										if(diplomacy == DiplomacyTypeEnum.War)
										{
											List<HexData> hdAround = HexWorld.instance.GetHexDataInRadius(hd.worldPosition, 1);
											for(int j = 1; j < hdAround.Count; j++)
											{
												if(hdAround[j].biome == BiomeEnum.Ocean)
												{
													// hd is an ennemi
													decisions.Add(UnitDecision.AttackUnit(unit, hd.GetBestDefendingUnit(unit)));
													break;
												}
											}
										}
									}
									else if(hd.city != null)
									{
										if(hd.city.owner != unit.owner && GetDiplomacy(hd.city.owner) == DiplomacyTypeEnum.War)
										{
											if(hd.city.distanceToOcean == 1)
											{
												// hd is an ennemi
												decisions.Add(UnitDecision.AttackCity(unit, hd.city));
											}
										}
									}
								}
							}
						}
					}
					else if(unit.type.dimension == UnitDimensionEnum.Air)
					{
						// Air units only consider targets within their ranged distance.
						List<HexData> hexdatas = HexWorld.instance.GetHexDataInRadius(unit.position, unit.rangedAttackDistance);
						for(int i = 1; i < hexdatas.Count; i++)
						{
							HexData hd = hexdatas[i];
							if(hd.units.Count > 0)
							{
								DiplomacyTypeEnum diplomacy = GetDiplomacy(hd.units[0].owner);
								if(diplomacy == DiplomacyTypeEnum.War)
								{
									// hd is an ennemi
									decisions.Add(UnitDecision.AttackUnit(unit, hd.GetBestDefendingUnit(unit)));
								}
							}
							else if(hd.city != null)
							{
								if(hd.city.owner != unit.owner)
								{
									DiplomacyTypeEnum diplomacy = GetDiplomacy(hd.city.owner);
									if(diplomacy == DiplomacyTypeEnum.War)
									{
										// hd is an ennemi
										decisions.Add(UnitDecision.AttackCity(unit, hd.city));
									}
								}
							}
						}
					}
					
					if(decisions.Count > 0)
					{
						// classed the decisions from the best to the best near of the attacker
						decisions.Sort((d1, d2) => d1.point.CompareTo(d2.point));
						// Sorting ascending by point puts the best decision last, which is the one
						// taken.
						UnitDecision decision = decisions[decisions.Count -1];
						
						switch(decision.action)
						{
						case UnitActionEnum.Attack:
							// Adjacent targets are attacked at once; farther ones are walked
							// toward first, keeping the target in memory.
							if(decision.distance == 1)
							{
								unit.currentAction = UnitActionEnum.Attack;
								unit.targetPosition = decision.targetPosition.Value;
								unit.targetUnit = decision.targetUnit;
								unit.targetCity = decision.targetCity;
							}
							else
							{
								unit.currentAction = UnitActionEnum.Move;
								unit.targetPosition = decision.targetPosition.Value;
								unit.targetUnit = decision.targetUnit;
								unit.targetCity = decision.targetCity;
							}
							break;
						case UnitActionEnum.Bombarde:
							// Within range the unit bombards from where it stands; otherwise it
							// moves toward the target.
							if(decision.distance <= unit.rangedAttackDistance)
							{
								unit.currentAction = UnitActionEnum.Bombarde;
								unit.targetPosition = decision.targetPosition.Value;
								unit.targetUnit = decision.targetUnit;
								unit.targetCity = decision.targetCity;
							}
							else
							{
								unit.currentAction = UnitActionEnum.Move;
								unit.targetPosition = decision.targetPosition.Value;
								unit.targetUnit = decision.targetUnit;
								unit.targetCity = decision.targetCity;
							}
							break;
						case UnitActionEnum.Defend:
							if(decision.targetCity != null)
							{
								unit.currentAction = UnitActionEnum.Defend;
								unit.targetPosition = decision.targetPosition.Value;
								unit.targetUnit = decision.targetUnit;
								unit.targetCity = decision.targetCity;
							}
							else if(decision.unit == decision.targetUnit)
							{
								unit.currentAction = UnitActionEnum.Defend;
								unit.targetPosition = decision.targetPosition.Value;
								unit.targetUnit = decision.targetUnit;
								unit.targetCity = decision.targetCity;
							}
							else
							{
								unit.currentAction = UnitActionEnum.Defend;
								unit.targetPosition = decision.targetPosition.Value;
								unit.targetUnit = decision.targetUnit;
								unit.targetCity = decision.targetCity;
							}
							
							// Defending away from the current hex restarts the defence counter.
							if(unit.targetPosition.Value != unit.position)
							{
								unit.nbTurnDefending = 0;
							}
							break;
						}
					}
					else
					{
						// Go somewhere
						List<HexData> hexdatas = HexWorld.instance.GetHexDataInRadius(unit.position, Random.Range(5,20));
						// A random radius from 5 to 19 hexes, with the unit's own hex dropped.
						hexdatas.RemoveAt(0);
						
						if(unit.type.dimension == UnitDimensionEnum.Land)
						{
							HexData target = hexdatas[Random.Range(0, hexdatas.Count)];
							// Up to five random tries; water, lakes, mountains and unreachable
							// hexes are removed from the pool. A success does not end the loop, so
							// a later reachable pick replaces an earlier one.
							for(int i = 0; i < 5; i++)
							{
								if(target.biome == BiomeEnum.Ocean || target.biome == BiomeEnum.Lake || target.biome == BiomeEnum.Mountain)
								{
									hexdatas.Remove(target);
								}
								else
								{
									HexPath<HexData> path = HexPathFinder.FindLandPath(unit.unitHexData, target, unit);
									if(path != null)
									{
										unit.currentAction = UnitActionEnum.Move;
										unit.targetPosition = target.worldPosition;
									}
									else
									{
										hexdatas.Remove(target);
									}
								}
								
								if(hexdatas.Count > 0)
								{
									target = hexdatas[Random.Range(0, hexdatas.Count)];
								}
								else
								{
									break;
								}
							}
							
							// Units that found no wander target are set to Nothing.
							if(unit.currentAction != UnitActionEnum.Move)
							{
								unit.currentAction = UnitActionEnum.Nothing;
							}
						}
						else
						{
							unit.currentAction = UnitActionEnum.Nothing;
						}
					}
				}
				else if(unit.owner.nextActionType == null)
				{
					// Check if an ally or a friend is at war
					for(int i = 0; i < unit.owner.diplomacy.Count; i++)
					{
						PlayerDiplomacy pd = unit.owner.diplomacy[i];
						if(pd.diplomacy == DiplomacyTypeEnum.Ally || pd.diplomacy == DiplomacyTypeEnum.Friend)
						{
							if(pd.player.isAtWar)
							{
							}
						}
					}
					
					// Not at war and without a planned player action, land units wander on
					// reachable dry hexes and boats wander on water or toward our own reachable
					// cities.
					if(unit.owner.nextActionType == null)
					{
						// Go somewhere
						if(unit.type.dimension != UnitDimensionEnum.Air)
						{
							List<HexData> hexdatas = HexWorld.instance.GetHexDataInRadius(unit.position, Random.Range(5,20));
							hexdatas.RemoveAt(0);
							
							if(unit.type.dimension == UnitDimensionEnum.Land)
							{
								HexData target = hexdatas[Random.Range(0, hexdatas.Count)];
								for(int i = 0; i < 5; i++)
								{
									if(target.biome == BiomeEnum.Ocean || target.biome == BiomeEnum.Lake || target.biome == BiomeEnum.Mountain)
									{
										hexdatas.Remove(target);
									}
									else
									{
										HexPath<HexData> path = HexPathFinder.FindLandPath(unit.unitHexData, target, unit);
										if(path != null)
										{
											unit.currentAction = UnitActionEnum.Move;
											unit.targetPosition = target.worldPosition;
										}
										else
										{
											hexdatas.Remove(target);
										}
									}
									
									if(hexdatas.Count > 0)
									{
										target = hexdatas[Random.Range(0, hexdatas.Count)];
									}
									else
									{
										break;
									}
								}
								
								if(unit.currentAction != UnitActionEnum.Move)
								{
									unit.currentAction = UnitActionEnum.Nothing;
								}
							}
							else if(unit.type.dimension == UnitDimensionEnum.Naval)
							{
								// if the boat is on a city, and he was do something special we do'n change his decision
								if(unit.unitHexData.city != null && unit.unitHexData.city.owner == unit.owner)
								{
									// The boat keeps waiting in our city when one of our units
									// there is waiting on it.
									for(int i = 0; i < unit.unitHexData.units.Count; i++)
									{
										Unit u = unit.unitHexData.units[i];
										if(u.owner == unit.owner && u.currentAction == UnitActionEnum.WaitOnUnit)
										{
											unit.currentAction = UnitActionEnum.WaitOnUnit;
											unit.currentMovePoints = 0;
											return;
										}
									}
								}
								
								HexData target = hexdatas[Random.Range(0, hexdatas.Count)];
								for(int i = 0; i < 5; i++)
								{
									// Boats accept reachable water hexes and our own reachable
									// city hexes; mountains and foreign cities are removed; any
									// other land hex simply uses up one try.
									if(target.biome == BiomeEnum.Ocean || target.biome == BiomeEnum.Lake)
									{
										HexPath<HexData> path = HexPathFinder.FindWaterPath(unit.unitHexData, target, unit);
										if(path != null)
										{
											unit.currentAction = UnitActionEnum.Move;
											unit.targetPosition = target.worldPosition;
										}
										else
										{
											hexdatas.Remove(target);
										}
									}
									else if(target.biome == BiomeEnum.Mountain)
									{
										hexdatas.Remove(target);
									}
									else if(target.city != null)
									{
										if(target.city.owner == unit.owner)
										{
											HexPath<HexData> path = HexPathFinder.FindWaterPath(unit.unitHexData, target, unit);
											if(path != null)
											{
												unit.currentAction = UnitActionEnum.Move;
												unit.targetPosition = target.worldPosition;
											}
											else
											{
												hexdatas.Remove(target);
											}
										}
										else
										{
											hexdatas.Remove(target);
										}
									}
									
									if(hexdatas.Count > 0)
									{
										target = hexdatas[Random.Range(0, hexdatas.Count)];
									}
									else
									{
										break;
									}
								}
								
								if(unit.currentAction != UnitActionEnum.Move)
								{
									unit.currentAction = UnitActionEnum.Nothing;
								}
							}
						}
						else
						{
							// Air units get no wandering orders.
							unit.currentAction = UnitActionEnum.Nothing;
						}
					}
				}
				else if(unit.type.dimension != UnitDimensionEnum.Air)
				{
					// Go somewhere
					List<HexData> hexdatas = HexWorld.instance.GetHexDataInRadius(unit.position, Random.Range(5,20));
					// With a planned player action, non-air units still wander as above, without
					// the boat waiting check; air units reach no branch and keep the None action.
					hexdatas.RemoveAt(0);
					
					if(unit.type.dimension == UnitDimensionEnum.Land)
					{
						HexData target = hexdatas[Random.Range(0, hexdatas.Count)];
						for(int i = 0; i < 5; i++)
						{
							if(target.biome == BiomeEnum.Ocean || target.biome == BiomeEnum.Lake || target.biome == BiomeEnum.Mountain)
							{
								hexdatas.Remove(target);
							}
							else
							{
								HexPath<HexData> path = HexPathFinder.FindLandPath(unit.unitHexData, target, unit);
								if(path != null)
								{
									unit.currentAction = UnitActionEnum.Move;
									unit.targetPosition = target.worldPosition;
								}
								else
								{
									hexdatas.Remove(target);
								}
							}
							
							if(hexdatas.Count > 0)
							{
								target = hexdatas[Random.Range(0, hexdatas.Count)];
							}
							else
							{
								break;
							}
						}
						
						if(unit.currentAction != UnitActionEnum.Move)
						{
							unit.currentAction = UnitActionEnum.Nothing;
						}
					}
					else if(unit.type.dimension == UnitDimensionEnum.Naval)
					{
						// Boat wandering works like the other boat case.
						HexData target = hexdatas[Random.Range(0, hexdatas.Count)];
						for(int i = 0; i < 5; i++)
						{
							if(target.biome == BiomeEnum.Ocean || target.biome == BiomeEnum.Lake)
							{
								HexPath<HexData> path = HexPathFinder.FindWaterPath(unit.unitHexData, target, unit);
								if(path != null)
								{
									unit.currentAction = UnitActionEnum.Move;
									unit.targetPosition = target.worldPosition;
								}
								else
								{
									hexdatas.Remove(target);
								}
							}
							else if(target.biome == BiomeEnum.Mountain)
							{
								hexdatas.Remove(target);
							}
							else if(target.city != null)
							{
								if(target.city.owner == unit.owner)
								{
									HexPath<HexData> path = HexPathFinder.FindWaterPath(unit.unitHexData, target, unit);
									if(path != null)
									{
										unit.currentAction = UnitActionEnum.Move;
										unit.targetPosition = target.worldPosition;
									}
									else
									{
										hexdatas.Remove(target);
									}
								}
								else
								{
									hexdatas.Remove(target);
								}
							}
							
							if(hexdatas.Count > 0)
							{
								target = hexdatas[Random.Range(0, hexdatas.Count)];
							}
							else
							{
								break;
							}
						}
						
						if(unit.currentAction != UnitActionEnum.Move)
						{
							unit.currentAction = UnitActionEnum.Nothing;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Returns the first hex in the radius list that is water, lies in our territory, is
		/// unimproved, holds a resource with an improvement we know, has no work boat of ours
		/// already improving it, and can be reached by water; null when none qualifies.
		/// </summary>
		public HexData FindNearestPlaceToImproveWater(Unit unit, HexPoint pt, int radius = 5)
		{
			List<HexData> hexdata = HexWorld.instance.GetHexDataInRadius(pt, radius);
			
			for(int i = 0; i < hexdata.Count; i++)
			{
				HexData hd = hexdata[i];
				
				if(hd.biome == BiomeEnum.Ocean || hd.biome == BiomeEnum.Lake)
				{
					if(hd.territory != null)
					{
						if(hd.territory.owner == this)
						{
							if(hd.terrainImprovement == null)
							{
								if(hd.resourceType != ResourceTypeEnum.None)
								{
									// Skips hexes already being improved by one of our work boats,
									// so two boats do not target the same hex.
									bool isImproving = false;
									if(hd.units.Count > 0)
									{
										for(int j = 0; j < hd.units.Count; j++)
										{
											if(hd.units[j].owner == this && hd.units[j].type.type == UnitTypeEnum.WorkBoat && hd.units[j].currentAction == UnitActionEnum.Improve)
											{
												isImproving = true;
												break;
											}
										}
									}
									
									if(isImproving)
										continue;
									
									// Hex data can be improved
									Resource res = HexWorld.instance.GetResourceFromResourceType(hd.resourceType);
									for(int k = 0; k < res.improvements.Count; k++)
									{
										if(terrainImprovements.Exists(ti => ti.type == res.improvements[k].improvement))
										{
											// The path check is run for each known improvement of
											// the resource until one path is found.
											HexPath<HexData> path = HexPathFinder.FindWaterPath(unit.unitHexData, hd, unit);
											if(path != null)
											{
												return hd;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			
			// We can'n improve this place
			return null;
		}

		/// <summary>
		/// Ranks candidate hexes for a worker into three tiers and returns a random hex from the
		/// best non-empty tier: land hexes with a resource we can improve, then plains and
		/// grasslands, then forest, jungle, desert and tundra.
		/// </summary>
		public HexData FindBestPlaceToImprove(HexPoint pt, HexPoint workerPlace, int radius = 5)
		{
			List<HexData> hexdata = HexWorld.instance.GetHexDataInRadius(pt, radius);
			List<HexData> forest = new List<HexData>();
			List<HexData> ressources = new List<HexData>();
			List<HexData> plaines = new List<HexData>();
			
			// Candidates must have no city, lie in our territory, be unimproved, not be the
			// worker's current hex, and have no worker of ours already improving them.
			for(int i = 0; i < hexdata.Count; i++)
			{
				HexData hd = hexdata[i];
				if(hd.city == null)
				{
					if(hd.territory != null)
					{
						if(hd.territory.owner == this)
						{
							if(hd.terrainImprovement == null)
							{
								if(hd.worldPosition != workerPlace)
								{
									bool isImproving = false;
									if(hd.units.Count > 0)
									{
										for(int j = 0; j < hd.units.Count; j++)
										{
											if(hd.units[j].owner == this && hd.units[j].type.type == UnitTypeEnum.Worker && hd.units[j].currentAction == UnitActionEnum.Improve)
											{
												isImproving = true;
												break;
											}
										}
									}
									
									if(isImproving)
										continue;
									
									// Hex data can be improved
									if(hd.resourceType != ResourceTypeEnum.None)
									{
										// Resources on water are left to work boats.
										if(hd.biome != BiomeEnum.Ocean && hd.biome != BiomeEnum.Lake)
										{
											Resource res = HexWorld.instance.GetResourceFromResourceType(hd.resourceType);
											for(int k = 0; k < res.improvements.Count; k++)
											{
												if(terrainImprovements.Exists(ti => ti.type == res.improvements[k].improvement))
												{
													ressources.Add(hd);
													break;
												}
											}
										}
									}
									else
									{
										// Biomes not listed here, such as hills, are never chosen
										// by workers when they hold no resource.
										switch(hd.biome)
										{
										case BiomeEnum.Plain:
										case BiomeEnum.Grassland:
											plaines.Add(hd);
											break;
										case BiomeEnum.Forest:
										case BiomeEnum.Jungle:
										case BiomeEnum.Desert:
										case BiomeEnum.Tundra:
											forest.Add(hd);
											break;
										}
									}
								}
							}
						}
					}
				}
			}
			// Work space of the worker
			if(ressources.Count > 0)
			{
				// Random choice within the tier spreads several workers over different hexes.
				HexData best = ressources[Random.Range(0, ressources.Count)];
				return best;
			}
			
			if(plaines.Count > 0)
			{
				HexData best = plaines[Random.Range(0, plaines.Count)];
				return best;
			}
			
			if(forest.Count > 0)
			{
				HexData best = forest[Random.Range(0, forest.Count)];
				return best;
			}
			
			// We can'n improve this place
			return null;
		}

		/// <summary>
		/// Picks a city site within the radius. Hexes are filtered first, then scored or vetted
		/// against nearby cities and borders, with random fallbacks; the result can be null when
		/// every hex is filtered out.
		/// </summary>
		public HexData FindBestPlaceForSettler(HexPoint pt, int radius = 10, bool onCoast = false, HexData notThere = null)
		{
			HexData ht = HexWorld.instance.GetHexData(pt);
			List<HexData> hexdata = HexWorld.instance.GetHexDataInRadius(pt, radius);
			// Reversing changes which hex wins ties and the order of the scoring scans.
			hexdata.Reverse();
			List<HexData> spots = new List<HexData>();
			List<HexData> resources = new List<HexData>();
			
			// Removes water, lakes, mountains, hexes on another map than the settler's, the
			// excluded hex, and with onCoast every hex without an ocean neighbour; the index steps
			// back after each removal.
			for(int i = 0; i < hexdata.Count; i++)
			{
				HexData hd = hexdata[i];
				if(hd.biome == BiomeEnum.Ocean || hd.biome == BiomeEnum.Lake || hd.biome == BiomeEnum.Mountain)
				{
					hexdata.RemoveAt(i);
					i--;
					continue;
				}
				
				if(hd.map != ht.map)
				{
					hexdata.RemoveAt(i);
					i--;
					continue;
				}
				
				if(notThere != null && hd == notThere)
				{
					hexdata.RemoveAt(i);
					i--;
					continue;
				}
				
				if(onCoast)
				{
					bool found = false;
					for(int j = 0; j < hd.neighbors.Length; j++)
					{
						HexData h = hd.neighbors[j];
						
						if(h != null && h.biome == BiomeEnum.Ocean)
						{
							found = true;
							break;
						}
					}
					
					if(found == false)
					{
						// The settler must be on a coast
						hexdata.RemoveAt(i);
						i--;
						continue;
					}
				}
				
				// Resource hexes go to resources and stay in hexdata but not in spots; plains,
				// grasslands, forests and jungles without a resource become spots.
				if(hd.resourceType != ResourceTypeEnum.None)
				{
					resources.Add(hd);
					continue;
				}
				
				switch(hd.biome)
				{
				case BiomeEnum.Plain:
				case BiomeEnum.Grassland:
				case BiomeEnum.Forest:
				case BiomeEnum.Jungle:
					spots.Add(hd);
					break;
				}
			}
			
			// With resources nearby, each spot is scored by the number of resource hexes within
			// three; spots near any city, near our territory, or near territory of a player we are
			// not at war with are discarded.
			if(resources.Count > 0)
			{
				if(spots.Count > 0)
				{
					// Cherche le spot ou il y aurait le moins de soucis pour la ressource
					int value = 0;
					HexData best = null;
					for(int i = 0; i < spots.Count; i++)
					{
						int nb = 0;
						HexData spot = spots[i];
						// The three-hex radius keeps new cities away from existing ones and from
						// peaceful borders.
						List<HexData> around = HexWorld.instance.GetHexDataInRadius(spot.worldPosition, 3);
						// Verify if it'n too close to another city and get the best spot
						bool mustStop = false;
						for(int j = 0; j < around.Count; j++)
						{
							HexData aro = around[j];
							if(aro.city != null)
							{
								spots.RemoveAt(i);
								hexdata.Remove(spot);
								mustStop = true;
								i--;
								break;
							}
							
							if(aro.territory != null)
							{
								if(aro.territory.owner == this)
								{
									// it's our teritory
									spots.RemoveAt(i);
									hexdata.Remove(spot);
									mustStop = true;
									i--;
									break;
								}
								
								if(GetDiplomacy(aro.territory.owner) != DiplomacyTypeEnum.War)
								{
									// not our enemy
									spots.RemoveAt(i);
									hexdata.Remove(spot);
									mustStop = true;
									i--;
									break;
								}
							}
							
							// Example: a spot with two resource hexes inside its radius and no
							// blocking neighbours scores 2 and beats spots with 1.
							if(resources.Contains(aro))
							{
								nb++;
							}
						}
						
						if(mustStop)
						{
							continue;
						}
						
						// Strictly greater scores win, so a spot scoring 0 is never chosen this
						// way and the first of equal scores is kept.
						if(nb > value)
						{
							value = nb;
							best = spot;
						}
					}
					
					// With no scored winner, a random surviving spot is used, then any remaining
					// filtered hex.
					if(best == null && spots.Count > 0)
					{
						int nb = Random.Range(0, spots.Count);
						best = spots[nb];
					}
					
					if(best == null && hexdata.Count > 0)
					{
						int nb = Random.Range(0, hexdata.Count);
						best = hexdata[nb];
					}
					
					return best;
				}
				else
				{
					// sinon prend celui où il aura le moins de soucis avec les voisins
					int value = 0;
					HexData best = null;
					// Without spots, all filtered hexes are scored the same way.
					for(int i = 0; i < hexdata.Count; i++)
					{
						int nb = 0;
						HexData spot = hexdata[i];
						List<HexData> around = HexWorld.instance.GetHexDataInRadius(spot.worldPosition, 3);
						// Verify if it'n too close to another city and get the best spot
						bool mustStop = false;
						for(int j = 0; j < around.Count; j++)
						{
							HexData aro = around[j];
							if(aro.city != null)
							{
								hexdata.Remove(spot);
								mustStop = true;
								i--;
								break;
							}
							
							if(aro.territory != null)
							{
								if(aro.territory.owner == this)
								{
									// it's our teritory
									hexdata.Remove(spot);
									mustStop = true;
									i--;
									break;
								}
								
								if(GetDiplomacy(aro.territory.owner) != DiplomacyTypeEnum.War)
								{
									// not our enemy
									hexdata.Remove(spot);
									mustStop = true;
									i--;
									break;
								}
							}
							
							if(resources.Contains(aro))
							{
								nb++;
							}
						}
						
						if(mustStop)
						{
							continue;
						}
						
						if(nb > value)
						{
							value = nb;
							best = spot;
						}
					}
					
					// The random fallback draws from hexes that survived the vetting.
					if(best == null && hexdata.Count > 0)
					{
						int nb = Random.Range(0, hexdata.Count);
						best = hexdata[nb];
					}
					
					return best;
				}
			}
			else
			{
				// Without resources, spots are only vetted, and a random survivor is returned.
				if(spots.Count > 0)
				{
					// Find a spot
					for(int i = 0; i < spots.Count; i++)
					{
						HexData spot = spots[i];
						List<HexData> around = HexWorld.instance.GetHexDataInRadius(spot.worldPosition, 3);
						// Verify if it'n too close to another city and get the best spot
						for(int j = 0; j < around.Count; j++)
						{
							HexData aro = around[j];
							if(aro.city != null)
							{
								spots.RemoveAt(i);
								hexdata.Remove(spot);
								i--;
								break;
							}
							
							if(aro.territory != null)
							{
								if(aro.territory.owner == this)
								{
									// it's our teritory
									spots.RemoveAt(i);
									hexdata.Remove(spot);
									i--;
									break;
								}
								
								if(GetDiplomacy(aro.territory.owner) != DiplomacyTypeEnum.War)
								{
									// not our enemy
									spots.RemoveAt(i);
									hexdata.Remove(spot);
									i--;
									break;
								}
							}
						}
					}
					
					if(spots.Count > 0)
					{
						int nb = Random.Range(0, spots.Count);
						return spots[nb];
					}
					
					// When every spot was rejected, a random remaining filtered hex is returned.
					if(hexdata.Count > 0)
					{
						int nb = Random.Range(0, hexdata.Count);
						return hexdata[nb];
					}
					
					return null;
				}
				
				// Without spots or resources, every filtered hex is vetted and a random survivor
				// returned, or null.
				for(int i = 0; i < hexdata.Count; i++)
				{
					HexData spot = hexdata[i];
					List<HexData> around = HexWorld.instance.GetHexDataInRadius(spot.worldPosition, 3);
					// Verify if it'n too close to another city and get the best spot
					for(int j = 0; j < around.Count; j++)
					{
						HexData aro = around[j];
						if(aro.city != null)
						{
							hexdata.RemoveAt(i);
							i--;
							break;
						}
						
						if(aro.territory != null)
						{
							if(aro.territory.owner == this)
							{
								// it's our teritory
								hexdata.RemoveAt(i);
								i--;
								break;
							}
							
							if(GetDiplomacy(aro.territory.owner) != DiplomacyTypeEnum.War)
							{
								// not our enemy
								hexdata.RemoveAt(i);
								i--;
								break;
							}
						}
					}
				}
				
				if(hexdata.Count > 0)
				{
					int nb = Random.Range(0, hexdata.Count);
					return hexdata[nb];
				}
				
				return null;
			}
		}

		/// <summary>
		/// Rechooses builds for idle cities and for cities under attack, which may need to switch
		/// to defence.
		/// </summary>
		public void ChooseCitiesConstruction()
		{
			for(int i = 0; i < cities.Count; i++)
			{
				City city = cities[i];
				
				if(city.constructType == ConstructTypeEnum.None)
				{
					ChooseCityConstruction(city);
				}
				else if(city.isAttacked)
				{
					ChooseCityConstruction(city);
				}
			}
		}

		/// <summary>
		/// Decides what a city builds. Defence comes first under attack, a minimal garrison during
		/// war, then for idle cities a Monument, a possible settler, or a building or unit chosen
		/// from the city's needs.
		/// </summary>
		public void ChooseCityConstruction(City city)
		{
			if(city.isAttacked)
			{
				// Under attack, any non-unit build and any civilian unit build is replaced by the
				// strongest attacker buildable quickly; the literal 5 selects the int overload,
				// because only the constant 0 converts to an enum implicitly.
				if(city.constructType != ConstructTypeEnum.Unit)
				{
					ConstructMostPowerfullUnit(city, 5);
				}
				else
				{
					switch(city.unitInConstruction.type)
					{
					case UnitTypeEnum.Settler:
					case UnitTypeEnum.Worker:
					case UnitTypeEnum.WorkBoat:
					case UnitTypeEnum.Caravan:
					case UnitTypeEnum.CargoShip:
						ConstructMostPowerfullUnit(city, 5);
						break;
					}
				}
				
			}
			else
			{
				if(isAtWar)
				{
					// At war the garrison should be at least a third of the size. Example: size 9
					// needs 3 units; with 2 a balanced unit is started.
					if(city.units.Count < city.size / 3 && city.constructType != ConstructTypeEnum.Unit)
					{
						ConstructMostEquilibratedUnit(city);
					}
				}
			}
			
			if(city.constructType == ConstructTypeEnum.None)
			{
				// A city without culture builds a Monument first.
				if(city.culture == 0)
				{
					city.StartBuildingConstruction(HexWorld.instance.GetBuildingType(BuildingTypeEnum.Monument));
				}
				else
				{
					// Chose what to construct randomly
					int pop = population / cities.Count;
					// A roll of 1 to 29 at or below the average city size triggers the settler
					// path. Example: average size 6 gives 6 chances in 29, about 21%.
					int nb = Random.Range(1, 30);
					
					if(nb <= pop)
					{
						// Must construct Unit
						bool canConstructSettler = false;
						// Despite its name, canConstructSettler becomes true when a settler
						// already exists; a settler of this city skips the settler path entirely.
						for(int i = 0; i < city.units.Count; i++)
						{
							if(city.units[i].type.type == UnitTypeEnum.Settler)
							{
								canConstructSettler = true;
								break;
							}
						}
						
						if(canConstructSettler == false)
						{
							UnitType s = HexWorld.instance.GetUnitType(UnitTypeEnum.Settler);
							// A settler under construction in any of our cities or alive anywhere
							// among our units also blocks a new one.
							for(int i = 0; i < cities.Count; i++)
							{
								if(cities[i].constructType == ConstructTypeEnum.Unit)
								{
									if(cities[i].unitInConstruction.type == s.type)
									{
										canConstructSettler = true;
										break;
									}
								}
							}
							
							if(canConstructSettler == false)
							{
								for(int i = 0; i < units.Count; i++)
								{
									if(units[i].type.type == UnitTypeEnum.Settler)
									{
										canConstructSettler = true;
										break;
									}
								}
							}
							
							if(canConstructSettler == false)
							{
								city.StartUnitConstruction(s);
							}
							
							// When the settler path was taken, the method ends even if no settler
							// was started, leaving the city idle for now.
							return;
						}
					}
					
					
					List<BuildingType> constructables = city.GetAvailableBuildings();
					if(constructables.Count > 0)
					{
						// At war, the first building that grants experience points is preferred.
						if(isAtWar)
						{
							for(int i = 0; i < constructables.Count; i++)
							{
								BuildingType bt = constructables[i];
								if(bt.expPoint > 0)
								{
									city.StartBuildingConstruction(bt);
									break;
								}
							}
						}
						
						// Large cities (size above 7) with fewer units than a quarter of their
						// size build a unit. Example: size 12 with 2 units is below 3.
						if(city.constructType == ConstructTypeEnum.None && city.size > 7 && city.units.Count < city.size / 4)
						{
							ConstructMostEquilibratedUnit(city);
							
							return;
						}
						
						if(city.constructType == ConstructTypeEnum.None)
						{
							BuildingType food = null;
							BuildingType gold = null;
							BuildingType production = null;
							BuildingType happy = null;
							BuildingType search = null;
							
							// The first building in the list for each yield type is remembered.
							for(int i = 0; i < constructables.Count; i++)
							{
								BuildingType bt = constructables[i];
								if(bt.food > 0 && food == null)
								{
									food = bt;
								}
								if(bt.gold > 0 && gold == null)
								{
									gold = bt;
								}
								if(bt.production > 0 && production == null)
								{
									production = bt;
								}
								if(bt.happy > 0 && happy == null)
								{
									happy = bt;
								}
								if(bt.search > 0 && search == null)
								{
									search = bt;
								}
							}
							
							// Surplus after upkeep of two food per size. Example: food 9, size 4
							// gives 1, below 2, so a food building is started.
							int foodGrow = city.food - city.size * 2;
							
							if(foodGrow < 2 && food != null)
							{
								city.StartBuildingConstruction(food);
								return;
							}
							// Losing gold or unhappy cities fix that next; cities with spare gold
							// invest in production, then in research.
							if(city.gold < 0 && gold != null)
							{
								city.StartBuildingConstruction(gold);
								return;
							}
							if(city.happy < 0 && happy != null)
							{
								city.StartBuildingConstruction(happy);
								return;
							}
							if(city.gold > 0)
							{
								if(production != null)
								{
									city.StartBuildingConstruction(production);
									return;
								}
								
								if(search != null)
								{
									city.StartBuildingConstruction(search);
									return;
								}
							}
							
							// Otherwise a coin flip between a random building and a unit; drawing
							// Wealth or Science leaves the city idle this turn.
							int rand = Random.Range(0, 2);
							
							if(rand == 0)
							{
								int randB = Random.Range(0, constructables.Count);
								BuildingType b = constructables[randB];
								
								if(b.type != BuildingTypeEnum.Wealth && b.type != BuildingTypeEnum.Science)
								{
									city.StartBuildingConstruction(constructables[randB]);
								}
							}
							else if(rand == 1)
							{
								ChooseUnitToConstruct(city);
							}
						}
					}
					else if(city.units.Count < city.size)
					{
						// With no building left, the city trains units until it has as many as its
						// size.
						ChooseUnitToConstruct(city);
					}
				}
			}
		}

		/// <summary>
		/// Chooses a unit for a city that is not already building one: a worker first, then a
		/// settler when building it is quicker than growing, or by chance, and otherwise a balanced
		/// combat unit.
		/// </summary>
		public void ChooseUnitToConstruct(City city)
		{
			if(city.constructType == ConstructTypeEnum.Unit)
				return;
			
			// Only units counted in city.units are considered, not those of other cities.
			bool haveWorker = false;
			bool haveSettler = false;
			for(int i = 0; i < city.units.Count; i++)
			{
				if(city.units[i].type.type == UnitTypeEnum.Worker)
				{
					haveWorker = true;
				}
				else if(city.units[i].type.type == UnitTypeEnum.Settler)
				{
					haveSettler = true;
				}
			}
			
			// Construct a worker first (if haven't one)
			if(haveWorker == false)
			{
				city.StartUnitConstruction(HexWorld.instance.GetUnitType(UnitTypeEnum.Worker));
			}
			else if(haveSettler == false) // Construct a settler if haven't one and city isn'n two more turn away to his construction
			{
				UnitType s = HexWorld.instance.GetUnitType(UnitTypeEnum.Settler);
				// Turns to grow and turns to build a settler are both rounded up; city.food and
				// city.production must not be zero, since they are divisors.
				int foodRequired = HexWorld.instance.FoodRequiredForCitySize(city.size);
				int leftFood = foodRequired - city.totalFood;
				
				// find how turns we need to grow on this performance
				int nbTurnToGrow = leftFood / city.food;
				// Example: 20 food needed, 14 stored, 4 per turn gives 6/4 = 1 with remainder 2,
				// so 2 turns; settler cost 30, 10 stored, 6 per turn gives 20/6 = 3 plus 1, so 4
				// turns.
				int addToTurn = leftFood % city.food > 0 ? 1 : 0;
				nbTurnToGrow = nbTurnToGrow + addToTurn;
				
				int leftProduction = s.cost - city.totalProduction;
				int nbTurnToProduct = leftProduction / city.production;
				addToTurn = leftProduction % city.production > 0 ? 1 : 0;
				nbTurnToProduct += addToTurn;
				
				// The settler is started when growth would take longer than building it.
				if(nbTurnToGrow > nbTurnToProduct)
				{
					city.StartUnitConstruction(s);
				}
				else
				{
					// low chance to build a settler
					int pop = population / cities.Count;
					int nb = Random.Range(1, 30);
					
					// Otherwise the same average-size roll as in ChooseCityConstruction decides,
					// and only a city that is not unhappy builds the settler.
					if(nb <= pop && city.happy >= 0)
					{
						city.StartUnitConstruction(s);
					}
					else
					{
						// Chose what to construct
						ConstructMostEquilibratedUnit(city);
					}
				}
			}
			else
			{
				// Chose what to construct
				ConstructMostEquilibratedUnit(city);
			}
		}

		/// <summary>
		/// Starts a random nuclear unit type if the city can build one; otherwise the city is left
		/// as it was.
		/// </summary>
		public void ConstructNuclearWeapon(City city)
		{
			List<UnitType> nukes = new List<UnitType>();
			List<UnitType> uCity = city.GetAvailableUnits();
			for(int i = 0; i < uCity.Count; i++)
			{
				UnitType u = uCity[i];
				if(u.type == UnitTypeEnum.AtomicBomb || u.type == UnitTypeEnum.NuclearMissile)
				{
					nukes.Add(u);
				}
			}
			
			if(nukes.Count > 0)
			{
				city.StartUnitConstruction(nukes[Random.Range(0, nukes.Count)]);
			}
		}

		/// <summary>
		/// Chooses the strongest unit of one dimension by the larger of attack and ranged attack,
		/// with higher defence breaking ties, and never a nuclear type.
		/// </summary>
		public void ConstructMostPowerfullUnit(City city, UnitDimensionEnum dimension)
		{
			int a = 0;
			int d = 0;
			UnitType selected = null;
			
			List<UnitType> constructables = city.GetAvailableUnits();
			for(int i = 0; i < constructables.Count; i++)
			{
				UnitType c = constructables[i];
				
				if(c.type != UnitTypeEnum.AtomicBomb && c.type != UnitTypeEnum.NuclearMissile && c.dimension == dimension)
				{
					// While the best value is still 0, a unit without attack can be chosen on
					// defence alone; any later unit with attack replaces it. Example: two units of
					// attack 4 with defence 2 and 3 give the one with defence 3.
					if(c.attack > a || c.rangedAttack > a)
					{
						selected = c;
						a = System.Math.Max(c.attack, c.rangedAttack);
						d = c.defense;
					}
					else if(c.attack == a || c.rangedAttack == a)
					{
						if(c.defense > d)
						{
							selected = c;
							d = c.defense;
						}
					}
				}
			}
			
			// With no candidate the city's build is left unchanged.
			if(selected != null)
			{
				city.StartUnitConstruction(selected);
			}
		}

		/// <summary>
		/// Same choice as the dimension overload but over all dimensions.
		/// </summary>
		public void ConstructMostPowerfullUnit(City city)
		{
			int a = 0;
			int d = 0;
			UnitType selected = null;
			
			List<UnitType> constructables = city.GetAvailableUnits();
			for(int i = 0; i < constructables.Count; i++)
			{
				UnitType c = constructables[i];
				
				if(c.type != UnitTypeEnum.AtomicBomb && c.type != UnitTypeEnum.NuclearMissile)
				{
					if(c.attack > a || c.rangedAttack > a)
					{
						selected = c;
						a = System.Math.Max(c.attack, c.rangedAttack);
						d = c.defense;
					}
					else if(c.attack == a || c.rangedAttack == a)
					{
						if(c.defense > d)
						{
							selected = c;
							d = c.defense;
						}
					}
				}
			}
			
			city.StartUnitConstruction(selected);
		}
		
		/// <summary>
		/// Sorts buildable units by the larger of attack and ranged attack and walks from the
		/// strongest down, skipping units with no attack and nuclear types.
		/// </summary>
		public void ConstructMostPowerfullUnit(City city, int nbTurns)
		{
			List<UnitType> constructables = city.GetAvailableUnits();
			constructables.Sort((u1, u2) =>
			                    {
									if(u1.attack > u1.rangedAttack)
									{
					                	if(u2.attack > u2.rangedAttack)
						                	return u1.attack.CompareTo(u2.attack);
					                	else
						                	return u1.attack.CompareTo(u2.rangedAttack);
									}
									else
									{
					                	if(u2.attack > u2.rangedAttack)
						                	return u1.rangedAttack.CompareTo(u2.attack);
					                	else
						                	return u1.rangedAttack.CompareTo(u2.rangedAttack);
					                }
			                    });
			
			// Construct powerful unit finishing by nbTurns
			for(int i = constructables.Count - 1; i >= 0; i--)
			{
				UnitType u = constructables[i];
				
				if(u.attack <= 0 && u.rangedAttack <= 0)
					continue;
				
				if(u.type != UnitTypeEnum.AtomicBomb && u.type != UnitTypeEnum.NuclearMissile)
				{
					int nbTurnToConstruct = 0;
					int leftProduction = u.cost - city.totalProduction;
					// Turns left use integer division and are 0 when stored production already
					// covers the cost.
					if(leftProduction > 0)
					{
						nbTurnToConstruct = leftProduction / city.production;
					}
					
					// The estimate is compared with 5: slower units are bought outright when gold
					// allows, faster ones simply started. Example: cost 60, 10 stored, 8 per turn
					// gives 50/8 = 6, so the unit is bought if the price fits.
					if(nbTurnToConstruct > 5)
					{
						// Must buy the unit
						if(city.owner.gold > 0)
						{
							int price = city.GetPriceToBuyUnit(u);
							if(price <= city.owner.gold)
							{
								// Buying fills the production to the unit's cost and takes the
								// price from the owner's gold before starting the unit.
								city.totalProduction = u.cost;
								city.owner.gold -= price;
								city.StartUnitConstruction(u);
								
								break;
							}
						}
					}
					else
					{
						city.StartUnitConstruction(u);
						
						break;
					}
				}
			}
		}

		/// <summary>
		/// Rates units of one dimension with defence above 1 by total stats per production cost and
		/// picks randomly from the middle third of that ranking, so neither the weakest nor the
		/// best value is always taken.
		/// </summary>
		public void ConstructMostEquilibratedUnit(City city, UnitDimensionEnum dimension)
		{
			float pt = 0;
			
			List<UnitType> constructables = city.GetAvailableUnits();
			List<SortedUnitForConstruction> sorted = new List<SortedUnitForConstruction>();
			for(int i = 0; i < constructables.Count; i++)
			{
				UnitType c = constructables[i];
				
				if(c.dimension == dimension && c.defense > 1)
				{
					// Example: attack 3, ranged 0, defence 3, hp 10, mp 2 at cost 30 gives 18/30 =
					// 0.6.
					pt = (float)(c.attack + c.rangedAttack + c.defense + c.hp + c.mp) / (float)c.cost;
					sorted.Add(new SortedUnitForConstruction() { pt = pt, ut = c });
				}
			}
			
			if(sorted.Count == 0)
			{
				return;
			}
			sorted.Sort((s1, s2) => s1.pt.CompareTo(s2.pt));
			
			// With 7 candidates q is 2, giving index 2 or 3; with fewer than 3, q and t are 0 and
			// Unity's Random.Range(0, 0) returns 0, the lowest-rated unit.
			int q = sorted.Count / 3;
			int t = q * 2;
			int rand = Random.Range(q, t);
			
			city.StartUnitConstruction(sorted[rand].ut);
		}
		
		/// <summary>
		/// Same as the dimension overload but over all units with defence above 1.
		/// </summary>
		public void ConstructMostEquilibratedUnit(City city)
		{
			float pt = 0;
			
			List<UnitType> constructables = city.GetAvailableUnits();
			List<SortedUnitForConstruction> sorted = new List<SortedUnitForConstruction>();
			for(int i = 0; i < constructables.Count; i++)
			{
				UnitType c = constructables[i];
				
				if(c.defense > 1)
				{
					pt = (float)(c.attack + c.rangedAttack + c.defense + c.hp + c.mp) / (float)c.cost;
					sorted.Add(new SortedUnitForConstruction() { pt = pt, ut = c });
				}
			}
			
			if(sorted.Count == 0)
			{
				return;
			}
			
			sorted.Sort((s1, s2) => s1.pt.CompareTo(s2.pt));
			
			int q = sorted.Count / 3;
			int t = q * 2;
			int rand = Random.Range(q, t);
			
			city.StartUnitConstruction(sorted[rand].ut);
		}

		/// <summary>
		/// Total food of all cities minus upkeep of two per size. Example: cities of food 10 and 5
		/// with sizes 3 and 2 give 15 - 10 = 5.
		/// </summary>
		public int CheckCitiesGrowth()
		{
			int nbFood = 0;
			int nbNeedFood = 0;
			
			for(int i = 0; i < cities.Count; i++)
			{
				City city = cities[i];
				nbFood += city.food;
				nbNeedFood += city.size * 2;
			}
			
			int grow = nbFood - nbNeedFood;
			return grow;
		}

		/// <summary>
		/// Starts culture buildings: first in every city without culture that is not already
		/// building one; only when none was started, in cities with culture from 1 to 3.
		/// </summary>
		public void ImproveCitiesExpansion()
		{
			bool constructed = false;
			for(int i = 0; i < cities.Count; i++)
			{
				City city = cities[i];
				if(city.culture == 0)
				{
					// A city already building something with culture keeps it.
					if(city.buildingInConstruction == null || city.buildingInConstruction.culture == 0)
					{
						List<BuildingType> constructables = city.GetAvailableBuildings();
						for(int j = 0; j < constructables.Count; j++)
						{
							BuildingType bt = constructables[j];
							if(bt.culture > 0)
							{
								city.StartBuildingConstruction(bt);
								constructed = true;
								break;
							}
						}
					}
				}
			}
			
			if(constructed == false)
			{
				for(int i = 0; i < cities.Count; i++)
				{
					City city = cities[i];
					if(city.culture > 0 && city.culture < 4)
					{
						if(city.buildingInConstruction == null || city.buildingInConstruction.culture == 0)
						{
							List<BuildingType> constructables = city.GetAvailableBuildings();
							for(int j = 0; j < constructables.Count; j++)
							{
								BuildingType bt = constructables[j];
								if(bt.culture > 0)
								{
									city.StartBuildingConstruction(bt);
									constructed = true;
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// For each city short of food, unworked owned hexes that yield gold are swapped in for the
		/// first worked hex that gives less food than they do, until the surplus turns positive; a
		/// city still short then starts its first food building.
		/// </summary>
		public void ChangeCitiesProductionForFood()
		{
			for(int i = 0; i < cities.Count; i++)
			{
				City city = cities[i];
				
				int food = city.food - city.size * 2;
				if(food < 0)
				{
					for(int j = 0; j < city.ownedTerrains.Count; j++)
					{
						HexData hd = city.ownedTerrains[j];
						int foodHD = 0; int prodHD = 0; int goldHD = 0; int searchHD = 0;
						hd.GetFoodProductionGold(out foodHD, out prodHD, out goldHD, out searchHD);
						
						if(goldHD > 0 && city.workingTerrains.Contains(hd) == false)
						{
							for(int k = 0; k < city.workingTerrains.Count; k++)
							{
								HexData w = city.workingTerrains[k];
								int f = 0;
								
								// The swap compares only the food of the worked hex with the
								// candidate's food.
								w.GetFoodProductionGold(out f, out prodHD, out goldHD, out searchHD);
								
								if(f < foodHD)
								{
									city.workingTerrains.RemoveAt(k);
									city.workingTerrains.Add(hd);
									// UpdateNumbers recomputes the city's yields, which the
									// surplus check after each hex reads.
									city.UpdateNumbers();
									break;
								}
							}
						}
						
						food = city.food - city.size * 2;
						if(food > 0)
							break;
					}
					
					food = city.food - city.size * 2;
					if(food < 0)
					{
						// A food building already under way is kept.
						if(city.buildingInConstruction == null || city.buildingInConstruction.food == 0)
						{
							List<BuildingType> constructables = city.GetAvailableBuildings();
							for(int j = 0; j < constructables.Count; j++)
							{
								BuildingType bt = constructables[j];
								if(bt.food > 0)
								{
									city.StartBuildingConstruction(bt);
									break;
								}
							}
						}
					}
				}			
			}
		}

		/// <summary>
		/// Retargets a plan around its old target: the old owner and position are read before both
		/// targets are cleared, then the first hex in the radius with a unit of a player at war
		/// with us, or a city of the old owner, becomes the target. One of the two targets must be
		/// set on entry.
		/// </summary>
		public bool FindNewTargetForTactical(Tactical tac, int radius)
		{
			Player p = tac.targetCity != null ? tac.targetCity.owner : tac.targetUnit.owner;
			HexPoint p1 = tac.targetCity != null ? tac.targetCity.position : tac.targetUnit.position;
			
			tac.targetCity = null;
			tac.targetUnit = null;
			
			List<HexData> hdatas = HexWorld.instance.GetHexDataInRadius(p1, radius);
			for(int i = 0; i < hdatas.Count; i++)
			{
				HexData hd = hdatas[i];
				
				if(hd.units.Count > 0)
				{
					DiplomacyTypeEnum diplomacy = GetDiplomacy(hd.units[0].owner);
					if(diplomacy == DiplomacyTypeEnum.War)
					{
						tac.targetUnit = hd.units[0];
						return true;
					}
				}
				else if(hd.city != null)
				{
					if(hd.city.owner == p)
					{
						tac.targetCity = hd.city;
						return true;
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Reviews each attack plan: drops plans whose target is gone or destroyed, retargets when
		/// the target changed hands, and for plans still at peace declares war once the gathered
		/// units have arrived.
		/// </summary>
		public void CheckTacticals()
		{
			for(int i = 0; i < tacticals.Count; i++)
			{
				Tactical tac = tacticals[i];
				Player p = null;
				
				// The index steps back after each CancelTactic because it removes the plan from
				// tacticals.
				if(tac.targetCity == null && tac.targetUnit == null)
				{
					CancelTactic(tac);
					i--;
					continue;
				}
				
				if(tac.targetCity != null)
				{
					if(tac.targetCity.hp <= 0)
					{
						CancelTactic(tac);
						i--;
						continue;
					}
					
					p = tac.targetCity.owner;
				}
				else if(tac.targetUnit != null)
				{
					if(tac.targetUnit.currentHitPoints <= 0)
					{
						CancelTactic(tac);
						i--;
						continue;
					}
					
					p = tac.targetUnit.owner;
				}
				
				// Relations other than War, Unknown and Friend leave the plan untouched this turn.
				DiplomacyTypeEnum dip = GetDiplomacy(p);
				if(dip == DiplomacyTypeEnum.War)
				{
					if(tac.targetCity != null)
					{
						// A target city no longer in its owner's list has changed hands; with no
						// new target within 5, the plan is cancelled and a new attack within 10,
						// then 20, is prepared.
						if(tac.targetCity.owner.cities.Contains(tac.targetCity) == false)
						{
							// Find new target
							bool foundTarget = FindNewTargetForTactical(tac, 5);
							
							if(foundTarget == false)
							{
								CancelTactic(tac);
								i--;
								if(PrepareAttack(p, 10) == false)
								{
									PrepareAttack(p, 20);
								}
								continue;
							}
							else
							{
								
							}
						}
					}
					else if(tac.targetUnit != null)
					{
						if(tac.targetUnit.owner.units.Contains(tac.targetUnit) == false)
						{
							// Find new target
							bool foundTarget = FindNewTargetForTactical(tac, 5);
							
							if(foundTarget == false)
							{
								CancelTactic(tac);
								i--;
								if(PrepareAttack(p, 10) == false)
								{
									PrepareAttack(p, 20);
								}
								continue;
							}
							else
							{
								
							}
						}
					}
				}
				else if(dip == DiplomacyTypeEnum.Unknown || dip == DiplomacyTypeEnum.Friend)
				{
					// Find new target
					if(tac.targetCity != null)
					{
						// Before war begins the same retargeting applies.
						if(tac.targetCity.owner.cities.Contains(tac.targetCity) == false)
						{
							// Find new target
							bool foundTarget = FindNewTargetForTactical(tac, 5);
							
							if(foundTarget == false)
							{
								CancelTactic(tac);
								i--;
								if(PrepareAttack(p, 10) == false)
								{
									PrepareAttack(p, 20);
								}
								continue;
							}
						}
					}
					else if(tac.targetUnit != null)
					{
						if(tac.targetUnit.owner.units.Contains(tac.targetUnit) == false)
						{
							// Find new target
							bool foundTarget = FindNewTargetForTactical(tac, 5);
							
							if(foundTarget == false)
							{
								CancelTactic(tac);
								i--;
								if(PrepareAttack(p, 10) == false)
								{
									PrepareAttack(p, 20);
								}
								continue;
							}
						}
					}
					
					// Enough power is gathered; the plan now waits until every member stands on
					// its target position.
					if(tac.currentPower >= tac.targetPower)
					{
						if(tac.targetCity != null)
						{
							bool wait = true;
							for(int j = 0; j < tac.units.Count; j++)
							{
								Unit u = tac.units[j];
								if(u.position != u.targetPosition)
								{
									wait = false;
									break;
								}
							}
							
							if(wait)
							{
								// War is declared only at this point, and every member is sent at
								// the city: ranged units bombard, others attack.
								SetDiplomacy(p, DiplomacyTypeEnum.War);
								for(int j = 0; j < tac.units.Count; j++)
								{
									Unit u = tac.units[j];
									u.targetCity = tac.targetCity;
									u.targetPosition = tac.targetCity.position;
									if(u.rangedAttack > 0)
									{
										u.currentAction = UnitActionEnum.Bombarde;
									}
									else
									{
										u.currentAction = UnitActionEnum.Attack;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Prepares the attack.
		/// </summary>
		/// <returns><c>false</c> if no target city was found.</returns>
		/// <param name="player">Player.</param>
		/// <param name="maxDistance">Max distance.</param>
		public bool PrepareAttack(Player player, int maxDistance = 20)
		{
			// With no cities on either side no plan is made, yet true is returned, so callers do
			// not try a wider radius.
			if(player.cities.Count == 0)
			{
				return true;
			}
			
			if(cities.Count == 0)
			{
				return true;
			}
			
			// Find the city
			List<Tuple<int, City, City>> hds = new List<Tuple<int, City, City>>();
			City selected = null;
			City empty = null;
			
			// For each enemy city the nearest of our cities is measured, and a staging city is
			// recorded with it; enemy cities farther than maxDistance are dropped.
			for(int i = 0; i < player.cities.Count; i++)
			{
				selected = player.cities[i];
				
				int minDist = 10000;
				empty = cities[0];
				for(int j = 0; j < cities.Count; j++)
				{
					City c = cities[j];
					int dist = c.position.DistanceTo(selected.position);
					if(dist < minDist)
					{
						minDist = dist;
						if(empty.tactical == null)
						{
							empty = c;
						}
					}
				}
				
				if(minDist <= maxDistance)
				{
					hds.Add(new Tuple<int, City, City> (minDist, selected, empty));
				}
			}
			
			// Nearest enemy cities come first, and the first one not already targeted by a plan is
			// chosen.
			hds.Sort((c1, c2) => c1.Item1.CompareTo(c2.Item1));
			
			selected = null;
			empty = null;
			for(int i = 0; i < hds.Count; i++)
			{
				selected = hds[i].Item2;
				empty = hds[i].Item3;
				
				if(tacticals.Exists(t => t.targetCity != null && t.targetCity == selected) == false)
				{
					break;
				}
			}
			
			if(selected == null)
			{
				return false;
			}
			
			// The plan starts in Sentry; CheckTacticals later turns it into an attack.
			Tactical tactical = new Tactical() { targetCity = selected, action = UnitActionEnum.Sentry };
			
			// Find own units
			List<Tuple<int, Unit>> units = new List<Tuple<int, Unit>>();
			// Free units with attack or ranged attack above 1 are candidates, except those already
			// aimed at this player.
			for(int i = 0; i < this.units.Count; i++)
			{
				Unit u = this.units[i];
				if(u.tactical == null)
				{
					if(u.attack > 1 || u.rangedAttack > 1)
					{
						if(u.targetCity != null)
						{
							if(u.targetCity.owner == player)
								continue;
						}
						
						if(u.targetUnit != null)
						{
							if(u.targetUnit.owner == player)
								continue;
						}
						
						// If an ennemi has not already targer him self on us
						switch(u.type.dimension)
						{
						// Land units join at any distance; melee boats only against coastal
						// cities; ranged boats and air units only when the city is within their
						// ranged distance; nuclear units never.
						case UnitDimensionEnum.Land:
							int distance = u.position.DistanceTo(selected.position);
							units.Add(new Tuple<int, Unit>(distance, u));
							break;
						case UnitDimensionEnum.Naval:
							if(u.attack > 0)
							{
								if(selected.distanceToOcean == 0)
								{
									int d = u.position.DistanceTo(selected.position);
									units.Add(new Tuple<int, Unit>(d, u));
								}
							}
							else
							{
								if(selected.distanceToOcean >= 0 && selected.distanceToOcean <= u.rangedAttackDistance)
								{
									int d = u.position.DistanceTo(selected.position);
									units.Add(new Tuple<int, Unit>(d, u));
								}
							}
							break;
						case UnitDimensionEnum.Air:
							if(u.type.type != UnitTypeEnum.AtomicBomb && u.type.type != UnitTypeEnum.NuclearMissile)
							{
								int d = u.position.DistanceTo(selected.position);
								if(d <= u.rangedAttackDistance)
								{
									units.Add(new Tuple<int, Unit>(d, u));
								}
							}
							break;
						}
					}
				}
			}
			// Nearest units are considered first.
			units.Sort((u1, u2) => u1.Item1.CompareTo(u2.Item1));
			
			// Target strength is the city's maximum hit points plus its defence plus the defence
			// of its owner's units within one hex. Example: 20 + 5 + 3 + 3 = 31.
			int targetPw = selected.hpMax + selected.defense;
			List<HexData> hdcity = HexWorld.instance.GetHexDataInRadius(selected.position, 1);
			for(int i = 0; i < hdcity.Count; i++)
			{
				HexData hd = hdcity[i];
				for(int j = 0; j < hd.units.Count; j++)
				{
					Unit u = hd.units[j];
					if(u.owner == selected.owner)
					{
						targetPw += u.defense;
					}
				}
			}
			
			int pw = 0;
			bool onLand = true;
			bool landOnly = true;
			for(int i = 0; i < units.Count; i++)
			{
				Unit u = units[i].Item2;
				int us = u.attack > u.rangedAttack ? u.attack : u.rangedAttack;
				pw += us;
				
				if(u.type.dimension == UnitDimensionEnum.Land)
				{
					onLand = false;
					landOnly = false;
				}
				
				// A unit joins the plan only once the running total has passed the target; after
				// the first land unit is seen, the loop stops at the next unit that joins.
				if(pw > targetPw)
				{
					tactical.units.Add(u);
					u.tactical = tactical;
					
					if(onLand == false && landOnly == false)
					{
						break;
					}
				}
			}
			// The needed power is lowered to 90%, truncated: 31 becomes 27.
			targetPw = (int)((float)targetPw * 0.9f);
			tactical.currentPower = pw;
			tactical.targetPower = targetPw;
			
			// Construct unit if needed to have more
			if(pw < targetPw)
			{
				// Short of power, the staging city builds a balanced land unit and is linked to
				// the plan; otherwise the nearest free city is used; with none, the target is
				// lowered to the current power so the plan can proceed.
				if(empty != null)
				{
					ConstructMostEquilibratedUnit(empty, UnitDimensionEnum.Land);
					
					tactical.constructionInProgress = empty;
					empty.tactical = tactical;
				}
				else
				{
					int min = 10000;
					City ct = null;
					for(int j = 0; j < cities.Count; j++)
					{
						City c = cities[j];
						int dist = c.position.DistanceTo(selected.position);
						if(dist < min)
						{
							min = dist;
							if(c.tactical == null)
							{
								ct = c;
							}
						}
					}
					
					if(ct != null)
					{
						ConstructMostEquilibratedUnit(ct, UnitDimensionEnum.Land);
						
						tactical.constructionInProgress = ct;
						ct.tactical = tactical;
					}
					else
					{
						tactical.targetPower = tactical.currentPower;
					}
				}
			}
			
			tacticals.Add(tactical);
			
			// Land and naval members move toward the last hex of a path to the enemy city; air
			// members get no move order here.
			for(int i = 0; i < tactical.units.Count; i++)
			{
				Unit u = tactical.units[i];
				
				HexData hdd = HexWorld.instance.GetHexData(u.position);
				if(u.type.dimension == UnitDimensionEnum.Land)
				{
					List<HexData> hds2 = HexPathFinder.FindLandPathToEnnemyCity(hdd, tactical.targetCity, u);
					
					if(hds2 != null && hds2.Count > 0)
					{
						u.targetPosition = hds2[hds2.Count - 1].worldPosition;
						u.currentAction = UnitActionEnum.Move;
					}
				}
				else if(u.type.dimension == UnitDimensionEnum.Naval)
				{
					List<HexData> hds2 = HexPathFinder.FindWaterPathToEnnemyCity(hdd, tactical.targetCity, u);
					
					if(hds2 != null && hds2.Count > 0)
					{
						u.targetPosition = hds2[hds2.Count - 1].worldPosition;
						u.currentAction = UnitActionEnum.Move;
					}
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Releases every member from the plan, clearing its targets, unlinks the city building for
		/// it, and drops the plan.
		/// </summary>
		public void CancelTactic(Tactical tac)
		{
			for(int i = 0; i < tac.units.Count; i++)
			{
				Unit u = tac.units[i];
				u.tactical = null;
				u.targetCity = null;
				u.targetUnit = null;
				u.targetPosition = null;
			}
			
			if(tac.constructionInProgress != null)
			{
				tac.constructionInProgress.tactical = null;
			}
			
			tacticals.Remove(tac);
		}
		
		/// <summary>
		/// Replaces the target and action of a plan without touching its units.
		/// </summary>
		public void ChangeTacticalTarget(Tactical tac, City city, Unit unit, UnitActionEnum action)
		{
			tac.targetCity = city;
			tac.targetUnit = unit;
			tac.action = action;
		}
		
		/// <summary>
		/// Builds a diplomatic offer to player, or returns null. A proposal is made only when ten
		/// turns have passed since the last contact and a 10% roll succeeds. Example: turn 25 with
		/// last contact at 18 gives 7, so null.
		/// </summary>
		public PlayersDiplomacyProposition DiplomacyAnalyse(Player player)
		{
			PlayersDiplomacyProposition proposition = null;
			PlayerDiplomacy pd = GetPlayerDiplomacy(player);
			
			if(Global.turnNumber - pd.lastCommunication < 10)
			{
				return null;
			}
			
			// Calcul survey chance
			int nb = Random.Range(0, 100);
			// Random.Range(0, 100) yields 0 to 99, so 90 and above is a 10% chance.
			if(nb >= 90)
			{
				bool sendTreaty = false;
				PlayersDiplomacyProposition communication = null;
				
				// A previous offer is the starting point, and a rejected one makes this offer also
				// repeat its technologies.
				if(pd.lastProposition != null)
				{
					if(pd.lastPropositionResult.result == false)
					{
						sendTreaty = true;
					}
					communication = pd.lastProposition;
				}
				else
				{
					communication = new PlayersDiplomacyProposition()
					{
						player1 = new DiplomacyProposition() { player = this },
						player2 = new DiplomacyProposition() { player = player }
					};
				}
				
				int pwMy = GetPower();
				int pwEne = player.GetPower();
				
				// Ratio of their power to ours; with zero power on our side this division is by
				// zero.
				float diff = (float)pwEne / (float)pwMy;
				
				DiplomacyProposition comm1 = communication.player1;
				
				proposition = new PlayersDiplomacyProposition()
				{
					player1 = new DiplomacyProposition() { player = this },
					player2 = new DiplomacyProposition() { player = player }
				};
				
				DiplomacyProposition prop1 = proposition.player1;
				DiplomacyProposition prop2 = proposition.player2;
				
				if(pwEne > pwMy)
				{
					if(pd.diplomacy == DiplomacyTypeEnum.War)
					{
						// At war with a player at least twice our strength we sue for peace with
						// gold and technology; at ten times we add units and at twenty times a
						// city other than the capital. Example: 10 against 25 gives 2.5, so gold
						// and technology only.
						if(diff >= 2)
						{
							if(gold > 0)
							{
								// Gold offered matches the previous offer capped at what we have,
								// or raises it by a small random amount.
								if(comm1.gold >= gold)
								{
									prop1.AddGoldProposition(gold);
								}
								else
								{
									int g = comm1.gold + Random.Range(1, gold / 10);
									if(g > gold)
									{
										g = gold;
									}
									prop1.AddGoldProposition(g);
								}
							}
							
							if(sendTreaty)
							{
								foreach(TechnologyTypeEnum tech in comm1.technologies)
								{
									if(player.technologies.Exists(t => t.type == tech) == false)
									{
										prop1.AddTechnology(tech);
									}
								}
								
								// Fewer than two technologies on offer gets one more that the
								// other player lacks.
								if(prop1.technologies.Count < 2)
								{
									foreach(TechnologyType tech in technologies)
									{
										if(player.technologies.Contains(tech) == false)
										{
											if(prop1.AddTechnology(tech.type))
											{
												break;
											}
										}
									}
								}
							}
							else
							{
								foreach(TechnologyType tech in technologies)
								{
									if(player.technologies.Contains(tech) == false)
									{
										if(prop1.AddTechnology(tech.type))
										{
											break;
										}
									}
								}
							}
							
							if(diff >= 10)
							{
								if(units.Count > 0)
								{
									// One or two units; random picks may select the same unit
									// twice.
									int u = Random.Range(1, 3);
									if(u >= units.Count)
									{
										u = units.Count;
										
										foreach(Unit unit in units)
										{
											prop1.AddUnit(unit);
										}
									}
									else
									{
										for(int j = 0; j < u; j++)
										{
											int r = Random.Range(0, units.Count);
											
											Unit unit = units[r];
											prop1.AddUnit(unit);
										}
									}
								}
								
								if(diff >= 20)
								{
									if(cities.Count > 1)
									{
										int r = Random.Range(0, cities.Count);
										City c = cities[r];
										
										if(c.isCapital == false)
										{
											prop1.AddCity(c);
										}
									}
								}
							}
							
							prop1.treaty = DiplomacyTypeEnum.Friend;
						}
					}
					else
					{
						// At peace with a stronger player, gold is asked when our income is poor
						// or they hold over twice our gold; otherwise a share of ours is offered
						// when they are poor. One technology each is swapped.
						if(goldPerTurn < 1 || player.gold > gold * 2)
						{
							prop2.AddGoldProposition(player.gold / Random.Range(5, 20));
						}
						else if(gold > 0)
						{
							if(player.goldPerTurn < 1 || player.gold < gold)
							{
								prop1.AddGoldProposition(gold / Random.Range(5, 20));
							}
						}
						
						foreach(TechnologyType tech in technologies)
						{
							if(player.technologies.Contains(tech) == false)
							{
								prop1.AddTechnology(tech.type);
								break;
							}
						}
						
						foreach(TechnologyType tech in player.technologies)
						{
							if(technologies.Contains(tech) == false)
							{
								prop2.AddTechnology(tech.type);
								break;
							}
						}
						
						// When our side is worth less, more gold and technology are added until it
						// balances or nothing is left to add.
						if(prop1.point < prop2.point)
						{
							if(prop1.gold < gold)
							{
								prop1.AddGoldProposition(Random.Range(prop1.gold, gold));
							}
							
							if(prop1.point < prop2.point)
							{
								foreach(TechnologyType tech in technologies)
								{
									if(player.technologies.Contains(tech) == false)
									{
										if(prop1.AddTechnology(tech.type))
										{
											break;
										}
									}
								}
							}
						}
						
						// A relation of None or Unknown also proposes friendship.
						switch(pd.diplomacy)
						{
						case DiplomacyTypeEnum.None:
						case DiplomacyTypeEnum.Unknown:
							prop1.treaty = DiplomacyTypeEnum.Friend;
							break;
						}
						
						// Without anything asked of the other player, our side is emptied.
						if(prop2.IsOfferingSomething() == false)
						{
							prop1.ClearProposition();
						}
					}
				}
				else
				{
					// Here we are at least as strong, so the ratio is turned around to ours over
					// theirs.
					diff = (float)pwMy / (float)pwEne;
					
					if(pd.diplomacy == DiplomacyTypeEnum.War)
					{
						// At war with less than a twofold lead we offer friendship and ask for
						// gold when we earn nothing and they do.
						if(diff < 2)
						{
							prop1.treaty = DiplomacyTypeEnum.Friend;
							if(goldPerTurn < 1 && player.goldPerTurn > 0 && player.gold > 0)
							{
								prop2.AddGoldProposition(player.gold / Random.Range(5, 20));
							}
						}
					}
					else
					{
						// At peace and close in strength, the same swap as above is made, topping
						// up their side when ours is worth more.
						if(diff < 2)
						{
							if(goldPerTurn < 1 || player.gold > gold * 2)
							{
								prop2.AddGoldProposition(player.gold / Random.Range(5, 20));
							}
							else if(gold > 0)
							{
								if(player.goldPerTurn < 1 || player.gold < gold)
								{
									prop1.AddGoldProposition(gold / Random.Range(5, 20));
								}
							}
							
							foreach(TechnologyType tech in technologies)
							{
								if(player.technologies.Contains(tech) == false)
								{
									prop1.AddTechnology(tech.type);
									break;
								}
							}
							
							foreach(TechnologyType tech in player.technologies)
							{
								if(technologies.Contains(tech) == false)
								{
									prop2.AddTechnology(tech.type);
									break;
								}
							}
							
							if(prop1.point > prop2.point)
							{
								foreach(TechnologyType tech in player.technologies)
								{
								if(technologies.Contains(tech) == false)
								{
									if(prop2.AddTechnology(tech.type))
									{
										break;
									}
								}
							}
							}
							
							switch(pd.diplomacy)
							{
							case DiplomacyTypeEnum.None:
							case DiplomacyTypeEnum.Unknown:
								prop1.treaty = DiplomacyTypeEnum.Friend;
								break;
							}
						}
						else if(diff < 10)
						{
							// Verify the army power
							int pw1 = GetArmyPower();
							// With a lead of 2 to 10 in overall power and more than twice their
							// army, we demand gold and one or two of their technologies. Example:
							// army 30 against 12 is above 24, so one technology; above 120 would
							// give two.
							int pw2 = player.GetArmyPower();
							if(pw1 > pw2 * 2)
							{
								// Forced him to make friends with us
								prop2.AddGoldProposition(player.gold / Random.Range(2, 10));
								
								int count = 1;
								if(pw1 > pw2 * 10)
									count = 2;
								
								List<TechnologyTypeEnum> ptechs = new List<TechnologyTypeEnum>();
								foreach(TechnologyType tech in player.technologies)
								{
									if(technologies.Contains(tech) == false)
									{
										ptechs.Add(tech.type);
									}
								}
								
								if(ptechs.Count > 0)
								{
									for(int i = 0; i < count; i++)
									{
										int rand = Random.Range(0, ptechs.Count);
										prop2.AddTechnology(ptechs[rand]);
										ptechs.RemoveAt(rand);
										
										if(ptechs.Count == 0)
											break;
									}
								}
								
								prop1.treaty = DiplomacyTypeEnum.Friend;
							}
						}
						
						// Offers where they give nothing are cleared on our side.
						if(prop2.IsOfferingSomething() == false)
						{
							prop1.ClearProposition();
						}
					}
				}
			}
			
			return proposition;
		}

		/// <summary>
		/// For each city losing gold, unworked owned hexes with gold are swapped in for the first
		/// worked hex that gives under 2 food and no gold, until the city's gold is no longer
		/// negative; a city still losing gold then starts its first gold building.
		/// </summary>
		public void ChangeCitiesProductionForGold()
		{
			for(int i = 0; i < cities.Count; i++)
			{
				City city = cities[i];
				
				if(city.gold < 0)
				{
					for(int j = 0; j < city.ownedTerrains.Count; j++)
					{
						HexData hd = city.ownedTerrains[j];
						int food = 0; int product = 0; int gold = 0; int search = 0;
						hd.GetFoodProductionGold(out food, out product, out gold, out search);
						
						if(gold > 0 && city.workingTerrains.Contains(hd) == false)
						{
							for(int k = 0; k < city.workingTerrains.Count; k++)
							{
								HexData w = city.workingTerrains[k];
								// Reuses the candidate's variables for the worked hex, which is
								// harmless because the candidate's values were already used.
								w.GetFoodProductionGold(out food, out product, out gold, out search);
								
								if(food < 2 && gold == 0)
								{
									city.workingTerrains.RemoveAt(k);
									city.workingTerrains.Add(hd);
									city.UpdateNumbers();
									break;
								}
							}
						}
						
						if(city.gold >= 0)
							break;
					}
				}
				
				if(city.gold < 0)
				{
					// A gold building already under way is kept.
					if(city.buildingInConstruction == null || city.buildingInConstruction.gold == 0)
					{
						List<BuildingType> constructables = city.GetAvailableBuildings();
						for(int j = 0; j < constructables.Count; j++)
						{
							BuildingType bt = constructables[j];
							if(bt.gold > 0)
							{
								city.StartBuildingConstruction(bt);
								break;
							}
						}
					}
				}			
			}
		}

		/// <summary>
		/// Decides with a random roll whether this player accepts a trade route. Any yield listed
		/// on the toCity side is subtracted from that city's own yield; if that leaves food at or
		/// below upkeep, or production, gold or search at zero or below, the route is refused at
		/// once.
		/// </summary>
		public bool ReceiveTradeProposition(CommercialExchange comm)
		{
			CommercialExchangeSide receiv = comm.toCity;
			CommercialExchangeSide give = comm.fromCity;
			
			if(receiv.food > 0)
			{
				if(((receiv.city.food - (int)receiv.food) - receiv.city.size * 2) <= 0)
					return false;
			}
			
			if(receiv.production > 0)
			{
				if(((receiv.city.production - (int)receiv.production)) <= 0)
					return false;
			}
			
			if(receiv.gold > 0)
			{
				if(((receiv.city.gold - (int)receiv.gold)) <= 0)
					return false;
			}
			
			if(receiv.search > 0)
			{
				if(((receiv.city.search - (int)receiv.search)) <= 0)
					return false;
			}
			
			// Each side's value is its yields plus a weight per resource: 4 for coal, aluminium,
			// stone and marble, 6 for horses, 8 for uranium, 1 for any other.
			int comm1 = receiv.food + receiv.production + 
						receiv.gold + receiv.search;
			
			int comm2 = give.food + give.production +
						give.gold + give.search;
			
			// calculate exchange value
			foreach(ResourceTypeEnum res in receiv.resources)
			{
				switch(res)
				{
				case ResourceTypeEnum.Coal:
				case ResourceTypeEnum.Aluminium:
				case ResourceTypeEnum.Stone:
				case ResourceTypeEnum.Marble:
					comm1 += 4;
					break;
				case ResourceTypeEnum.Horse:
					comm1 += 6;
					break;
				case ResourceTypeEnum.Uranium:
					comm1 += 8;
					break;
				default:
					comm1 += 1;
					break;
				}
			}
			
			foreach(ResourceTypeEnum res in give.resources)
			{
				switch(res)
				{
				case ResourceTypeEnum.Coal:
				case ResourceTypeEnum.Aluminium:
				case ResourceTypeEnum.Stone:
				case ResourceTypeEnum.Marble:
					comm2 += 4;
					break;
				case ResourceTypeEnum.Horse:
					comm2 += 6;
					break;
				case ResourceTypeEnum.Uranium:
					comm2 += 8;
					break;
				default:
					comm2 += 1;
					break;
				}
			}
			
			int exchangeValue = comm2 - comm1; // if it's negative he receives things
			
			// A larger fromCity side raises the chance by 5 per point; otherwise each point of
			// difference changes it by 7. Example: 6 against 10 gives 70%; 10 against 4 gives 50 -
			// 42 = 8%; equal values give 50%.
			if(comm2 > comm1)
			{
				float chance = 50 + (exchangeValue * 5);
				float rand = Random.Range(0, 100);
				
				if(rand < chance)
				{
					// OK
					return true;
				}
				return false;
			}
			else
			{
				float chance = 50 + (exchangeValue * 7);
				float rand = Random.Range(0, 100);

				if(rand < chance)
				{
					// OK
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Relation with player; an entry for that player must exist, since the value is read from
		/// the found entry directly.
		/// </summary>
		public DiplomacyTypeEnum GetDiplomacy(Player player)
		{
			return diplomacy.Find(d => d.player == player).diplomacy;
		}
		
		/// <summary>
		/// Returns the entry itself, null when none exists.
		/// </summary>
		public PlayerDiplomacy GetPlayerDiplomacy(Player player)
		{
			return diplomacy.Find(d => d.player == player);
		}
		
		/// <summary>
		/// Hands the proposal to its second player's ReceiveDiplomacyProposition and passes back
		/// the answer.
		/// </summary>
		public DiplomacyPropositionResult SendDiplomacyProposition(PlayersDiplomacyProposition proposition)
		{
				DiplomacyPropositionResult result = proposition.player2.player.ReceiveDiplomacyProposition(proposition);
			
			return result;
		}


		
		/// <summary>
		/// Judges a proposal made to this player: player1 is the one offering, player2 is us. The
		/// result defaults to a rejection with a translated message and is changed only by the
		/// accepting branches.
		/// </summary>
		public DiplomacyPropositionResult ReceiveDiplomacyProposition(PlayersDiplomacyProposition proposition)
		{
			DiplomacyPropositionResult result;
			result.message = HexWorld.instance.translationManager.GetTranslation("Rejected");
			result.diplomacyResult = null;
			result.result = false;
			
			DiplomacyProposition offer = proposition.player1;
			DiplomacyProposition receiv = proposition.player2;
			
			// A war declaration is accepted at once, and both sides' items are cleared so nothing
			// is exchanged.
			if(offer.treaty != null)
			{
				switch(offer.treaty.Value)
				{
				case DiplomacyTypeEnum.War:
					result.message = string.Empty;
					result.diplomacyResult = DiplomacyTypeEnum.War;
					result.result = true;
					offer.cities.Clear();
					offer.units.Clear();
					offer.gold = 0;
					offer.resources.Clear();
					offer.technologies.Clear();
					receiv.cities.Clear();
					receiv.units.Clear();
					receiv.gold = 0;
					receiv.resources.Clear();
					receiv.technologies.Clear();
					
					return result;
				}
			}
			
			// Requests for more than two of our cities, or for at least half of them, are refused.
			// Example: with 3 cities, asking 2 gives 4 >= 3 and is refused; asking 1 gives 2 and
			// passes.
			if(receiv.cities.Count > 2)
				return result;
			
			if(receiv.cities.Count > 0)
			{
				if(receiv.cities.Count * 2 >= cities.Count)
					return result;
			}
			
			// sp is what we would give, mp what we would get.
			int sp = GeneratePointsFromProposition(receiv);
			int mp = GeneratePointsFromProposition(offer);
			
			string translationP2 = HexWorld.instance.translationManager.GetTranslation("Accepted");
			
			// When we gain at least as much, acceptance is random by relation: above 50 (49 of 100
			// rolls) when None or Unknown, above 35 when Friend, above 20 when Ally; Ally stays
			// Ally, the others become Friend.
			if(mp >= sp)
			{
				DiplomacyTypeEnum diplomacy = GetDiplomacy(offer.player);
				switch(diplomacy)
				{
				case DiplomacyTypeEnum.None:
				case DiplomacyTypeEnum.Unknown:
					if(Random.Range(0, 100) > 50)
					{
						result.message = translationP2;
						result.diplomacyResult = DiplomacyTypeEnum.Friend;
						result.result = true;
					}
					break;
				case DiplomacyTypeEnum.Friend:
					if(Random.Range(0, 100) > 35)
					{
						result.message = translationP2;
						result.diplomacyResult = DiplomacyTypeEnum.Friend;
						result.result = true;
					}
					break;
				case DiplomacyTypeEnum.Ally:
					if(Random.Range(0, 100) > 20)
					{
						result.message = translationP2;
						result.diplomacyResult = DiplomacyTypeEnum.Ally;
						result.result = true;
					}
					break;
				// At war, peace is considered for proposals with no treaty or a Friend or Ally
				// treaty, and its chance depends on relative power; an accepted peace sets the
				// relation to None.
				case DiplomacyTypeEnum.War:
					bool accept = false;
					if(offer.treaty == null)
					{
						accept = true;
					}
					else if(offer.treaty.Value == DiplomacyTypeEnum.Friend || offer.treaty.Value == DiplomacyTypeEnum.Ally)
					{
						accept = true;
					}
					
					if(accept)
					{
						int pw1 = GetPower();
						int pw2 = offer.player.GetPower();
						
						if(pw2 >= pw1)
						{
							float diff = (float)pw2 / (float)pw1;
							// Against a stronger offerer the threshold is 50 divided by the ratio.
							// Example: 20 against our 10 gives 25, so a roll of 25 or more, about
							// 75%, accepts.
							float acc = 50f / diff;
							float rand = Random.Range(0f, 100f);
							
							if(rand >= acc && mp >= sp)
							{
								// Accept
								result.message = translationP2;
								result.diplomacyResult = DiplomacyTypeEnum.None;
								result.result = true;
							}
						}
						else
						{
							// Accept if the calcul is the same the inverse from the beginning of two players
							float diff = (float)pw1 / (float)pw2;
							// Against a weaker offerer the threshold is 100 - 50 / ratio. Example:
							// our 30 against 10 gives about 83.3, so only about 17% accept.
							float acc = 100 - (50 / diff);
							float rand = Random.Range(0f, 100f);
							
							if(rand >= acc && mp >= sp)
							{
								// Accept
								result.message = translationP2;
								result.diplomacyResult = DiplomacyTypeEnum.None;
								result.result = true;
							}
						}
					}
					break;
				}
			}
			else
			{
				// When we would give more, the relation thresholds are multiplied by sp / mp.
				// Example: sp 200 and mp 100 double them, so None or Unknown needs a roll above
				// 100 and can no longer succeed.
				float diff = (float)sp / (float)mp;
				
				DiplomacyTypeEnum diplomacy = GetDiplomacy(offer.player);
				switch(diplomacy)
				{
				case DiplomacyTypeEnum.None:
				case DiplomacyTypeEnum.Unknown:
					
					if(Random.Range(0, 100) > 50 * diff)
					{
						result.message = translationP2;
						result.diplomacyResult = DiplomacyTypeEnum.Friend;
						result.result = true;
					}
					break;
				case DiplomacyTypeEnum.Friend:
					if(Random.Range(0, 100) > 35 * diff)
					{
						result.message = translationP2;
						result.diplomacyResult = DiplomacyTypeEnum.Friend;
						result.result = true;
					}
					break;
				case DiplomacyTypeEnum.Ally:
					if(Random.Range(0, 100) > 20 * diff)
					{
						result.message = translationP2;
						result.diplomacyResult = DiplomacyTypeEnum.Ally;
						result.result = true;
					}
					break;
				case DiplomacyTypeEnum.War:
					bool accept = false;
					if(offer.treaty == null)
					{
						accept = true;
					}
					else if(offer.treaty.Value == DiplomacyTypeEnum.Friend || offer.treaty.Value == DiplomacyTypeEnum.Ally)
					{
						accept = true;
					}
					
					if(accept)
					{
						int pw1 = GetPower();
						int pw2 = offer.player.GetPower();
						
						if(pw2 >= pw1)
						{
							diff = (float)pw2 / (float)pw1;
							// A stronger offerer at war uses 35 instead of 50 here, still under
							// the condition that we gain at least as much.
							float acc = 35f / diff;
							float rand = Random.Range(0f, 100f);
							
							if(rand >= acc && mp >= sp)
							{
								// Accept
								result.message = translationP2;
								result.diplomacyResult = DiplomacyTypeEnum.None;
								result.result = true;
							}
						}
						else
						{
							// Accept if the calcul is the same the inverse from the beginning of two players
							diff = (float)pw1 / (float)pw2;
							float acc = 100 - (50 / diff);
							float rand = Random.Range(0f, 100f);
							
							if(rand >= acc && mp >= sp)
							{
								// Accept
								result.message = translationP2;
								result.diplomacyResult = DiplomacyTypeEnum.None;
								result.result = true;
							}
						}
					}
					break;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Values one side of a proposal; the value starts at 1, so it is never zero and can serve
		/// as a divisor in ReceiveDiplomacyProposition.
		/// </summary>
		private int GeneratePointsFromProposition(DiplomacyProposition proposition)
		{
			int points = 1;
			
			for(int i = 0; i < proposition.cities.Count; i++)
			{
				City c = proposition.cities[i];
				// Cities weigh heavily: size 3 with defence 5 is worth 300 + 20 = 320.
				points += c.size * 100;
				points += c.defense * 4;
			}
			
			for(int i = 0; i < proposition.units.Count; i++)
			{
				// Each unit is worth twenty times its unit points.
				points += proposition.units[i].GetUnitPoints() * 20;
			}
			
			for(int i = 0; i < proposition.technologies.Count; i++)
			{
				TechnologyType t = HexWorld.instance.GetTechnologyType(proposition.technologies[i]);
				int pt = t.cost;
				// A technology is worth the turns the side's own player needs to research it.
				// Example: cost 120 at 10 points per turn gives 12; with no research income the
				// full cost counts.
				if(proposition.player.searchPointPerTurn > 0)
				{
					pt = t.cost / proposition.player.searchPointPerTurn;
				}
				
				points += pt;
			}
			
			// Gold counts one point per coin.
			points += proposition.gold;
			
			return points;
		}
	}
}
