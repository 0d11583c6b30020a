// Stands in for the Unity player's built scenes: the root objects of "MainMenu" and "World" and the components the code finds on them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Boxit;
using DalreLor.MyCiv;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Sound;
using DalreLor.Shared.UI;

namespace UnityPlayer
{
	/// <summary>
	/// The scene table: what each scene holds before the stand-in fills the serialized fields from the scene's json and placeholders.
	/// </summary>
	public static class SceneTable
	{
		/// <summary>Registers the builders of the two scenes with the engine stand-in.</summary>
		public static void Register()
		{
			Engine.AddScene("MainMenu", BuildMainMenu);
			Engine.AddScene("World", BuildWorld);
		}

		/// <summary>The inspector's ranges of the settings sliders that SetSettings sets from the config.</summary>
		static readonly Dictionary<string, Vector2> sliderRanges = new Dictionary<string, Vector2>
		{
			{ "sliderNbTrees", new Vector2(0, 5) }, { "sliderTessellation", new Vector2(1, 4) }, { "sliderBillboards", new Vector2(1, 4) },
			{ "sliderFogOfWar", new Vector2(0, 2) }, { "sliderMusic", new Vector2(0, 1) }, { "sliderSound", new Vector2(0, 100) }
		};

		/// <summary>
		/// The Custom climate's biome sliders: each starts at the Normal climate's share, ranges from 5 (so the setters' -5 to 4
		/// jitter never goes below 0) to 100, and calls its setter when moved, as wired in the inspector.
		/// </summary>
		static readonly Dictionary<string, (int share, string setter)> biomeSliders = new Dictionary<string, (int, string)>
		{
			{ "sliderPlain", (20, "SetPlainPercent") }, { "sliderGrass", (10, "SetGrassPercent") }, { "sliderForest", (20, "SetForestPercent") },
			{ "sliderJungle", (10, "SetJunglePercent") }, { "sliderDesert", (10, "SetDesertPercent") }, { "sliderTundra", (10, "SetTundraParcent") },
			{ "sliderLake", (5, "SetLakePercent") }, { "sliderMarsh", (5, "SetMarshPercent") }
		};

		/// <summary>
		/// The menu object (UIMainMenu with the BoxitClient and TranslationManager it uses), the sound manager, a camera, the input box,
		/// and the canvas: the panels (the main one shown), the menu's texts (ChangeUILanguage translates the canvas' texts)
		/// and the colour toggles, whose change calls SetPlayerColor, which tells them apart by name.
		/// </summary>
		static void BuildMainMenu()
		{
			new GameObject("Main Camera", typeof(Camera));
			// The menu music: the sound manager's source, which UIMainMenu.audioSource also plays.
			new GameObject("SoundManager", typeof(SoundManager), typeof(AudioSource));
			GameObject menu = new GameObject("MainMenu", typeof(UIMainMenu), typeof(BoxitClient), typeof(TranslationManager));
			UIMainMenu mainMenu = menu.GetComponent<UIMainMenu>();
			mainMenu.inputBox = InputBox();
			GameObject ui = mainMenu.uiObject = new GameObject("UI", typeof(RectTransform));
			foreach (FieldInfo f in typeof(UIMainMenu).GetFields())
				if (f.FieldType == typeof(Text))
					f.SetValue(mainMenu, Child(ui, f.Name, typeof(Text)).GetComponent<Text>());
				else if (sliderRanges.TryGetValue(f.Name, out Vector2 range))
				{
					Slider slider = Child(ui, f.Name, typeof(Slider)).GetComponent<Slider>();
					slider.minValue = range.x;
					slider.maxValue = range.y;
					f.SetValue(mainMenu, f.FieldType == typeof(Slider) ? slider : (object)slider.gameObject);
				}
				else if (biomeSliders.TryGetValue(f.Name, out (int share, string setter) biome))
				{
					Slider slider = Child(ui, f.Name, typeof(Slider)).GetComponent<Slider>();
					slider.maxValue = 100;
					slider.minValue = 5;
					slider.value = biome.share;
					MethodInfo setter = typeof(UIMainMenu).GetMethod(biome.setter);
					slider.onValueChanged.AddListener(v => setter.Invoke(mainMenu, new object[] { v }));
					f.SetValue(mainMenu, slider);
				}
				else if (f.FieldType == typeof(GameObject) && f.Name.StartsWith("pan"))
				{
					GameObject panel = Child(ui, f.Name, typeof(RectTransform));
					panel.SetActive(f.Name == "panMain");
					f.SetValue(mainMenu, panel);
				}
			ToggleGroup colours = Child(ui, "Colours", typeof(ToggleGroup)).GetComponent<ToggleGroup>();
			foreach (string colour in new[] { "Green", "Magenta", "Yellow", "Blue", "Gray", "Red", "Orange", "Cyan" })
			{
				Toggle toggle = Child(colours.gameObject, "toggleColor" + colour, typeof(Toggle)).GetComponent<Toggle>();
				toggle.isOn = colour == "Green";
				toggle.group = colours;
				toggle.onValueChanged.AddListener(on => mainMenu.SetPlayerColor(toggle));
			}
			// The settings panel's flags, one per language of Translations/World.txt, each switching to its language.
			foreach (string language in new[] { "en", "fr" })
			{
				GameObject flag = Child(mainMenu.panSettings, "Flag" + language.ToUpperInvariant(), typeof(Button));
				UILanguageHelper helper = flag.AddComponent<UILanguageHelper>();
				helper.language = language;
				helper.mainMenu = mainMenu;
				flag.GetComponent<Button>().onClick.AddListener(helper.ChangeLanguage);
			}
			mainMenu.messageBoxHelper = MessageBox(ui);
			mainMenu.uiMessageBoxObject = mainMenu.messageBoxHelper.gameObject;
		}

