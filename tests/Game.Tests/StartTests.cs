using System;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex.Generator;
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
			// The menu: version texts, the civilizations listed with the first selected.
			TestGame.LoadMenu();
			Assert.Equal("v" + Global.version, Commands.Run("get UIMainMenu.txtVersionMain.text"));
			Assert.Equal(Enum.GetNames(typeof(CivilizationEnum)).Length, Global.civilizations.Count);
			Assert.NotNull(Global.civSelected);

			// A new game with two computer players: the map is made, the name asked, typed and confirmed.
			TestGame.NewGame("call UIMainMenu.SetNumAI 2");
			Assert.Equal("World", SceneManager.GetActiveScene().name);

			// The first turn: the name kept, the prompt closed, one settler on land per player, the gold shown.
			Assert.Equal("Alice", Global.userPlayer.name);
			Assert.Equal("False", Commands.Run("get HexWorld.inputBoxObject.activeSelf"));
			Assert.Equal(1, Global.turnNumber);
			Assert.Equal(3, Global.players.Count);
			foreach (Player player in Global.players)
			{
				Assert.Single(player.units);
				Assert.Equal(UnitTypeEnum.Settler, player.units[0].type.type);
			}
			BiomeEnum biome = Global.userPlayer.units[0].unitHexData.biome;
			Assert.NotEqual(BiomeEnum.Ocean, biome);
			Assert.NotEqual(BiomeEnum.Lake, biome);
			Assert.Equal("0 (+0)", Commands.Run("get HexWorld.txtGold.text"));
		}
	}
}
