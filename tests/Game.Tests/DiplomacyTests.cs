using System.Collections.Generic;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using UnityEngine;
using UnityPlayer;
using Xunit;
using static DalreLor.Shared.Game.DiplomacyTypeEnum;

namespace Game.Tests
{
	/// <summary>
	/// Diplomacy and trade from a new game with fog of war, so the players start Unknown to each other. The start puts the
	/// settlers far apart: units and cities are placed through HexWorld's own PlaceUnit and PlaceCity.
	/// </summary>
	public class DiplomacyTests
	{
		static HexWorld World => HexWorld.instance;

		static string Get(string path) => Commands.Run("get " + path);

		/// <summary>The free land hexes within the radius around the point, nearest first, that a land unit can walk on.</summary>
		static List<HexData> Land(HexPoint center, int radius)
		{
			return World.GetHexDataInRadius(center, radius).FindAll(h => h.units.Count == 0 && h.city == null
				&& h.biome != BiomeEnum.Ocean && h.biome != BiomeEnum.Lake && h.biome != BiomeEnum.Mountain && h.biome != BiomeEnum.Ice);
		}

		static bool Fertile(HexData hex) => hex.biome == BiomeEnum.Plain || hex.biome == BiomeEnum.Grassland;

		static City Found(HexData hex, Player owner, int size = 1)
		{
			return World.PlaceCity(World.HexToPixel3(hex.worldPosition.x, hex.worldPosition.y), hex.worldPosition, CivilizationAgeEnum.Ancien, size, owner.GetNewCityName(), owner);
		}

		static PlayersDiplomacyProposition Proposition(Player from, Player to)
		{
			return new PlayersDiplomacyProposition() { player1 = new DiplomacyProposition() { player = from }, player2 = new DiplomacyProposition() { player = to } };
		}

		const string Row = "UIPlayersHelper.gridPlayers.transform.children.0.gameObject.UIPlayerInfoHelper.";
		const string Board = "UICommBoardHelper.gridComm.transform.children.0.gameObject.UICommInfoHelper.";

		[Fact]
		public void MeetingAnotherPlayerOpensDiplomacyAndListsThePlayer()
		{
			// A settler starting with no free land beside it (some random maps) cannot walk: a new game is started then.
			HexData step = null, post = null;
			for (int tries = 0; post == null && tries < 10; tries++)
			{
				TestGame.NewGame("call UIMainMenu.SetNumAI 1");
				step = Land(Global.userPlayer.units[0].position, 1).FirstOrDefault();
				post = step == null ? null : Land(step.worldPosition, 2).Find(h => h != step);
			}
			Player ai = Global.players[1];
			Assert.Equal(Unknown, Global.userPlayer.GetDiplomacy(ai));
			World.PlaceUnit(UnitTypeEnum.Warrior, post.worldPosition, ai);

			// The settler (selected at the start) walks one hex: the AI warrior is in sight when it arrives.
			TestGame.Ok("click Move");
			Assert.True(World.ClickAt(step.worldPosition));
			TestGame.Ok("click Ok");
			Assert.True(TestGame.RunUntil(() => World.diplomacyObject.activeSelf, 300));
			Assert.Equal(None, Global.userPlayer.GetDiplomacy(ai));
			Assert.Equal(None, ai.GetDiplomacy(Global.userPlayer));
			Assert.Equal(ai.name, Get("UIDiplomacyHelper.txtPlayer2.text"));
			Assert.Equal(Global.GameStateEnum.Diplomacy, Global.gameState);

			TestGame.Ok("call HexWorld.HideDiplomacy");
			Assert.False(World.diplomacyObject.activeSelf);
			Assert.Equal(Global.GameStateEnum.World, Global.gameState);
			TestGame.Ok("call HexWorld.SwitchUIPlayers");
			Assert.True(World.playersObject.activeSelf);
			Assert.Equal("1", Get("UIPlayersHelper.gridPlayers.transform.childCount"));
			Assert.Equal(ai.name, Get(Row + "txtName.text"));
			Assert.Equal("None", Get(Row + "txtDiplomacy.text"));
		}

		[Fact]
		public void AnAIPropositionWaitsForTheUserWhoAccepts()
		{
			// Three AIs met, weaker than the user (five warriors placed) and without Pottery, which the user knows:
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
				user.SetDiplomacy(player, None);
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
			Assert.Equal(ai.name, Get("UIDiplomacyHelper.txtPlayer1.text"));
			Assert.Contains("Pottery", Get("UIDiplomacyHelper.txtOffer2.text"));
			Assert.Equal("True", Get("UIDiplomacyHelper.buttonAccept.activeSelf"));

			// Accepting carries out the deal: Pottery goes to the AI, both are Friends, and the turn ends (the other AIs keep quiet).
			Global.players.ForEach(p => p.GetPlayerDiplomacy(user).lastCommunication = Global.turnNumber);
			TestGame.Ok("call UIDiplomacyHelper.AcceptProposition");
			Assert.False(World.diplomacyObject.activeSelf);
			Assert.Contains(ai.technologies, t => t.type == TechnologyTypeEnum.Pottery);
			Assert.Equal(Friend, user.GetDiplomacy(ai));
			Assert.Equal(Friend, ai.GetDiplomacy(user));
			Assert.True(TestGame.RunUntil(() => !World.isEndOfTurn, 30000));
			Assert.Equal(turnNumber + 1, Global.turnNumber);
		}

