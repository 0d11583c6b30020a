using System;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using UnityEngine;
using UnityPlayer;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	/// <summary>
	/// The unit jobs in a game started by the player with one computer player, through the handlers a tap or a button calls.
	/// </summary>
	public class UnitTests
	{
		readonly ITestOutputHelper output;
		public UnitTests(ITestOutputHelper output) { this.output = output; }

		static HexWorld World => HexWorld.instance;
		static Unit Settler => Global.userPlayer.units[0];

		/// <summary>Whether the action panel shows the button of that name.</summary>
		static bool Shown(string button)
		{
			return World.unitActionPanel.activeSelf && World.unitActionPanel.transform.Find(button).gameObject.activeSelf;
		}

		/// <summary>Taps the hex on the screen, through CameraHelper's touch, once the camera has stopped gliding.</summary>
		static void Tap(HexData hex)
		{
			TestGame.RunUntil(() => Commands.Run("get WorldCamera/CameraHelper._isMoving") == "False");
			Vector3 at = Camera.main.WorldToScreenPoint(World.HexToPixel3(hex.worldPosition.x, hex.worldPosition.y));
			TestGame.Ok("tap " + at.x + " " + at.y);
		}

		[Fact]
		public void Explore()
		{
			TestGame.NewGame("call UIMainMenu.SetNumAI 1");
			output.WriteLine(World.unitSelected?.name + " " + Global.gameState);
			TestGame.Ok("call HexWorld.UnSelectUnit");
			Tap(Settler.unitHexData);
			output.WriteLine(World.unitSelected?.name + " " + Global.gameState);
			foreach (Transform t in World.unitActionPanel.transform)
				output.WriteLine(t.name + " " + t.gameObject.activeSelf);
			output.WriteLine(Commands.Run("get HexWorld.unitInfoObject.activeSelf") + " " + Commands.Run("get UIUnitInfoHelper.txtUnitName.text") + " " + Commands.Run("get UIUnitInfoHelper.txtMp.text") + " " + Commands.Run("get UIUnitInfoHelper.txtAction.text"));
		}
	}
}
