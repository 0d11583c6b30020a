using System;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The unit jobs in a game, through the handlers a tap or a button calls. Units the start does not
	/// give (worker, warriors, ship, fighter, carrier) are put on the map for the human by HexWorld.PlaceUnit, as the debug start does.
	/// </summary>
	public class UnitTests
	{
		static HexWorld World => HexWorld.instance;
		static Player Human => Global.userPlayer;
		static Unit Place(UnitTypeEnum type, HexData hex) => World.PlaceUnit(type, hex.worldPosition, Human);
		static bool Shown(string button) => World.unitActionPanel.activeSelf && World.unitActionPanel.transform.Find(button).gameObject.activeSelf;

		/// <summary>Clicks the action panel's button of that name, which must be shown.</summary>
		static void Click(string button)
		{
			Assert.True(Shown(button), button);
			World.unitActionPanel.transform.Find(button).GetComponent<Button>().onClick.Invoke();
		}

		static bool Open(HexData h) => h != null && h.biome >= BiomeEnum.Desert && h.biome <= BiomeEnum.Tundra && h.units.Count == 0 && h.territory == null;
		static bool Sea(HexData h) => h != null && h.biome == BiomeEnum.Ocean && h.units.Count == 0;

		/// <summary>Four open land hexes (a step costs 1) in a straight line.</summary>
		static HexData[] Line()
		{
			foreach (HexData start in World._hexes)
				for (int dir = 0; Open(start) && dir < 6; dir++)
				{
					HexData[] line = { start, start.neighbors[dir], null, null };
					for (int i = 2; i < 4 && Open(line[i - 1]); i++)
						line[i] = line[i - 1].neighbors[dir];
					if (line.All(Open))
						return line;
				}
			throw new InvalidOperationException("no open line");
		}

		/// <summary>Open land, a sea hex beside it, another beyond, and open land beside that one.</summary>
		static HexData[] Coast()
		{
			foreach (HexData h in World._hexes.Cast<HexData>().Where(Open))
				foreach (HexData s in h.neighbors.Where(Sea))
					foreach (HexData s2 in s.neighbors.Where(Sea))
						if (s2.neighbors.FirstOrDefault(n => n != h && Open(n)) is HexData l2)
							return new[] { h, s, s2, l2 };
			throw new InvalidOperationException("no coast");
		}

		/// <summary>Taps the hex through CameraHelper's touch once the camera stops gliding.</summary>
		static void Tap(HexData hex)
		{
			TestGame.RunUntil(() => Commands.Run("get WorldCamera/CameraHelper._isMoving") == "False");
			Engine.RunFrame();
			// 5 units into the hex: the start's glide may leave its centre at the screen's bottom edge; 2 right of it, as a finger lands.
			Vector3 at = Camera.main.WorldToScreenPoint(World.HexToPixel3(hex.worldPosition.x, hex.worldPosition.y) + new Vector3(2, 0, 5));
			TestGame.Ok("tap " + at.x + " " + at.y);
		}

		/// <summary>Selects the unit, clicks Move, taps the target (HexWorld.ClickAt, where CameraHelper's tap goes), clicks Ok and lets it arrive.</summary>
		static void Move(Unit unit, HexData target, bool ok = true)
		{
			World.SelectUnit(unit);
			Click("Move");
			Assert.True(World.ClickAt(target.worldPosition));
			if (ok)
			{
				Click("Ok");
				Arrive();
			}
		}

		/// <summary>A new game without computer players: meeting one opens diplomacy, which stops a move.</summary>
		static void Start() => TestGame.NewGame("call UIMainMenu.SetNumAI 0");
		static void Arrive() => Assert.True(TestGame.RunUntil(() => !World.unitIsMoving));

		[Fact]
		public void ATapSelectsAUnitAndShowsTheActionsItCanTake()
		{
			Start();
			Unit settler = Human.units[0];
			Unit worker = Place(UnitTypeEnum.Worker, settler.unitHexData);
			TestGame.Ok("call HexWorld.UnSelectUnit");
			Assert.False(World.unitActionPanel.activeSelf);
			Tap(settler.unitHexData);
			Assert.True(World.unitSelected == settler && Global.gameState == Global.GameStateEnum.UnitSelected);
			Assert.True(Shown("City") && Shown("Move") && Shown("Nothing") && Shown("Disband") && Shown("Cancel"));
			Assert.False(Shown("Improve") || Shown("Defend") || Shown("Ok"));
			Assert.Equal("Settler", World.unitInfoHelper.txtUnitName.text);
			Assert.Equal("2 / 2", World.unitInfoHelper.txtMp.text);
			// A second tap on the stack selects the worker: Improve, and no City.
			Tap(settler.unitHexData);
			Assert.Same(worker, World.unitSelected);
			Assert.True(Shown("Improve") && !Shown("City"));
			// The lower-left part of an odd-row hex lies in the corner of the cell of the row below, and still maps to its hex.
			Vector3 odd = World.HexToPixel3(3, 1);
			Assert.Equal(new HexPoint(3, 1), World.PixelToHex(odd.x - 0.4f * World.hexSize, odd.z + 0.6f * World.hexSize));

			// Nothing gives the worker an order: the next unit without one is the settler, while GoToNextUnit takes any.
			Click("Nothing");
			Assert.Same(settler, World.unitSelected);
			TestGame.Ok("call HexWorld.GoToNextUnit");
			Assert.Same(worker, World.unitSelected);
			TestGame.Ok("call HexWorld.GoToNextUnitWithoutAction");
			Assert.Same(settler, World.unitSelected);
			Click("Cancel");
			Assert.True(World.unitSelected == null && Global.gameState == Global.GameStateEnum.World && !World.unitActionPanel.activeSelf);
		}

		[Fact]
		public void AMoveFollowsItsPathGoesOnAtTheEndOfTheTurnAndRoadsAreCheaper()
		{
			Start();
			HexData[] line = Line();
			Unit warrior = Place(UnitTypeEnum.Warrior, line[0]);
			Move(warrior, line[3], false);
			Assert.Equal(3 * 6, World.unitPathObject.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
			Assert.True(World.unitPathObject.activeSelf && Shown("Ok") && Shown("Cancel") && !Shown("Move"));
			// One point a hex: two steps, walked in Update.
			Click("Ok");
			Assert.True(World.unitIsMoving && warrior.currentMovePoints == 0);
			Arrive();
			Assert.True(line[2].units.Contains(warrior) && warrior.currentAction == UnitActionEnum.Move);
			// The order goes on at the end of the next turn, with its move points.
			TestGame.EndTurn();
			TestGame.EndTurn();
			Assert.True(line[3].units.Contains(warrior) && warrior.currentAction == UnitActionEnum.None);

			// Back on roads, then a railroad (as a worker's finished work lays them), in one go with bFastUnitMovement.
			World.PlaceUrbanImprovement(line[2].worldPosition, UrbanImprovementTypeEnum.Roads);
			World.PlaceUrbanImprovement(line[1].worldPosition, UrbanImprovementTypeEnum.Roads);
			World.PlaceUrbanImprovement(line[0].worldPosition, UrbanImprovementTypeEnum.Railroads);
			TestGame.Ok("set HexWorld.bFastUnitMovement True");
			Move(warrior, line[0], false);
			Click("Ok");
			Assert.True(!World.unitIsMoving && line[0].units.Contains(warrior));
			Assert.Equal(2 - 2 / 3f - 1 / 10f, warrior.currentMovePoints, 3);
			// With one point and the road at line[2] gone, it runs out before line[3] and is listed where it stopped.
			line[2].urbanImprovement = null;
			warrior.currentMovePoints = 1;
			Move(warrior, line[3], false);
			Click("Ok");
			Assert.True(warrior.unitHexData != line[3] && warrior.unitHexData.units.Contains(warrior) && !line[3].units.Contains(warrior));
		}

		[Fact]
		public void EnteringForeignLandAsksToDeclareWar()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			HexData[] line = Line();
			Player enemy = Global.players[1];
			World.PlaceCity(World.HexToPixel3(line[2].worldPosition.x, line[2].worldPosition.y), line[2].worldPosition, CivilizationAgeEnum.Ancien, 1, "Foe", enemy);
			Unit warrior = Place(UnitTypeEnum.Warrior, line[0]);
			Move(warrior, line[1], false);
			Assert.Equal("Are you sure you want to declare war ?", World.inputBoxHelper.txtMessage.text);
			TestGame.Ok("click UIInputBoxHelper.btnNo");
			Assert.True(World.unitSelected == null && Human.GetDiplomacy(enemy) != DiplomacyTypeEnum.War);

			Move(warrior, line[1], false);
			TestGame.Ok("click UIInputBoxHelper.btnYes");
			Assert.Equal(DiplomacyTypeEnum.War, Human.GetDiplomacy(enemy));
			Assert.True(World.unitPathObject.activeSelf && Shown("Ok"));
		}

		[Fact]
		public void ASettlerFoundsACityInItsPlace()
		{
			Start();
			Unit settler = Human.units[0];
			HexData hex = settler.unitHexData;
			Click("City");
			City city = hex.city;
			Assert.Equal(new[] { city }, Human.cities);
			Assert.Equal(city.name, city.unityCityObject.GetComponentInChildren<CityUIHelper>().txtCityName.text);
			// The city stands on its hex; only its outline is turned and moved by SetPoints.
			Assert.True(Vector3.Distance(World.HexToPixel3(hex.worldPosition.x, hex.worldPosition.y), city.unityCityObject.transform.position) < 0.01f);
			Assert.All(World.GetHexDataInRadius(hex.worldPosition, 1), h => Assert.Same(city, h.territory));
			Assert.Contains(city.buildings, b => b.type.type == BuildingTypeEnum.Palace);
			Assert.True(Human.units.Count == 0 && hex.units.Count == 0);
			Engine.RunFrame();
			Assert.True(settler.unityMainObject == null && Global.gameState == Global.GameStateEnum.InCity);

			// No other city within two hexes: a settler there is not offered City.
			TestGame.Ok("call HexWorld.GoOutFromCity");
			World.SelectUnit(Place(UnitTypeEnum.Settler, hex.neighbors.First(h => h.biome != BiomeEnum.Ocean && h.biome != BiomeEnum.Lake)));
			Assert.True(Shown("Move") && !Shown("City"));
		}

		[Fact]
		public void AMessageHidesAfterItsTimeAndTheNextOneShows()
		{
			Start();
			HexData hex = Human.units[0].unitHexData;
			World.SelectUnit(Place(UnitTypeEnum.Caravan, hex));
			Click("Trade");
			Assert.True(World.messageBoxObject.activeSelf);
			Assert.Equal("No cities available", World.messageBoxHelper.txtMessage.text);
			Engine.RunFrames(70);
			Assert.False(World.messageBoxObject.activeSelf);
			World.SelectUnit(Place(UnitTypeEnum.Archer, hex));
			Click("Bombarde");
			Assert.True(World.messageBoxObject.activeSelf);
			Assert.Equal("No Target", World.messageBoxHelper.txtMessage.text);
		}

		[Fact]
		public void TheCircularMenuAppliesAnActionThroughItsObject()
		{
			Start();
			HexData hex = Human.units[0].unitHexData;
			World.ApplyUnitAction("City");
			Assert.Equal(new[] { hex.city }, Human.cities);
		}

		[Fact]
		public void OrdersLastAndRestHealsAndDisbandAsks()
		{
			Start();
			HexData hex = Human.units[0].unitHexData;
			Unit[] w = Enumerable.Range(0, 4).Select(i => Place(UnitTypeEnum.Warrior, hex)).ToArray();
			w[2].currentHitPoints = 4;
			string[] orders = { "Defend", "Alert", "Rest", "Nothing" };
			for (int i = 0; i < 4; i++)
			{
				World.SelectUnit(w[i]);
				Click(orders[i]);
				Assert.Equal(orders[i], w[i].currentAction.ToString());
				Assert.NotSame(w[i], World.unitSelected);
			}
			// Nothing lasts a turn; Rest heals from its second turn on, 1 a turn outside its own land.
			TestGame.EndTurn();
			Assert.Equal(UnitActionEnum.None, w[3].currentAction);
			Assert.Equal(4, w[2].currentHitPoints);
			TestGame.EndTurn();
			Assert.Equal(5, w[2].currentHitPoints);
			Assert.Equal(new[] { UnitActionEnum.Defend, UnitActionEnum.Alert, UnitActionEnum.Rest }, w.Take(3).Select(u => u.currentAction));

			World.SelectUnit(w[3]);
			Click("Disband");
			Assert.Equal("Are you sure you want to delete this unit ?", World.inputBoxHelper.txtMessage.text);
			TestGame.Ok("click UIInputBoxHelper.btnNo");
			Assert.Contains(w[3], Human.units);
			World.SelectUnit(w[3]);
			Click("Disband");
			TestGame.Ok("click UIInputBoxHelper.btnYes");
			Assert.False(Human.units.Contains(w[3]) || hex.units.Contains(w[3]));
			Engine.RunFrame();
			Assert.True(w[3].unityMainObject == null);
		}

		[Fact]
		public void AWorkerBuildsARoadThatStandsAfterItsTurns()
		{
			Start();
			HexData hex = Human.units[0].unitHexData;
			Unit worker = Place(UnitTypeEnum.Worker, hex);
			World.SelectUnit(worker);
			Assert.False(World.uiImprovementObject.activeSelf);
			Click("Improve");
			Assert.True(World.uiImprovementObject.activeSelf);
			Func<UIButtonImprovementHelper[]> offered = () => World.uiImprovementHelper.lstImprovements.transform.Cast<Transform>().Select(t => t.GetComponent<UIButtonImprovementHelper>()).ToArray();
			Assert.Contains("Roads", offered().Select(b => b.txtName.text));
			TestGame.Ok("call HexWorld.CloseUIImprovements");
			Assert.True(!World.uiImprovementObject.activeSelf && Shown("Improve"));

			Click("Improve");
			offered().First(b => b.improvement.type == TerrainImprovementTypeEnum.Roads).GetComponent<Button>().onClick.Invoke();
			Assert.False(World.uiImprovementObject.activeSelf);
			World.SelectUnit(worker);
			Assert.Equal("Improve : Roads 8", World.unitInfoHelper.txtAction.text);
			for (int turn = 0; turn < 8; turn++)
				TestGame.EndTurn();
			Assert.True(hex.urbanImprovement.type == UrbanImprovementTypeEnum.Roads && worker.currentAction == UnitActionEnum.None);
			Assert.NotEmpty(World.urbanHelper.urbans[0].hexUrban.GetComponent<MeshFilter>().sharedMesh.vertices);
			World.SelectUnit(worker);
			Click("Improve");
			Assert.DoesNotContain("Roads", offered().Select(b => b.txtName.text));
		}

		[Fact]
		public void ALandUnitBoardsAShipAndLeavesIt()
		{
			Start();
			HexData[] c = Coast();
			Unit guard = Place(UnitTypeEnum.Warrior, c[0]), warrior = Place(UnitTypeEnum.Warrior, c[0]);
			Unit ship = Place(UnitTypeEnum.Trireme, c[1]);
			Move(warrior, c[1]);
			Assert.Same(ship, warrior.transportedInUnit);
			Assert.Equal(new[] { warrior }, ship.transportedUnits);
			Assert.Equal(new[] { ship }, c[1].units);

			// The ship carries it; its info lists its cargo, whose button selects it.
			Move(ship, c[2]);
			Assert.Equal(c[2].worldPosition, warrior.position);
			Assert.False(warrior.unityMainObject.activeSelf);
			TestGame.EndTurn();
			World.ClickAt(c[2].worldPosition);
			Assert.Same(ship, World.unitSelected);
			World.unitInfoHelper.lstTransportedUnits.transform.GetChild(1).GetComponent<Button>().onClick.Invoke();
			Assert.Same(warrior, World.unitSelected);
			Assert.True(warrior.unityMainObject.activeSelf && !ship.unityMainObject.activeSelf);
			// A carried unit is offered Move, Nothing and Disband only, also after a warrior ashore showed Defend.
			World.SelectUnit(guard);
			TestGame.Ok("call HexWorld.GoToNextUnit");
			Assert.True(World.unitSelected == warrior && Shown("Move") && !Shown("Defend"));

			Move(warrior, c[3]);
			Assert.True(warrior.transportedInUnit == null && ship.transportedUnits.Count == 0 && ship.unityMainObject.activeSelf);
			Assert.Contains(warrior, c[3].units);
		}

		[Fact]
		public void AnAirUnitFliesToACarrierOrToACity()
		{
			Start();
			HexData[] coast = Coast();
			HexData home = coast[0], sea = coast[2];
			World.SelectUnit(Place(UnitTypeEnum.Settler, home));
			Click("City");
			TestGame.Ok("call HexWorld.GoOutFromCity");
			Unit fighter = Place(UnitTypeEnum.Fighter, home);
			Unit carrier = Place(UnitTypeEnum.Carrier, sea);

			// Move offers the carriers and cities in reach, marked on the map, with Cancel.
			World.SelectUnit(fighter);
			Click("Move");
			Assert.True(World.bEmbarkStart && World.hexTargetObject.activeSelf && Shown("Cancel") && !Shown("Move"));
			Assert.True(World.ClickAt(sea.worldPosition));
			Arrive();
			Assert.Same(carrier, fighter.transportedInUnit);
			Assert.Equal(0, fighter.currentMovePoints);

			TestGame.EndTurn();
			World.SelectUnit(fighter);
			Click("Move");
			Assert.True(World.ClickAt(home.worldPosition));
			Arrive();
			Assert.True(fighter.transportedInUnit == null && carrier.transportedUnits.Count == 0 && carrier.unityMainObject.activeSelf);
			Assert.Contains(fighter, home.units);
		}
	}
}
