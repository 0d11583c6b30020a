using System;
using System.Collections.Generic;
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
using Xunit.Abstractions;

namespace Game.Tests
{
	public class SaveGameTests
	{
		readonly ITestOutputHelper output;
		public SaveGameTests(ITestOutputHelper output) { this.output = output; }

		static string Get(string path)
		{
			return Commands.Run("get " + path);
		}

		static List<string> Snapshot()
		{
			List<string> s = new List<string>();
			HexWorld w = HexWorld.instance;
			s.Add("turn " + Global.turnNumber + " city " + Global.currentCityId + " unit " + Global.currentUnitId + " txt " + Get("HexWorld.txtTurn.text") + " gold " + Get("HexWorld.txtGold.text"));
			foreach (Player p in Global.players)
			{
				s.Add("P " + p.name + " gold " + p.gold + " civ " + p.civilization?.race + " col " + p.color + " ctl " + p.control + " search " + p.searchPoint + " cur " + p.currentSearch?.type + " dir " + p.techDirection + " war " + p.isAtWar + " cap " + p.capital?.id
					+ " ab " + string.Join(",", p.abilities.Select(a => a.ability + "=" + a.value)) + " age " + p.civilizationAge?.age + " gpt " + p.goldPerTurn + " spt " + p.searchPointPerTurn);
				s.Add("  techs " + string.Join(",", p.technologies.Select(t => t.type).OrderBy(t => t)));
				s.Add("  dipl " + string.Join(",", p.diplomacy.Select(d => d.player.name + "=" + d.diplomacy + "/" + d.lastCommunication)));
				foreach (City c in p.cities)
					s.Add("  C " + c.id + " " + c.name + " " + c.position.x + "," + c.position.y + " size " + c.size + " hp " + c.hp + " f " + c.totalFood + " p " + c.totalProduction + " cu " + c.totalCulture + " cons " + c.constructType + "/" + c.buildingInConstruction?.type + "/" + c.unitInConstruction?.type
						+ " manage " + c.manage + " cap " + c.isCapital + " food " + c.food + " prod " + c.production + " gold " + c.gold + " search " + c.search
						+ " owned " + string.Join(" ", c.ownedTerrains.Select(h => h.worldPosition.x + "," + h.worldPosition.y)) + " working " + string.Join(" ", c.workingTerrains.Select(h => h.worldPosition.x + "," + h.worldPosition.y))
						+ " b " + string.Join(",", c.buildings.Select(b => b.type.type)) + " units " + string.Join(",", c.units.Select(u => u.id)));
				foreach (Unit u in p.units)
					s.Add("  U " + u.id + " " + u.type.type + " " + u.name + " " + u.position.x + "," + u.position.y + " hp " + u.currentHitPoints + "/" + u.hitPoints + " mp " + u.currentMovePoints + "/" + u.movePoints + " act " + u.currentAction + " tgt " + u.targetPosition + " orig " + u.origin?.id + " hex " + (u.unitHexData == null ? "null" : u.unitHexData.worldPosition.x + "," + u.unitHexData.worldPosition.y) + " onhex " + w.GetHexData(u.position).units.Contains(u));
				s.Add("  tac " + p.tacticals.Count);
			}
			int vis = 0, fog = 0, terr = 0, urb = 0, own = 0;
			string biomes = "";
			for (int y = 0; y < w._hexes.GetLength(1); y++)
				for (int x = 0; x < w._hexes.GetLength(0); x++)
				{
					HexData h = w._hexes[x, y];
					if (h.visibility == HexVisibility.Visible) vis++;
					if (h.visibility == HexVisibility.FogOfWar) fog++;
					if (h.terrainImprovement != null) terr++;
					if (h.urbanImprovement != null) urb++;
					if (h.territory != null) own++;
					biomes += (int)h.biome;
				}
			s.Add("vis " + vis + " fog " + fog + " terr " + terr + " urb " + urb + " own " + own + " biomes " + biomes.GetHashCode());
			s.Add("notif " + string.Join(",", Enumerable.Range(0, w.notificationHelper.gridNotification.transform.childCount).Select(i => w.notificationHelper.gridNotification.transform.GetChild(i).GetComponent<UINotificationButton>().type)) + " trades " + w.allCommExchanges.Count);
			return s;
		}

		[Fact]
		public void Explore()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 2");
			output.WriteLine(Commands.Run("call HexWorld.UnitAction_City"));
			output.WriteLine(Commands.Run("call HexWorld.GoOutFromCity"));
			for (int t = 0; t < 25; t++)
			{
				output.WriteLine(Commands.Run("call HexWorld.DoEndOfTurn"));
				TestGame.RunUntil(() => !HexWorld.instance.isEndOfTurn, 600);
				Engine.RunFrames(3);
			}
			List<string> before = Snapshot();
			TestGame.Ok("call HexWorld.ShowUISettings");
			TestGame.Ok("set UISettingsHelper.inputNewName.text Trip");
			TestGame.Ok("call UISettingsHelper.SaveGame");
			output.WriteLine(string.Join("\n", File.ReadAllText(Path.Combine(Global.savedGameFolder, "Trip.myciv")).Split((char)10).Where(l => l.Length < 300)));
			TestGame.Ok("call UISettingsHelper.lstSavedGamesObject.transform.children.0.gameObject.SaveGameInfoHelper.toggle.set_isOn true");
			Commands.Run("set UISettingsHelper.lstSavedGamesObject.transform.children.0.gameObject.SaveGameInfoHelper.toggle.isOn true");
			TestGame.Ok("call UISettingsHelper.lstSavedGamesObject.transform.children.0.gameObject.SaveGameInfoHelper.Select");
			TestGame.Ok("call UISettingsHelper.LoadGame");
			for (int f = 0; f < 200; f++) { Engine.RunFrame(); if (Global.players.Count > 1) output.WriteLine(f + " " + Global.gameState + " " + Global.players[1].gold + " " + (Global.players[1].cities.Count > 0 ? Global.players[1].cities[0].totalProduction : -1)); }
			Assert.True(TestGame.RunUntil(() => HexWorld.instance != null && Global.gameState == Global.GameStateEnum.World && Global.userPlayer != null, 3000));
			Engine.RunFrames(3);
			List<string> after = Snapshot();
			for (int i = 0; i < Math.Max(before.Count, after.Count); i++)
			{
				string b = i < before.Count ? before[i] : "";
				string a = i < after.Count ? after[i] : "";
				output.WriteLine((a == b ? "= " : "B ") + b);
				if (a != b) output.WriteLine("A " + a);
			}
			Assert.Equal(before, after);
		}
	}
}
