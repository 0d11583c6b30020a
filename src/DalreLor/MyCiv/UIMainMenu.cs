/*
 * Runs the main menu screen. It shows and hides panels for new game, continue, settings and
 * multiplayer, and writes world, graphics and civilization choices into the shared Global state
 * and its worldParam. Settings are restored from the saved configuration when the screen starts,
 * and most graphics and sound handlers save it again on every change. Saved games are listed from
 * local files or from a Dropbox folder and are checked against the supported save version.
 * Starting or loading a game then loads the World scene asynchronously behind a progress bar.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using DalreLor.Shared.Utils;
using Boxit;
using DalreLor.Shared.Game;
using DalreLor.Shared.UI;
using DalreLor.Shared.Sound;
using DalreLor.Shared.Anim;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;
using DalreLor.Shared.Hex;

namespace DalreLor.MyCiv
{
    /// <summary>
    /// Menu controller. Each public Show/Return method turns one panel on and the panel it came
    /// from off, so only one panel in a chain is visible at a time. The Set... handlers are meant
    /// to be bound to slider, toggle and button events.
    /// </summary>
    public class UIMainMenu : MonoBehaviour
    {
        /// <summary>
        /// Root panels of the menu. The world and civilization configuration panels form a chain:
        /// panWorldConfig, panWorldConfig2, panWorldConfig3 and panWorldConfig2, panCivConfig,
        /// panCivConfig2.
        /// </summary>
        public GameObject panMain;
        public GameObject panContinue;
        public GameObject panSettings;

        public GameObject panWorldConfig;
        public GameObject panWorldConfig2;
        public GameObject panWorldConfig3;
        public GameObject panCivConfig;
        public GameObject panCivConfig2;
        public GameObject panLoading;
        public GameObject panMultiPlayer;
        public GameObject panCreateJoinParty;
        public GameObject panCreateParty;
        public GameObject panJoinParty;

        /// <summary>
        /// Version labels. Start fills every one of them with the same "v" plus Global.version
        /// text.
        /// </summary>
        public Text txtVersionMain = null;
        public Text txtVersionContinue = null;
        public Text txtVersionSettingsDisplay = null;
        public Text txtVersionSettingsSound = null;
        public Text txtVersionSettings = null;
        public Text txtVersionWorldConfig = null;
        public Text txtVersionWorldConfig2 = null;
        public Text txtVersionWorldConfig3 = null;
        public Text txtVersionCivConfig = null;
        public Text txtVersionCivConfig2 = null;

        /// <summary>
        /// GameObjects whose Slider or Toggle component SetSettings looks up to show the stored
        /// graphics options.
        /// </summary>
        public GameObject sliderNbTrees;
        public GameObject sliderTessellation;
        public GameObject chkResourcesAnimated;
        public GameObject sliderBillboards;
        public GameObject chkBumpMapping;
        public GameObject chkUnitsAnimated;
        public GameObject chkShadow;
        public GameObject chkShowEnemyMove;

        /// <summary>
        /// Labels and sliders for the eight custom terrain shares. They are enabled and drawn in
        /// black only while the climate is Custom, and disabled and grayed otherwise.
        /// </summary>
        public Text lblPlain = null;
        public Slider sliderPlain;
        public Text lblForest = null;
        public Slider sliderForest;
        public Text lblDesert = null;
        public Slider sliderDesert;
        public Text lblLake = null;
        public Slider sliderLake;
        public Text lblGrass = null;
        public Slider sliderGrass;
        public Text lblJungle = null;
        public Slider sliderJungle;
        public Text lblTundra = null;
        public Slider sliderTundra;
        public Text lblMarsh = null;
        public Slider sliderMarsh;

        public GameObject sliderClimatObj;
        public GameObject lblClimatSlider;

        public Text txtWorldSize = null;
        public Text txtNumAI = null;
        public Slider sliderWorldSize;
        public Slider sliderNumAI;

        public Text txtFogOfWar = null;
        public Text txtLoading = null;

        /// <summary>
        /// Slider and label components of sliderClimatObj and lblClimatSlider, cached in Start.
        /// SetClimat writes the climate name into the label, and SetRandomBiome changes the
        /// slider's maximum.
        /// </summary>
        private Slider _sliderClimat;
        private Text _txtSliderClimat;

        public Slider sliderFogOfWar;

        /// <summary>
        /// The scrollbar object is shown only when the list content is taller than its view, as
        /// decided in UpdateScrollSavedGames.
        /// </summary>
        public GameObject scrollBarSavedGamesObject;
        public Scrollbar scrollBarSavedGames;
        public GameObject buttonSavedGamePrefab;
        public GameObject lstSavedGamesObject;
        public ToggleGroup toggleGroupSavedGames;
        public Button buttonLoadGame;
        
        /// <summary>
        /// Saved game or Dropbox entry currently picked in the list, or null. It gates LoadGame and
        /// DeleteSelectedFile and is reset whenever the list is rebuilt.
        /// </summary>
        public SaveGameInfo savedGameSelected;

        /// <summary>
        /// Taken from a BoxitClient component on the same GameObject in Start, and handed to every
        /// list button.
        /// </summary>
        private BoxitClient dropBoxClient;
        /// <summary>
        /// Status line shared by the list and by Dropbox operations. It shows messages such as
        /// "Folder is empty", the current path, or error text.
        /// </summary>
        public Text dropBoxLog = null;

        public Image imgLanguage;
        public TranslationManager translationManager;

        public GameObject uiObject;
        public GameObject uiMessageBoxObject;
        public UIMessageBoxHelper messageBoxHelper;

        public AudioSource audioSource;

        public Text txtCivPoints = null;
        public Text txtCivPoints2 = null;
        public Button btnStartGame = null;

        public Text txtMerchantValue = null;
        public Text txtLandMasterValue = null;
        public Text txtWorkerValue = null;
        public Text txtWarriorCodeValue = null;
        public Text txtMilitaryTraditionValue = null;
        public Text txtFreeThoughtValue = null;
        public Text txtMaritimeInfraValue = null;
        public Text txtMerchantNavyValue = null;
        public Text txtCulturalCentersValue = null;

        public UIInputBoxHelper inputBox;
        /// <summary>
        /// Handlers for the yes and no buttons of the confirmation box. Start creates and registers
        /// them once.
        /// </summary>
        private UnityEngine.Events.UnityAction deletefileconfirmed;
        private UnityEngine.Events.UnityAction deletefilecanceled;

        public GameObject progressLoadingPrefab;
        /// <summary>
        /// Scene load operation started by LoadWorld. It is polled for its progress until the World
        /// scene is done loading.
        /// </summary>
        private AsyncOperation ao;

        public UICreateParty uiCreateParty;

        public Slider sliderMusic;
        public Slider sliderSound;

        public GameObject civItemPrefab;
        public UICivilizationDropDown civDropDown;

        /// <summary>
        /// Removes the handler before adding it, so it stays subscribed once even when the menu
        /// scene is loaded again and a new instance runs Awake.
        /// </summary>
        void Awake()
        {
            SceneManager.sceneLoaded -= Global.SceneManager_sceneLoaded;
            SceneManager.sceneLoaded += Global.SceneManager_sceneLoaded;
        }

        // -------------------------------------------------------------------------
        // Use this for initialization
        // -------------------------------------------------------------------------
        void Start()
        {
            // Limits the menu to 30 frames per second and routes Unity log messages to
            // Utils.UnityLogCallback.
            Application.targetFrameRate = 30;
            Application.logMessageReceived += Utils.UnityLogCallback;

            // Resets the shared state. City names are loaded only when no civilization is known
            // yet, so returning to the menu does not load them a second time.
            Global.ClearVariables();
            if (Global.civilizations.Count == 0)
                Global.LoadCitiesName();

            dropBoxClient = GetComponent<BoxitClient>();

            // Seeds Unity's random generator from the system tick count. The terrain jitter in the
            // Set...Percent handlers therefore differs from one run to the next.
            UnityEngine.Random.InitState(Environment.TickCount);

            txtVersionWorldConfig.text = 
            txtVersionWorldConfig2.text = 
            txtVersionWorldConfig3.text = 
            txtVersionCivConfig.text = 
            txtVersionCivConfig2.text = "v" + Global.version;

            // Copies the text built just above, so all ten version labels read the same.
            txtVersionSettingsSound.text =
            txtVersionSettingsDisplay.text =
            txtVersionSettings.text =
            txtVersionMain.text =
            txtVersionContinue.text = txtVersionCivConfig.text;


            txtCivPoints2.text =
            txtCivPoints.text = Global.civilizationPoints.ToString();

            // The configuration must be loaded before SetSettings reads worldParam into the
            // controls.
            Global.LoadGameConfig();
            this.SetSettings();
            _sliderClimat = sliderClimatObj.GetComponent<Slider>();
            _txtSliderClimat = lblClimatSlider.GetComponent<Text>();

            // Scene labels hold the English text, so they are translated only when another
            // language is stored.
            if (Global.worldParam.language != "en")
            {
                ChangeUILanguage();
            }

            // Load saved Games Info
            Global.LoadSavedGamesInfo();
            InitSavedGamesList();

            LoadCivilizationAbilitiesTranslations();

            // Wires the confirmation box's yes and no buttons once, to DeleteFileConfirmed and
            // DeleteFileCanceled. DeleteSelectedFile only shows the box.
            this.deletefileconfirmed = () => { this.DeleteFileConfirmed(); };
            this.deletefilecanceled = () => { this.DeleteFileCanceled(); };
            inputBox.btnYes.onClick.AddListener(deletefileconfirmed);
            inputBox.btnNo.onClick.AddListener(this.deletefilecanceled);

            // Remembers the menu scene's name so SaveLanguage can reload it.
            Global.mainMenuScene = SceneManager.GetActiveScene().name;

            this.InitCivilizationsDropDown();
        }

        /// <summary>
        /// Adds one dropdown item per entry in Global.civilizations, in list order, and binds each
        /// item to its civilization. The first item is selected only if at least one civilization
        /// exists.
        /// </summary>
        private void InitCivilizationsDropDown()
        {
            foreach (Civilization civ in Global.civilizations)
            {
                GameObject item = this.civDropDown.AddItem(civItemPrefab);
                UICivilizationHelper c_civ = item.GetComponent<UICivilizationHelper>();
                c_civ.Init(civ);
            }

            if (Global.civilizations.Count > 0)
                this.civDropDown.SelectItem(0);
        }

        /// <summary>
        /// Fills each ability label from its translated format string with zero values, for example
        /// "MerchantValue" formatted with 0. LandMaster and Worker take two arguments, and
        /// MilitaryTradition takes none.
        /// </summary>
        public void LoadCivilizationAbilitiesTranslations()
        {
            this.txtMerchantValue.text = string.Format(translationManager.GetTranslation("MerchantValue"), 0);
            this.txtLandMasterValue.text = string.Format(translationManager.GetTranslation("LandMasterValue"), 0, 0);
            this.txtWorkerValue.text = string.Format(translationManager.GetTranslation("WorkerValue"),0,0);
            this.txtWarriorCodeValue.text = string.Format(translationManager.GetTranslation("WarriorCodeValue"), 0);
            this.txtMilitaryTraditionValue.text = translationManager.GetTranslation("MilitaryTraditionValue");
            this.txtFreeThoughtValue.text = string.Format(translationManager.GetTranslation("FreeThoughtValue"), 0);
            this.txtMaritimeInfraValue.text = string.Format(translationManager.GetTranslation("MaritimeInfraValue"), 0);
            this.txtMerchantNavyValue.text = string.Format(translationManager.GetTranslation("MerchantNavyValue"), 0);
            this.txtCulturalCentersValue.text = string.Format(translationManager.GetTranslation("CulturalCentersValue"), 0);
        }

        /// <summary>
        /// Rebuilds the list from Global.savedGames. One toggle button is created per save, in the
        /// list's order, and joined to the shared toggle group so only one can be picked. Each
        /// button gets the Dropbox client, the status label and this menu. When there are no saves
        /// the status reads "Folder is empty". DeleteFileConfirmed relies on this order, with child
        /// i matching Global.savedGames[i].
        /// </summary>
        public void InitSavedGamesList()
        {
            ClearSaveGameList();

            if (Global.savedGames.Count > 0)
            {
                // Clears a pending selection together with its status text, since the buttons it
                // came from have been destroyed.
                if (savedGameSelected != null)
                {
                    this.dropBoxLog.text = string.Empty;
                    savedGameSelected = null;
                }

                for (int i = 0; i < Global.savedGames.Count; i++)
                {
                    SaveGameInfo saveGame = Global.savedGames[i];
                    GameObject button = (GameObject)Instantiate(buttonSavedGamePrefab);
                    SaveGameInfoHelper saveGameHelper = button.GetComponent<SaveGameInfoHelper>();

                    saveGameHelper.SetSavedGameInfo(saveGame);
                    saveGameHelper.dropBoxClient = dropBoxClient;
                    saveGameHelper.txtFileSelected = dropBoxLog;
                    saveGameHelper.toggle.group = toggleGroupSavedGames;
                    saveGameHelper.mainMenu = this;

                    // Passing false keeps the prefab's local layout values instead of its world
                    // position, so the layout group places it.
                    button.transform.SetParent(lstSavedGamesObject.transform, false);
                }
            }
            else
            {
                this.dropBoxLog.text = translationManager.GetTranslation("Folder is empty");
            }

            // The scrollbar check waits a frame so the rebuilt list has been laid out.
            StartCoroutine(UpdateScrollSavedGames());
        }

        /// <summary>
        /// Destroys every list button. The child count is read first, and child 0 is removed each
        /// time, because DestroyImmediate takes the child out at once and the rest move down. For
        /// example, with 3 children, child 0 is removed three times. It also disables Load and
        /// drops the selection.
        /// </summary>
        private void ClearSaveGameList()
        {
            int childs = lstSavedGamesObject.transform.childCount;
            for (int i = 0; i < childs; i++)
            {
                DestroyImmediate(lstSavedGamesObject.transform.GetChild(0).gameObject);
            }

            buttonLoadGame.interactable = false;
            savedGameSelected = null;
        }

        /// <summary>
        /// Locks orientation to portrait while the active scene is named "MainMenu", and to
        /// landscape in any other scene, allowing only matching auto-rotation.
        /// </summary>
        private void InitScreen()
        {
            Debug.Log(SceneManager.GetActiveScene().name);
            if (SceneManager.GetActiveScene().name == "MainMenu")
            {
                Debug.Log("Portrait");
                Screen.autorotateToLandscapeRight = false;
                Screen.autorotateToLandscapeLeft = false;
                Screen.autorotateToPortrait = true;
                Screen.autorotateToPortraitUpsideDown = true;
                Screen.orientation = ScreenOrientation.Portrait;
            }
            else
            {
                Debug.Log("Landscape");
                Screen.autorotateToLandscapeRight = true;
                Screen.autorotateToLandscapeLeft = true;
                Screen.autorotateToPortrait = false;
                Screen.autorotateToPortraitUpsideDown = false;
                Screen.orientation = ScreenOrientation.Landscape;
            }
        }

        /// <summary>
        /// Pushes the loaded worldParam values into the settings controls. The tree slider holds
        /// nbTrees divided by 6, the inverse of SetNbTrees: 18 trees shows as 3. The fog slider
        /// takes the enum's integer value, and music volume is also applied directly to the menu's
        /// audio source.
        /// </summary>
        private void SetSettings()
        {
            Slider sliderNbTree = sliderNbTrees.GetComponent<Slider>();
            sliderNbTree.value = Global.worldParam.nbTrees / 6;

            Slider sliderTesselation = sliderTessellation.GetComponent<Slider>();
            sliderTesselation.value = Global.worldParam.tessellationLevel;

            Slider sliderBillboard = sliderBillboards.GetComponent<Slider>();
            sliderBillboard.value = Global.worldParam.nbBillBoards;

            Toggle chkAnim = chkResourcesAnimated.GetComponent<Toggle>();
            chkAnim.isOn = Global.worldParam.isResourceAnimated;

            Toggle chkBumpM = chkBumpMapping.GetComponent<Toggle>();
            chkBumpM.isOn = Global.worldParam.bumpMapping;

            Toggle chkUnitAnim = chkUnitsAnimated.GetComponent<Toggle>();
            chkUnitAnim.isOn = Global.worldParam.isUnitsAnimated;

            Toggle chkShad = chkShadow.GetComponent<Toggle>();
            chkShad.isOn = Global.worldParam.shadow;

            Toggle chkShwEnemMov = chkShowEnemyMove.GetComponent<Toggle>();
            chkShwEnemMov.isOn = Global.worldParam.showEnemyActions;

            sliderFogOfWar.value = (int)Global.worldParam.fogOfWar;

            this.audioSource.volume = Global.worldParam.musicVolume;
            this.sliderMusic.value = Global.worldParam.musicVolume;
            this.sliderSound.value = Global.worldParam.soundVolume;
        }
        
        public void ReturnFromCivConfig2()
        {
            panCivConfig.SetActive(true);
            panCivConfig2.SetActive(false);
        }

        public void ShowCivConfig2()
        {
            panCivConfig2.SetActive(true);
            panCivConfig.SetActive(false);
        }

        public void ShowCivConfig()
        {
            panCivConfig.SetActive(true);
            panWorldConfig2.SetActive(false);
        }

        public void ReturnFromCivConfig()
        {
            panWorldConfig2.SetActive(true);
            panCivConfig.SetActive(false);
        }

        public void ReturnFromWorldConfig2()
        {
            panWorldConfig.SetActive(true);
            panWorldConfig2.SetActive(false);
        }

        public void ReturnFromWorldConfig3()
        {
            panWorldConfig2.SetActive(true);
            panWorldConfig3.SetActive(false);
        }

        public void ShowWorldConfig2()
        {
            panWorldConfig2.SetActive(true);
            panWorldConfig.SetActive(false);
        }

        public void ShowWorldConfig3()
        {
            panWorldConfig3.SetActive(true);
            panWorldConfig2.SetActive(false);
        }
        
        public void ShowWorldConfig()
        {
            panWorldConfig.SetActive(true);
            panMain.SetActive(false);
        }

        public void ReturnFromWorldConfig()
        {
            panMain.SetActive(true);
            panWorldConfig.SetActive(false);
        }

        // Get Back Main
        public void ReturnFromContinue()
        {
            panMain.SetActive(true);
            panContinue.SetActive(false);
        }

        // Get Back Main
        public void ReturnFromSettings()
        {
            panMain.SetActive(true);
            panSettings.SetActive(false);
        }

        public void ReturnFromMultiPlayer()
        {
            panMain.SetActive(true);
            panMultiPlayer.SetActive(false);
        }

        public void ReturnFromCreateJoinParty()
        {
            panMultiPlayer.SetActive(true);
            panCreateJoinParty.SetActive(false);
        }

        public void ReturnFromCreateParty()
        {
            panCreateJoinParty.SetActive(true);
            panCreateParty.SetActive(false);
        }

        public void ReturnFromJoinParty()
        {
            panCreateJoinParty.SetActive(true);
            panJoinParty.SetActive(false);
        }

        // Show Continue Game Menu
        public void ShowContinueMenu()
        {
            panContinue.SetActive(true);
            panMain.SetActive(false);
            StartCoroutine(UpdateScrollSavedGames());
        }

        // Show Multi Player Game Menu
        public void ShowMultiPlayerMenu()
        {
            panMultiPlayer.SetActive(true);
            panMain.SetActive(false);
        }

        /// <summary>
        /// Network client callbacks. Only the connected and open-parties handlers act.
        /// </summary>
        private void MyCivClient_ClientDisconnected()
        {
        }
       
        private void MyCivClient_ClientConnected()
        {
            GetOpenParties();
        }

        private void MyCivClient_PartyCreated(XmlDocument docXML)
        {
        }

        /// <summary>
        /// Reads the first attribute of the reply's root element: "OK" means parties were found,
        /// and any other value means none. Unity UI may only be changed on the main thread, so the
        /// three-second message is queued through UnityMainThreadDispatcher instead of being set
        /// here.
        /// </summary>
        private void MyCivClient_GetOpenPartiesReceived(XmlDocument docXML)
        {
            if (docXML.DocumentElement.Attributes[0].Value == "OK")
                UnityMainThreadDispatcher.Instance().Enqueue(() => messageBoxHelper.SetMessage("Parties Found", 3));
            else
                UnityMainThreadDispatcher.Instance().Enqueue(() => messageBoxHelper.SetMessage("No Open Parties", 3));
        }

        public void ShowCreateJoinParty()
        {
            panCreateJoinParty.SetActive(true);
            panMultiPlayer.SetActive(false);
        }

        public void ShowCreateParty()
        {
            panCreateParty.SetActive(true);
            panCreateJoinParty.SetActive(false);
        }

        public void ShowJoinParty()
        {
            panJoinParty.SetActive(true);
            panCreateJoinParty.SetActive(false);
        }

        /// <summary>
        /// Shows a message box with the connecting text and a duration argument of 100, much longer
        /// than the 3 or 4 used for other messages.
        /// </summary>
        private void ConnectToLanServer()
        {
            messageBoxHelper.SetMessage("Connecting to Server ...", 100);
            uiMessageBoxObject.SetActive(true);
        }

        private void GetOpenParties()
        {
        }

        private void InitParty()
        {
        }

        /// <summary>
        /// Trims the typed name and ignores blank input. Names longer than 15 characters are cut to
        /// their first 15. It builds a human player with a default Race and black color, then calls
        /// InitParty.
        /// </summary>
        private void PlayerNameEntered()
        {
            string name = inputBox.inputField.text.Trim();
            if (!string.IsNullOrEmpty(name))
            {
                if (name.Length > 15)
                    name = name.Substring(0, 15);

                Player localPlayer = new Player(name, new Race(), Color.black, PlayerControlEnum.Human);
                InitParty();
            }
        }

        /// <summary>
        /// Same name rules as PlayerNameEntered, but it goes on to ConnectToLanServer.
        /// </summary>
        private void PlayerNameEnteredToJoin()
        {
            string name = inputBox.inputField.text.Trim();
            if (!string.IsNullOrEmpty(name))
            {
                if (name.Length > 15)
                    name = name.Substring(0, 15);

                Player localPlayer = new Player(name, new Race(), Color.black, PlayerControlEnum.Human);
                ConnectToLanServer();
            }
        }

        private void PlayerNameCanceled()
        {
            
        }

        private void MyCivServer_ServerStopped()
        {
            
        }

        private void MyCivServer_ServerStarted()
        {
            
        }

        /// <summary>
        /// Waits for the end of the frame so the scrollbar size reflects the new content. A size
        /// below 0.95 means the content is taller than the view, so the scrollbar is shown.
        /// </summary>
        private IEnumerator UpdateScrollSavedGames()
        {
            yield return new WaitForEndOfFrame();

            if (scrollBarSavedGames.size < 0.95f)
                scrollBarSavedGamesObject.SetActive(true);
            else
                scrollBarSavedGamesObject.SetActive(false);
        }

        /// <summary>
        /// Called by a list button. It stores the SaveGameInfo held by the sender's
        /// SaveGameInfoHelper.
        /// </summary>
        public void SetSavedGameSelected(GameObject sender)
        {
            SaveGameInfoHelper saveGameHelper = sender.GetComponent<SaveGameInfoHelper>();
            savedGameSelected = saveGameHelper.gameInfo;
        }

        // Show Settings Menu
        public void ShowSettingsMenu()
        {
            panSettings.SetActive(true);
            panMain.SetActive(false);
        }

        /// <summary>
        /// The eight terrain handlers add an integer jitter from Unity's Random.Range(-5, 5), which
        /// gives -5 to 4, to the slider value, and truncate the result. Each one also redraws
        /// mountainPercent as 5 to 14. Slider 40 gives a plain share of 35 to 44.
        /// </summary>
        public void SetPlainPercent(float value)
        {
            Global.worldParam.plainPercent = (int)(value + UnityEngine.Random.Range(-5, 5));
            Global.worldParam.mountainPercent = UnityEngine.Random.Range(5, 15);
        }

        public void SetGrassPercent(float value)
        {
            Global.worldParam.grassPercent = (int)(value + UnityEngine.Random.Range(-5, 5));
            Global.worldParam.mountainPercent = UnityEngine.Random.Range(5, 15);
        }

        public void SetForestPercent(float value)
        {
            Global.worldParam.forestPercent = (int)(value + UnityEngine.Random.Range(-5, 5));
            Global.worldParam.mountainPercent = UnityEngine.Random.Range(5, 15);
        }

        public void SetJunglePercent(float value)
        {
            Global.worldParam.junglePercent = (int)(value + UnityEngine.Random.Range(-5, 5));
            Global.worldParam.mountainPercent = UnityEngine.Random.Range(5, 15);
        }

        public void SetDesertPercent(float value)
        {
            Global.worldParam.desertPercent = (int)(value + UnityEngine.Random.Range(-5, 5));
            Global.worldParam.mountainPercent = UnityEngine.Random.Range(5, 15);
        }
        public void SetTundraParcent(float value)
        {
            Global.worldParam.tundraPercent = (int)(value + UnityEngine.Random.Range(-5, 5));
            Global.worldParam.mountainPercent = UnityEngine.Random.Range(5, 15);
        }

        public void SetLakePercent(float value)
        {
            Global.worldParam.lakePercent = (int)(value + UnityEngine.Random.Range(-5, 5));
            Global.worldParam.mountainPercent = UnityEngine.Random.Range(5, 15);
        }

        public void SetMarshPercent(float value)
        {
            Global.worldParam.marshPercent = (int)(value + UnityEngine.Random.Range(-5, 5));
            Global.worldParam.mountainPercent = UnityEngine.Random.Range(5, 15);
        }

        /// <summary>
        /// The first assignment is replaced at once by a random 5 to 14, so the slider value does
        /// not remain in mountainPercent.
        /// </summary>
        public void SetMountainPercent(float value)
        {
            Global.worldParam.mountainPercent = (int)(value + UnityEngine.Random.Range(-5, 5));
            Global.worldParam.mountainPercent = UnityEngine.Random.Range(5, 15);
        }

        /// <summary>
        /// Maps slider positions 1 to 5 to Barren, Normal, Wet, Random and Custom, and shows the
        /// translated name. Only Custom unlocks the terrain sliders. Any other position changes
        /// nothing.
        /// </summary>
        public void SetClimat(float value)
        {
            int i = (int)value;
            switch (i)
            {
                case 1:
                    Global.worldParam.worldClimat = HexWorldParam.WorldClimatEnum.Barren;
                    _txtSliderClimat.text = translationManager.GetTranslation(Global.worldParam.language, "Barren");
                    this.HideCustomClimat();
                    break;
                case 2:
                    Global.worldParam.worldClimat = HexWorldParam.WorldClimatEnum.Normal;
                    _txtSliderClimat.text = translationManager.GetTranslation(Global.worldParam.language, "Normal");
                    this.HideCustomClimat();
                    break;
                case 3:
                    Global.worldParam.worldClimat = HexWorldParam.WorldClimatEnum.Wet;
                    _txtSliderClimat.text = translationManager.GetTranslation(Global.worldParam.language, "Wet");
                    this.HideCustomClimat();
                    break;
                case 4:
                    Global.worldParam.worldClimat = HexWorldParam.WorldClimatEnum.Random;
                    _txtSliderClimat.text = translationManager.GetTranslation(Global.worldParam.language, "Random");
                    this.HideCustomClimat();
                    break;
                case 5:
                    Global.worldParam.worldClimat = HexWorldParam.WorldClimatEnum.Custom;
                    _txtSliderClimat.text = translationManager.GetTranslation(Global.worldParam.language, "Custom");
                    this.ShowCustomClimat();
                    break;
            }
        }

        public void UseFogOfWar(bool value)
        {
            Global.worldParam.useFogOfWar = value;
        }

        public void SetTutorial(bool value)
        {
            Global.worldParam.bTutorial = value;
        }

        /// <summary>
        /// Enables the terrain sliders, draws their labels in black, and seeds all eight shares
        /// from the sliders' current positions with the same -5 to 4 jitter. The shares are then
        /// set even if no slider is moved.
        /// </summary>
        private void ShowCustomClimat()
        {
            this.sliderPlain.interactable = true;
            this.sliderForest.interactable = true;
            this.sliderDesert.interactable = true;
            this.sliderLake.interactable = true;
            this.sliderGrass.interactable = true;
            this.sliderJungle.interactable = true;
            this.sliderTundra.interactable = true;
            this.sliderMarsh.interactable = true;

            this.lblPlain.color = Color.black;
            this.lblForest.color = Color.black;
            this.lblDesert.color = Color.black;
            this.lblLake.color = Color.black;
            this.lblGrass.color = Color.black;
            this.lblJungle.color = Color.black;
            this.lblTundra.color = Color.black;
            this.lblMarsh.color = Color.black;

            Global.worldParam.plainPercent = (int)(this.sliderPlain.value + UnityEngine.Random.Range(-5, 5));
            Global.worldParam.grassPercent = (int)(this.sliderGrass.value + UnityEngine.Random.Range(-5, 5));
            Global.worldParam.forestPercent = (int)(this.sliderForest.value + UnityEngine.Random.Range(-5, 5));
            Global.worldParam.junglePercent = (int)(this.sliderJungle.value + UnityEngine.Random.Range(-5, 5));
            Global.worldParam.desertPercent = (int)(this.sliderDesert.value + UnityEngine.Random.Range(-5, 5));
            Global.worldParam.tundraPercent = (int)(this.sliderTundra.value + UnityEngine.Random.Range(-5, 5));
            Global.worldParam.lakePercent = (int)(this.sliderLake.value + UnityEngine.Random.Range(-5, 5));
            Global.worldParam.marshPercent = (int)(this.sliderMarsh.value + UnityEngine.Random.Range(-5, 5));
        }

        /// <summary>
        /// Disables the terrain sliders and grays their labels. The shares already in worldParam
        /// are left as they are.
        /// </summary>
        private void HideCustomClimat()
        {
            this.sliderPlain.interactable = false;
            this.sliderForest.interactable = false;
            this.sliderDesert.interactable = false;
            this.sliderLake.interactable = false;
            this.sliderGrass.interactable = false;
            this.sliderJungle.interactable = false;
            this.sliderTundra.interactable = false;
            this.sliderMarsh.interactable = false;

            this.lblPlain.color = this.disableGrayColor;
            this.lblForest.color = this.disableGrayColor;
            this.lblDesert.color = this.disableGrayColor;
            this.lblLake.color = this.disableGrayColor;
            this.lblGrass.color = this.disableGrayColor;
            this.lblJungle.color = this.disableGrayColor;
            this.lblTundra.color = this.disableGrayColor;
            this.lblMarsh.color = this.disableGrayColor;
        }

        /// <summary>
        /// The slider value is truncated before multiplying, so 2.7 becomes 2 and gives 12 trees.
        /// This setting and the graphics handlers below save the configuration immediately.
        /// </summary>
        public void SetNbTrees(float value)
        {
            Global.worldParam.nbTrees = (int)value * 6;
            Global.SaveGameConfig();
        }

        public void SetTessellation(float value)
        {
            Global.worldParam.tessellationLevel = (int)value;
            Global.SaveGameConfig();
        }

        public void SetResourcesAnimated(bool value)
        {
            Global.worldParam.isResourceAnimated = value;
            Global.SaveGameConfig();
        }

        public void SetUnitsAnimated(bool value)
        {
            Global.worldParam.isUnitsAnimated = value;
            Global.SaveGameConfig();
        }

        public void SetNbBillboardsForTrees(float value)
        {
            Global.worldParam.nbBillBoards = (int)value;
            Global.SaveGameConfig();
        }

        /// <summary>
        /// Slider positions 0, 1 and 2 select Simple, Cloud or AnimatedCloud fog, show the
        /// translated name, and save. Other positions change nothing and save nothing.
        /// </summary>
        public void SetFogOfWar(float value)
        {
            int t = (int)value;
            switch (t)
            {
                case 0:
                    Global.worldParam.fogOfWar = global::DalreLor.Shared.Hex.HexWorldParam.FogOfWarEnum.Simple;
                    this.txtFogOfWar.text = translationManager.GetTranslation(Global.worldParam.language, "Simple");
                    Global.SaveGameConfig();
                    break;
                case 1:
                    Global.worldParam.fogOfWar = global::DalreLor.Shared.Hex.HexWorldParam.FogOfWarEnum.Cloud;
                    this.txtFogOfWar.text = translationManager.GetTranslation(Global.worldParam.language, "Cloud");
                    Global.SaveGameConfig();
                    break;
                case 2:
                    Global.worldParam.fogOfWar = global::DalreLor.Shared.Hex.HexWorldParam.FogOfWarEnum.AnimatedCloud;
                    this.txtFogOfWar.text = translationManager.GetTranslation(Global.worldParam.language, "Cloud Animated");
                    Global.SaveGameConfig();
                    break;
            }
        }

        public void SetShowEnemyMove(bool Value)
        {
            Global.worldParam.showEnemyActions = Value;
            Global.SaveGameConfig();
        }

        public void SetShadow(bool value)
        {
            Global.worldParam.shadow = value;
            Global.SaveGameConfig();
        }

        public void SetBumpMapping(bool value)
        {
            Global.worldParam.bumpMapping = value;
            Global.SaveGameConfig();
        }

        /// <summary>
        /// Island counts and resource amount are only stored in worldParam and are not saved to the
        /// configuration.
        /// </summary>
        public void SetNbVeryBigIslands(float value)
        {
            Global.worldParam.numExtraBigIslands = (int)value;
        }

        public void SetNbBigIslands(float value)
        {
            Global.worldParam.numBigIslands = (int)value;
        }

        public void SetNbMediumIslands(float value)
        {
            Global.worldParam.numMedIslands = (int)value;
        }

        public void SetNbSmallIslands(float value)
        {
            Global.worldParam.numSmallIslands = (int)value;
        }

        /// <summary>
        /// Truncates, then multiplies by 5: slider 3 gives 15.
        /// </summary>
        public void SetResourceAmount(float value)
        {
            Global.worldParam.resourcesAmount = (int)value * 5;
        }

        /// <summary>
        /// A checked box turns island mode off. In island mode the climate slider stops at 3 (Wet),
        /// so Random and Custom cannot be chosen. Otherwise it reaches 5 (Custom).
        /// </summary>
        public void SetRandomBiome(bool value)
        {
            Global.worldParam.isIsland = !value;
            if (Global.worldParam.isIsland)
                this._sliderClimat.maxValue = 3;
            else
                this._sliderClimat.maxValue = 5;
        }

        /// <summary>
        /// Positions 0, 1 and 2 give square worlds of 8, 12 or 16 per side, with a translated size
        /// name. Other positions leave the size unchanged.
        /// </summary>
        public void SetWorldSize(float value)
        {
            int t = (int)value;
            switch (t)
            {
                case 0:
                    Global.worldParam.worldWidth = Global.worldParam.worldHeight = 8;
                    txtWorldSize.text = this.translationManager.GetTranslation("Small");
                    break;
                case 1:
                    Global.worldParam.worldWidth = Global.worldParam.worldHeight = 12;
                    txtWorldSize.text = this.translationManager.GetTranslation("Medium");
                    break;
                case 2:
                    Global.worldParam.worldWidth = Global.worldParam.worldHeight = 16;
                    txtWorldSize.text = this.translationManager.GetTranslation("Big");
                    break;
            }
        }

        public void SetNumAI(float value)
        {
            Global.worldParam.nbAI = (int)value;
            txtNumAI.text = Convert.ToString(Global.worldParam.nbAI);
        }

        /// <summary>
        /// Shows the remaining points. Zero or more is green and enables Start, and a negative
        /// balance is red and disables it, so the player cannot overspend.
        /// </summary>
        public void UpdateCivilizationPoints()
        {
            this.txtCivPoints2.text =
            this.txtCivPoints.text = Global.civilizationPoints.ToString();
            if (Global.civilizationPoints >= 0)
            {
                this.txtCivPoints2.color = 
                this.txtCivPoints.color = Color.green;
                this.btnStartGame.interactable = true;
            }
            else
            {
                this.txtCivPoints2.color =
                this.txtCivPoints.color = Color.red; 
                this.btnStartGame.interactable = false;
            }
        }

        /// <summary>
        /// Ability handlers charge only the change. For example, with a stored value of 2 and a
        /// slider at 5, the difference of 3 is taken from Global.civilizationPoints; moving back to
        /// 1 refunds 4. They assume Global.abilities holds an entry for the ability.
        /// </summary>
        public void SetMerchantValue(float value)
        {
            CivilizationAbility ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.Merchant);
            int sliderValue = (int)value;
            int diffValue = sliderValue - ap.value;
            Global.civilizationPoints -= diffValue;
            ap.value = sliderValue;
            this.txtMerchantValue.text = string.Format(translationManager.GetTranslation("MerchantValue"), sliderValue);
            this.UpdateCivilizationPoints();
        }

        public void SetLandedEliteValue(float value)
        {
            CivilizationAbility ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.LandedElite);
            int sliderValue = (int)value;
            int diffValue = sliderValue - ap.value;
            Global.civilizationPoints -= diffValue;
            ap.value = sliderValue;
            // The first placeholder gets five times the level, so level 2 shows 10 and 2.
            this.txtLandMasterValue.text = string.Format(this.translationManager.GetTranslation("LandMasterValue"), sliderValue * 5, sliderValue);
            this.UpdateCivilizationPoints();
        }

        public void SetWorkerValue(float value)
        {
            CivilizationAbility ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.Worker);
            int sliderValue = (int)value;
            int diffValue = sliderValue - ap.value;
            Global.civilizationPoints -= diffValue;
            ap.value = sliderValue;
            // Arguments are the level and five times it: level 3 shows 3 and 15.
            this.txtWorkerValue.text = string.Format(this.translationManager.GetTranslation("WorkerValue"), sliderValue, (sliderValue * 5));
            this.UpdateCivilizationPoints();
        }

        public void SetWarriorCodeValue(float value)
        {
            CivilizationAbility ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.WarriorCode);
            int sliderValue = (int)value;
            int diffValue = sliderValue - ap.value;
            Global.civilizationPoints -= diffValue;
            ap.value = sliderValue;
            this.txtWarriorCodeValue.text = string.Format(this.translationManager.GetTranslation("WarriorCodeValue"), (sliderValue * 5));
            this.UpdateCivilizationPoints();
        }

        /// <summary>
        /// The toggle costs a flat 2 points. Turning it on charges 2, turning it off refunds 2, and
        /// repeating the same state charges nothing.
        /// </summary>
        public void SetMilitaryTraditionValue(bool value)
        {
            CivilizationAbility ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.MilitaryTradition);
            int sliderValue = value ? 2 : 0;
            int diffValue = sliderValue - ap.value;
            Global.civilizationPoints -= diffValue;
            ap.value = sliderValue;
            this.UpdateCivilizationPoints();
        }

        public void SetFreeThoughtValue(float value)
        {
            CivilizationAbility ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.FreeThought);
            int sliderValue = (int)value;
            int diffValue = sliderValue - ap.value;
            Global.civilizationPoints -= diffValue;
            ap.value = sliderValue;
            this.txtFreeThoughtValue.text = string.Format(this.translationManager.GetTranslation("FreeThoughtValue"), sliderValue);
            this.UpdateCivilizationPoints();
        }

        public void SetMaritimInfraValue(float value)
        {
            CivilizationAbility ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.MaritimInfra);
            int sliderValue = (int)value;
            int diffValue = sliderValue - ap.value;
            Global.civilizationPoints -= diffValue;
            ap.value = sliderValue;
            this.txtMaritimeInfraValue.text = string.Format(this.translationManager.GetTranslation("MaritimeInfraValue"), sliderValue);
            this.UpdateCivilizationPoints();
        }

        public void SetMerchantNavyValue(float value)
        {
            CivilizationAbility ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.MerchantNavy);
            int sliderValue = (int)value;
            int diffValue = sliderValue - ap.value;
            Global.civilizationPoints -= diffValue;
            ap.value = sliderValue;
            this.txtMerchantNavyValue.text = string.Format(this.translationManager.GetTranslation("MerchantNavyValue"), sliderValue);
            this.UpdateCivilizationPoints();
        }

        public void SetCulturalCentersValue(float value)
        {
            CivilizationAbility ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.CulturalCenters);
            int sliderValue = (int)value;
            int diffValue = sliderValue - ap.value;
            Global.civilizationPoints -= diffValue;
            ap.value = sliderValue;
            // Shows ten times the level: level 2 shows 20.
            this.txtCulturalCentersValue.text = string.Format(this.translationManager.GetTranslation("CulturalCentersValue"), sliderValue * 10);
            this.UpdateCivilizationPoints();
        }

        /// <summary>
        /// Acts only on the toggle being switched on, and picks the color by the toggle
        /// GameObject's name. Names not listed leave Global.playerColor unchanged. Gray and orange
        /// come from the custom colors below.
        /// </summary>
        public void SetPlayerColor(Toggle toggle)
        {
            if (toggle.isOn)
            {
                switch (toggle.gameObject.name)
                {
                    case "toggleColorGreen":
                        Global.playerColor = Color.green;
                        break;
                    case "toggleColorMagenta":
                        Global.playerColor = Color.magenta;
                        break;
                    case "toggleColorYellow":
                        Global.playerColor = Color.yellow;
                        break;
                    case "toggleColorBlue":
                        Global.playerColor = Color.blue;
                        break;
                    case "toggleColorGray":
                        Global.playerColor = this.grayColor;
                        break;
                    case "toggleColorRed":
                        Global.playerColor = Color.red;
                        break;
                    case "toggleColorOrange":
                        Global.playerColor = this.orangeColor;
                        break;
                    case "toggleColorCyan":
                        Global.playerColor = Color.cyan;
                        break;
                }
            }
        }

        /// <summary>
        /// Custom colors: light gray and orange for player choices, and dark gray for disabled
        /// terrain labels.
        /// </summary>
        private Color grayColor = new Color(.8f,.8f,.8f);
        private Color orangeColor = new Color(1f,0.5f,0f);
        private Color disableGrayColor = new Color(0.3f, 0.3f, 0.3f);

        /// <summary>
        /// Clears any saved-game selection held in Global before loading World.
        /// </summary>
        public void StartGame()
        {
            panLoading.SetActive(true);
            Global.savedGameToLoad = string.Empty;
            Global.savedGameSelected = null;
            StartCoroutine(LoadWorld());
        }

        /// <summary>
        /// Does nothing without a selection. A local save is version-checked before loading. A
        /// Dropbox save is first downloaded into Global.savedGameTempDropBoxFolder, and its
        /// callbacks continue the flow. OneDrive entries have no action.
        /// </summary>
        public void LoadGame()
        {
            if (savedGameSelected != null)
            {
                switch (savedGameSelected.filePlace)
                {
                    case FilePlaceEnum.Local:
                        // CheckSavedGameFileVersion reads the path from Global.savedGameToLoad, so
                        // it has to be set before the check.
                        Global.savedGameToLoad = savedGameSelected.fileName;
                        if (this.CheckSavedGameFileVersion())
                        {
                            panLoading.SetActive(true);
                            StartCoroutine(LoadWorld());
                        }
                        else
                        {
                            // Shown when the file's version is above Global.saveGameVersion.
                            messageBoxHelper.SetMessage(this.translationManager.GetTranslation("SavedGameNewer"), 4);
                            uiMessageBoxObject.SetActive(true);
                        }
                        break;
                    case FilePlaceEnum.DropBox:
                        dropBoxClient.DownloadFile(default(ROOT), savedGameSelected.path, Global.savedGameTempDropBoxFolder + savedGameSelected.fileName, DropBoxDownloadFile_Success, DropBoxDownloadFile_Failure);
                        panLoading.SetActive(true);
                        break;
                    case FilePlaceEnum.OneDrive:

                        break;
                }
            }
        }

        /// <summary>
        /// Shows a progress bar at 0 and waits a frame so it is drawn before the load starts. It
        /// then loads the World scene asynchronously, reporting progress times 100 each frame until
        /// the operation is done.
        /// </summary>
        IEnumerator LoadWorld()
        {
            GameObject progBar = (GameObject)Instantiate(progressLoadingPrefab);
            ProgressLoading progressLoading = progBar.GetComponent<ProgressLoading>();

            progressLoading.Show(0, string.Empty);
            progressLoading.SetPercent(0, string.Empty);
            yield return new WaitForEndOfFrame();
            ao = SceneManager.LoadSceneAsync("World");
            ao.allowSceneActivation = true;

            yield return new WaitForEndOfFrame();

            while (!ao.isDone)
            {
                progressLoading.SetPercent(ao.progress * 100, string.Empty);
                yield return new WaitForEndOfFrame();
            }

        }


        /// <summary>
        /// Download callback. It points Global.savedGameToLoad at the downloaded file and runs the
        /// same version check as a local load. On a newer version it hides the loading panel and
        /// shows the message instead.
        /// </summary>
        private void DropBoxDownloadFile_Success(long requestId, string fileName)
        {
            Global.savedGameToLoad = fileName;
            if (this.CheckSavedGameFileVersion())
                StartCoroutine(LoadWorld());
            else
            {
                panLoading.SetActive(false);
                messageBoxHelper.SetMessage(this.translationManager.GetTranslation("SavedGameNewer"), 4);
                uiMessageBoxObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows the translated failure text with the error, logs it, and hides the loading panel
        /// shown by LoadGame.
        /// </summary>
        private void DropBoxDownloadFile_Failure(long requestId, string error)
        {
            this.dropBoxLog.text = this.translationManager.GetTranslation("Download Failure : ") + error;
            Global.WriteLog("DropBoxDownload Failure : " + error);
            panLoading.SetActive(false);
        }

        /// <summary>
        /// Skips the first line of the save file and parses the second as a float version. It
        /// returns false only when that version is higher than Global.saveGameVersion, so equal or
        /// older files pass.
        /// </summary>
        private bool CheckSavedGameFileVersion()
        {
            StreamReader sr = new StreamReader(Global.savedGameToLoad, Encoding.UTF8);

            sr.ReadLine();
            // check version
            float version = Convert.ToSingle( sr.ReadLine());
            sr.Close();

            if (version > Global.saveGameVersion)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Acts only if the client component is active. When already linked, it clears the
        /// selection and requests the root folder listing. Otherwise it starts linking, and
        /// DropBoxLink_Success then requests the root folder.
        /// </summary>
        public void OpenDropBox()
        {
            if (this.dropBoxClient.isActiveAndEnabled)
            {
                if (dropBoxClient.IsLinked)
                {
                    if (savedGameSelected != null)
                    {
                        this.dropBoxLog.text = string.Empty;
                        savedGameSelected = null;
                    }
                    this.dropBoxLog.text = translationManager.GetTranslation("Get Files ...");
                    dropBoxClient.GetMetaData(default(ROOT), "", DropBoxFolder_Success, DropBoxFolder_Failure);
                }
                else
                {
                    this.dropBoxLog.text = translationManager.GetTranslation("Linking ...");
                    dropBoxClient.Link(DropBoxLink_Success, DropBoxLink_Failure);
                }
            }
        }

        private void DropBoxLink_Success(long requestId, oAuthToken oAuth)
        {
            this.dropBoxLog.text = translationManager.GetTranslation("Link Success");
            dropBoxClient.GetMetaData(default(ROOT), "", DropBoxFolder_Success, DropBoxFolder_Failure);
        }

        private void DropBoxLink_Failure(long requestId, string error)
        {
            this.dropBoxLog.text = translationManager.GetTranslation("Link Failure : ") + error;
            Global.WriteLog("DropBoxLink Failure : " + error);
        }

        /// <summary>
        /// Called by a folder entry. It lists that folder's path, and DropBoxFolder_Success then
        /// replaces the list contents.
        /// </summary>
        public void OpenDropBoxFolder(SaveGameInfo info)
        {
            if (savedGameSelected != null)
            {
                this.dropBoxLog.text = string.Empty;
                savedGameSelected = null;
            }
            this.dropBoxLog.text = translationManager.GetTranslation("Get Files ...");
            dropBoxClient.GetMetaData(default(ROOT), info.path, DropBoxFolder_Success, DropBoxFolder_Failure);
        }

        /// <summary>
        /// Replaces the list with the folder's entries and shows the folder path as status.
        /// </summary>
        private void DropBoxFolder_Success(long requestId, MetaData metaData)
        {
            this.ClearSaveGameList();
            if (metaData.Contents.Count == 0)
            {
                this.dropBoxLog.text = this.translationManager.GetTranslation("Folder is empty");
            }
            else
            {
                this.dropBoxLog.text = metaData.Path;
                // Sorting on Is_Dir puts files (false) before folders (true). Reversing then puts
                // folders first.
                metaData.Contents.Sort(delegate(MetaData m1, MetaData m2) { return m1.Is_Dir.CompareTo(m2.Is_Dir); });
                metaData.Contents.Reverse();
                int fileCount = 0;
                for (int i = 0; i < metaData.Contents.Count; i++)
                {
                    MetaData md = metaData.Contents[i];
                    // The display name is the part after the last '/'. A path without '/' gives
                    // -1, so the whole path is used.
                    int idx = md.Path.LastIndexOf('/');
                    string fileName = md.Path.Substring(idx + 1);

                    SaveGameInfo saveGame = new SaveGameInfo(fileName, fileName);
                    saveGame.path = md.Path;
                    saveGame.filePlace = FilePlaceEnum.DropBox;
                    if (md.Is_Dir)
                        saveGame.isFolder = true;

                    // Files are kept only when the text after the last '.' is "myciv", in any
                    // case. A path with no '.', or with '.' only at position 0, is skipped.
                    if (!md.Is_Dir)
                    {
                        idx = md.Path.LastIndexOf('.');
                        if (idx > 0)
                        {
                            string ext = md.Path.Substring(idx + 1);
                            if (ext.ToLowerInvariant() != "myciv")
                                continue;
                        }
                        else
                            continue;
                    }

                    GameObject button = (GameObject)Instantiate(buttonSavedGamePrefab);
                    SaveGameInfoHelper saveGameHelper = button.GetComponent<SaveGameInfoHelper>();

                    saveGameHelper.SetSavedGameInfo(saveGame);
                    saveGameHelper.dropBoxClient = dropBoxClient;
                    saveGameHelper.txtFileSelected = dropBoxLog;
                    saveGameHelper.mainMenu = this;

                    // Only files join the toggle group, so folders cannot become the loaded
                    // selection.
                    if (!md.Is_Dir)
                        saveGameHelper.toggle.group = toggleGroupSavedGames;

                    button.transform.SetParent(lstSavedGamesObject.transform, false);

                    // The count includes folders, so "Folder is empty" appears only when neither
                    // folders nor .myciv files remain.
                    fileCount++;
                }

                if (fileCount == 0)
                {
                    this.dropBoxLog.text = this.translationManager.GetTranslation("Folder is empty");
                }
            }

            StartCoroutine(UpdateScrollSavedGames());
        }

        private void DropBoxFolder_Failure(long requestId, string error)
        {
            this.dropBoxLog.text = "Folder Failure : " + error;
            Global.WriteLog("DropBoxFolder Failure : " + error);
        }

        /// <summary>
        /// Translation uses each label's current text as its key, so it only works from the English
        /// text. From English the labels are translated in place. From any other language the menu
        /// scene is reloaded, and Start translates the fresh English labels into the new language.
        /// </summary>
        public void SaveLanguage(string lang)
        {
            if (Global.worldParam.language == "en")
            {
                Global.worldParam.language = lang;
                Global.SaveGameConfig();
                this.ChangeUILanguage();
            }
            else
            {
                Global.worldParam.language = lang;
                Global.SaveGameConfig();
                SceneManager.LoadScene(Global.mainMenuScene);
            }
        }

        /// <summary>
        /// Includes inactive children. A label is replaced only when a translation exists for its
        /// text, and unknown text is left alone. It also updates the flag and the ability labels.
        /// </summary>
        public void ChangeUILanguage()
        {
            string lang = Global.worldParam.language;
            Text[] texts = uiObject.GetComponentsInChildren<Text>(true);
            for (int i = 0; i < texts.Length; i++)
            {
                string value = this.translationManager.GetTranslation(lang, texts[i].text);
                if (value != null)
                    texts[i].text = value;
            }

            this.imgLanguage.sprite = this.translationManager.GetFlag(lang);
            this.RefreshCivAbilitiesTranslation();
        }

        /// <summary>
        /// Calls each ability setter with its current value, so the point difference is 0. Only the
        /// labels, the point color and the Start button are refreshed.
        /// </summary>
        public void RefreshCivAbilitiesTranslation()
        {
            CivilizationAbility ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.Merchant);
            this.SetMerchantValue(ap.value);
            ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.LandedElite);
            this.SetLandedEliteValue(ap.value);
            ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.Worker);
            this.SetWorkerValue(ap.value);
            ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.WarriorCode);
            this.SetWarriorCodeValue(ap.value);
            ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.FreeThought);
            this.SetFreeThoughtValue(ap.value);
            ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.MaritimInfra);
            this.SetMaritimInfraValue(ap.value);
            ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.MerchantNavy);
            this.SetMerchantNavyValue(ap.value);
            ap = Global.abilities.Find(a => a.ability == CivilizationAbilityEnum.CulturalCenters);
            this.SetCulturalCentersValue(ap.value);
            this.txtMilitaryTraditionValue.text = this.translationManager.GetTranslation("MilitaryTraditionValue");
        }
        
        public void SetTestPerformances(bool value)
        {
            Global.worldParam.testPerformances = value;
        }

        public void SetTestOnlyAI(bool value)
        {
            Global.worldParam.onlyAI = value;
        }

        /// <summary>
        /// Asks for confirmation with a yes/no box naming the selected save. The buttons were wired
        /// in Start to DeleteFileConfirmed and DeleteFileCanceled.
        /// </summary>
        public void DeleteSelectedFile()
        {
            if (savedGameSelected != null)
            {
                this.inputBox.Show(this.translationManager.GetTranslation("Are you sure you want to delete the file") + savedGameSelected.title + " ?", false, UIInputBoxHelper.InputBoxTypeEnum.YesNo, string.Empty, global::DalreLor.MyCiv.Global.gameState);
                this.inputBox.gameObject.SetActive(true);
            }
        } 
        
        public void DeleteFileConfirmed()
        {
            switch (savedGameSelected.filePlace)
            {
                // Deletes the file, then removes the list button at the same index as the save in
                // Global.savedGames. This depends on the order built by InitSavedGamesList. Any
                // exception is reported in the message box.
                case FilePlaceEnum.Local:
                    try
                    {
                        System.IO.File.Delete(savedGameSelected.fileName);
                        int i = Global.savedGames.FindIndex(s => s == savedGameSelected);
                        DestroyObject(this.lstSavedGamesObject.transform.GetChild(i).gameObject);
                        Global.savedGames.RemoveAt(i);
                        savedGameSelected = null;
                        this.dropBoxLog.text = string.Empty;

                    }
                    catch (Exception exc)
                    {
                        messageBoxHelper.SetMessage("Error : " + exc.Message, 4);
                        uiMessageBoxObject.SetActive(true);
                    }
                    break;
                // Requests deletion from Dropbox and removes the matching button right away, found
                // by comparing its SaveGameInfo reference. It does not wait for the delete
                // callback.
                case FilePlaceEnum.DropBox:
                    try
                    {
                        dropBoxClient.Delete(default(ROOT), savedGameSelected.path, DropBoxDelete_Success, DropBoxDelete_Failure);
                        for (int i = 0; i < this.lstSavedGamesObject.transform.childCount; i++)
                        {
                            GameObject Go = this.lstSavedGamesObject.transform.GetChild(i).gameObject;
                            if (savedGameSelected == Go.GetComponent<SaveGameInfoHelper>().gameInfo)
                            {
                                DestroyObject(Go);
                                break;
                            }
                        }
                        savedGameSelected = null;
                        this.dropBoxLog.text = string.Empty;
                    }
                    catch (Exception exc)
                    {
                        messageBoxHelper.SetMessage("Error : " + exc.Message, 4);
                        uiMessageBoxObject.SetActive(true);
                    }
                    break;
            }
        }

        public void DropBoxDelete_Success(long requestId, MetaData metaData)
        {

        }

        public void DropBoxDelete_Failure(long requestId, string error)
        {

        }

        public void DeleteFileCanceled()
        {

        }

        /// <summary>
        /// Applies the new music volume through SoundManager at once, then saves it. The sound
        /// volume below is only stored and saved.
        /// </summary>
        public void UpdateMusicVolume(float value)
        {
            Global.worldParam.musicVolume = value;
            SoundManager.instance.UpdateVolume();
            Global.SaveGameConfig();
        }

        public void UpdateSoundVolume(float value)
        {
            Global.worldParam.soundVolume = value;
            Global.SaveGameConfig();
        }
    }
}
