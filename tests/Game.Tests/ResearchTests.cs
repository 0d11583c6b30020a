using System.Collections.Generic;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;
using static DalreLor.Shared.Game.TechnologyTypeEnum;

namespace Game.Tests
{
	/// <summary>
	/// Research: the technology screen, the points each end of turn adds, and what a finished technology gives.
	/// </summary>
	public class ResearchTests
	{
		static List<TechnologyTypeEnum> Available(Player player)
		{
			return player.GetAvailableSearches().ConvertAll(t => t.type);
		}

		[Fact]
		public void ChosenResearchGrowsEachTurnAndItsEndUnlocksAndReopensTheScreen()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			TestGame.Ok("call HexWorld.GoToNextUnit");
			TestGame.Ok("click City/");
			TestGame.Ok("call HexWorld.GoOutFromCity");
			Player player = Global.userPlayer;

			// The screen lists what Agriculture leads to, with the turns at the palace's 2 points a turn.
			TestGame.Ok("call HexWorld.OpenTechnologyUI");
			Assert.Equal("True", Commands.Run("get HexWorld.technologyUIObject.activeSelf"));
			Assert.Equal("4", Commands.Run("get TechnologyUIHelper.lstTechnologies.transform.childCount"));
			Assert.Equal("Pottery (18 turns)", Commands.Run("get Pottery/Text.text"));
			TestGame.Ok("click Pottery/Button");
			TestGame.Ok("call HexWorld.CloseTechnologyUI");
			Assert.Equal("False", Commands.Run("get HexWorld.technologyUIObject.activeSelf"));
			Assert.Equal("Pottery (18 turns)", Commands.Run("get HexWorld.txtSearch.text"));

			TestGame.EndTurn();
			Assert.Equal(2, player.searchPoint);
			Assert.Equal("Pottery (17 turns)", Commands.Run("get HexWorld.txtSearch.text"));

			// The last points: Pottery is earned with the surplus kept, and the screen opens on what it leads to.
			player.searchPoint = 34;
			TestGame.EndTurn();
			Assert.Equal(1, player.searchPoint);
			Assert.Contains(player.technologies, t => t.type == Pottery);
			Assert.Equal("True", Commands.Run("get HexWorld.technologyUIObject.activeSelf"));
			Assert.Equal("Writing (30 turns)", Commands.Run("get Writing/Text.text"));
			TestGame.Ok("click Writing/Button");
			TestGame.Ok("call HexWorld.CloseTechnologyUI");

			// Writing reaches the next age; the city screen lists the Granary and the Library.
			player.searchPoint = 59;
			TestGame.EndTurn();
			Assert.Equal(CivilizationAgeEnum.Classical, player.civilizationAge.age);
			TestGame.Ok("call HexWorld.CloseTechnologyUI");
			TestGame.Ok("call HexWorld.SelectCity city(Clone)");
			GameObject grid = HexWorld.instance._inCityUIHelper.gridBuildingConstruction;
			string[] listed = grid.GetComponentsInChildren<Text>(true).Select(t => t.text).ToArray();
			Assert.Contains(listed, t => t.StartsWith("Granary("));
			Assert.Contains(listed, t => t.StartsWith("Library("));
		}

		[Fact]
		public void ResearchRules()
		{
			TestGame.NewGame();
			HexWorld world = HexWorld.instance;
			Player player = new Player("B", new Race(), Color.red, PlayerControlEnum.IA);

			// Only what a known technology leads to, once, and only when every required technology is known.
			world.GetTechnologyType(Archery).leadsTo.Add(Writing);
			world.GetTechnologyType(Writing).requiredTechs.Add(Archery);
			Assert.Equal(new[] { Pottery, AnimalHusbandry, Mining, Archery }, Available(player));
			player.EarnTechnology(Pottery);
			Assert.DoesNotContain(Writing, Available(player));
			player.EarnTechnology(Archery);
			Assert.Equal(new[] { AnimalHusbandry, Mining, Writing }, Available(player));

			// A known technology unlocks nothing twice; a wonder built elsewhere is not unlocked.
			Global.uniqueBuildings.Add(world.GetBuildingType(BuildingTypeEnum.Library));
			player.EarnTechnology(Archery);
			player.EarnTechnology(Writing);
			player.EarnTechnology(Mining);
			Assert.Single(player.availableUnits, u => u.type == UnitTypeEnum.Archer);
			Assert.DoesNotContain(player.availableBuildings, b => b.type == BuildingTypeEnum.Library);
			Assert.Contains(player.terrainImprovements, i => i.type == TerrainImprovementTypeEnum.Mine);

			// The age only moves forward: Mining, an Ancient technology, came after Writing.
			Assert.Equal(CivilizationAgeEnum.Classical, player.civilizationAge.age);

			// Turns left: a partial turn counts as one; no points a turn or no technology shows 0.
			player.searchPointPerTurn = 7;
			player.searchPoint = 20;
			Assert.Equal(3, world.GetNumTurnsToSearchTechnology(player, world.GetTechnologyType(Pottery)));
			Assert.Equal(0, world.GetNumTurnsToSearchTechnology(player, null));
			player.searchPointPerTurn = 0;
			Assert.Equal(0, world.GetNumTurnsToSearchTechnology(player, world.GetTechnologyType(Pottery)));

			// Without a chosen research the end of turn adds no points.
			Global.userPlayer.searchPointPerTurn = 5;
			TestGame.EndTurn();
			Assert.Equal(0, Global.userPlayer.searchPoint);
		}
	}
}
