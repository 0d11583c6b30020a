// Stands in for the Unity player's start: it loads the first scene, runs frames and takes the user's commands from standard input.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityPlayer
{
	/// <summary>
	/// The start: "MainMenu" is loaded and shown, then each line of standard input is a command whose answer is printed.
	/// </summary>
	static class Program
	{
		static void Main()
		{
			// As the Unity editor does, the player runs in the project folder, the one that holds Assets/ (TestCityTerritory reads TestTerritory.txt there).
			Environment.CurrentDirectory = AppContext.BaseDirectory;
			SceneTable.Register();
			SceneManager.LoadScene("MainMenu");
			Engine.RunFrames(3);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
					continue;
				Console.WriteLine("> " + line);
				Console.WriteLine(Commands.Run(line));
				if (line.Trim() == "quit")
					break;
			}
		}
	}
}
