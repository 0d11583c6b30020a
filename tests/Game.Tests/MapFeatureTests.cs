using System;
using System.Linq;
using System.Reflection;
using DalreLor.MyCiv;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.UI;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The map screen's aids: notifications, minimap, tooltip, camera, panels, the rewarded ad and the debug switches.
	/// </summary>
	public class MapFeatureTests
	{
		static HexWorld World => HexWorld.instance;

		/// <summary>Runs frames until the camera's glide (to the first unit, or a notice's subject) ends and it is capped.</summary>
		static void Settle()
		{
			Assert.True(TestGame.RunUntil(() => Commands.Run("get CameraHelper._isMoving") == "False"));
			Engine.RunFrame();
		}

		/// <summary>The hex under the middle of the screen, which the camera looks at.</summary>
		static HexData Looked()
		{
			Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0)), out RaycastHit hit);
			return World.GetHexData(World.PixelToHex(hit.point.x, hit.point.z));
		}

		/// <summary>The minimap's colour at the middle of the hex's 8 x 8 sprite (rows 6 pixels apart, odd ones shifted by 4).</summary>
		static Color32 Pixel(HexData hex)
		{
			HexPoint p = hex.worldPosition;
			return ((Texture2D)World.miniMapHelper.miniMap.texture).GetPixel(p.x * 8 + p.y % 2 * 4 + 3, p.y * 6 + 3);
		}

		[Fact]
		public void NoticesLeadToTheirUnitOrCityAndClear()
		{
			TestGame.NewGame();
			Unit settler = Global.userPlayer.units[0];
			Transform grid = World.notificationHelper.gridNotification.transform;
			Assert.False(World.notificationObject.activeSelf);

			// The idle settler is noticed at the end of turn; the window opens, and switches.
			TestGame.EndTurn();
			UINotificationButton idle = Assert.Single(grid.GetComponentsInChildren<UINotificationButton>());
			Assert.Equal(NotificationTypeEnum.UnitNoAction, idle.type);
			Assert.True(World.notificationObject.activeSelf);
			TestGame.Ok("call HexWorld.SwitchNotificationWindow");
			Assert.False(World.notificationObject.activeSelf);
			TestGame.Ok("call HexWorld.SwitchNotificationWindow");

			// Its button selects the settler and brings the camera back to it; it stays for the next idle unit.
			Settle();
			CameraHelper.instance.MoveToPosition(World.HexToPixel3(0, 0));
			Engine.RunFrame();
			Assert.NotSame(settler.unitHexData, Looked());
			idle.GoAndDelete();
			Settle();
			Assert.Same(settler, World.unitSelected);
			Assert.Same(settler.unitHexData, Looked());
			Assert.Equal(1, grid.childCount);
			TestGame.Ok("call HexWorld.ClearNotificationWindow");
			Assert.Equal(0, grid.childCount);

			// The new city's empty queue is noticed; its button opens the city and goes.
			TestGame.Ok("call HexWorld.UnitAction_City");
			TestGame.Ok("call HexWorld.GoOutFromCity");
			TestGame.EndTurn();
			UINotificationButton queue = Assert.Single(grid.GetComponentsInChildren<UINotificationButton>());
			Assert.Equal(NotificationTypeEnum.CityConstructionQueueEmpty, queue.type);
			queue.GoAndDelete();
			Engine.RunFrame();
			Assert.Equal(Global.GameStateEnum.InCity, Global.gameState);
			Assert.Equal(0, grid.childCount);
		}

		[Fact]
		public void MiniMapShowsTheExploredMapAndMovesTheCamera()
		{
			TestGame.NewGame();
			UIMiniMapHelper map = World.miniMapHelper;
			HexData start = Global.userPlayer.units[0].unitHexData;
			Assert.False(map.gameObject.activeSelf);
			TestGame.Ok("call HexWorld.SwitchMiniMap");
			Assert.True(map.gameObject.activeSelf && map.panelMiniMap.activeSelf);

			// The explored land around the settler is painted; the player's units are marked on demand.
			Assert.Equal((Color32)new Color(0, 0.5f, 0), Pixel(start));
			TestGame.Ok("call UIMiniMapHelper.ShowHidePlayerUnits true");
			Assert.Equal((Color32)Color.blue, Pixel(start));

			// A click on the big map's middle, the settler's spot, brings the camera back there from afar and closes the map.
			TestGame.Ok("call UIMiniMapHelper.SwitchMap");
			Assert.True(map.panelBigMap.activeSelf && !map.panelMiniMap.activeSelf);
			Settle();
			CameraHelper.instance.MoveToPosition(World.HexToPixel3(0, 0));
			Engine.RunFrame();
			TestGame.Ok("call UIMiniMapHelper.ClickOnBigMap 512,384");
			Assert.False(map.gameObject.activeSelf);
			Assert.True(Looked().worldPosition.DistanceTo(start.worldPosition) <= 1);
		}

		[Fact]
		public void DoubleTapShowsTheHexTooltip()
		{
			TestGame.NewGame();
			HexData start = Global.userPlayer.units[0].unitHexData;
			Func<string, string> tip = member => Commands.Run("get HexWorld._hexToolTipHelper." + member);
			Settle();

			// A double tap on the settler's hex (mid-screen) shows its terrain, with the resource row if it has one.
			TestGame.Ok("tap 512 384 2");
			Assert.Equal("True", tip("_panel.activeSelf"));
			Assert.Equal(World.translationManager.GetTranslation(start.biome.ToString()), tip("_txtTerrain.text"));
			Assert.Equal(start.resourceType == ResourceTypeEnum.None ? "False" : "True", tip("_imgResource.gameObject.activeSelf"));
			TestGame.Ok("call HexWorld.HideTooltipHelper");
			Assert.Equal("False", tip("_panel.activeSelf"));
		}

		[Fact]
		public void TooltipShowsOnlySeenHexesAndTheirResource()
		{
			TestGame.NewGame();
			GameObject panel = World.hexTooltip.transform.GetChild(0).gameObject;
			Func<Func<HexData, bool>, bool> show = which =>
			{
				Vector3 near = World.HexToPixel3(World._hexes.Cast<HexData>().First(which).worldPosition) + new Vector3(2, 0, 2);
				World.ShowHexTooltip(100, 100, new RaycastHit { point = near });
				return panel.activeSelf;
			};
			Assert.False(show(h => h.visibility != HexVisibility.Visible));
			TestGame.Ok("call HexWorld.HideFogOfWar");
			Assert.True(show(h => h.resourceType != ResourceTypeEnum.None));
			Assert.True(panel.transform.Find("imgResource").gameObject.activeSelf);
		}

		[Fact]
		public void PinchZoomsAndDragPans()
		{
			TestGame.NewGame();
			Settle();
			Transform cam = Camera.main.transform;

			// A pinch out lifts the camera back a step, widening the margins; a pinch in brings it down again.
			Vector3 before = cam.position;
			TestGame.Ok("pinch -1");
			Assert.Equal(before + new Vector3(0, 4, -4), cam.position);
			float minX = CameraHelper.instance.minX;
			TestGame.Ok("pinch 1");
			Assert.Equal(before, cam.position);
			Assert.True(CameraHelper.instance.minX < minX);

			// From higher up, a drag beside the settler's hex keeps the ground point under the finger.
			for (int i = 0; i < 5; i++)
				TestGame.Ok("pinch -1");
			before = cam.position;
			Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(100, 100, 0)), out RaycastHit grabbed);
			TestGame.Ok("drag 100 100 400 300");
			Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(400, 300, 0)), out RaycastHit under);
			Assert.Equal(before.y, cam.position.y);
			Assert.True((grabbed.point - under.point).magnitude < 0.01f);
		}

		[Fact]
		public void PanelsListTroopsAndCitiesAndResources()
		{
			TestGame.NewGame();
			Unit settler = Global.userPlayer.units[0];

			// A row per unit; its button selects the unit and closes the panel.
			Assert.False(World.troopsObject.activeSelf);
			TestGame.Ok("call HexWorld.SwitchUITroops");
			Assert.True(World.troopsObject.activeSelf);
			UITroopInfoHelper troop = Assert.Single(World.uiTroopsHelper.gridTroops.GetComponentsInChildren<UITroopInfoHelper>());
			Assert.Equal("Settler", troop.txtName.text);
			Assert.Equal("10 / 10", troop.txtHp.text);
			TestGame.Ok("call HexWorld.UnSelectUnit");
			troop.buttonSelectUnit.onClick.Invoke();
			Assert.Same(settler, World.unitSelected);
			Assert.False(World.troopsObject.activeSelf);

			// A row per city; its button opens the city and closes the panel.
			TestGame.Ok("call HexWorld.UnitAction_City");
			TestGame.Ok("call HexWorld.GoOutFromCity");
			Engine.RunFrame();
			Assert.Empty(World.uiTroopsHelper.gridTroops.GetComponentsInChildren<UITroopInfoHelper>());
			TestGame.Ok("call HexWorld.SwitchUICities");
			Assert.True(World.citiesObject.activeSelf);
			UICityInfoHelper row = Assert.Single(World.uiCitiesHelper.gridCities.GetComponentsInChildren<UICityInfoHelper>());
			Assert.Equal(Global.userPlayer.cities[0].name, row.txtName.text);
			Assert.Equal("1", row.txtSize.text);
			Assert.Equal("Nothing", row.txtConstruction.text);
			row.btnSelectCity.onClick.Invoke();
			Assert.Equal(Global.GameStateEnum.InCity, Global.gameState);
			Assert.False(World.citiesObject.activeSelf);
			TestGame.Ok("call HexWorld.GoOutFromCity");

			Assert.False(World.allUIResources.activeSelf);
			TestGame.Ok("call HexWorld.ShowUIResources");
			Assert.True(World.allUIResources.activeSelf && World.showUIResources);
			// The overlay is built from the map: a background quad and an icon quad per resource.
			int resources = Enumerable.Cast<HexData>(World._hexes).Count(h => h.resourceType != ResourceTypeEnum.None);
			Assert.Equal(8 * resources, World.allUIResources.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
			TestGame.Ok("call HexWorld.HideUIResources");
			Assert.False(World.allUIResources.activeSelf || World.showUIResources);
		}

		[Fact]
		public void RewardedAdGivesFiftyGold()
		{
			TestGame.NewGame();
			Global.GameStateEnum state = Global.gameState;
			TestGame.Ok("call HexWorld.ShowFullAdvertisement");
			Assert.Equal(50, Global.userPlayer.gold);
			Assert.Equal("50 (+0)", Commands.Run("get HexWorld.txtGold.text"));
			Assert.Equal(state, Global.gameState);
		}

		[Fact]
		public void DebugSwitchesShowAndHideTheWorldsLayers()
		{
			TestGame.NewGame();
			Assert.False(World.debugHelper.gameObject.activeSelf);
			TestGame.Ok("call HexWorld.ShowHideDebugWindow");
			Assert.True(World.debugHelper.gameObject.activeSelf);

			// Each switch hides its layer, and shows it again when pressed twice.
			Func<string, GameObject> hidden = name => (GameObject)typeof(HexWorld).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(World);
			GameObject fog = hidden("_fogObj");
			GameObject[] layers = { hidden("_waterObj"), World.allCitiesObj, World.maps[0].parent.gameObject, fog, World.allUnitsObj };
			string[] switches = { "Debug_Water", "Debug_Cities", "Debug_World", "Debug_Fog", "Debug_Units" };
			for (int i = 0; i < layers.Length; i++)
			{
				TestGame.Ok("call HexWorld." + switches[i]);
				Assert.False(layers[i].activeSelf);
				TestGame.Ok("call HexWorld." + switches[i]);
				Assert.True(layers[i].activeSelf);
			}

			// Without the fog every hex is seen.
			TestGame.Ok("call HexWorld.HideFogOfWar");
			Assert.False(fog.activeSelf);
			Assert.All(World._hexes.Cast<HexData>(), h => Assert.Equal(HexVisibility.Visible, h.visibility));
		}

		[Fact]
		public void MiniMapPaintsTerrainTerritoryCitiesAndEnemiesAtWar()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			Player enemy = Global.players[1];
			TestGame.Ok("call HexWorld.UnitAction_City");
			TestGame.Ok("call HexWorld.GoOutFromCity");
			TestGame.Ok("call HexWorld.HideFogOfWar");
			Global.userPlayer.SetDiplomacy(enemy, DiplomacyTypeEnum.War);
			TestGame.Ok("call UIMiniMapHelper.ShowHideEnemyUnits true");

			Color32 water = new Color(0, 0.5f, 1), land = new Color(0, 0.5f, 0);
			foreach (HexData hex in World._hexes)
			{
				Color32 expected = hex.units.Count > 0 && hex.units[0].owner == enemy ? Color.red : hex.city != null ? Color.black
					: hex.territory != null ? hex.territory.owner.color : hex.biome == BiomeEnum.Ocean || hex.biome == BiomeEnum.Lake ? water
					: hex.biome == BiomeEnum.Mountain ? Color.gray : land;
				Assert.Equal(expected, Pixel(hex));
			}
		}

		[Fact]
		public void CameraStaysWithinItsHeightsAndTheExploredBounds()
		{
			TestGame.NewGame();
			Settle();
			Transform cam = Camera.main.transform;
			CameraHelper helper = CameraHelper.instance;
			for (int i = 0; i < 30; i++)
				TestGame.Ok("pinch -1");
			Assert.Equal(helper.maximumHeight, cam.position.y);
			for (int i = 0; i < 8; i++)
				TestGame.Ok("drag 100 700 900 100");
			Assert.Equal(new Vector2(helper.minX, helper.maxZ), new Vector2(cam.position.x, cam.position.z));
			for (int i = 0; i < 60; i++)
				TestGame.Ok("pinch 1");
			Assert.Equal(helper.minimumHeight, cam.position.y);
		}
	}
}
