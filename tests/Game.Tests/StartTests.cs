using System;
using System.IO;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The start as a user sees it: the main menu, then a new game up to its first turn.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void NewGameReachesTheFirstTurn()
		{
			if (Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") == null)
				Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "hexgame-tests-" + Guid.NewGuid().ToString("N")));
			Engine.Reset();
			SceneTable.Register();
			SceneManager.LoadScene("MainMenu");
			Engine.RunFrames(3);

			// The menu: version texts, the civilizations listed with the first selected.
			Assert.Equal("v" + Global.version, Commands.Run("get UIMainMenu.txtVersionMain.text"));
			Assert.Equal(Enum.GetNames(typeof(CivilizationEnum)).Length, Global.civilizations.Count);
			Assert.NotNull(Global.civSelected);

			Assert.Equal("ok", Commands.Run("call UIMainMenu.SetWorldSize 0"));
			Assert.Equal("ok", Commands.Run("call UIMainMenu.SetNumAI 2"));
			Assert.Equal("ok", Commands.Run("call UIMainMenu.StartGame"));
			for (int i = 0; i < 3000 && Global.userPlayer == null; i++)
				Engine.RunFrame();

			// The World scene asks the player's name; it is typed and confirmed.
			Assert.Equal("World", SceneManager.GetActiveScene().name);
			Assert.Equal("True", Commands.Run("get HexWorld.inputBoxObject.activeSelf"));
			Assert.Equal("ok", Commands.Run("set UIInputBoxHelper.inputField.text Alice"));
			Assert.Equal("ok", Commands.Run("click UIInputBoxHelper.btnOk"));
			Engine.RunFrames(5);

			// The first turn: the name kept, one settler on land per player, the gold shown.
			Assert.Equal("Alice", Global.userPlayer.name);
			Assert.Equal(3, Global.players.Count);
			foreach (Player player in Global.players)
			{
				Assert.Single(player.units);
				Assert.Equal(UnitTypeEnum.Settler, player.units[0].type.type);
			}
			BiomeEnum biome = Global.userPlayer.units[0].unitHexData.biome;
			Assert.NotEqual(BiomeEnum.Ocean, biome);
			Assert.NotEqual(BiomeEnum.Lake, biome);
			Assert.Equal("False", Commands.Run("get HexWorld.inputBoxObject.activeSelf"));
			Assert.Equal(1, Global.turnNumber);
			Assert.NotEqual("", Commands.Run("get HexWorld.txtGold.text"));
		}
	}
}
