using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.UI;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
	/// <summary>The tutorial of a new game started with the menu's tutorial toggle on, through the taps and buttons of the user.</summary>
	public class TutorialTests
	{
		readonly HexWorld world;
		readonly CameraTutorialHelper tutorial;
		readonly Unit settler;

		public TutorialTests()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 0", "call UIMainMenu.SetTutorial true");
			world = HexWorld.instance;
			tutorial = world.cameraTutorial;
			settler = Global.userPlayer.units[0];
		}

		/// <summary>The message the user sees: the screen panel's, else the bubble's above the map, else none.</summary>
		string Shown()
		{
			if (tutorial.uiTutorial2DObject.activeSelf)
				return tutorial.uiTutorial2DHelper.txtMessage.text;
			return tutorial.uiTutorial3DObject.activeSelf ? tutorial.uiTutorial3DHelper.txtMessage.text : null;
		}

		/// <summary>Taps the hex on the screen once the tutorial's camera has stopped gliding, a little right of its centre as a finger lands.</summary>
		void Tap(HexPoint hex)
		{
			Assert.True(TestGame.RunUntil(() => Commands.Run("get WorldCamera/CameraTutorialHelper._isMoving") == "False"));
			Vector3 at = Camera.main.WorldToScreenPoint(world.HexToPixel3(hex.x, hex.y) + new Vector3(2, 0, 0));
			TestGame.Ok("tap " + at.x + " " + at.y);
		}

		[Fact]
		public void TheStepsRunFromTheNameToTheCameraGivenBack()
		{
			CameraHelper camera = tutorial.GetComponent<CameraHelper>();
			Assert.True(tutorial.enabled);
			Assert.False(camera.enabled);
			Assert.Equal("Tap your settler to select it.", Shown());

			Tap(settler.position);
			Assert.Equal(1, tutorial.currentTutorialId);
			Assert.Equal("Found your first city here.", Shown());
			TestGame.Ok("click City");
			Assert.True(TestGame.RunUntil(() => tutorial.currentTutorialId == 2));
			Assert.Equal("In your city, pick the Monument and start it.", Shown());
			TestGame.Ok("click UITutorial2DHelper.buttonNext");
			Assert.Equal("Open the technologies and choose a research.", Shown());

			// The open window waits for a research to be chosen.
			TestGame.Ok("call HexWorld.OpenTechnologyUI");
			Engine.RunFrame();
			Assert.Equal(3, tutorial.currentTutorialId);
			TestGame.Ok("click Pottery/Button");
			Engine.RunFrame();
			TestGame.Ok("call HexWorld.CloseTechnologyUI");
			Assert.Equal("End turns until the Monument is built.", Shown());

			// The Monument, started in the city screen the founding opened, is built at the end of the turn.
			City city = Global.userPlayer.cities[0];
			world._inCityUIHelper.gridBuildingConstruction.transform.GetChild(0).GetComponent<InCityConstructHelper>().UpdateConstructInfo();
			world._inCityUIHelper.StartConstruction();
			world._inCityUIHelper.Close();
			city.totalProduction = city.buildingInConstruction.constructionCost - city.production;
			world.DoEndOfTurn();
			Assert.True(TestGame.RunUntil(() => tutorial.currentTutorialId == 5));
			Assert.Equal("Tap the notification to go back to your city.", Shown());
			UINotificationButton notice = world.notificationHelper.gridNotification.GetComponentsInChildren<UINotificationButton>()
				.Single(n => n.type == NotificationTypeEnum.CityConstructionQueueEmpty);
			Assert.Equal(notice.transform.position, tutorial.uiTutorial2DHelper.panel.position);

			notice.GoAndDelete();
			Engine.RunFrame();
			Assert.True(world.inCityUIObject.activeSelf);
			Assert.Null(Shown());
			Assert.False(tutorial.enabled);
			Assert.True(camera.enabled);
		}

		[Fact]
		public void AStepWaitsForItsOwnUnitAndATimedMessageEndsByItself()
		{
			// Until the settler is selected, the bubble stays above it.
			Engine.RunFrames(10);
			Assert.Equal(0, tutorial.currentTutorialId);
			Assert.Equal(settler.unityMainObject.transform.position + new Vector3(0, 40, 0), tutorial.uiTutorial3DObject.transform.position);

			// Deselected, the settler gets the bubble back and the step stays; selected again, the bubble goes.
			Tap(settler.position);
			TestGame.Ok("click Cancel");
			Engine.RunFrame();
			Assert.Equal(1, tutorial.currentTutorialId);
			Assert.True(tutorial.uiTutorial3DObject.activeSelf);
			Assert.Equal("Found your first city here.", tutorial.uiTutorial3DHelper.txtMessage.text);
			Tap(settler.position);
			Assert.False(tutorial.uiTutorial3DObject.activeSelf);

			// A message with a time to wait has no Next button and ends by itself once the time is over.
			tutorial.tutorialSteps[2].timeToWait = 1;
			TestGame.Ok("click City");
			Assert.True(TestGame.RunUntil(() => tutorial.currentTutorialId == 2));
			Assert.False(tutorial.uiTutorial2DHelper.buttonNext.activeSelf);
			Engine.RunFrames(25);
			Assert.Equal(2, tutorial.currentTutorialId);
			Assert.True(TestGame.RunUntil(() => tutorial.currentTutorialId == 3, 10));
		}
	}
}
