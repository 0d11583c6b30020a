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

			// The tooltip prefab: its first child is the panel whose children HexTooltipHelper finds by name.
			GameObject tooltip = new GameObject("HexTooltip", typeof(RectTransform), typeof(HexTooltipHelper));
			GameObject tooltipPanel = Child(tooltip, "Panel", typeof(Image));
			Child(tooltipPanel, "txtTerrain", typeof(Text));
			Child(tooltipPanel, "txtFood", typeof(Text));
			Child(tooltipPanel, "txtProduction", typeof(Text));
			Child(tooltipPanel, "imgResource", typeof(Image));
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

		static GameObject Child(GameObject parent, string name, Type component)
		{
			GameObject go = new GameObject(name, component);
			go.transform.SetParent(parent.transform, false);
			return go;
		}
	}
}
