/*
 * Drives the save, load and delete flows through the same player commands the interface answers,
 * and compares a game before and after with the one-line text from Describe. Most tests start from
 * a new game with a capital, save through the in-game settings panel or HexWorld.SaveGame, leave
 * the game and load it again, then wait with RunUntil until InWorld holds. A save file's first
 * line is its title and its second a version, so tests write such two-line files directly to fill
 * the menu's lists. Dropbox tests browse folders made by DropBoxFolder, and crash tests reach the
 * crash save and the report prompt through CrashAndAnswer.
 */
using System.IO;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Saved games: the in-game save panel, continuing from the main menu, deleting, the Dropbox folder
	/// (a folder under the persistent data path stands in for the account), and the crash save and report.
	/// </summary>
	public class SaveGameTests
	{
		static string Get(string path)
		{
			// The command runner answers in text, so assertions compare strings such as "True",
			// "False", a child count or a label.
			return Commands.Run("get " + path);
		}

		/// <summary>A new game with one computer player whose settler founds the capital.</summary>
		static void NewGameWithCity()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			// The city action works on the selected unit, which in a new game is the user's
			// settler, so the capital is founded before GoOutFromCity.
			TestGame.Ok("call HexWorld.UnitAction_City");
			TestGame.Ok("call HexWorld.GoOutFromCity");
		}

		/// <summary>What a reloaded game shows again: turn, players, gold, cities and units.</summary>
		static string Describe()
		{
			// The whole game is joined into one string so two games compare with a single
			// Assert.Equal. The format is the turn, then, for each player, name, gold and race,
			// each city as " name@x,y/size" and each unit as " type@x,y/hit points", with players
			// separated by " | ". Lists keep their order, so a reload that reorders players,
			// cities or units also fails the comparison.
			return Global.turnNumber + " " + string.Join(" | ", Global.players.Select(p => p.name + " " + p.gold + " " + p.civilization.race
				+ string.Concat(p.cities.Select(c => " " + c.name + "@" + c.position.x + "," + c.position.y + "/" + c.size))
				+ string.Concat(p.units.Select(u => " " + u.type.type + "@" + u.position.x + "," + u.position.y + "/" + u.currentHitPoints))));
		}

		/// <summary>Ticks the listed row of that name and selects it, as a tap on it does.</summary>
		static void Pick(string name)
		{
			// FindObjectsOfTypeAll also returns inactive rows. First throws when no row shows that
			// text, so a missing entry fails at the pick. The text is the save's title for local
			// files, and the file or folder name in the Dropbox lists.
			SaveGameInfoHelper row = Resources.FindObjectsOfTypeAll<SaveGameInfoHelper>().First(r => r.txtFileName.text == name);
			row.toggle.isOn = true;
			row.Select();
		}

		/// <summary>Opens the in-game panel and saves under a new name.</summary>
		static void SaveAs(string title)
		{
			TestGame.Ok("call HexWorld.ShowUISettings");
			// The title reaches the panel through both its change handler and its input field, as
			// typing would. The file is then named after it, as Panel.myciv shows.
			TestGame.Ok("call UISettingsHelper.NewNameChanged " + title);
			TestGame.Ok("set UISettingsHelper.inputNewName.text " + title);
			TestGame.Ok("call UISettingsHelper.SaveGame");
		}

		static bool InWorld()
		{
			// The scene, the game state and the user player are checked together, so a wait ends
			// only once a loaded game has all three in place, not at the scene switch alone.
			return SceneManager.GetActiveScene().name == "World" && Global.gameState == Global.GameStateEnum.World && Global.userPlayer != null;
		}

		[Fact]
		public void InGamePanelSavesUnderANameOverTheSelectedFileAndLoadsIt()
		{
			NewGameWithCity();
			SaveAs("Panel");
			// Saving leaves the panel open, so the state stays Settings until CloseUISettings.
			Assert.Equal(Global.GameStateEnum.Settings, Global.gameState);
			string file = Global.savedGameFolder + "Panel.myciv";
			Assert.Equal("Panel", File.ReadLines(file).First());
			Assert.Equal("Game saved : Panel", Get("UISettingsHelper.txtLog.text"));

			// Selecting the row clears the name; saving again writes over that file.
			Global.userPlayer.gold = 77;
			// Taken after gold is set to 77, so it describes what the overwrite below must store.
			string saved = Describe();
			Pick("Panel");
			// Picking an existing row empties the name field, so the next SaveGame writes to the
			// selected file rather than a new name.
			Assert.Equal("", Get("UISettingsHelper.inputNewName.text"));
			Assert.Equal("True", Get("UISettingsHelper.buttonLoadGame.interactable"));
			TestGame.Ok("call UISettingsHelper.SaveGame");
			TestGame.Ok("call HexWorld.CloseUISettings");
			Assert.Equal(Global.GameStateEnum.World, Global.gameState);
			Assert.Equal("False", Get("HexWorld.uiSettingsObject.activeSelf"));

			// Loading it from the panel leaves this game for the saved one, gold 77 included.
			Global.userPlayer.gold = 5;
			// Gold was changed after the last save, so a load that kept the running game would
			// show 5, not 77.
			TestGame.Ok("call HexWorld.ShowUISettings");
			Pick("Panel");
			TestGame.Ok("call UISettingsHelper.LoadGame");
			// Loading switches scenes over several frames, so the test waits instead of checking
			// at once.
			Assert.True(TestGame.RunUntil(InWorld));
			Assert.Equal(saved, Describe());
		}

		[Fact]
		public void ContinueFromTheMenuRestoresTurnPlayersGoldCitiesAndUnits()
		{
			NewGameWithCity();
			for (int turn = 0; turn < 3; turn++)
			{
				// Each end of turn runs over frames. Waiting until isEndOfTurn clears and the
				// state is World again keeps the next call from landing inside an unfinished turn.
				TestGame.Ok("call HexWorld.DoEndOfTurn");
				Assert.True(TestGame.RunUntil(() => !HexWorld.instance.isEndOfTurn && Global.gameState == Global.GameStateEnum.World));
			}
			SaveAs("Continue");
			string saved = Describe();
			TestGame.Ok("call HexWorld.QuitGame");
			Engine.RunFrames(3);

			TestGame.Ok("call UIMainMenu.ShowContinueMenu");
			// Nothing is selected when the continue list opens, so loading stays disabled until a
			// row is picked.
			Assert.Equal("False", Get("UIMainMenu.buttonLoadGame.interactable"));
			Pick("Continue");
			Assert.Equal("True", Get("UIMainMenu.buttonLoadGame.interactable"));
			TestGame.Ok("call UIMainMenu.LoadGame");
			Assert.True(TestGame.RunUntil(InWorld));
			Assert.Equal(saved, Describe());
			// Three ends of turn from turn 1 give turn 4, and the label shows the loaded turn.
			Assert.Equal("TURN : 4", Get("HexWorld.txtTurn.text"));
		}

		[Fact]
		public void MenuListsAutosavesFirstAndRefusesANewerSave()
		{
			TestGame.LoadMenu();
			// The menu was loaded once before these files are written. The second load inside the
			// try builds its list with both files present.
			File.WriteAllLines(Global.savedGameFolder + "Newer.myciv", new[] { "A newer one", "9.5" });
			File.WriteAllLines(Global.savedGameFolder + "Zauto.myciv", new[] { "Autosave Turn 9", Global.saveGameVersion.ToString() });
			try
			{
				TestGame.LoadMenu();
				string[] titles = Object.FindObjectOfType<UIMainMenu>().lstSavedGamesObject.GetComponentsInChildren<SaveGameInfoHelper>(true).Select(r => r.txtFileName.text).ToArray();
				Assert.Contains("Autosave Turn 9", titles);
				// All autosave titles are counted, and so is the run of them at the front. The two
				// counts are equal only when no autosave comes after another kind of save.
				Assert.Equal(titles.Count(t => t.StartsWith("Autosave")), titles.TakeWhile(t => t.StartsWith("Autosave")).Count());
				Pick("A newer one");
				TestGame.Ok("call UIMainMenu.LoadGame");
				Engine.RunFrames(5);
				// The refusal shows in the menu's message box, and the scene stays the main menu.
				Assert.Equal("True", Get("UIMainMenu.uiMessageBoxObject.activeSelf"));
				Assert.Equal("This saved game comes from a newer version.", Get("UIMainMenu.messageBoxHelper.txtMessage.text"));
				Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
			}
			finally
			{
				// Both seeds are removed even on failure, because every test of the run shares the
				// persistent data folder and others count its rows.
				File.Delete(Global.savedGameFolder + "Newer.myciv");
				File.Delete(Global.savedGameFolder + "Zauto.myciv");
			}
		}

		[Fact]
		public void DeleteAsksFirstAndRemovesTheFileOnlyOnYes()
		{
			TestGame.LoadMenu();
			string file = Global.savedGameFolder + "Doomed.myciv";
			File.WriteAllLines(file, new[] { "Doomed", "0.26" });
			TestGame.LoadMenu();
			// The count is read after the reload, so it includes Doomed and any save left in the
			// shared folder by earlier tests.
			int rows = Global.savedGames.Count;
			Pick("Doomed");
			TestGame.Ok("call UIMainMenu.DeleteSelectedFile");
			Assert.Equal("Are you sure you want to delete the file Doomed ?", Get("UIMainMenu.inputBox.txtMessage.text"));
			TestGame.Ok("click UIMainMenu.inputBox.btnNo");
			// Answering No keeps both the file and its row.
			Assert.True(File.Exists(file));
			Assert.Equal(rows.ToString(), Get("UIMainMenu.lstSavedGamesObject.transform.childCount"));

			TestGame.Ok("call UIMainMenu.DeleteSelectedFile");
			TestGame.Ok("click UIMainMenu.inputBox.btnYes");
			// The removal and the list refresh are checked one frame after Yes.
			Engine.RunFrame();
			Assert.False(File.Exists(file));
			Assert.Equal((rows - 1).ToString(), Get("UIMainMenu.lstSavedGamesObject.transform.childCount"));
		}

		/// <summary>The Dropbox folder of that name (a folder under the persistent data path), holding one other file.</summary>
		static string DropBoxFolder(string name)
		{
			string folder = Path.Combine(Application.persistentDataPath, "DropBox", name);
			Directory.CreateDirectory(folder);
			// The extra text file makes the single-row check in OpenDropBoxSave show that files
			// other than saves are left out of the listing.
			File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a save");
			return folder;
		}

		/// <summary>From a new menu, lists the Dropbox root, opens the folder and selects its only save.</summary>
		static void OpenDropBoxSave(string folder, string file)
		{
			TestGame.LoadMenu();
			TestGame.Ok("call UIMainMenu.OpenDropBox");
			Engine.RunFrames(2);
			// The Dropbox log shows where the browser is: "/" at the root, then "/" plus the
			// folder, then the picked file's name. Each listing is given two frames.
			Assert.Equal("/", Get("UIMainMenu.dropBoxLog.text"));
			Pick(folder);
			Engine.RunFrames(2);
			Assert.Equal("/" + folder, Get("UIMainMenu.dropBoxLog.text"));
			Assert.Equal("1", Get("UIMainMenu.lstSavedGamesObject.transform.childCount"));
			Pick(file);
			Assert.Equal(file, Get("UIMainMenu.dropBoxLog.text"));
		}

		[Fact]
		public void DropBoxSaveIsDownloadedAndLoaded()
		{
			NewGameWithCity();
			string saved = Describe();
			// Saved straight into the folder through HexWorld.SaveGame with a path and a title,
			// without the panel.
			HexWorld.instance.SaveGame(Path.Combine(DropBoxFolder("Cloud"), "Cloud.myciv"), "Cloud");
			OpenDropBoxSave("Cloud", "Cloud.myciv");
			TestGame.Ok("call UIMainMenu.LoadGame");
			Assert.True(TestGame.RunUntil(InWorld));
			// A Dropbox load leaves a copy of the file in the temporary Dropbox folder.
			Assert.True(File.Exists(Global.savedGameTempDropBoxFolder + "Cloud.myciv"));
			Assert.Equal(saved, Describe());
		}

		[Fact]
		public void InGamePanelSavesOverADropBoxFileThatTheMenuLoadsBack()
		{
			NewGameWithCity();
			// Seeded with only a title and a version line. The panel's save below replaces it with
			// the running game.
			File.WriteAllLines(Path.Combine(DropBoxFolder("Shared"), "Shared.myciv"), new[] { "Shared", "0.26" });
			TestGame.EndTurn();
			// After one end of turn, the saved turn differs from the first turn that a fresh game
			// would show.
			int turn = Global.turnNumber;
			TestGame.Ok("call HexWorld.ShowUISettings");
			TestGame.Ok("call UISettingsHelper.OpenDropBox");
			Engine.RunFrames(2);
			Pick("Shared");
			Engine.RunFrames(2);
			Pick("Shared.myciv");
			TestGame.Ok("call UISettingsHelper.SaveGame");
			Engine.RunFrames(3);
			// For a Dropbox target the log names the file, not a title. The listing still holds
			// one save, so the file was overwritten rather than added beside it.
			Assert.Equal("Game saved : Shared.myciv", Get("UISettingsHelper.txtLog.text"));
			Assert.Equal("1", Get("UISettingsHelper.lstSavedGamesObject.transform.childCount"));

			OpenDropBoxSave("Shared", "Shared.myciv");
			TestGame.Ok("call UIMainMenu.LoadGame");
			Assert.True(TestGame.RunUntil(InWorld));
			Assert.Equal(turn, Global.turnNumber);
		}

		[Fact]
		public void DropBoxDeleteRemovesTheFileThereAndAFailedDownloadIsShownAndLogged()
		{
			TestGame.LoadMenu();
			string folder = DropBoxFolder("Old");
			File.WriteAllLines(Path.Combine(folder, "Gone.myciv"), new[] { "Gone", "0.26" });
			OpenDropBoxSave("Old", "Gone.myciv");
			// The file is removed after it has been listed and picked, so the failure comes at the
			// download.
			File.Delete(Path.Combine(folder, "Gone.myciv"));
			TestGame.Ok("call UIMainMenu.LoadGame");
			Engine.RunFrames(2);
			// The failure is shown with the folder path in the Dropbox log, written to the error
			// log file, and the loading panel is hidden again.
			Assert.Equal("Download Failure : File not found : /Old/Gone.myciv", Get("UIMainMenu.dropBoxLog.text"));
			Assert.Contains("DropBoxDownload Failure : File not found", File.ReadAllText(Global.errorLogFile));
			Assert.Equal("False", Get("UIMainMenu.panLoading.activeSelf"));

			File.WriteAllLines(Path.Combine(folder, "Old.myciv"), new[] { "Old", "0.26" });
			OpenDropBoxSave("Old", "Old.myciv");
			TestGame.Ok("call UIMainMenu.DeleteSelectedFile");
			TestGame.Ok("click UIMainMenu.inputBox.btnYes");
			Engine.RunFrames(2);
			Assert.False(File.Exists(Path.Combine(folder, "Old.myciv")));
			// The folder lists no save afterwards, because the deleted one was its only save.
			Assert.Equal("0", Get("UIMainMenu.lstSavedGamesObject.transform.childCount"));
		}

		/// <summary>Crashes HexWorld.Update (a unit said to move, none is), answers the report question with that button, checks both saves and the way back to the menu; returns what was logged.</summary>
		static string CrashAndAnswer(string button)
		{
			NewGameWithCity();
			// Existing error saves are recorded so that the one this crash writes can be singled
			// out. The old crash autosave is deleted so its title check reads this run's file.
			string[] before = Directory.GetFiles(Global.savedGameError);
			File.Delete(Global.savedGameFolder + "AutoSaveCrash.myciv");
			HexWorld.instance.unitIsMoving = true;
			Engine.RunFrame();
			Assert.Equal("The game has crashed. Send the error report ?", Get("HexWorld.inputBoxHelper.txtMessage.text"));
			// The crash writes a save titled CrashedGame into the error folder before the user
			// answers.
			Assert.Equal("CrashedGame", File.ReadLines(Assert.Single(Directory.GetFiles(Global.savedGameError).Except(before))).First());
			string log = "";
			Application.LogCallback onLog = (text, trace, type) => log += text;
			// The handler is attached only around the click, so it collects only what the answer
			// logs.
			Application.logMessageReceived += onLog;
			TestGame.Ok("click HexWorld.inputBoxHelper." + button);
			Application.logMessageReceived -= onLog;
			// Both answers lead to the AutoSaveCrash save and a message naming it. Ok then returns
			// to the main menu.
			Assert.Equal("AutoSave Crash", File.ReadLines(Global.savedGameFolder + "AutoSaveCrash.myciv").First());
			Assert.Equal("The game was saved in AutoSaveCrash.", Get("HexWorld.inputBoxHelper.txtMessage.text"));
			TestGame.Ok("click HexWorld.inputBoxHelper.btnOk");
			Assert.True(TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu"));
			return log;
		}

		[Fact]
		public void CrashIsSavedAndOnYesTheReportIsPosted()
		{
			// The report's host is a placeholder: the post fails and the failure is only logged.
			Assert.StartsWith("Api Error : ", CrashAndAnswer("btnYes"));
		}

		[Fact]
		public void CrashReportRefusedIsNotPostedButTheGameStillSaved()
		{
			Assert.DoesNotContain("Api Error", CrashAndAnswer("btnNo"));
		}

		[Fact]
		public void AfterLoadingTheUnitsAwaitingOrdersAreTheIdleOnesNotCarriedOnes()
		{
			// A first-turn save: the settler waits, no end of turn has made the notification yet.
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			HexWorld world = HexWorld.instance;
			// The map is generated fresh, so any ocean hex serves, and the first one found is
			// used.
			HexData sea = world._hexes.Cast<HexData>().First(h => h.biome == BiomeEnum.Ocean);
			Unit ship = world.PlaceUnit(UnitTypeEnum.Trireme, sea.worldPosition, Global.userPlayer);
			Unit passenger = world.PlaceUnit(UnitTypeEnum.Warrior, sea.worldPosition, Global.userPlayer);
			// Boarded as a move onto the transport's hex does.
			ship.transportedUnits.Add(passenger);
			// The passenger is linked to the ship both ways, hidden and taken off the hex's unit
			// list. The load must rebuild this state.
			passenger.transportedInUnit = ship;
			passenger.unityMainObject.SetActive(false);
			sea.units.Remove(passenger);
			SaveAs("Boarded");
			TestGame.Ok("call HexWorld.CloseUISettings");
			TestGame.Ok("call HexWorld.QuitGame");
			Engine.RunFrames(3);
			// Pick also searches inactive objects, so the row is found without opening the
			// continue menu.
			Pick("Boarded");
			TestGame.Ok("call UIMainMenu.LoadGame");
			Assert.True(TestGame.RunUntil(InWorld));

			world = HexWorld.instance;
			// Exactly one loaded unit is carried, and its object stays hidden after loading.
			Unit carried = Global.userPlayer.units.Single(u => u.transportedInUnit != null);
			Assert.False(carried.unityMainObject.activeSelf);
			// The units awaiting orders are the settler and the ship, in that order; the carried
			// warrior is left out.
			Assert.Equal(new[] { UnitTypeEnum.Settler, UnitTypeEnum.Trireme }, world.lstUnitsNoAction.Select(u => u.type.type));
			// The units-without-orders notice exists right after loading, although no end of turn
			// has run.
			Assert.Equal("UnitNoAction", Get("HexWorld.notificationHelper.gridNotification.transform.children.0.gameObject.UINotificationButton.type"));
		}
	}
}
