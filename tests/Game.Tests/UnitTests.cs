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
	/// The unit jobs in a game started by the player with one computer player, through the handlers a tap or a button calls.
	/// Units the start does not give (a worker, warriors, a ship, a fighter, a carrier) are put on the map for the human through
	/// HexWorld.PlaceUnit, as the debug start does.
	/// </summary>
	public class UnitTests
	{
		static HexWorld World => HexWorld.instance;
		static Player Human => Global.userPlayer;

		static Unit Place(UnitTypeEnum type, HexData hex) => World.PlaceUnit(type, hex.worldPosition, Human);

		/// <summary>Whether the action panel shows the button of that name.</summary>
		static bool Shown(string button) => World.unitActionPanel.activeSelf && World.unitActionPanel.transform.Find(button).gameObject.activeSelf;

		static bool Open(HexData h) => h != null && (h.biome == BiomeEnum.Plain || h.biome == BiomeEnum.Grassland || h.biome == BiomeEnum.Desert
			|| h.biome == BiomeEnum.Tundra) && h.units.Count == 0 && h.territory == null;

		static bool Sea(HexData h) => h != null && h.biome == BiomeEnum.Ocean && h.units.Count == 0;

		/// <summary>Four open land hexes in a straight line (a land step costs 1 on each).</summary>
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

		/// <summary>Taps the hex through CameraHelper's touch, at its screen point once the camera has stopped gliding.</summary>
		static void Tap(HexData hex)
		{
			TestGame.RunUntil(() => Commands.Run("get WorldCamera/CameraHelper._isMoving") == "False");
			Engine.RunFrame();
			Vector3 at = Camera.main.WorldToScreenPoint(World.HexToPixel3(hex.worldPosition.x, hex.worldPosition.y) + Vector3.forward * 5);
			System.IO.File.AppendAllText("/tmp/units/tap.log", "tap " + at + " " + Commands.Run("call WorldCamera/CameraHelper.GetWorldPoint " + at.x + "," + at.y + ",0") + " hex " + World.HexToPixel3(hex.worldPosition.x, hex.worldPosition.y) + " cam " + Camera.main.transform.position + Global.gameState + " " + Commands.Run("get WorldCamera/CameraHelper._isMoving") + " " + Commands.Run("get WorldCamera/CameraHelper.enabled") + " " + Commands.Run("get HexWorld.unitIsMoving") + World.PixelToHex(World.HexToPixel3(hex.worldPosition.x, hex.worldPosition.y).x, World.HexToPixel3(hex.worldPosition.x, hex.worldPosition.y).z + 10) + hex.worldPosition + "\n");
			TestGame.Ok("tap " + at.x + " " + at.y);
			System.IO.File.AppendAllText("/tmp/units/tap.log", "after " + Global.gameState + " " + World.unitSelected?.name + "\n");
		}

		/// <summary>Selects the unit, clicks Move, taps the target and clicks Ok.</summary>
		static void Move(Unit unit, HexData target, bool ok = true)
		{
			World.SelectUnit(unit);
			System.IO.File.AppendAllText("/tmp/units/tap.log", "move " + Global.gameState + " " + World.unitSelected?.name + " " + World.bMoveStart + "\n");
			TestGame.Ok("click Move");
			System.IO.File.AppendAllText("/tmp/units/tap.log", "move " + Global.gameState + " " + World.unitSelected?.name + " " + World.bMoveStart + "\n");
			Assert.True(World.ClickAt(target.worldPosition));
			if (ok)
				TestGame.Ok("click Ok");
		}

		static void EndTurn()
		{
			TestGame.Ok("call HexWorld.DoEndOfTurn");
			Assert.True(TestGame.RunUntil(() => !World.isEndOfTurn));
		}

		[Fact]
		public void ATapSelectsAUnitAndShowsTheActionsItCanTake()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			Unit settler = Human.units[0];
			Unit worker = Place(UnitTypeEnum.Worker, settler.unitHexData);
			TestGame.Ok("call HexWorld.UnSelectUnit");
			Assert.Equal(Global.GameStateEnum.World, Global.gameState);
			Assert.False(World.unitActionPanel.activeSelf);

			Tap(settler.unitHexData);
			Assert.Same(settler, World.unitSelected);
			Assert.Equal(Global.GameStateEnum.UnitSelected, Global.gameState);
			Assert.True(Shown("City") && Shown("Move") && Shown("Nothing") && Shown("Disband") && Shown("Cancel"));
			Assert.False(Shown("Improve") || Shown("Defend") || Shown("Ok"));
			Assert.Equal("Settler", Commands.Run("get UIUnitInfoHelper.txtUnitName.text"));
			Assert.Equal("2 / 2", Commands.Run("get UIUnitInfoHelper.txtMp.text"));
			// A second tap on the stack selects the worker: Improve, and no City.
			Tap(settler.unitHexData);
			Assert.Same(worker, World.unitSelected);
			Assert.True(Shown("Improve") && !Shown("City"));

			TestGame.Ok("call HexWorld.GoToNextUnit");
			Assert.Same(settler, World.unitSelected);
			TestGame.Ok("call HexWorld.GoToNextUnit");
			Assert.Same(worker, World.unitSelected);
			// Nothing gives the worker an order, so the next unit without one is the settler, also from itself.
			TestGame.Ok("click Nothing");
			Assert.Same(settler, World.unitSelected);
			TestGame.Ok("call HexWorld.GoToNextUnitWithoutAction");
			Assert.Same(settler, World.unitSelected);
			TestGame.Ok("click Cancel");
			Assert.Null(World.unitSelected);
			Assert.Equal(Global.GameStateEnum.World, Global.gameState);
			Assert.False(World.unitActionPanel.activeSelf);
		}

		[Fact]
		public void AMoveFollowsItsPathAndGoesOnAtTheEndOfTheTurn()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			HexData[] line = Line();
			Unit warrior = Place(UnitTypeEnum.Warrior, line[0]);
			Move(warrior, line[3], false);
			Assert.True(World.unitPathObject.activeSelf);
			Assert.Equal(3 * 6, World.unitPathObject.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
			Assert.True(Shown("Ok") && Shown("Cancel") && !Shown("Move"));

			// One point a hex: two steps, walked in Update.
			TestGame.Ok("click Ok");
			Assert.True(World.unitIsMoving);
			Assert.Equal(0, warrior.currentMovePoints);
			Assert.True(TestGame.RunUntil(() => !World.unitIsMoving));
			Assert.Equal(line[2].worldPosition, warrior.position);
			Assert.Contains(warrior, line[2].units);
			Assert.Equal(UnitActionEnum.Move, warrior.currentAction);
			// The order goes on at the end of the next turn, with its move points.
			EndTurn();
			EndTurn();
			Assert.Equal(line[3].worldPosition, warrior.position);
			Assert.Equal(UnitActionEnum.None, warrior.currentAction);
		}

		[Fact]
		public void RoadsMakeStepsCheaperAndAFastMoveIsDoneAtOnce()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			HexData[] line = Line();
			// Roads, then a railroad, as a worker's finished work lays them at the end of a turn.
			World.PlaceUrbanImprovement(line[1].worldPosition, UrbanImprovementTypeEnum.Roads);
			World.PlaceUrbanImprovement(line[2].worldPosition, UrbanImprovementTypeEnum.Roads);
			World.PlaceUrbanImprovement(line[3].worldPosition, UrbanImprovementTypeEnum.Railroads);
			Unit warrior = Place(UnitTypeEnum.Warrior, line[0]);
			TestGame.Ok("set HexWorld.bFastUnitMovement True");
			Move(warrior, line[3]);
			Assert.False(World.unitIsMoving);
			Assert.Equal(line[3].worldPosition, warrior.position);
			Assert.Contains(warrior, line[3].units);
			Assert.Equal(2 - 2 / 3f - 1 / 10f, warrior.currentMovePoints, 3);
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
			Assert.True(World.inputBoxObject.activeSelf);
			Assert.Equal("Are you sure you want to declare war ?", Commands.Run("get UIInputBoxHelper.txtMessage.text"));
			TestGame.Ok("click UIInputBoxHelper.btnNo");
			Assert.Null(World.unitSelected);
			Assert.NotEqual(DiplomacyTypeEnum.War, Human.GetDiplomacy(enemy));

			Move(warrior, line[1], false);
			TestGame.Ok("click UIInputBoxHelper.btnYes");
			Assert.Equal(DiplomacyTypeEnum.War, Human.GetDiplomacy(enemy));
			Assert.True(World.unitPathObject.activeSelf && Shown("Ok"));
		}

		[Fact]
		public void ASettlerFoundsACityInItsPlace()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			Unit settler = Human.units[0];
			HexData hex = settler.unitHexData;
			TestGame.Ok("click City");
			City city = Assert.Single(Human.cities);
			Assert.Same(city, hex.city);
			Assert.Equal(city.name, city.unityCityObject.GetComponentInChildren<CityUIHelper>().txtCityName.text);
			Assert.All(World.GetHexDataInRadius(hex.worldPosition, 1), h => Assert.Same(city, h.territory));
			Assert.Contains(city.buildings, b => b.type.type == BuildingTypeEnum.Palace);
			Assert.Empty(Human.units);
			Assert.Empty(hex.units);
			Engine.RunFrame();
			Assert.True(settler.unityMainObject == null);
			Assert.Equal(Global.GameStateEnum.InCity, Global.gameState);

			// No other city within two hexes: a settler there is not offered City.
			TestGame.Ok("call HexWorld.GoOutFromCity");
			World.SelectUnit(Place(UnitTypeEnum.Settler, hex.neighbors.First(h => h.biome != BiomeEnum.Ocean && h.biome != BiomeEnum.Lake)));
			Assert.True(Shown("Move") && !Shown("City"));
		}

		[Fact]
		public void OrdersLastAndRestHealsAndDisbandAsks()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			HexData hex = Human.units[0].unitHexData;
			Unit[] w = Enumerable.Range(0, 4).Select(i => Place(UnitTypeEnum.Warrior, hex)).ToArray();
			w[2].currentHitPoints = 4;
			string[] orders = { "Defend", "Alert", "Rest", "Nothing" };
			for (int i = 0; i < 4; i++)
			{
				World.SelectUnit(w[i]);
				TestGame.Ok("click " + orders[i]);
				Assert.Equal(orders[i], w[i].currentAction.ToString());
				Assert.NotSame(w[i], World.unitSelected);
			}
			// Nothing lasts a turn; Rest heals from its second turn on, 1 a turn outside its own land.
			EndTurn();
			Assert.Equal(UnitActionEnum.None, w[3].currentAction);
			Assert.Equal(4, w[2].currentHitPoints);
			EndTurn();
			Assert.Equal(5, w[2].currentHitPoints);
			Assert.Equal(new[] { UnitActionEnum.Defend, UnitActionEnum.Alert, UnitActionEnum.Rest }, w.Take(3).Select(u => u.currentAction));

			World.SelectUnit(w[3]);
			TestGame.Ok("click Disband");
			Assert.Equal("Are you sure you want to delete this unit ?", Commands.Run("get UIInputBoxHelper.txtMessage.text"));
			TestGame.Ok("click UIInputBoxHelper.btnNo");
			Assert.Contains(w[3], Human.units);
			World.SelectUnit(w[3]);
			TestGame.Ok("click Disband");
			TestGame.Ok("click UIInputBoxHelper.btnYes");
			Assert.DoesNotContain(w[3], Human.units);
			Assert.DoesNotContain(w[3], hex.units);
			Engine.RunFrame();
			Assert.True(w[3].unityMainObject == null);
		}

		[Fact]
		public void AWorkerBuildsARoadThatStandsAfterItsTurns()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			HexData hex = Human.units[0].unitHexData;
			Unit worker = Place(UnitTypeEnum.Worker, hex);
			World.SelectUnit(worker);
			TestGame.Ok("click Improve");
			Assert.True(World.uiImprovementObject.activeSelf);
			Func<UIButtonImprovementHelper[]> offered = () => World.uiImprovementHelper.lstImprovements.transform.Cast<Transform>().Select(t => t.GetComponent<UIButtonImprovementHelper>()).ToArray();
			Assert.Contains("Roads", offered().Select(b => b.txtName.text));
			TestGame.Ok("call HexWorld.CloseUIImprovements");
			Assert.False(World.uiImprovementObject.activeSelf);
			Assert.True(Shown("Improve"));

			TestGame.Ok("click Improve");
			offered().First(b => b.improvement.type == TerrainImprovementTypeEnum.Roads).GetComponent<Button>().onClick.Invoke();
			Assert.False(World.uiImprovementObject.activeSelf);
			World.SelectUnit(worker);
			Assert.Equal("Improve : Roads 8", Commands.Run("get UIUnitInfoHelper.txtAction.text"));
			for (int turn = 0; turn < 8; turn++)
				EndTurn();
			Assert.Equal(UrbanImprovementTypeEnum.Roads, hex.urbanImprovement.type);
			Assert.Equal(UnitActionEnum.None, worker.currentAction);
			Assert.NotEmpty(World.urbanHelper.urbans[0].hexUrban.GetComponent<MeshFilter>().sharedMesh.vertices);
			World.SelectUnit(worker);
			TestGame.Ok("click Improve");
			Assert.DoesNotContain("Roads", offered().Select(b => b.txtName.text));
		}

		[Fact]
		public void ALandUnitBoardsAShipAndLeavesIt()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			HexData land = null, sea = null, sea2 = null, land2 = null;
			foreach (HexData h in World._hexes.Cast<HexData>().Where(Open))
				foreach (HexData s in h.neighbors.Where(Sea))
					foreach (HexData s2 in s.neighbors.Where(Sea))
						if (land == null && s2.neighbors.FirstOrDefault(n => n != h && Open(n)) is HexData l2)
							(land, sea, sea2, land2) = (h, s, s2, l2);
			Unit warrior = Place(UnitTypeEnum.Warrior, land);
			Unit ship = Place(UnitTypeEnum.Trireme, sea);
			Move(warrior, sea);
			Assert.True(TestGame.RunUntil(() => !World.unitIsMoving));
			Assert.Same(ship, warrior.transportedInUnit);
			Assert.Equal(new[] { warrior }, ship.transportedUnits);
			Assert.Equal(new[] { ship }, sea.units);

			// The ship carries it; its info lists its cargo, whose button selects it.
			Move(ship, sea2);
			Assert.True(TestGame.RunUntil(() => !World.unitIsMoving));
			Assert.Equal(sea2.worldPosition, warrior.position);
			Assert.False(warrior.unityMainObject.activeSelf);
			EndTurn();
			World.ClickAt(sea2.worldPosition);
			Assert.Same(ship, World.unitSelected);
			World.unitInfoHelper.lstTransportedUnits.transform.GetChild(1).GetComponent<Button>().onClick.Invoke();
			Assert.Same(warrior, World.unitSelected);
			Assert.True(warrior.unityMainObject.activeSelf && !ship.unityMainObject.activeSelf);
			Assert.True(Shown("Move") && !Shown("Defend"));

			Move(warrior, land2);
			Assert.True(TestGame.RunUntil(() => !World.unitIsMoving));
			Assert.Null(warrior.transportedInUnit);
			Assert.Empty(ship.transportedUnits);
			Assert.Contains(warrior, land2.units);
			Assert.True(ship.unityMainObject.activeSelf);
		}

		[Fact]
		public void AnAirUnitFliesToACarrierOrToACity()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			HexData home = Human.units[0].unitHexData;
			TestGame.Ok("click City");
			TestGame.Ok("call HexWorld.GoOutFromCity");
			HexData sea = World.GetHexDataInRadius(home.worldPosition, 8).First(h => Sea(h) && h.worldPosition.DistanceTo(home.worldPosition) > 1);
			Unit fighter = Place(UnitTypeEnum.Fighter, home);
			Unit carrier = Place(UnitTypeEnum.Carrier, sea);

			// Move offers the carriers and cities in reach, marked on the map, with Cancel.
			World.SelectUnit(fighter);
			TestGame.Ok("click Move");
			Assert.True(World.bEmbarkStart && World.hexTargetObject.activeSelf);
			Assert.True(Shown("Cancel") && !Shown("Move"));
			Assert.True(World.ClickAt(sea.worldPosition));
			Assert.True(TestGame.RunUntil(() => !World.unitIsMoving));
			Assert.Same(carrier, fighter.transportedInUnit);
			Assert.Equal(0, fighter.currentMovePoints);

			EndTurn();
			World.SelectUnit(fighter);
			TestGame.Ok("click Move");
			Assert.True(World.ClickAt(home.worldPosition));
			Assert.True(TestGame.RunUntil(() => !World.unitIsMoving));
			Assert.Null(fighter.transportedInUnit);
			Assert.Empty(carrier.transportedUnits);
			Assert.Contains(fighter, home.units);
			Assert.True(carrier.unityMainObject.activeSelf);
		}
	}
}
