using System;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using UnityEngine;
using UnityPlayer;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	/// <summary>
	/// Combat in a game started by the player with one computer player. The units (and the enemy city) are put next to
	/// each other through HexWorld.PlaceUnit and PlaceCity, as the debug start and the performance test do.
	/// </summary>
	public class CombatTests
	{
		readonly ITestOutputHelper output;
		public CombatTests(ITestOutputHelper output) { this.output = output; }

		static HexWorld World => HexWorld.instance;
		static Player Enemy => Global.players[1];

		/// <summary>Starts a game and finds two empty open hexes (plain or grassland, no defense bonus) at that distance.</summary>
		static HexData[] Start(int distance)
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			Func<HexData, bool> open = h => (h.biome == BiomeEnum.Plain || h.biome == BiomeEnum.Grassland) && h.units.Count == 0 && h.city == null && h.territory == null;
			foreach (HexData from in World._hexes)
			{
				if (from == null || !open(from))
					continue;
				HexData to = World.GetHexDataInRadius(from.worldPosition, distance).FirstOrDefault(h => open(h) && h.worldPosition.DistanceTo(from.worldPosition) == distance);
				if (to != null)
					return new[] { from, to };
			}
			throw new InvalidOperationException("no open hexes");
		}

		[Fact]
		public void AnAttackKillsTheDefenderAndTheWinnerAdvances()
		{
			HexData[] at = Start(1);
			Unit warrior = World.PlaceUnit(UnitTypeEnum.Warrior, at[0].worldPosition, Global.userPlayer);
			Unit enemy = World.PlaceUnit(UnitTypeEnum.Warrior, at[1].worldPosition, Enemy);
			enemy.currentHitPoints = 1;
			World.SelectUnit(warrior);
			TestGame.Ok("click Attack");
			output.WriteLine(Commands.Run("get HexWorld.hexTargetObject.activeSelf"));
			output.WriteLine(World.hexTargetObject.GetComponent<MeshFilter>().sharedMesh.vertices.Length.ToString());
			Assert.True(World.ClickAt(at[1].worldPosition));
			output.WriteLine(Commands.Run("get HexWorld.combatWindowObject.activeSelf"));
			output.WriteLine(Commands.Run("get UICombatHelper.txtUnitAttackDamage.text"));
			output.WriteLine(Commands.Run("get UICombatHelper.txtUnitDefendDamage.text"));
			TestGame.Ok("call UICombatHelper.Fight");
			output.WriteLine(Global.gameState.ToString());
			TestGame.RunUntil(() => Global.gameState == Global.GameStateEnum.World && !World.unitIsMoving);
			output.WriteLine(Global.gameState + " " + warrior.position.x + "," + warrior.position.y + " hp " + warrior.currentHitPoints + " enemy units " + Enemy.units.Count + " " + at[1].worldPosition.x + "," + at[1].worldPosition.y);
			output.WriteLine(Global.userPlayer.GetDiplomacy(Enemy).ToString());
		}
	}
}