		/// <summary>HexWorld with its TranslationManager, "WorldCamera" above the map looking down, and the objects whose children the code finds by name or whose buttons the inspector wires: the unit action panel, the tooltip prefab and the input box.</summary>
		static void BuildWorld()
		{
			GameObject cam = new GameObject("WorldCamera", typeof(Camera), typeof(CameraHelper), typeof(CameraTutorialHelper));
			cam.transform.position = new Vector3(0, 50, 0);
			cam.transform.rotation = Quaternion.Euler(60, 0, 0);
			// Both camera scripts start disabled: StartGame enables CameraHelper and the tutorial enables CameraTutorialHelper.
			cam.GetComponent<CameraHelper>().enabled = false;
			cam.GetComponent<CameraTutorialHelper>().enabled = false;
			// The tutorial's hidden message panels are each the object of its helper; the 2D one's Next button goes a step on.
			CameraTutorialHelper tutorial = cam.GetComponent<CameraTutorialHelper>();
			tutorial.uiTutorial2DObject = Panel(typeof(UITutorial2DHelper));
			tutorial.uiTutorial3DObject = Panel(typeof(UITutorial3DHelper));
			GameObject next = tutorial.uiTutorial2DObject.GetComponent<UITutorial2DHelper>().buttonNext = Child(tutorial.uiTutorial2DObject, "buttonNext", typeof(Button));
			next.GetComponent<Button>().onClick.AddListener(tutorial.RunNextTutorialStep);

			GameObject world = new GameObject("HexWorld", typeof(HexWorld), typeof(TranslationManager));
			HexWorld hexWorld = world.GetComponent<HexWorld>();

			// ShowUnitActionPanel matches the panel's buttons by name: one per UnitActionEnum value, plus Cancel and Ok;
			// each button calls the HexWorld handler of its name, as wired in the inspector.
			GameObject panel = new GameObject("UnitActionPanel", typeof(RectTransform));
			panel.transform.SetParent(world.transform, false);
			foreach (string action in Enum.GetNames(typeof(UnitActionEnum)))
				ActionButton(panel, action, hexWorld);
			ActionButton(panel, "Cancel", hexWorld);
			ActionButton(panel, "Ok", hexWorld);
			panel.SetActive(false);
			hexWorld.unitActionPanel = panel;

			// The tooltip prefab: its first child is the (hidden) panel whose children HexTooltipHelper finds by name.
			GameObject tooltip = new GameObject("HexTooltip", typeof(RectTransform), typeof(HexTooltipHelper));
			GameObject tooltipPanel = Child(tooltip, "Panel", typeof(Image));
			Child(tooltipPanel, "txtTerrain", typeof(Text));
			Child(tooltipPanel, "txtFood", typeof(Text));
			Child(tooltipPanel, "txtProduction", typeof(Text));
			Child(tooltipPanel, "imgResource", typeof(Image));
			tooltipPanel.SetActive(false);
			hexWorld.hexTooltip = tooltip;

			hexWorld.inputBoxHelper = InputBox();
			hexWorld.inputBoxObject = hexWorld.inputBoxHelper.gameObject;

			// The combat window carries its helper (Fight and Cancel hide the helper's own object). The ranged zone carries its
			// outline; it is left active so its helper awakes, and the first HideUnitActionPanel hides it.
			hexWorld.uiCombatHelper = Child(world, "CombatWindow", typeof(UICombatHelper)).GetComponent<UICombatHelper>();
			hexWorld.combatWindowObject = hexWorld.uiCombatHelper.gameObject;
			hexWorld.combatWindowObject.SetActive(false);
			hexWorld.hexZoneObject = new GameObject("HexZone", typeof(RageSpline), typeof(HexZoneHelper));
			hexWorld.hexZoneHelper = hexWorld.hexZoneObject.GetComponent<HexZoneHelper>();
			hexWorld.inCityUIObject = CityScreen();
			// The windows the inspector holds hidden, each the object of its helper: diplomacy, players, commercial board, trade, improvements;
			// the message box; the city prefab.
			hexWorld.diplomacyObject = Panel(typeof(UIDiplomacyHelper));
			hexWorld.playersObject = Panel(typeof(UIPlayersHelper));
			hexWorld.commercialObject = Panel(typeof(UICommBoardHelper));
			hexWorld.uiTradeObject = Panel(typeof(UITradeHelper));
			hexWorld.uiImprovementObject = Panel(typeof(UIImprovementHelper));
			hexWorld.uiImprovementHelper = hexWorld.uiImprovementObject.GetComponent<UIImprovementHelper>();
			hexWorld.messageBoxHelper = MessageBox(world);
			hexWorld.messageBoxObject = hexWorld.messageBoxHelper.gameObject;
			hexWorld.city = CityPrefab();
			// The map's hidden windows: notifications, troops, cities, debug; the resource overlay; the minimap.
			hexWorld.notificationObject = Panel(typeof(UINotificationHelper));
			hexWorld.troopsObject = Panel(typeof(UITroopsHelper));
			hexWorld.citiesObject = Panel(typeof(UICitiesHelper));
			Panel(typeof(UIDebugHelper));
			hexWorld.allUIResources = Panel(typeof(MeshFilter));
			hexWorld.miniMapObject = MiniMap();
			// The road and railroad networks, each drawn by its own HexUrban, as the inspector wires UrbanHelper.urbans.
			hexWorld.urbanHelper = new GameObject("Urbans", typeof(UrbanHelper)).GetComponent<UrbanHelper>();
			hexWorld.urbanHelper.urbans = new List<UrbanUnityInfo>();
			foreach (UrbanImprovementTypeEnum urban in new[] { UrbanImprovementTypeEnum.Roads, UrbanImprovementTypeEnum.Railroads })
				hexWorld.urbanHelper.urbans.Add(new UrbanUnityInfo { urbanType = urban, hexUrban = Child(hexWorld.urbanHelper.gameObject, urban.ToString(), typeof(HexUrban)).GetComponent<HexUrban>() });
			// The unit info panel: its list of carried units holds the hidden button it copies as its first child, which a refill keeps.
			UIUnitInfoHelper unitInfo = hexWorld.unitInfoHelper = new GameObject("UnitInfo", typeof(UIUnitInfoHelper)).GetComponent<UIUnitInfoHelper>();
			unitInfo.lstTransportedUnits = Child(unitInfo.gameObject, "lstTransportedUnits", typeof(RectTransform));
			unitInfo.btnTransportedUnitPrefab = Child(unitInfo.lstTransportedUnits, "btnTransportedUnit", typeof(Button));
			unitInfo.btnTransportedUnitPrefab.AddComponent<UICboUnitHelper>();
			unitInfo.btnTransportedUnitPrefab.SetActive(false);
			// The hidden save panel and its row prefab, whose parts are its children; the row's menu link stays None (World.json).
			hexWorld.uiSettingsObject = Panel(typeof(UISettingsHelper));
			GameObject row = Child(hexWorld.uiSettingsObject, "SavedGameRow", typeof(SaveGameInfoHelper));
			SaveGameInfoHelper rowHelper = row.GetComponent<SaveGameInfoHelper>();
			rowHelper.toggle = Child(row, "Toggle", typeof(Toggle)).GetComponent<Toggle>();
			rowHelper.backgroundToggleObject = Child(rowHelper.toggle.gameObject, "Background", typeof(Image));
			rowHelper.imgToggle = Child(row, "Icon", typeof(Image)).GetComponent<Image>();
			rowHelper.txtFileName = Child(row, "Label", typeof(Text)).GetComponent<Text>();
			hexWorld.uiSettingsObject.GetComponent<UISettingsHelper>().buttonSavedGamePrefab = row;
		}

