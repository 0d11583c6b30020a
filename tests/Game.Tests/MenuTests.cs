/*
 * Drives the main menu through console command strings ("call", "get", "set") and checks the
 * results as text or through Global state. It covers the lobby panels and player cap, the new
 * world's size, players, fog and climate, and the civilization's points, abilities and colour. It
 * also covers the settings saved to Global.savedGameConfig and the language choice. Each test
 * first loads the menu or starts a game, and the tests that write settings delete the config file
 * in a finally block so a later load starts from the defaults.
 */
using System.IO;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The main menu's jobs through UIMainMenu's handlers: the panels and the lobby, the new world's settings, the civilization,
	/// the display and sound settings, and the language. Tests that change the settings delete Config.dat at the end.
	/// </summary>
	public class MenuTests
	{
		/// <summary>
		/// The console returns every value as a string, so assertions compare against texts such as
		/// "True" or "8".
		/// </summary>
		static string Get(string path)
		{
			return Commands.Run("get " + path);
		}

		[Fact]
		public void PanelsLeadToTheLobbyWhichTakesUpToEightPlayers()
		{
			TestGame.LoadMenu();
			TestGame.Ok("call UIMainMenu.ShowMultiPlayerMenu");
			TestGame.Ok("call UIMainMenu.ShowCreateJoinParty");
			TestGame.Ok("call UIMainMenu.ShowCreateParty");
			Assert.Equal("True", Get("UIMainMenu.panCreateParty.activeSelf"));
			Assert.Equal("False", Get("UIMainMenu.panCreateJoinParty.activeSelf"));
			Assert.Equal("False", Get("UIMainMenu.panMain.activeSelf"));

			// Five rounds of one AI and one human would make ten players, but the count stops at
			// 8. Because AI and human alternate, child 0 is an AI and child 1 is "Human".
			for (int i = 0; i < 5; i++)
			{
				TestGame.Ok("call UICreateParty.AddAIPlayer");
				TestGame.Ok("call UICreateParty.AddHumanPlayer");
			}
			Engine.RunFrame();
			Assert.Equal("8", Get("UICreateParty.txtNumPlayers.text"));
			Assert.Equal("8", Get("UICreateParty.gridPlayers.transform.childCount"));
			Assert.Equal("Human", Get("UICreateParty.gridPlayers.transform.children.1.gameObject.UIPartyPlayerHelper.txtName.text"));
			TestGame.Ok("call UICreateParty.ClearPlayers");
			Assert.Equal("0", Get("UICreateParty.txtNumPlayers.text"));
			Assert.Equal("0", Get("UICreateParty.gridPlayers.transform.childCount"));

			TestGame.Ok("call UIMainMenu.ReturnFromCreateParty");
			TestGame.Ok("call UIMainMenu.ShowJoinParty");
			Assert.Equal("True", Get("UIMainMenu.panJoinParty.activeSelf"));
			Assert.Equal("False", Get("UIMainMenu.panCreateJoinParty.activeSelf"));
			TestGame.Ok("call UIMainMenu.ReturnFromJoinParty");
			Assert.Equal("False", Get("UIMainMenu.panJoinParty.activeSelf"));
			Assert.Equal("True", Get("UIMainMenu.panCreateJoinParty.activeSelf"));
		}

		[Fact]
		public void NewWorldHasTheChosenSizeAIPlayersAndFog()
		{
			// Size 1 is the Small map the width check uses, and three AI players plus the human
			// make 4 players.
			TestGame.NewGame("call UIMainMenu.SetWorldSize 1", "call UIMainMenu.SetNumAI 3", "call UIMainMenu.UseFogOfWar false");
			Assert.Equal(4, Global.players.Count);
			// The expected width is 12 hexes for each block, where a block's side is the square
			// root of the size's point count.
			int block = (int)Mathf.Sqrt(Hex.GetNumPointsFromHexMapSize(HexMapSizeEnum.Small));
			Assert.Equal((12 * block).ToString(), Get("HexWorld._worldHexWidth"));
			// Without fog of war every player knows the others from the start.
			Assert.All(Global.players.Skip(1), ai => Assert.Equal(DiplomacyTypeEnum.None, Global.userPlayer.GetDiplomacy(ai)));
		}

		[Fact]
		public void CustomClimateOpensTheBiomeSlidersAndIslandsCapTheClimate()
		{
			TestGame.LoadMenu();
			// Index 5 selects Custom, which unlocks the biome sliders, and index 1 selects Barren,
			// which locks them again.
			TestGame.Ok("call UIMainMenu.SetClimat 5");
			Assert.Equal(HexWorldParam.WorldClimatEnum.Custom, Global.worldParam.worldClimat);
			Assert.Equal("Custom", Get("UIMainMenu.lblClimatSlider.Text.text"));
			Assert.Equal("True", Get("UIMainMenu.sliderTundra.interactable"));
			TestGame.Ok("call UIMainMenu.SetClimat 1");
			Assert.Equal(HexWorldParam.WorldClimatEnum.Barren, Global.worldParam.worldClimat);
			Assert.Equal("False", Get("UIMainMenu.sliderTundra.interactable"));

			// Turning random biomes off switches to islands and lowers the climate slider's
			// maximum from 5 to 3, which puts Custom out of reach.
			TestGame.Ok("call UIMainMenu.SetRandomBiome false");
			Assert.True(Global.worldParam.isIsland);
			Assert.Equal("3", Get("UIMainMenu.sliderClimatObj.Slider.maxValue"));
			TestGame.Ok("call UIMainMenu.SetRandomBiome true");
			Assert.Equal("5", Get("UIMainMenu.sliderClimatObj.Slider.maxValue"));
		}

		[Fact]
		public void CustomClimateSlidersSetTheSharesOfTheNewWorld()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1", "call UIMainMenu.SetClimat 5", "set UIMainMenu.sliderPlain.value 60", "set UIMainMenu.sliderDesert.value 30");
			// Each share is pinned only to a band about 10 wide around the slider value, not to
			// the exact figure.
			Assert.InRange(Global.worldParam.plainPercent, 55, 64);
			Assert.InRange(Global.worldParam.desertPercent, 25, 34);
			Assert.InRange(Global.worldParam.marshPercent, 0, 9);
			Assert.Equal(2, Global.players.Count);
			// Every player, human or AI, must have started with at least one unit.
			Assert.Equal(Global.players.Count, Global.players.Count(p => p.units.Count > 0));
		}

		[Fact]
		public void HumanPlayerHasTheChosenCivilizationAbilitiesAndColour()
		{
			// Item 2 of the drop-down must give Global.civilizations[2], which the assertion below
			// checks.
			TestGame.NewGame("call UICivilizationDropDown.lstItems.transform.children.2.gameObject.UICivilizationHelper.Select",
				"call UIMainMenu.SetMerchantValue 3", "set toggleColorRed/Toggle.isOn true");
			Player human = Global.userPlayer;
			Assert.Equal(Global.civilizations[2], human.civilization);
			Assert.Equal(Color.red, human.color);
			CivilizationAbility merchant = Assert.Single(human.abilities);
			Assert.Equal(CivilizationAbilityEnum.Merchant, merchant.ability);
			Assert.Equal(3, merchant.value);
			// No AI may share the human's race or the red colour.
			Assert.DoesNotContain(Global.players.Skip(1), ai => ai.civilization.race == human.civilization.race || ai.color == Color.red);
		}

		[Fact]
		public void SpendingMoreThanSixPointsBlocksTheStartUntilRefunded()
		{
			TestGame.LoadMenu();
			TestGame.Ok("call UIMainMenu.SetMerchantValue 3");
			Assert.Equal("Merchant: +3 gold", Get("UIMainMenu.txtMerchantValue.text"));
			TestGame.Ok("call UIMainMenu.SetMilitaryTraditionValue true");
			TestGame.Ok("call UIMainMenu.SetWorkerValue 2");
			// Merchant 3 and worker 2 cost 5 points and military tradition costs 2 more, so 7 are
			// spent out of 6 and -1 is left. Dropping merchant to 2 leaves 0, and then dropping
			// military tradition leaves 2.
			Assert.Equal("-1", Get("UIMainMenu.txtCivPoints.text"));
			Assert.Equal("False", Get("UIMainMenu.btnStartGame.interactable"));
			// Zero points left is still a valid choice.
			TestGame.Ok("call UIMainMenu.SetMerchantValue 2");
			Assert.Equal("0", Get("UIMainMenu.txtCivPoints2.text"));
			Assert.Equal("True", Get("UIMainMenu.btnStartGame.interactable"));
			TestGame.Ok("call UIMainMenu.SetMilitaryTraditionValue false");
			Assert.Equal(2, Global.civilizationPoints);
		}

		[Fact]
		public void SettingsAreSavedAtOnceAndShownAtTheNextStart()
		{
			TestGame.LoadMenu();
			try
			{
				TestGame.Ok("call UIMainMenu.SetNbTrees 3");
				TestGame.Ok("call UIMainMenu.SetShadow false");
				TestGame.Ok("call UIMainMenu.SetFogOfWar 1");
				TestGame.Ok("call UIMainMenu.UpdateSoundVolume 20");
				TestGame.Ok("call UIMainMenu.UpdateMusicVolume 0.5");
				// The music volume reaches the audio source at once, before any reload.
				Assert.Equal("0.5", Get("UIMainMenu.audioSource.volume"));
				// Slider value 3 is stored as 18, and the default of 30 shows as slider 5 further
				// down, so the file keeps six times the slider value.
				Assert.Contains("<NbTrees>18</NbTrees>", File.ReadAllText(Global.savedGameConfig));

				// Loading the menu again reads the file back into the controls.
				TestGame.LoadMenu();
				Assert.Equal("3", Get("UIMainMenu.sliderNbTrees.Slider.value"));
				Assert.Equal("False", Get("UIMainMenu.chkShadow.Toggle.isOn"));
				Assert.Equal("1", Get("UIMainMenu.sliderFogOfWar.value"));
				Assert.Equal("20", Get("UIMainMenu.sliderSound.value"));
				Assert.Equal("0.5", Get("UIMainMenu.audioSource.volume"));
			}
			finally
			{
				File.Delete(Global.savedGameConfig);
			}
		}

		[Fact]
		public void DamagedConfigIsRewrittenWithTheDefaults()
		{
			TestGame.LoadMenu();
			// An XML text cut off inside an element cannot be read, so the next load writes the
			// defaults again: 30 trees, shown as slider 5.
			File.WriteAllText(Global.savedGameConfig, "<Config Version=\"0.69\"><NbTrees>");
			TestGame.LoadMenu();
			Assert.Contains("<NbTrees>30</NbTrees>", File.ReadAllText(Global.savedGameConfig));
			Assert.Equal("5", Get("UIMainMenu.sliderNbTrees.Slider.value"));
		}

		[Fact]
		public void LanguageTranslatesTheMenuAndAnotherOneReloadsIt()
		{
			TestGame.LoadMenu();
			try
			{
				TestGame.Ok("call UIMainMenu.SetWorldSize 1");
				// Switching to French retranslates texts built earlier, such as the world size and
				// the merchant label, without a reload.
				TestGame.Ok("call UIMainMenu.SaveLanguage fr");
				Assert.Equal("Moyen", Get("UIMainMenu.txtWorldSize.text"));
				Assert.Equal("Marchand : +0 or", Get("UIMainMenu.txtMerchantValue.text"));
				Assert.Equal("fr", Get("UIMainMenu.imgLanguage.sprite.name"));

				// The next start is in French; the English flag saves and reloads the menu, which starts in English.
				TestGame.LoadMenu();
				Assert.Equal("Marchand : +0 or", Get("UIMainMenu.txtMerchantValue.text"));
				TestGame.Ok("call UIMainMenu.ShowSettingsMenu");
				TestGame.Ok("click FlagEN");
				// The two frames let the save and reload happen before the texts are read.
				Engine.RunFrames(2);
				Assert.Equal("Merchant: +0 gold", Get("UIMainMenu.txtMerchantValue.text"));
				Assert.Equal("True", Get("UIMainMenu.panMain.activeSelf"));
				Assert.Contains("<Language>en</Language>", File.ReadAllText(Global.savedGameConfig));
			}
			finally
			{
				// The French choice is in the saved file, so deleting it keeps later menu loads in
				// the default language.
				File.Delete(Global.savedGameConfig);
			}
		}
	}
}
