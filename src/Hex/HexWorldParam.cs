/*
 * Holds the settings for generating and playing a world: size, island counts, biome percentages,
 * fog, graphics, audio, AI count and language. The constructor calls Init, which fills in
 * defaults. Setting worldClimat to Normal there runs the property setter, which writes the nine
 * biome percentages. Choosing Custom leaves the percentages as they are, so they can be set field
 * by field afterwards.
 */
using System;

namespace DalreLor.Shared.Hex
{
	public class HexWorldParam
	{
		public enum WorldClimatEnum
		{
			Barren,
			Normal,
			Wet,
			Custom,
			Random
		}

		public enum FogOfWarEnum
		{
			Simple,
			Cloud,
			AnimatedCloud
		}

		public int nbTrees;
		public int nbBillBoards;


		public int tessellationLevel;
		public int numExtraBigIslands;
		public int numBigIslands;
		public int numMedIslands;
		public int numSmallIslands;

		public bool isRandom;
		public bool isIsland;

		public FogOfWarEnum fogOfWar;
		public bool isResourceAnimated;
		public bool isUnitsAnimated;

		public int desertPercent;
		public int tundraPercent;
		public int mountainPercent;
		public int plainPercent;
		public int grassPercent;
		public int forestPercent;
		public int junglePercent;
		public int lakePercent;
		public int marshPercent;


		public float beachResolution;
		public int resourcesAmount;


		public bool bumpMapping;
		public bool shadow;
		public bool showEnemyActions;
		public bool useFogOfWar;
		public bool testPerformances;

		public float musicVolume;
		public float soundVolume;

		public bool bTutorial;
		public bool onlyAI;

		public int worldWidth;
		public int worldHeight;

		public int nbAI;

		public HexWorldParam ()
		{
			Init ();
		}

		WorldClimatEnum _worldClimat;

		/// <summary>
		/// Setting a preset overwrites the nine percentage fields before the value is stored.
		/// Barren, Normal and Wet each sum to 100; Normal, for example, is
		/// 10+10+10+20+10+20+10+5+5.
		/// </summary>
		public WorldClimatEnum worldClimat {
			get {
				return _worldClimat;
			}
			set {
				switch (value) {
				case WorldClimatEnum.Barren:
					desertPercent = 30;
					tundraPercent = 25;
					mountainPercent = 10;
					plainPercent = 10;
					grassPercent = 5;
					forestPercent = 5;
					junglePercent = 5;
					lakePercent = 5;
					marshPercent = 5;
					break;
				case WorldClimatEnum.Normal:
					desertPercent = 10;
					tundraPercent = 10;
					mountainPercent = 10;
					plainPercent = 20;
					grassPercent = 10;
					forestPercent = 20;
					junglePercent = 10;
					lakePercent = 5;
					marshPercent = 5;
					break;
				case WorldClimatEnum.Wet:
					desertPercent = 5;
					tundraPercent = 5;
					mountainPercent = 10;
					plainPercent = 5;
					grassPercent = 10;
					forestPercent = 15;
					junglePercent = 25;
					lakePercent = 5;
					marshPercent = 20;
					break;
				case WorldClimatEnum.Random:
					// Integer Random.Range excludes its maximum, so each percentage is drawn
					// independently from 0 to 29 and the nine need not total 100.
					desertPercent = UnityEngine.Random.Range (0, 30);
					tundraPercent = UnityEngine.Random.Range (0, 30);
					mountainPercent = UnityEngine.Random.Range (0, 30);
					plainPercent = UnityEngine.Random.Range (0, 30);
					grassPercent = UnityEngine.Random.Range (0, 30);
					forestPercent = UnityEngine.Random.Range (0, 30);
					junglePercent = UnityEngine.Random.Range (0, 30);
					lakePercent = UnityEngine.Random.Range (0, 30);
					marshPercent = UnityEngine.Random.Range (0, 30);
					break;
				}
				_worldClimat = value;
			}
		}

		public string language;

		/// <summary>
		/// The constructor calls this, and it can be called again to restore these defaults,
		/// including the Normal biome percentages.
		/// </summary>
		public void Init ()
		{
			musicVolume = 0.75f;
			soundVolume = 70;
			worldWidth = 16;
			worldHeight = 16;
			nbAI = 7;
			bTutorial = false;
			nbTrees = 30;
			nbBillBoards = 1;
			tessellationLevel = 2;
			numExtraBigIslands = 40;
			numBigIslands = 40;
			numMedIslands = 40;
			numSmallIslands = 40;
			isRandom = false;
			isIsland = true;
			fogOfWar = FogOfWarEnum.AnimatedCloud;
			useFogOfWar = true;
			isUnitsAnimated = true;
			beachResolution = 2.0f;
			resourcesAmount = 10;
			// This assignment goes through the worldClimat setter, so it also sets the biome
			// percentages.
			worldClimat = WorldClimatEnum.Normal;
			bumpMapping = false;
			shadow = true;
			showEnemyActions = false;
			isResourceAnimated = false;

			// Maps the operating system language to a two-letter code. Any language other than
			// French, German, Russian or Spanish falls back to English.
			switch (UnityEngine.Application.systemLanguage) {
			case UnityEngine.SystemLanguage.French:
				language = "fr";
				break;
			case UnityEngine.SystemLanguage.German:
				language = "de";
				break;
			case UnityEngine.SystemLanguage.Russian:
				language = "ru";
				break;
			case UnityEngine.SystemLanguage.Spanish:
				language = "es";
				break;
			default:
				language = "en";
				break;
			}

			onlyAI = false;
		}
	}
}
