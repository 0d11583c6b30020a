/*
 * Plays games through the command runner and TestGame.EndTurn, then checks what the turn handling
 * leaves behind. For ten turns, that is the turn label, the computer players' cities,
 * constructions and research, the human's production, gold and notices, and the autosave. Other
 * tests remove a computer player left with nothing and end the game when the human has nothing.
 * They also check that QuitGame clears the shared game state, so a second game starts at turn 1
 * with fresh players.
 */
using System;
using System.IO;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.UI;
using UnityEngine;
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
		[Fact]
		public void TurnsLetTheAIsFoundBuildAndMoveThenAutosave()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 2");
			TestGame.Ok("call HexWorld.UnitAction_City");
			TestGame.Ok("call HexWorld.GoOutFromCity");
			City capital = Global.userPlayer.cities[0];
			// Each player's starting spot: a computer player's first unit, or the capital for the
			// human, whose settler became the city.
			HexPoint[] starts = Global.players.Select(p => p.units.Count > 0 ? p.units[0].position : capital.position).ToArray();
			// Tracked over every turn, because a city may finish or change its construction before
			// turn 10. Skip(1) leaves out the human, player 0.
			bool constructing = false;
			for (int turn = 2; turn <= 10; turn++)
			{
				TestGame.EndTurn();
				// The expected label is built from the translated TURN word, so it matches
				// whatever language is loaded.
				Assert.Equal(HexWorld.instance.translationManager.GetTranslation("TURN") + " : " + turn, Commands.Run("get HexWorld.txtTurn.text"));
				constructing |= Global.players.Skip(1).SelectMany(p => p.cities).Any(c => c.constructType != ConstructTypeEnum.None);
			}

			// Each computer player's settler walked or founded a city, which chose constructions; each player researches.
			for (int p = 1; p < 3; p++)
			{
				Player ai = Global.players[p];
				// A computer player passes either by owning a city or by its first unit no longer
				// standing at the start.
				Assert.True(ai.cities.Count >= 1 || ai.units[0].position != starts[p]);
				Assert.NotEqual(TechnologyTypeEnum.None, ai.currentSearch.type);
			}
			Assert.True(constructing);
			// The human's city produced and paid; the gold is shown, and the notices name its empty queue.
			Assert.True(capital.totalProduction > 0);
			Assert.True(Global.userPlayer.gold > 0);
			Assert.Equal(Global.userPlayer.gold + " (+" + Global.userPlayer.goldPerTurn + ")", Commands.Run("get HexWorld.txtGold.text"));
			Assert.Equal("True", Commands.Run("get HexWorld.notificationObject.activeSelf"));
			// A single notice shows: the capital's empty construction queue, because the human
			// never chose a build.
			UINotificationButton notice = Assert.Single(HexWorld.instance.notificationHelper.gridNotification.GetComponentsInChildren<UINotificationButton>());
			Assert.Equal(NotificationTypeEnum.CityConstructionQueueEmpty, notice.type);
			Assert.Same(capital, notice.city);

			// The first line of the autosave is its title. A leading byte-order mark is trimmed
			// before comparing.
			string title = File.ReadLines(Path.Combine(Global.savedGameFolder, "Autosave.myciv")).First().Trim('\uFEFF');
			Assert.Equal("Autosave " + DateTime.Now.ToString("yyyy-MM-dd") + " Turn 10", title);
		}

		[Fact]
		public void AnAIWithNothingLeftIsRemovedAndTheHumanWithNothingLeftLoses()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 2");
			Player beaten = Global.players[2];
			// Deleting the only settler on the first turn leaves that player with no unit and no
			// city.
			HexWorld.instance.DeleteUnit(beaten.units[0]);
			TestGame.EndTurn();
			Assert.Equal(2, Global.players.Count);
			Assert.DoesNotContain(beaten, Global.players);
			// The removed player also leaves the human's diplomacy list.
			Assert.DoesNotContain(Global.userPlayer.diplomacy, d => d.player == beaten);

			// The human disbands the only unit: the next end of turn ends the game and shows the main menu.
			Assert.Same(Global.userPlayer.units[0], HexWorld.instance.unitSelected);
			TestGame.Ok("call HexWorld.UnitAction_Disband");
			// Disbanding asks for confirmation, and Yes removes the unit at once.
			TestGame.Ok("click UIInputBoxHelper.btnYes");
			Assert.Empty(Global.userPlayer.units);
			TestGame.EndTurn();
			// The scene switch and the menu object are given at most ten frames.
			Assert.True(TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && UnityEngine.Object.FindObjectOfType<UIMainMenu>() != null, 10));
			Assert.Empty(Global.players);
		}

		[Fact]
		public void QuitGameShowsTheMenuAndTheNextGameStartsAfresh()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			TestGame.EndTurn();
			TestGame.Ok("call HexWorld.QuitGame");
			Engine.RunFrames(3);
			Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
			// QuitGame resets the shared game state: no world, no user player, no players, and the
			// turn back to 1.
			Assert.Null(HexWorld.instance);
			Assert.Null(Global.userPlayer);
			Assert.Empty(Global.players);
			Assert.Equal(1, Global.turnNumber);

			TestGame.Ok("call UIMainMenu.SetNumAI 2");
			TestGame.Ok("call UIMainMenu.StartGame");
			// Starting again from the same menu builds three new players, each with a single unit,
			// at turn 1.
			Assert.True(TestGame.RunUntil(() => Commands.Run("get HexWorld.inputBoxObject.activeSelf") == "True"));
			Assert.Equal(3, Global.players.Count);
			Assert.All(Global.players, p => Assert.Single(p.units));
			Assert.Equal(1, Global.turnNumber);
		}
	}
}
