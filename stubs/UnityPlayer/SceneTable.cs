// Stands in for the Unity player's built scenes: the root objects of "MainMenu" and "World" and the components the code finds on them.
using System;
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

		/// <summary>The menu object (UIMainMenu with the BoxitClient and TranslationManager it uses), the sound manager, a camera and the input box.</summary>
		static void BuildMainMenu()
		{
			new GameObject("Main Camera", typeof(Camera));
			new GameObject("SoundManager", typeof(SoundManager));
			GameObject menu = new GameObject("MainMenu", typeof(UIMainMenu), typeof(BoxitClient), typeof(TranslationManager));
			menu.GetComponent<UIMainMenu>().inputBox = InputBox();
		}

		/// <summary>HexWorld with its TranslationManager, "WorldCamera" above the map looking down, the unit action panel and the input box.</summary>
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

			hexWorld.inputBoxHelper = InputBox();
			hexWorld.inputBoxObject = hexWorld.inputBoxHelper.gameObject;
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
			helper.btnOk = BoxButton(box, "Ok", helper);
			helper.btnCancel = BoxButton(box, "Cancel", helper);
			helper.btnYes = BoxButton(box, "Yes", helper);
			helper.btnNo = BoxButton(box, "No", helper);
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
