using System;
using System.IO;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using UnityEngine.SceneManagement;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// A game's turns through HexWorld's handlers: the end of turn with the computer players, the game over and the quit.
	/// </summary>
	public class TurnTests
	{
		/// <summary>Ends the turn as the button does and runs the animated end of turn to its close.</summary>
		static void EndTurn()
		{
			TestGame.Ok("call HexWorld.DoEndOfTurn");
			Assert.True(HexWorld.instance.isEndOfTurn);
			Assert.True(TestGame.RunUntil(() => !HexWorld.instance.isEndOfTurn));
		}

		[Fact]
		public void TurnsLetTheAIsFoundBuildAndMoveThenAutosave()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 2");
			TestGame.Ok("call HexWorld.UnitAction_City");
			TestGame.Ok("call HexWorld.GoOutFromCity");
			City capital = Global.userPlayer.cities[0];
			for (int turn = 2; turn <= 8; turn++)
			{
				EndTurn();
				Assert.Equal("TURN : " + turn, Commands.Run("get HexWorld.txtTurn.text"));
			}

			// Each computer player founded a city with its settler, which chose a construction and produced.
			foreach (Player ai in Global.players.Skip(1))
			{
				Assert.DoesNotContain(ai.units, u => u.type.type == UnitTypeEnum.Settler);
				City city = Assert.Single(ai.cities);
				Assert.True(city.constructType != ConstructTypeEnum.None || city.units.Count > 0);
				Assert.True(city.totalProduction > 0 || city.buildings.Count > 1 || ai.units.Count > 0);
				Assert.NotNull(ai.currentSearch);
			}
			// The human's city grew its stock and the gold shown; its empty queue is among the notices, which are shown.
			Assert.True(capital.totalProduction > 0);
			Assert.Equal(Global.userPlayer.gold + " (+" + Global.userPlayer.goldPerTurn + ")", Commands.Run("get HexWorld.txtGold.text"));
			Assert.True(Global.userPlayer.gold > 0);
			Assert.Equal("True", Commands.Run("get HexWorld.notificationHelper.gameObject.activeSelf"));

			string save = File.ReadAllLines(Path.Combine(Global.savedGameFolder, "Autosave.myciv"))[0].Trim('\uFEFF');
			Assert.Equal("Autosave " + DateTime.Now.ToString("yyyy-MM-dd") + " Turn 8", save);
		}
	}
}