		[Fact]
		public void ACaravanOpensATradeRouteThatPaysBothCities()
		{
			// Two cities of the user 4 hexes apart on wide land, the second of size 6 on fertile land, placed with PlaceCity.
			// Some random maps have no such land: a new game is started until one has.
			HexData site = null, centre = null;
			for (int tries = 0; centre == null && tries < 10; tries++)
			{
				TestGame.NewGame("call UIMainMenu.SetNumAI 1");
				centre = Enumerable.Cast<HexData>(World._hexes).FirstOrDefault(h => Fertile(h) && Land(h.worldPosition, 5).Count > 85
					&& (site = Land(h.worldPosition, 4).Find(s => s.worldPosition.DistanceTo(h.worldPosition) == 4 && Land(s.worldPosition, 1).FindAll(Fertile).Count == 7)) != null);
			}
			Player user = Global.userPlayer;
			HexPoint at = centre.worldPosition;
			City home = Found(centre, user);
			City other = Found(site, user, 6);
			Unit caravan = World.PlaceUnit(UnitTypeEnum.Caravan, at, user);

			// Trade lists the other city; closing the window leaves the caravan.
			World.SelectUnit(caravan);
			TestGame.Ok("click Trade");
			Assert.Equal("True", Get("UITradeHelper.gameObject.activeSelf"));
			Assert.Equal("1", Get("UITradeHelper.lstCities.transform.childCount"));
			Assert.Equal(other.name + " (Alice)", Get("UITradeHelper.lstCities.transform.children.0.gameObject.Text.text"));
			TestGame.Ok("call HexWorld.HideTradeWindow");
			Assert.Equal("False", Get("UITradeHelper.gameObject.activeSelf"));
			Assert.Contains(caravan, user.units);

			// Choosing the city opens the route for 10 turns: the caravan is used up and each city gets what the other gives.
			World.SelectUnit(caravan);
			TestGame.Ok("click Trade");
			int homeFood = home.food, homeGold = home.gold;
			TestGame.Ok("click UITradeHelper.lstCities.transform.children.0.gameObject");
			Assert.Equal("False", Get("UITradeHelper.gameObject.activeSelf"));
			Assert.DoesNotContain(caravan, user.units);
			CommercialExchange route = Assert.Single(World.allCommExchanges);
			Assert.Equal(10, route.nbTurns);
			Assert.Same(route, other.GetCommercialExchange(home));
			Assert.True(route.toCity.food + route.toCity.production + route.toCity.gold > 0);
			Assert.Equal(homeFood + route.toCity.food - route.fromCity.food, home.food);
			Assert.Equal(homeGold + route.toCity.gold - route.fromCity.gold, home.gold);

			// The route shows on the commercial board and in the city's trade list; each turn counts down.
			TestGame.Ok("call HexWorld.SwitchUICommercial");
			Assert.True(World.commercialObject.activeSelf);
			Assert.Equal(other.name, Get(Board + "txtToCity.text"));
			TestGame.Ok("call HexWorld.DoEndOfTurn");
			Assert.True(TestGame.RunUntil(() => !World.isEndOfTurn, 30000));
			Assert.Equal("9", Get(Board + "txtNbTurns.text"));
			World.SelectCity(home);
			TestGame.Ok("call InCityUIHelper.ShowTrade");
			Assert.Equal("1", Get("InCityUIHelper.tradeHelper.lstTrades.transform.childCount"));
		}

		[Fact]
		public void EnteringForeignLandDeclaresWarWhichEndsTradeAndBringsAllies()
		{
			// An AI city 2 hexes from the settler, trading with a city of the user, and a third player allied to the user.
			// Some random maps leave the settler no free land 2 hexes away: a new game is started then.
			HexData site = null;
			for (int tries = 0; site == null && tries < 10; tries++)
			{
				TestGame.NewGame("call UIMainMenu.SetNumAI 2");
				HexPoint at = Global.userPlayer.units[0].position;
				site = Land(at, 2).Find(h => h.worldPosition.DistanceTo(at) == 2);
			}
			Player user = Global.userPlayer, ai = Global.players[1], ally = Global.players[2];
			HexPoint start = user.units[0].position;
			City aiCity = Found(site, ai);
			City home = Found(Enumerable.Cast<HexData>(World._hexes).First(h => Fertile(h) && h.units.Count == 0 && h.worldPosition.DistanceTo(start) > 5), user);
			user.SetDiplomacy(ai, Friend);
			user.SetDiplomacy(ally, Ally);
			ally.SetDiplomacy(ai, None);
			World.AddCommercialExchange(new CommercialExchange() { nbTurns = 10, fromCity = new CommercialExchangeSide() { city = home }, toCity = new CommercialExchangeSide() { city = aiCity } });

			// Moving into the AI's land asks first; yes declares war.
			TestGame.Ok("click Move");
			World.ClickAt(World.GetHexDataInRadius(start, 1).Find(h => h.territory == aiCity).worldPosition);
			Assert.Equal("True", Get("HexWorld.inputBoxObject.activeSelf"));
			TestGame.Ok("click UIInputBoxHelper.btnYes");
			Assert.Equal(War, user.GetDiplomacy(ai));
			Assert.Equal(War, ai.GetDiplomacy(user));
			Assert.Empty(home.commExchanges);
			Assert.Equal(War, ally.GetDiplomacy(ai));
		}