		/// <summary>The hidden minimap: the small map shown, the big map (centred on the 1024 x 768 screen) hidden, and the hexagon sprites it paints with.</summary>
		static GameObject MiniMap()
		{
			GameObject map = Panel(typeof(UIMiniMapHelper));
			UIMiniMapHelper helper = map.GetComponent<UIMiniMapHelper>();
			helper.panelMiniMap = Child(map, "PanelMiniMap", typeof(RawImage));
			helper.miniMap = helper.panelMiniMap.GetComponent<RawImage>();
			helper.panelBigMap = Child(map, "PanelBigMap", typeof(RawImage));
			helper.bigMap = helper.panelBigMap.GetComponent<RawImage>();
			helper.bigMap.rectTransform.position = new Vector3(512, 384, 0);
			helper.bigMap.rectTransform.sizeDelta = new Vector2(768, 576);
			helper.panelBigMap.SetActive(false);
			helper.hexagon = Hexagon(Color.white);
			helper.hexagonDanger = Hexagon(Color.red);
			helper.hexagonUnit = Hexagon(Color.blue);
			return map;
		}

		/// <summary>An 8 x 8 pointy-top hexagon of that colour on a clear square: rows of them overlap by a quarter, as the minimap lays them.</summary>
		static Texture2D Hexagon(Color colour)
		{
			Texture2D texture = new Texture2D(8, 8);
			for (int y = 0; y < 8; y++)
				for (int x = 0; x < 8; x++)
					texture.SetPixel(x, y, Mathf.Abs(y - 3.5f) <= 4 - Mathf.Abs(x - 3.5f) / 2 ? colour : Color.clear);
			return texture;
		}

