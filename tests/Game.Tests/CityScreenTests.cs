/*
 * Drives the city screen of a new one-player game the way its buttons would, by calling the
 * screen's handlers and then reading back the texts, lists and game state they produce. The
 * constructor founds a city with the starting settler, which leaves the screen open on that city,
 * and each test starts from there. Rows reads a list's row components in child order. Pick,
 * OpenFromLabel and SecondCity build on Rows and on the one HexWorld instance to reach the states
 * each test checks. Row counts are checked again after the screen is reopened or switched, to show
 * that the lists do not pile up.
 */
using System.Collections.Generic;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The city screen's jobs through InCityUIHelper and its helpers, in a new game whose settler has just founded a city.</summary>
	public class CityScreenTests
	{
		readonly HexWorld world;
		readonly InCityUIHelper screen;
		readonly City city;

		/// <summary>
		/// xUnit builds a new instance for each test method, so every test gets its own new game
		/// and freshly founded city.
		/// </summary>
		public CityScreenTests()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 0");
			world = HexWorld.instance;
			screen = world._inCityUIHelper;
			// Founding goes through the same command as the unit's action button and leaves the
			// city screen open on the new city, as the first test checks; cities[0] is that city.
			TestGame.Ok("call HexWorld.UnitAction_City");
			city = Global.userPlayer.cities[0];
		}

		/// <summary>
		/// For each child of the list, in order, takes the child's first component of type T;
		/// children without such a component are left out.
		/// </summary>
		static List<T> Rows<T>(GameObject list) where T : Component
		{
			return Enumerable.Range(0, list.transform.childCount).Select(i => list.transform.GetChild(i).GetComponents<T>().FirstOrDefault()).Where(c => c != null).ToList();
		}

		/// <summary>Clicks the construction list's item of that name, as its button does.</summary>
		void Pick(string name)
		{
			// Unit rows are searched before building rows, and the first row whose unit or
			// building name matches is used; First throws, failing the test, when no row has that
			// name.
			Rows<InCityConstructHelper>(screen.gridUnitConstruction).Concat(Rows<InCityConstructHelper>(screen.gridBuildingConstruction))
				.First(r => (r.constructType == ConstructTypeEnum.Unit ? r.unitType.name : r.buildingType.name) == name).UpdateConstructInfo();
		}

		void OpenFromLabel()
		{
			// Presses the city's label button on the map, which is the way back into the screen
			// after Close.
			city.unityCityObject.GetComponent<CityUIHelper>().btnCity.onClick.Invoke();
		}

		/// <summary>A settler put on the nearest hex where one may found, selected by a tap, founds a second city.</summary>
		City SecondCity()
		{
			screen.Close();
			// The nearest hex a settler may found on: on a small island it may lie beyond the sea.
			HexData hex = world._hexes.Cast<HexData>().OrderBy(h => h.worldPosition.DistanceTo(city.position)).First(h => h.biome != BiomeEnum.Ocean && h.biome != BiomeEnum.Lake
				&& h.biome != BiomeEnum.Mountain && Global.userPlayer.SettlerCanBuild(h.worldPosition));
			world.PlaceUnit(UnitTypeEnum.Settler, hex.worldPosition, Global.userPlayer);
			// ClickAt returns true only when the tap was taken; the tap selects the placed
			// settler, and UnitAction_City then founds a city with it.
			Assert.True(world.ClickAt(hex.worldPosition));
			world.UnitAction_City();
			// hex.city is the city just founded; founding also opens the screen on it, which the
			// callers rely on.
			return hex.city;
		}

		[Fact]
		public void TheScreenOpensFromTheLabelThePanelOrANotificationAndCloses()
		{
			int p = city.production;
			Assert.Equal(Global.GameStateEnum.InCity, Global.gameState);
			Assert.True(world.inCityUIObject.activeSelf);
			// The food text is city.food minus 2, always signed by the format: a food of 5 shows
			// +3 and a food of 1 shows -1.
			Assert.Equal(new[] { city.name, "1", "+" + p, (city.food - 2).ToString("+0;-0"), "1/1", "Nothing" },
				new[] { screen.txtCityName, screen.txtCitySize, screen.txtProduction, screen.txtFood, screen.txtWorkers, screen.txtInConstruction }.Select(t => t.text));
			// (cost - 1 + p) / p rounds cost / p up, so these are the turns to build: with p = 2,
			// the Settler's 60 gives 61 / 2 = 30 and the Warrior's 25 gives 26 / 2 = 13.
			Assert.Equal(new[] { "Settler(" + (59 + p) / p + ")", "Worker(" + (29 + p) / p + ")", "Warrior(" + (24 + p) / p + ")" },
				Rows<InCityConstructHelper>(screen.gridUnitConstruction).Select(r => r.transform.GetChild(1).GetComponent<Text>().text));
			Assert.Equal(new[] { "Monument", "Barracks" }, Rows<InCityConstructHelper>(screen.gridBuildingConstruction).Select(r => r.buildingType.name));
			// The Palace already stands, so it is the one built row, shown under index 0.
			Assert.Equal("(0) Palace", Assert.Single(Rows<Text>(screen.gridBuildings)).text);

			CityUIHelper label = city.unityCityObject.GetComponent<CityUIHelper>();
			// The map label hides its info while the screen is open and shows it again once the
			// screen closes.
			Assert.False(label.cityInfoObject.activeSelf);
			screen.Close();
			Assert.Equal(Global.GameStateEnum.World, Global.gameState);
			Assert.False(world.inCityUIObject.activeSelf);
			Assert.True(label.cityInfoObject.activeSelf);

			// Opened from its label, left by GoOutFromCity, opened from the cities panel: the lists are not doubled.
			OpenFromLabel();
			Assert.Equal(Global.GameStateEnum.InCity, Global.gameState);
			world.GoOutFromCity();
			Assert.Equal(Global.GameStateEnum.World, Global.gameState);
			Assert.True(label.cityInfoObject.activeSelf);
			// Single checks that the cities panel lists exactly one city before that row's button
			// is pressed.
			Assert.Single(Rows<UICityInfoHelper>(world.uiCitiesHelper.gridCities)).btnSelectCity.onClick.Invoke();
			Assert.Equal(Global.GameStateEnum.InCity, Global.gameState);
			// After the third opening there are still three unit rows, so the list was not added
			// to on each opening.
			Assert.Equal(3, Rows<InCityConstructHelper>(screen.gridUnitConstruction).Count);
			screen.Close();

			// An empty queue is notified at the end of the turn; the notice opens the city.
			TestGame.EndTurn();
			// First throws, failing the test, when the end of turn raised no empty-queue notice.
			Rows<UINotificationButton>(world.notificationHelper.gridNotification).First(n => n.type == NotificationTypeEnum.CityConstructionQueueEmpty).GoAndDelete();
			Assert.Equal(Global.GameStateEnum.InCity, Global.gameState);
			Assert.Equal(city, screen.citySelected);
		}

		[Fact]
		public void NextAndPreviousGoRoundTheOwnCities()
		{
			// With one city, Next stays on the same city.
			screen.GoNextCity();
			Assert.Equal(city, screen.citySelected);
			City second = SecondCity();
			Assert.Equal(second.name, screen.txtCityName.text);
			// From the second city, Next wraps round to the first, and the world's selected city
			// follows the screen's.
			screen.GoNextCity();
			Assert.Equal(city.name, screen.txtCityName.text);
			Assert.Equal(city, world.citySelected);
			// Previous from the first city wraps to the last one, here the second.
			screen.GoPrevCity();
			Assert.Equal(second, screen.citySelected);
			screen.GoPrevCity();
			Assert.Equal(city.name, screen.txtCityName.text);
			// The unit list still has three rows after moving between cities.
			Assert.Equal(3, Rows<InCityConstructHelper>(screen.gridUnitConstruction).Count);
		}

		[Fact]
		public void AStartedConstructionEndsAsAUnitOnTheMap()
		{
			Pick("Monument");
			// Picking only shows the item's details: the Monument's culture, and a buy price of
			// its 40 times the cost ratio, since no production has gone into it yet.
			Assert.Equal("2", screen.txtBuildingCulture.text);
			Assert.Equal("BUY : " + 40 * Global.constructionCostRatio + " $", screen.txtBuy.text);

			Pick("Warrior");
			screen.StartConstruction();
			// Turns to finish the Warrior, rounded up from its cost of 25, which is also the
			// slider's maximum below; with production 3 this is 27 / 3 = 9.
			int turns = (24 + city.production) / city.production;
			Assert.Equal("Warrior(" + turns + ")", screen.txtInConstruction.text);
			Assert.Equal(25, screen.sliderInConstruction.maxValue);
			screen.Close();
			// Ends turns until the Warrior appears, but never more than the predicted count, so a
			// wrong count fails at the Single below instead of looping on.
			for (int i = 0; i < turns && city.units.Count == 0; i++)
			{
				TestGame.EndTurn();
			}
			Unit warrior = Assert.Single(city.units);
			// The finished unit stands on the city's hex and has its scene object, and the city
			// builds nothing again.
			Assert.Contains(warrior, city.cityHexData.units);
			Assert.NotNull(warrior.unityMainObject);
			Assert.Equal(ConstructTypeEnum.None, city.constructType);
		}

		[Fact]
		public void BuyingPaysTheCitysPriceOnceAndPlacesTheUnit()
		{
			// The Warrior under way for a turn costs only its missing production.
			Pick("Warrior");
			screen.StartConstruction();
			screen.Close();
			TestGame.EndTurn();
			OpenFromLabel();
			// Gold is set only after the turn has ended, so that turn's own gold changes do not
			// alter the expected balance.
			Global.userPlayer.gold = 1000;
			Pick("Warrior");
			// One turn of production is already spent on the Warrior, so the price is the rest of
			// its 25 times the ratio; for example, production 3 and ratio 2 give 22 x 2 = 44.
			int price = (25 - city.production) * Global.constructionCostRatio;
			Assert.Equal("BUY : " + price + " $", screen.txtBuy.text);
			Assert.True(screen.btnBuy.interactable);
			screen.BuyConstruction();
			Assert.Equal(1000 - price, Global.userPlayer.gold);
			Assert.Equal(ConstructTypeEnum.None, city.constructType);
			// Buying finishes the construction at once and resets the production the city has
			// gathered.
			Assert.Equal(0, city.totalProduction);
			Assert.Equal(UnitTypeEnum.Warrior, city.cityHexData.units.Last().type.type);
			// The world's gold label is updated as well; its text starts with the amount followed
			// by a space.
			Assert.StartsWith((1000 - price) + " ", world.txtGold.text);
			Assert.False(screen.btnBuy.interactable);

			// One purchase per turn: the Monument is not bought.
			Pick("Monument");
			Assert.False(screen.btnBuy.interactable);
			// Calling the handler directly, and not through the disabled button, still buys
			// nothing: the gold and the building list stay as they were.
			screen.BuyConstruction();
			Assert.Equal(1000 - price, Global.userPlayer.gold);
			Assert.Single(city.buildings);
		}

		[Fact]
		public void ABoughtBuildingCanBeDeletedButNotThePalace()
		{
			Global.userPlayer.gold = 1000;
			Pick("Monument");
			screen.BuyConstruction();
			// No production went into the Monument, so its whole price of 40 times the ratio is
			// paid.
			Assert.Equal(1000 - 40 * Global.constructionCostRatio, Global.userPlayer.gold);
			List<InCityBuildingHelper> rows = Rows<InCityBuildingHelper>(screen.gridBuildings);
			Assert.Equal(new[] { "(0) Palace", "(1) Monument" }, rows.Select(r => r.GetComponent<Text>().text));
			// The built Monument leaves the construction list, so only one building is still
			// offered.
			Assert.Single(Rows<InCityConstructHelper>(screen.gridBuildingConstruction));
			// Unity destroys objects at the end of a frame, and its overloaded == reports a
			// destroyed object as null, hence a frame is run and == null is used instead of
			// Assert.Null: the Palace row has no delete button.
			Engine.RunFrame();
			Assert.True(rows[0].buttonObject == null);

			rows[1].Delete();
			// Deleting also takes effect after a frame: the Monument leaves the city and the built
			// list and is offered for construction again.
			Engine.RunFrame();
			Assert.Single(city.buildings);
			Assert.Single(Rows<InCityBuildingHelper>(screen.gridBuildings));
			Assert.Equal(2, Rows<InCityConstructHelper>(screen.gridBuildingConstruction).Count);
		}

		[Fact]
		public void RenamingTakesANonEmptyAcceptedName()
		{
			string name = city.name;
			screen.ChangeCityName();
			Assert.True(screen.panelChangeCityName.activeSelf);
			Assert.Equal("Enter City Name ...", screen.txtNewCityNamePlaceholder.text);
			// Accepting with the field left empty closes the panel; the name check below shows
			// that neither this nor the cancel renamed the city.
			screen.ChangeCityName_Accepted();
			Assert.False(screen.panelChangeCityName.activeSelf);
			screen.ChangeCityName();
			screen.txtNewCityName.text = "Lutetia";
			screen.ChangeCityName_Cancelled();
			Assert.Equal(name, city.name);
			Assert.False(screen.panelChangeCityName.activeSelf);

			// A name above 20 characters is cut on the screen as on the label.
			screen.ChangeCityName();
			screen.txtNewCityName.text = "Lutetia of the Parisii";
			screen.ChangeCityName_Accepted();
			// The city keeps the whole 22-character name, while the screen and the label show its
			// first 17 characters and three dots, 20 characters in all.
			Assert.Equal("Lutetia of the Parisii", city.name);
			Assert.Equal("Lutetia of the Pa...", screen.txtCityName.text);
			Assert.Equal("Lutetia of the Pa...", city.unityCityObject.GetComponent<CityUIHelper>().txtCityName.text);
		}

		[Fact]
		public void ManageModesAndWorkedTilesChangeTheNumbers()
		{
			// Custom: a marker with a work button on every owned tile but mountains; size 1 works one tile besides the city's.
			UIExpansionHelper expansion = screen.expansionHelper;
			Assert.Equal("Balanced", expansion.txtManage.text);
			expansion.btnCustom.SetToggle();
			Assert.Equal("Custom", expansion.txtManage.text);
			Assert.False(expansion.btnBalanced.toggle.isOn);
			List<WorkingTerrainHelper> tiles = Rows<WorkingTerrainHelper>(world.uiWorkingTerrainsObject);
			// There is one marker for each owned tile except mountains, the city's own hex
			// included.
			Assert.Equal(city.ownedTerrains.Count(h => h.biome != BiomeEnum.Mountain), tiles.Count);
			Assert.All(tiles, t => Assert.True(t.btnWork.gameObject.activeSelf));
			// workingTerrains[0] is the city's hex, as the asserts below show, so [1] is the tile
			// the single worker is on.
			WorkingTerrainHelper worked = tiles.First(t => t.terrain == city.workingTerrains[1]);
			WorkingTerrainHelper other = tiles.First(t => !city.workingTerrains.Contains(t.terrain));
			Assert.True(worked.workedObject.activeSelf);
			// The city's own hex does not leave the list, and other is not taken while the one
			// worker is busy: the list comes out unchanged.
			tiles.First(t => t.terrain == city.cityHexData).btnWork.onClick.Invoke();
			other.btnWork.onClick.Invoke();
			Assert.Equal(new[] { city.cityHexData, worked.terrain }, city.workingTerrains);
			// Freeing the worker drops its tile, the workers text becomes 0/1 and the production
			// text follows the new production.
			worked.btnWork.onClick.Invoke();
			Assert.Equal("0/1", screen.txtWorkers.text);
			Assert.Equal("+" + city.production, screen.txtProduction.text);
			// The row for other is looked up again among the list's current children before its
			// button is pressed.
			Rows<WorkingTerrainHelper>(world.uiWorkingTerrainsObject).First(t => t.terrain == other.terrain).btnWork.onClick.Invoke();
			Assert.Equal(new[] { city.cityHexData, other.terrain }, city.workingTerrains);
			Assert.Equal("1/1", screen.txtWorkers.text);

			// Production: the most productive tile is worked; only worked tiles are marked, without buttons.
			expansion.btnProduction.SetToggle();
			Assert.Equal("Production", expansion.txtManage.text);
			// Tiles can score the same, so scores are compared and not tiles; with production
			// counted four times, 2 food, 1 production and 1 gold score 7, against 8 for 2
			// production alone.
			Assert.Equal(city.ownedTerrains.Where(h => h != city.cityHexData && h.biome != BiomeEnum.Mountain).Max(Score), Score(city.workingTerrains[1]));
			Assert.Equal("+" + city.production, screen.txtProduction.text);
			tiles = Rows<WorkingTerrainHelper>(world.uiWorkingTerrainsObject);
			// Two markers are left: the city's hex and the one tile being worked.
			Assert.Equal(2, tiles.Count);
			Assert.All(tiles, t => Assert.False(t.btnWork.gameObject.activeSelf));
		}

		/// <summary>
		/// Adds up a hex's four outputs, with production weighted four times against one each for
		/// the others.
		/// </summary>
		static int Score(HexData hex)
		{
			hex.GetFoodProductionGold(out int f, out int p, out int g, out int s);
			return f + 4 * p + g + s;
		}

		[Fact]
		public void ATileNextToTheTerritoryIsBoughtByItsDistance()
		{
			List<BuyingTerrainHelper> offers = Rows<BuyingTerrainHelper>(world.uiWorkingTerrainsObject);
			// Every offer costs 120, which the starting gold cannot pay, so the button is disabled
			// and Buy leaves the tile without an owner.
			Assert.All(offers, o => Assert.Equal(120, o.cost));
			BuyingTerrainHelper offer = offers[0];
			Assert.Equal("120 $", offer.txtCost.text);
			Assert.False(offer.btnBuy.interactable);
			offer.Buy();
			Assert.Null(offer.terrain.territory);

			Global.userPlayer.gold = 1000;
			offer.Buy();
			// Buying takes 120 from the 1000 and adds the tile to the city's land.
			Assert.Equal(880, Global.userPlayer.gold);
			Assert.Equal(city, offer.terrain.territory);
			Assert.Contains(offer.terrain, city.ownedTerrains);
			// With the territory grown, tiles 3 hexes from the city are now offered at 160.
			Assert.Contains(Rows<BuyingTerrainHelper>(world.uiWorkingTerrainsObject), o => o.cost == 160 && o.terrain.worldPosition.DistanceTo(city.position) == 3);
		}

		[Fact]
		public void TheTradeListShowsTheCitysRoutes()
		{
			City second = SecondCity();
			// The route sends 2 gold from the second city to the first, and the first city's side
			// gives nothing.
			world.AddCommercialExchange(new CommercialExchange() { fromCity = new CommercialExchangeSide() { city = second, gold = 2 }, toCity = new CommercialExchangeSide() { city = city } });
			screen.ShowTrade();
			Assert.True(screen.tradeHelper.gameObject.activeSelf);
			UICommInfoHelper row = Assert.Single(Rows<UICommInfoHelper>(screen.tradeHelper.lstTrades));
			Assert.Equal(new[] { second.name, city.name, "2" }, new[] { row.txtFromCity.text, row.txtToCity.text, row.txtGold.text });
			screen.HideTrade();
			Assert.False(screen.tradeHelper.gameObject.activeSelf);
			// Hiding the trade view also removes its rows.
			Assert.Empty(Rows<UICommInfoHelper>(screen.tradeHelper.lstTrades));
		}
	}
}