		[Fact]
		public void TheAIAnswersByTheRelationAndWhatIsAsked()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			Player user = Global.userPlayer, ai = Global.players[1];

			// A war declaration is always accepted, and nothing changes hands with it.
			PlayersDiplomacyProposition war = Proposition(user, ai);
			war.player1.treaty = War;
			war.player1.AddGoldProposition(50);
			war.player2.AddTechnology(TechnologyTypeEnum.Agriculture);
			DiplomacyPropositionResult result = ai.ReceiveDiplomacyProposition(war);
			Assert.True(result.result);
			Assert.Equal(War, result.diplomacyResult);
			Assert.Equal(0, war.player1.gold);
			Assert.Empty(war.player2.technologies);

			// Asking for half of the AI's cities or more is refused, whatever is offered.
			PlayersDiplomacyProposition city = Proposition(user, ai);
			city.player1.AddGoldProposition(1000);
			city.player2.AddCity(Found(ai.units[0].unitHexData, ai));
			Assert.False(ai.ReceiveDiplomacyProposition(city).result);

			// A gift with a treaty is accepted now and then: between friends it keeps Friend, between allies Ally, at war it makes peace.
			DiplomacyTypeEnum[] relations = { Friend, Friend, Ally, Ally, War, None };
			for (int r = 0; r < relations.Length; r += 2)
			{
				user.SetDiplomacy(ai, relations[r]);
				PlayersDiplomacyProposition gift = Proposition(user, ai);
				gift.player1.AddGoldProposition(10);
				gift.player1.treaty = Friend;
				List<DiplomacyPropositionResult> answers = Enumerable.Range(0, 50).Select(i => ai.ReceiveDiplomacyProposition(gift)).ToList();
				Assert.Contains(answers, a => a.result);
				Assert.Contains(answers, a => !a.result);
				Assert.All(answers, a => Assert.Equal(a.result ? relations[r + 1] : (DiplomacyTypeEnum?)null, a.diplomacyResult));
			}
		}

		[Fact]
		public void AnAcceptedDealHandsOverCitiesUnitsAndGoldARefusedOneNothing()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			Player user = Global.userPlayer, ai = Global.players[1];
			user.SetDiplomacy(ai, None);
			user.EarnTechnology(TechnologyTypeEnum.Pottery);
			City city = Found(ai.units[0].unitHexData, ai);
			Unit warrior = World.PlaceUnit(UnitTypeEnum.Warrior, city.position, ai);
			warrior.currentAction = UnitActionEnum.Defend;
			ai.gold = 100;
			PlayersDiplomacyProposition deal = Proposition(ai, user);
			deal.player1.AddGoldProposition(60);
			deal.player1.AddCity(city);
			deal.player1.AddUnit(warrior);
			deal.player1.treaty = Friend;
			deal.player2.AddTechnology(TechnologyTypeEnum.Pottery);

			// Refused: nothing moves, and the AI remembers the answer.
			World.ShowDiplomacy(deal);
			TestGame.Ok("call UIDiplomacyHelper.RefuseProposition");
			Assert.False(World.diplomacyObject.activeSelf);
			Assert.Same(ai, city.owner);
			Assert.Equal(100, ai.gold);
			Assert.False(ai.GetPlayerDiplomacy(user).lastPropositionResult.result);
			Assert.Equal(None, user.GetDiplomacy(ai));

			// Accepted: the city (seen by the user), the unit (orders dropped) and the gold change hands, Pottery goes back; the treaty holds.
			World.ShowDiplomacy(deal);
			TestGame.Ok("call UIDiplomacyHelper.AcceptProposition");
			Assert.Same(user, city.owner);
			Assert.Equal(HexVisibility.Visible, city.cityHexData.visibility);
			Assert.Same(user, warrior.owner);
			Assert.Equal(UnitActionEnum.None, warrior.currentAction);
			Assert.Equal(40, ai.gold);
			Assert.Contains(ai.technologies, t => t.type == TechnologyTypeEnum.Pottery);
			Assert.Equal(Friend, ai.GetDiplomacy(user));
		}
	}
}
