using System.Collections.Generic;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Hex.Pathfinding;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Diplomacy and trade from a new game with one computer player and fog of war, so the players start Unknown to each other.
	/// The start puts the settlers far apart: units and cities are placed through HexWorld's own PlaceUnit and PlaceCity.
	/// </summary>
	public class DiplomacyTests
	{
		static HexWorld World
		{
			get { return HexWorld.instance; }
		}

		/// <summary>The free land hexes from min to max hexes around the point that a land unit can walk on.</summary>
		static List<HexData> Land(HexPoint center, int min, int max)
		{
			return World.GetHexDataInRadius(center, min, max).FindAll(h => h.units.Count == 0 && h.city == null
				&& h.biome != BiomeEnum.Ocean && h.biome != BiomeEnum.Lake && h.biome != BiomeEnum.Mountain && h.biome != BiomeEnum.Ice);
		}

		[Fact]
		public void MeetingAnotherPlayerOpensDiplomacyAndListsThePlayer()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			Player ai = Global.players[1];
			Assert.Equal(DiplomacyTypeEnum.Unknown, Global.userPlayer.GetDiplomacy(ai));
			HexPoint start = Global.userPlayer.units[0].position;
			HexData step = Land(start, 1, 1)[0];
			World.PlaceUnit(UnitTypeEnum.Warrior, Land(start, 1, 2).Find(h => h != step).worldPosition, ai);

			// The settler (selected at the start) walks one hex: the AI warrior is in sight when it arrives.
			TestGame.Ok("click Move");
			Assert.True(World.ClickAt(step.worldPosition));
			TestGame.Ok("click Ok");
			Assert.True(TestGame.RunUntil(() => World.diplomacyObject.activeSelf, 300));
			Assert.Equal(DiplomacyTypeEnum.None, Global.userPlayer.GetDiplomacy(ai));
			Assert.Equal(DiplomacyTypeEnum.None, ai.GetDiplomacy(Global.userPlayer));
			Assert.Equal(ai.name, Commands.Run("get UIDiplomacyHelper.txtPlayer2.text"));
			Assert.Equal(Global.GameStateEnum.Diplomacy, Global.gameState);

			TestGame.Ok("call HexWorld.HideDiplomacy");
			Assert.False(World.diplomacyObject.activeSelf);
			Assert.Equal(Global.GameStateEnum.World, Global.gameState);
			TestGame.Ok("call HexWorld.SwitchUIPlayers");
			Assert.True(World.playersObject.activeSelf);
			Assert.Equal("1", Commands.Run("get UIPlayersHelper.gridPlayers.transform.childCount"));
			Assert.Equal(ai.name, Commands.Run("get UIPlayersHelper.gridPlayers.transform.children.0.gameObject.UIPlayerInfoHelper.txtName.text"));
		}

		[Fact]
		public void AnAIPropositionWaitsForTheUserWhoAccepts()
		{
			// Three computer players met, weaker than the user (five warriors placed) and without Pottery, which the user knows:
			// each asks for it with a Friend treaty on one turn in ten, from turn 10 on.
			TestGame.NewGame("call UIMainMenu.SetNumAI 3");
			Player user = Global.userPlayer;
			for (int i = 0; i < 5; i++)
			{
				World.PlaceUnit(UnitTypeEnum.Warrior, user.units[0].position, user);
			}
			user.EarnTechnology(TechnologyTypeEnum.Pottery);
			foreach (Player player in Global.players.GetRange(1, 3))
			{
				user.SetDiplomacy(player, DiplomacyTypeEnum.None);
			}
			Global.turnNumber = 10;
			for (int turn = 0; turn < 30 && !World.diplomacyObject.activeSelf; turn++)
			{
				TestGame.Ok("call HexWorld.DoEndOfTurn");
				Assert.True(TestGame.RunUntil(() => !World.isEndOfTurn || World.diplomacyObject.activeSelf, 30000));
			}

			// The window shows the proposition and the end of turn waits for the answer.
			Assert.True(World.diplomacyObject.activeSelf);
			Player ai = World.uiDiplomacyHelper.proposition.player1.player;
			int turnNumber = Global.turnNumber;
			Engine.RunFrames(100);
			Assert.True(World.isEndOfTurn);
			Assert.Equal(ai.name, Commands.Run("get UIDiplomacyHelper.txtPlayer1.text"));
			Assert.Contains("Pottery", Commands.Run("get UIDiplomacyHelper.txtOffer2.text"));
			Assert.Equal("True", Commands.Run("get UIDiplomacyHelper.buttonAccept.activeSelf"));

			// Accepting carries out the deal: Pottery goes to the AI, both are Friends, and the turn ends (the other AIs keep quiet).
			Global.players.ForEach(p => p.GetPlayerDiplomacy(user).lastCommunication = Global.turnNumber);
			TestGame.Ok("call UIDiplomacyHelper.AcceptProposition");
			Assert.False(World.diplomacyObject.activeSelf);
			Assert.Contains(ai.technologies, t => t.type == TechnologyTypeEnum.Pottery);
			Assert.Equal(DiplomacyTypeEnum.Friend, user.GetDiplomacy(ai));
			Assert.Equal(DiplomacyTypeEnum.Friend, ai.GetDiplomacy(user));
			Assert.True(TestGame.RunUntil(() => !World.isEndOfTurn, 30000));
			Assert.Equal(turnNumber + 1, Global.turnNumber);
		}

		[Fact]
		public void ACaravanOpensATradeRouteThatPaysBothCities()
		{
			// The settler founds the first city; a second city of size 6 is placed (PlaceCity) within 20 hexes by land.
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			Player user = Global.userPlayer;
			HexPoint at = user.units[0].position;
			TestGame.Ok("click City");
			TestGame.Ok("call HexWorld.GoOutFromCity");
			City home = user.cities[0];
			HexData site = Land(at, 4, 6).Find(h => HexPathFinder.FindLandPath(home.cityHexData, h) != null);
			City other = World.PlaceCity(World.HexToPixel3(site.worldPosition.x, site.worldPosition.y), site.worldPosition, CivilizationAgeEnum.Ancien, 6, "Port", user);
			Unit caravan = World.PlaceUnit(UnitTypeEnum.Caravan, at, user);

			// Trade lists the other city; closing the window leaves the caravan.
			World.SelectUnit(caravan);
			TestGame.Ok("click Trade");
			Assert.True(World.uiTradeObject.activeSelf);
			Assert.Equal("1", Commands.Run("get UITradeHelper.lstCities.transform.childCount"));
			Assert.Equal("Port (Alice)", Commands.Run("get UITradeHelper.lstCities.transform.children.0.gameObject.Text.text"));
			TestGame.Ok("call HexWorld.HideTradeWindow");
			Assert.False(World.uiTradeObject.activeSelf);
			Assert.Contains(caravan, user.units);

			// Choosing the city opens the route for 10 turns: the caravan is used up and each city gets what the other gives.
			World.SelectUnit(caravan);
			TestGame.Ok("click Trade");
			int homeFood = home.food, homeGold = home.gold;
			TestGame.Ok("click UITradeHelper.lstCities.transform.children.0.gameObject");
			Assert.False(World.uiTradeObject.activeSelf);
			Assert.DoesNotContain(caravan, user.units);
			CommercialExchange route = Assert.Single(World.allCommExchanges);
			Assert.Equal(10, route.nbTurns);
			Assert.Same(route, other.GetCommercialExchange(home));
			System.Console.WriteLine("DBG " + other.food + " " + other.production + " " + other.gold + " " + other.size + " " + other.workingTerrains.Count + " " + other.ownedTerrains.Count + " " + site.biome);
			Assert.True(route.toCity.food + route.toCity.production + route.toCity.gold > 0);
			Assert.Equal(homeFood + route.toCity.food - route.fromCity.food, home.food);
			Assert.Equal(homeGold + route.toCity.gold - route.fromCity.gold, home.gold);

			// The route shows on the commercial board and in the city's trade list; each turn counts down.
			TestGame.Ok("call HexWorld.SwitchUICommercial");
			Assert.True(World.commercialObject.activeSelf);
			Assert.Equal("Port", Commands.Run("get UICommBoardHelper.gridComm.transform.children.0.gameObject.UICommInfoHelper.txtToCity.text"));
			TestGame.Ok("call HexWorld.DoEndOfTurn");
			Assert.True(TestGame.RunUntil(() => !World.isEndOfTurn, 30000));
			Assert.Equal("9", Commands.Run("get UICommBoardHelper.gridComm.transform.children.0.gameObject.UICommInfoHelper.txtNbTurns.text"));
			World.SelectCity(home);
			TestGame.Ok("call InCityUIHelper.ShowTrade");
			Assert.Equal("1", Commands.Run("get InCityUIHelper.tradeHelper.lstTrades.transform.childCount"));
		}
	}
}