		/// <summary>
		/// The hidden city screen: its construction item prefab (icon Image as child 0, label Text as child 1, inactive until listed)
		/// and the management panel's toggle buttons, one per CityManageEnum value, labelled with its name.
		/// </summary>
		static GameObject CityScreen()
		{
			GameObject screen = new GameObject("InCityUI", typeof(RectTransform), typeof(InCityUIHelper));
			InCityUIHelper helper = screen.GetComponent<InCityUIHelper>();
			GameObject item = new GameObject("ConstructionItem", typeof(RectTransform), typeof(Button), typeof(InCityConstructHelper));
			Child(item, "Icon", typeof(Image));
			Child(item, "Label", typeof(Text));
			item.SetActive(false);
			helper.constructionItem = item;
			UIExpansionHelper expansion = Child(screen, "Expansion", typeof(UIExpansionHelper)).GetComponent<UIExpansionHelper>();
			expansion.txtManage = Child(expansion.gameObject, "txtManage", typeof(Text)).GetComponent<Text>();
			foreach (CityManageEnum manage in Enum.GetValues(typeof(CityManageEnum)))
			{
				GameObject button = Child(expansion.gameObject, "btn" + manage, typeof(UIManageButtonHelper));
				UIManageButtonHelper manageHelper = button.GetComponent<UIManageButtonHelper>();
				manageHelper.manage = manage;
				manageHelper.expansionHelper = expansion;
				manageHelper.toggle = button.AddComponent<Toggle>();
				manageHelper.txtManage = Child(button, "txtManage", typeof(Text)).GetComponent<Text>();
				manageHelper.txtManage.text = manage.ToString();
				typeof(UIExpansionHelper).GetField("btn" + manage).SetValue(expansion, manageHelper);
			}
			helper.expansionHelper = expansion;
			screen.SetActive(false);
			return screen;
		}

