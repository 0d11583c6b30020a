using System;
using System.IO;
using DalreLor.MyCiv;
using DalreLor.Shared.Hex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Starts the program as the player does: the scene table, the "MainMenu" scene, and a new game up to its first turn.
	/// Global's static constructor reads the persistent data path once, so it is set here before anything touches Global.
	/// </summary>
	public static class TestGame
	{
		/// <summary>The persistent data folder shared by every test of this run.</summary>
		public static readonly string dataPath = Path.Combine(Path.GetTempPath(), "hexgame-tests-" + Guid.NewGuid().ToString("N"));

		static TestGame()
		{
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
		}

		/// <summary>Clears the engine and loads the main menu.</summary>
		public static void LoadMenu()
		{
			Engine.Reset();
			SceneTable.Register();
			SceneManager.LoadScene("MainMenu");
			Engine.RunFrames(3);
		}

		/// <summary>Runs frames until the condition holds (at most max frames); true when it holds.</summary>
		public static bool RunUntil(Func<bool> condition, int max = 200000)
		{
			for (int i = 0; i < max && !condition(); i++)
				Engine.RunFrame();
			return condition();
		}

		/// <summary>
		/// Ends the turn as the button does and runs frames until it is over (each AI player's turn lasts at least
		/// 100 ms of real time, so the number of frames varies); a computer player's proposal holds the turn until its window closes.
		/// </summary>
		public static void EndTurn()
		{
			Ok("call HexWorld.DoEndOfTurn");
			Assert.True(RunUntil(() =>
			{
				if (HexWorld.instance != null && HexWorld.instance.diplomacyObject.activeSelf)
					HexWorld.instance.HideDiplomacy();
				return HexWorld.instance == null || !HexWorld.instance.isEndOfTurn;
			}));
		}

		/// <summary>Runs a player command and checks that it answered "ok".</summary>
		public static void Ok(string command)
		{
			Assert.Equal("ok", Commands.Run(command));
		}

		/// <summary>
		/// From the main menu, runs the given menu commands (e.g. "call UIMainMenu.SetNumAI 2"), starts a new game,
		/// waits for the name prompt and answers it: the first turn is shown.
		/// </summary>
		public static void NewGame(params string[] menuCommands)
		{
			LoadMenu();
			Ok("call UIMainMenu.SetWorldSize 0");
			foreach (string command in menuCommands)
				Ok(command);
			Ok("call UIMainMenu.StartGame");
			Assert.True(RunUntil(() => Global.userPlayer != null && Commands.Run("get HexWorld.inputBoxObject.activeSelf") == "True"));
			// The user answers a frame after the prompt shows (the camera scripts enabled with it have started then).
			Engine.RunFrame();
			Ok("set UIInputBoxHelper.inputField.text Alice");
			Ok("click UIInputBoxHelper.btnOk");
			Engine.RunFrames(5);
		}
	}
}
