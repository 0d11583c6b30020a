/*
 * Holds game-wide state in static fields, along with the routines that read and write it. The
 * static constructor sets file paths under Application.persistentDataPath and default values, and
 * ClearVariables resets the per-game part before a game starts. LoadGameConfig reads the XML
 * settings file into worldParam, and SaveGameConfig rewrites that file when it is missing or
 * unreadable. LoadSavedGamesInfo builds savedGames from the save folder, and LoadCitiesName fills
 * civilizations from Resources text assets. The two error-log handlers work through
 * HexWorld.instance: each detaches the input box listeners, and CallMyCivAPIErrorLog also POSTs
 * errorLog as JSON, before both save a crashed game.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;
using System;
using System.Globalization;
using DalreLor.MyCiv;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Game;
using DalreLor.Shared.Camera;
using DalreLor.Shared.UI;
using DalreLor.Shared.Utils;
using UnityEngine.SceneManagement;
using System.Net;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.Threading;
using LitJson;

using UnityEngine.Advertisements;

namespace DalreLor.MyCiv
{
    public static class Global
    {
        public static float saveGameVersion;
        /// <summary>
        /// SaveGameConfig writes this string as the config's Version attribute. LoadGameConfig
        /// applies a file only when that attribute parses to a float of 1 or less, so "0.69"
        /// passes.
        /// </summary>
        public static string version;
        public static string savedGameError;
        public static string savedGameFolder;
        public static string savedGameConfig;
        public static string savedGameTempDropBoxFolder;
        public static string errorLogFile;

        /// <summary>
        /// The static constructor does not set this, so it stays null until ClearVariables or other
        /// code assigns it. LoadGameConfig, LoadGameConfig10 and SaveGameConfig all dereference it.
        /// </summary>
        public static HexWorldParam worldParam;
        public static List<Player> players;
        public static Player userPlayer;

        public enum GameStateEnum
        {
            Nothing,
            World,
            UnitSelected,
            InCity,
            Battle,
            Advertisement,
            Settings,
            Diplomacy,
            InputBox,
            Trade
        }

        public static GameStateEnum gameState;
        public static int turnNumber;

        public readonly static string projectId;

        //Unity Advertisement
        public readonly static string unityAdsKey;
        public readonly static string unityAdsAndroidGameId;
        public readonly static string unityAdsIOSGameId;
        public readonly static string unityAdsPlacementFull;
        public readonly static string unityAdsPlacementReward;

        public static List<BuildingType> uniqueBuildings;
        public static string savedGameToLoad;
        public static SaveGameInfo savedGameSelected = null;
        public static List<SaveGameInfo> savedGames;
        public static int currentMapId;
        public static int currentCityId;
        public static int currentUnitId;
        public static int unitLayer;
        public static bool isDebug;
        public static int constructionCostRatio;
        public static string autoSavePattern;
        public static List<CivilizationAbility> abilities;
        public static Color playerColor;
        public static List<Color> playerColors;
        public static int civilizationPoints;
        public static string mainMenuScene;
        public static string myCivApiKey;
        public static ErrorLogAPI errorLog;
        public static bool gameCrashed;
        public static List<Civilization> civilizations;
        public static Civilization civSelected;
        private static Dictionary<string, int> fv;

        public static object lockObject = new object();        

        /// <summary>
        /// Runs once, before the first use of any Global member, so the paths set here stay fixed
        /// for the life of the process.
        /// </summary>
        static Global()
        {
            saveGameVersion = 0.26f;
            version = "0.69";
            // Folder paths end with '/' so a file name can be appended directly.
            // LoadSavedGamesInfo creates savedGameFolder and savedGameError if they are missing,
            // and LoadGameConfig does the same for savedGameTempDropBoxFolder.
            savedGameError = Application.persistentDataPath + "/SavedGamesError/";
            savedGameFolder = Application.persistentDataPath + "/SavedGames/";
            savedGameConfig = Application.persistentDataPath + "/Config.dat";
            savedGameTempDropBoxFolder = Application.persistentDataPath + "/TempDropBox/";
            errorLogFile = Application.persistentDataPath + "/ErrorLog.txt";
            players = new List<Player>();
            gameState = GameStateEnum.Nothing;
            turnNumber = 1;
            uniqueBuildings = new List<BuildingType>();
            projectId = "YOUR_PROJECT_ID";            

            //Unity Ads
            unityAdsKey = "YOUR_UNITY_ADS_KEY";
            unityAdsAndroidGameId = "YOUR_ANDROID_GAME_ID";
            unityAdsIOSGameId = "YOUR_IOS_GAME_ID";
            unityAdsPlacementFull = "video";
            unityAdsPlacementReward = "rewardedVideo";

            savedGameToLoad = string.Empty;
            savedGameSelected = null;
            savedGames = new List<SaveGameInfo>();
            currentMapId = 0;
            currentCityId = 0;
            currentUnitId = 0;
            unitLayer = 9;
            isDebug = false;
            constructionCostRatio = 5;
            // This is a string.Format pattern with two placeholders. LoadSavedGamesInfo treats a
            // save as an autosave when its first line starts with "Autosave", which is the prefix
            // this pattern begins with.
            autoSavePattern = "Autosave {0} Turn {1}";
            playerColor = Color.green;
            playerColors = new List<Color>() {Color.green,Color.cyan,Color.magenta,Color.yellow,Color.blue,new Color(0.8f, 0.8f, 0.8f),Color.red,new Color(1,0.5f,0) };
            // ClearVariables resets this and playerColor to the same values, so change both places
            // together.
            civilizationPoints = 6;
            mainMenuScene = "MainMenu";
            myCivApiKey = "YOUR_API_KEY";
            gameCrashed = false;
            civilizations = new List<Civilization>();
            civSelected = null;
        }

        /// <summary>
        /// Returns the per-game fields to their start values before a new or loaded game. It leaves
        /// savedGames, civilizations, playerColors, the paths and the keys untouched. Because
        /// worldParam is replaced with a fresh HexWorldParam, settings applied by LoadGameConfig
        /// are lost until LoadGameConfig runs again.
        /// </summary>
        public static void ClearVariables()
        {
            players.Clear();
            currentCityId = 0;
            currentMapId = 0;
            currentUnitId = 0;
            turnNumber = 1;
            uniqueBuildings.Clear();
            userPlayer = null;
            savedGameToLoad = string.Empty;
            savedGameSelected = null;
            gameState = GameStateEnum.Nothing;
            worldParam = new HexWorldParam();
            // Clearing these singleton references means later code such as the error-log handlers
            // cannot reach objects from the previous scene. They must be set again before those
            // handlers run.
            HexWorld.instance = null;
            CameraHelper.instance = null;
            civilizationPoints = 6;
            playerColor = Color.green;
            gameCrashed = false;

            // The list is rebuilt rather than cleared, giving nine entries, one per listed
            // ability, each starting at value 0. abilities stays null until the first call,
            // because the static constructor does not set it.
            abilities = new List<CivilizationAbility>()
            {
                new CivilizationAbility()
                {
                    ability=CivilizationAbilityEnum.Merchant,
                    value=0
                },
                new CivilizationAbility()
                {
                    ability=CivilizationAbilityEnum.LandedElite,
                    value=0
                },
                new CivilizationAbility()
                {
                    ability=CivilizationAbilityEnum.Worker,
                    value=0
                },
                new CivilizationAbility()
                {
                    ability=CivilizationAbilityEnum.WarriorCode,
                    value=0
                },
                new CivilizationAbility()
                {
                    ability=CivilizationAbilityEnum.MilitaryTradition,
                    value=0
                },
                new CivilizationAbility()
                {
                    ability=CivilizationAbilityEnum.FreeThought,
                    value=0
                },
                new CivilizationAbility()
                {
                    ability=CivilizationAbilityEnum.MaritimInfra,
                    value=0
                },
                    new CivilizationAbility()
                {
                    ability=CivilizationAbilityEnum.MerchantNavy,
                    value=0
                },
                    new CivilizationAbility()
                {
                    ability=CivilizationAbilityEnum.CulturalCenters,
                    value=0
                }
            };
        }

        /// <summary>
        /// Any platform other than Android or iPhone, the editor included, falls back to the
        /// Android id.
        /// </summary>
        public static string GetUnityAdsGameId()
        {
            if (Application.platform == RuntimePlatform.Android) return unityAdsAndroidGameId;
            if (Application.platform == RuntimePlatform.IPhonePlayer) return unityAdsIOSGameId;
            return unityAdsAndroidGameId;
        }

        /// <summary>
        /// Applies the saved settings to worldParam, or writes a new config from worldParam's
        /// current values when the file is absent or fails to parse. Any exception inside the try
        /// ends in SaveGameConfig: a malformed document, a missing Version attribute, or a bad
        /// value in LoadGameConfig10. Settings read before the failing node stay in worldParam and
        /// are written back.
        /// </summary>
        public static void LoadGameConfig()
        {
            if (File.Exists(savedGameConfig))
            {
                // The read sits outside the try, so an I/O error here goes to the caller instead
                // of causing a rewrite.
                StreamReader streamReader = new StreamReader(savedGameConfig, Encoding.UTF8);
                string strText = streamReader.ReadToEnd();
                streamReader.Close();

                try
                {
                    //Version is 1.0
                    XmlDocument docXML = new XmlDocument();
                    // A null resolver stops the parser from resolving external DTDs or entities
                    // that the file references.
                    docXML.XmlResolver = null;
                    docXML.LoadXml(strText);
                    string strVersion = docXML.DocumentElement.Attributes["Version"].Value;
                    float fVersion = Convert.ToSingle(strVersion,CultureInfo.InvariantCulture);
                    // A version above 1 is neither applied nor rewritten: worldParam keeps its
                    // values and the file stays as it is.
                    if (fVersion <= 1F) LoadGameConfig10(docXML);
                }
                catch(Exception)
                {
                    SaveGameConfig();
                }
            }
            else
            {
                SaveGameConfig();
            }

            // The temp folder is checked on every call, whichever branch ran above.
            if (!Directory.Exists(savedGameTempDropBoxFolder))
            {
                Directory.CreateDirectory(savedGameTempDropBoxFolder);
            }

        }

        /// <summary>
        /// Maps each child element of the root, by name, onto a worldParam field. Unknown names are
        /// ignored and missing ones leave their field unchanged, so a file with fewer elements
        /// still loads. A conversion throws on bad text, and LoadGameConfig catches it.
        /// </summary>
        private static void LoadGameConfig10(XmlDocument docXML)
        {
            foreach (XmlNode node in docXML.DocumentElement.ChildNodes)
            {
                switch (node.Name)
                {
                    case "NbTrees":
                        // Integer parses use the current culture. The float fields below use
                        // InvariantCulture, like SaveGameConfig, so "0.5" round-trips even on a
                        // device whose locale uses a decimal comma.
                        worldParam.nbTrees = Convert.ToInt32(node.InnerText);
                        break;
                    case "NbBillboards":
                        worldParam.nbBillBoards = Convert.ToInt32(node.InnerText);
                        break;
                    case "TessellationLevel":
                        worldParam.tessellationLevel = Convert.ToInt32(node.InnerText);
                        break;
                    case "IsResourceAnimated":
                        // SaveGameConfig writes bools as "True" or "False", and Convert.ToBoolean
                        // accepts both.
                        worldParam.isResourceAnimated = Convert.ToBoolean(node.InnerText);
                        break;
                    case "BeachResolution":
                        worldParam.beachResolution = Convert.ToSingle(node.InnerText,CultureInfo.InvariantCulture);
                        break;
                    case "BumpMapping":
                        worldParam.bumpMapping = Convert.ToBoolean(node.InnerText);
                        break;
                    case "IsUnitsAnimated":
                        worldParam.isUnitsAnimated = Convert.ToBoolean(node.InnerText);
                        break;
                    case "Shadow":
                        worldParam.shadow = Convert.ToBoolean(node.InnerText);
                        break;
                    case "ShowEnemyMove":
                        worldParam.showEnemyActions = Convert.ToBoolean(node.InnerText);
                        break;
                    case "Language":
                        worldParam.language = node.InnerText;
                        break;
                    case "FogOfWar":
                        // The value is stored as the enum's integer, and the cast accepts any
                        // integer, including one with no named member.
                        worldParam.fogOfWar = (HexWorldParam.FogOfWarEnum)Convert.ToInt32(node.InnerText);
                        break;
                    case "MusicVolume":
                        worldParam.musicVolume = Convert.ToSingle(node.InnerText, CultureInfo.InvariantCulture);
                        break;
                    case "SoundVolume":
                        worldParam.soundVolume = Convert.ToSingle(node.InnerText, CultureInfo.InvariantCulture);
                        break;

                }
            }
        }

        /// <summary>
        /// Overwrites the config with worldParam's current values, one element per line under a
        /// Config root that carries version. The element names must match the cases in
        /// LoadGameConfig10, or a value will not be read back.
        /// </summary>
        public static void SaveGameConfig()
        {
            StreamWriter writer = new StreamWriter(savedGameConfig, false, Encoding.UTF8);
            writer.WriteLine("<Config Version=\"" + version + "\">");
            writer.WriteLine("<NbTrees>" + worldParam.nbTrees + "</NbTrees>");
            writer.WriteLine("<NbBillboards>" + worldParam.nbBillBoards + "</NbBillboards>");
            writer.WriteLine("<TessellationLevel>" + worldParam.tessellationLevel + "</TessellationLevel>");
            writer.WriteLine("<IsResourceAnimated>" + worldParam.isResourceAnimated + "</IsResourceAnimated>");
            writer.WriteLine("<BeachResolution>" + worldParam.beachResolution.ToString(CultureInfo.InvariantCulture) + "</BeachResolution>");
            writer.WriteLine("<BumpMapping>" + worldParam.bumpMapping + "</BumpMapping>");
            writer.WriteLine("<IsUnitsAnimated>" + worldParam.isUnitsAnimated + "</IsUnitsAnimated>");
            writer.WriteLine("<Shadow>" + worldParam.shadow + "</Shadow>");
            writer.WriteLine("<ShowEnemyMove>" + worldParam.showEnemyActions + "</ShowEnemyMove>");
            writer.WriteLine("<Language>" + worldParam.language + "</Language>");
            writer.WriteLine("<FogOfWar>" + ((int)worldParam.fogOfWar).ToString() + "</FogOfWar>");
            writer.WriteLine("<MusicVolume>" + worldParam.musicVolume.ToString(CultureInfo.InvariantCulture) + "</MusicVolume>");
            writer.WriteLine("<SoundVolume>" + worldParam.soundVolume.ToString(CultureInfo.InvariantCulture) + "</SoundVolume>");
            
            writer.WriteLine("</Config>");
            writer.Close();
        }
        

        /// <summary>
        /// Appends one line to errorLogFile, creating the file if it is missing. The file is opened
        /// and closed on each call, so nothing stays buffered between calls.
        /// </summary>
        public static void WriteLog(string message)
        {            
            StreamWriter writer = new StreamWriter(errorLogFile, true,Encoding.UTF8);
            writer.WriteLine(message);
            writer.Close();
        }

        /// <summary>
        /// Rebuilds savedGames from the .myciv files in savedGameFolder, reading only each file's
        /// first line as the header for SaveGameInfo. If the folder is missing, it is created and
        /// savedGames is left as it was rather than cleared.
        /// </summary>
        public static void LoadSavedGamesInfo()
        {
            if (Directory.Exists(savedGameFolder))
            {
                string[] files = Directory.GetFiles(savedGameFolder, "*.myciv");
                savedGames.Clear();

                for (int i = 0; i < files.Length; i++)
                {
                    StreamReader reader = new StreamReader(files[i], Encoding.UTF8);
                    string strValue = reader.ReadLine();
                    reader.Close();
                    SaveGameInfo info = new SaveGameInfo(files[i], strValue);
                    info.filePlace = FilePlaceEnum.Local;

                    // Autosaves are inserted at the front, so they come before manual saves, and
                    // the autosave enumerated last ends up first. For example, files A (autosave),
                    // B (manual) and C (autosave) give [C, A, B].
                    if (strValue.StartsWith("Autosave"))
                    {
                        savedGames.Insert(0, info);
                    }
                    else
                    {
                        savedGames.Add(info);
                    }
                }
            }
            else
            {
                Directory.CreateDirectory(savedGameFolder);
            }

            if (!Directory.Exists(savedGameError))
            {
                Directory.CreateDirectory(savedGameError);
            }
            
        }

        /// <summary>
        /// The signature matches SceneManager.sceneLoaded, so this method can be added to that
        /// event. It locks the main menu to portrait and every other scene to landscape. The check
        /// compares against the literal "MainMenu", not mainMenuScene, so renaming the scene means
        /// updating both.
        /// </summary>
        public static void SceneManager_sceneLoaded(Scene scene, LoadSceneMode load)
        {            
            if (scene.name == "MainMenu")
            {
                Screen.autorotateToLandscapeRight = false;
                Screen.autorotateToLandscapeLeft = false;
                Screen.autorotateToPortrait = true;
                Screen.autorotateToPortraitUpsideDown = true;

                Screen.orientation = ScreenOrientation.Portrait;
            }
            else
            {
                Screen.autorotateToLandscapeRight = true;
                Screen.autorotateToLandscapeLeft = true;
                Screen.autorotateToPortrait = false;
                Screen.autorotateToPortraitUpsideDown = false;

                Screen.orientation = ScreenOrientation.Landscape;
            }
        }

        public static void InitMyCivServer()
        {
        }

        private static void MyCivServer_ServerStopped()
        {
        }

        private static void MyCivServer_ServerStarted()
        {
        }

        /// <summary>
        /// Detaches sendErrorLogConfirmed and sendErrorLogCanceled from the input box buttons, so
        /// the shared yes and no buttons don't call them the next time the box is used. It then
        /// saves the crashed game if HexWorld flagged one. HexWorld.instance must be set before
        /// this runs.
        /// </summary>
        public static void DontCallMyCivAPI()
        {
            HexWorld.instance.inputBoxHelper.btnYes.onClick.RemoveListener(HexWorld.instance.sendErrorLogConfirmed);
            HexWorld.instance.inputBoxHelper.btnNo.onClick.RemoveListener(HexWorld.instance.sendErrorLogCanceled);
                       
            if (HexWorld.instance.bGameCrashed) HexWorld.instance.SaveCrashedGame();
        }
        /// <summary>
        /// Does the same listener cleanup as DontCallMyCivAPI, then POSTs errorLog before the
        /// crashed-game save. The request runs on the calling thread, so the caller can stall for
        /// up to the timeouts below.
        /// </summary>
        public static void CallMyCivAPIErrorLog()
        {
            HexWorld.instance.inputBoxHelper.btnYes.onClick.RemoveListener(HexWorld.instance.sendErrorLogConfirmed);
            HexWorld.instance.inputBoxHelper.btnNo.onClick.RemoveListener(HexWorld.instance.sendErrorLogCanceled);

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create("http://errorlog.example/Error");

            // Timeout limits GetRequestStream and GetResponse to 15 seconds each, and
            // ReadWriteTimeout limits writing the body to 15 seconds.
            webRequest.Timeout = 15000;
            webRequest.Headers.Add("Authorization", myCivApiKey);
            webRequest.ContentType = "application/json";
            webRequest.Method = "POST";
            webRequest.KeepAlive = false;
            webRequest.ReadWriteTimeout = 15000;

            // JsonUtility serialises errorLog's serialisable fields as the body, while the API key
            // travels in the Authorization header.
            string json = JsonUtility.ToJson(errorLog);

            try
            {
                using (Stream stream = webRequest.GetRequestStream())
                {
                    using (StreamWriter writer = new StreamWriter(stream, Encoding.UTF8))                
                    {
                        writer.Write(json);
                    }
                }

                // GetResponse throws WebException for an error status code as well as for a
                // network failure.
                WebResponse response = webRequest.GetResponse();
            }
            catch (Exception ex)
            {
                // Every failure is only logged, so the crashed-game save below still runs.
                Debug.Log("Api Error : " + ex.Message);
            }

            webRequest = null;

            if (HexWorld.instance.bGameCrashed) HexWorld.instance.SaveCrashedGame();
        }

        /// <summary>
        /// Builds one Civilization per text asset under Resources/Civilizations. The asset name
        /// must parse as a CivilizationEnum member, or Enum.Parse throws, and each line of the text
        /// becomes a city name. Leader names come from the "Leaders" JSON, matched by race.
        /// Civilizations are only appended here, never cleared, so a second call adds a second full
        /// set.
        /// </summary>
        public static void LoadCitiesName()
        {
            UnityEngine.Object[] civilizationAssets = Resources.LoadAll("Civilizations");
            UnityEngine.Object leaders = Resources.Load("Leaders");

            string json = leaders.ToString();
            List<Leader> leaderList = DalreLor.Shared.Utils.Utils.Deserialize<List<Leader>>(json);

            foreach (UnityEngine.Object civ in civilizationAssets)
            {
                Civilization civilization = new Civilization()
                {
                    race = (CivilizationEnum)Enum.Parse(typeof(CivilizationEnum), civ.name),
                    cities = new List<string>(),
                    abilities = new List<CivilizationAbility>(),
                    name = civ.name
                };

                // The CR LF separator comes first so a Windows line break splits once, instead of
                // leaving an empty entry between CR and LF. StringSplitOptions.None keeps empty
                // entries, so a trailing newline adds an empty city name.
                string[] separator = { "\r\n", "\r", "\n" };
                civilization.cities.AddRange(civ.ToString().Split(separator, StringSplitOptions.None));

                // Find returns the first leader whose race matches, or null, in which case
                // leaderName keeps its default.
                Leader leader = leaderList.Find(l => l.race == civilization.race);
                if(leader!=null) civilization.leaderName = leader.name;

                civilizations.Add(civilization);
            }
        }

    }
}