		/// <summary>The hidden message box, which hides itself when its time runs out.</summary>
		static UIMessageBoxHelper MessageBox(GameObject parent)
		{
			GameObject box = Child(parent, "MessageBox", typeof(UIMessageBoxHelper));
			UIMessageBoxHelper helper = box.GetComponent<UIMessageBoxHelper>();
			helper.txtMessage = Child(box, "txtMessage", typeof(Text)).GetComponent<Text>();
			helper.txtMessageShadow = Child(box, "txtMessageShadow", typeof(Text)).GetComponent<Text>();
			box.SetActive(false);
			return helper;
		}

		/// <summary>
		/// The city prefab, kept under an inactive holder as a prefab stays out of the scene: its label (CityUIHelper, whose parts are
		/// its children) on the root, where the code gets it, and its territory outline (RageSpline + HexZoneHelper) on a child.
		/// </summary>
		static GameObject CityPrefab()
		{
			GameObject holder = new GameObject("Prefabs");
			holder.SetActive(false);
			GameObject city = Child(holder, "city", typeof(CityUIHelper));
			CityUIHelper label = city.GetComponent<CityUIHelper>();
			label.cityInfoObject = Child(city, "CityInfo", typeof(RectTransform));
			label.txtCityName = Child(label.cityInfoObject, "txtCityName", typeof(Text)).GetComponent<Text>();
			label.txtCitySize = Child(label.cityInfoObject, "txtCitySize", typeof(Text)).GetComponent<Text>();
			label.txtDefense = Child(label.cityInfoObject, "txtDefense", typeof(Text)).GetComponent<Text>();
			label.imgColor = Child(label.cityInfoObject, "imgColor", typeof(Image)).GetComponent<Image>();
			label.sliderHealth = Child(label.cityInfoObject, "sliderHealth", typeof(Slider)).GetComponent<Slider>();
			label.btnCity = Child(label.cityInfoObject, "btnCity", typeof(Button)).GetComponent<Button>();
			Child(city, "Territory", typeof(RageSpline)).AddComponent<HexZoneHelper>();
			return city;
		}

		/// <summary>A button child named after a unit action whose click calls HexWorld.UnitAction_NAME when there is one.</summary>
		static void ActionButton(GameObject panel, string name, HexWorld hexWorld)
		{
			GameObject go = new GameObject(name, typeof(Button));
			go.transform.SetParent(panel.transform, false);
			MethodInfo handler = typeof(HexWorld).GetMethod("UnitAction_" + name, Type.EmptyTypes);
			if (handler != null)
				go.GetComponent<Button>().onClick.AddListener(() => handler.Invoke(hexWorld, null));
		}

		/// <summary>The inactive prompt box; its buttons close it first, as wired in the inspector, before the listeners the code adds.</summary>
		static UIInputBoxHelper InputBox()
		{
			GameObject box = new GameObject("InputBox", typeof(UIInputBoxHelper));
			UIInputBoxHelper helper = box.GetComponent<UIInputBoxHelper>();
			helper.txtMessage = Child(box, "Message", typeof(Text)).GetComponent<Text>();
			helper.txtMessageShadow = Child(box, "MessageShadow", typeof(Text)).GetComponent<Text>();
			helper.inputField = Child(box, "InputField", typeof(InputField)).GetComponent<InputField>();
			helper.btnOk = BoxButton(box, "btnOk", helper);
			helper.btnCancel = BoxButton(box, "btnCancel", helper);
			helper.btnYes = BoxButton(box, "btnYes", helper);
			helper.btnNo = BoxButton(box, "btnNo", helper);
			helper.HideButtons();
			box.SetActive(false);
			return helper;
		}

		static Button BoxButton(GameObject box, string name, UIInputBoxHelper helper)
		{
			Button button = Child(box, name, typeof(Button)).GetComponent<Button>();
			button.onClick.AddListener(helper.CloseInputBox);
			return button;
		}

		/// <summary>A hidden window named after its helper, which it carries.</summary>
		static GameObject Panel(Type helper)
		{
			GameObject go = new GameObject(helper.Name, typeof(RectTransform), helper);
			go.SetActive(false);
			return go;
		}

		static GameObject Child(GameObject parent, string name, Type component)
		{
			GameObject go = new GameObject(name, component);
			go.transform.SetParent(parent.transform, false);
			return go;
		}
	}
}
