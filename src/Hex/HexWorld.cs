/*
 * Holds the hex world's shared state for a Unity scene: the hex grid, the lists of type
 * definitions looked up by enum, scene and UI object references, and turn and selection flags.
 * This part of the class toggles the list panels and dialogs, and most of them also move the
 * shared gameState between World, InputBox, Diplomacy and Settings. It also runs the lifecycle of
 * commercial exchanges, carries out an accepted diplomacy proposition, and handles crash saving
 * and quitting. Settings must be opened through ShowUISettings so that CloseUISettings can restore
 * the state saved in oldGameState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DalreLor.MyCiv;
using static DalreLor.MyCiv.Global;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.UI;
using DalreLor.Shared.Utils;
using DalreLor.Shared.Sound;
using DalreLor.Shared.Anim;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace DalreLor.Shared.Hex
{
        public partial class HexWorld : MonoBehaviour
        {
                /// <summary>
                /// World-space size of one hex, set in the Inspector.
                /// </summary>
                public float hexSize = 20;

                private const float _terrainHeight = 0;

                /// <summary>
                /// Static handle to the scene's HexWorld; AcceptDiplomacyProposition reads
                /// technology types through it rather than through this.
                /// </summary>
                public static HexWorld instance;

                DalreLor.Shared.Utils.Random _random = new DalreLor.Shared.Utils.Random();

                /// <summary>
                /// HideInInspector keeps the list public and serialized but hides it from the
                /// Inspector, so the list is meant to be filled by code.
                /// </summary>
                [HideInInspector]
                public List<HexMap> maps;

                /// <summary>
                /// Grid of hex cells indexed [x, y]; HideFogOfWar walks it from 0 to worldHexWidth
                /// by 0 to worldHexHeight, so it must be at least that large before that call.
                /// </summary>
                public HexData[,] _hexes;

                private bool[,] _mapDone;

                private HexMapSizeEnum[,] _mapSizes;

                private List<int> _freeMap = new List<int>();

                public GameObject coast;

                public GameObject city;

                public GameObject forestObject;

                [HideInInspector]
                public Texture2D forestTexture;

                [HideInInspector]
                public Rect[] forestRects;

                public Texture2D[] forests;

                public Texture2D treeShadowTexture;

                public GameObject shadowObject;

                public GameObject jungleObject;

                [HideInInspector]
                public Texture2D jungleTexture;

                [HideInInspector]
                public Rect[] jungleRects;

                public Texture2D[] jungles;

                public GameObject mountainObject;

                public GameObject mountainBumpObject;

                public GameObject sunObject;

                public bool isDebug;

                private float _tile_s;

                private float _tile_s_med;

                private float _tile_h;

                private float _tile_r;

                private float _tile_m;

                private float _tile_w;

                private float _tile_w_med;

                private float _tile_h_75;

                private float _tile_height;

                public GameObject progressLoading;

                private ProgressLoading _progress;

                public bool isGrid;


                //World - Worldpart Info
                public bool isRandom;
                public int worldWidth;
                public int worldHeight;

                int _worldHexWidth;
                int _worldHexHeight;

                public int nbExtraLarge;
                public int nbLarge;
                public int nbMedium;
                public int nbSmall;
                public int nbRetry;

                public GameObject islandPrefab;

                public GameObject islandBumpPrefab;

                public GameObject selectorObject;

                public GameObject lowQualityOcean;

                public GameObject medQualityOcean;

                public GameObject highQualityOcean;

                private GameObject _waterObj;

                private GameObject _camObj;

                private CameraHelper _camHelper;

                public Texture2D mountainHeight;

                public Texture2D hillHeight;

                public int tessellationLevel;

                [HideInInspector]
                public int numVerticesPerMountain;

                public bool randomBiome;

                [HideInInspector]
                public HexWorldParam worldParam;

                HexGrid _hexGrid;

                private GameObject _fogObj;

                public Shader simpleFogShader;

                private MeshFilter _fogFilter;

                public Material fogMaterial;

                private float _fogNextAction;


                private Vector2 _fogOffset = new Vector2(0,0);

                public GameObject hexTooltip;

                private HexTooltipHelper _hexToolTipHelper;

                /// <summary>
                /// The definition lists below are searched with List.Find by their enum or race
                /// key; a missing key makes the getter return null and a duplicate key returns the
                /// first match.
                /// </summary>
                public List<CivilizationAge> ages;

                public List<Resource> resources;

                public List<TerrainResources> terrains;

                public bool generateBeach;

                public GameObject allUIResources;

                public Sprite resourceUIBackground;

                [HideInInspector]
                public bool showUIResources;

                public GameObject allResourcesObj;

                public GameObject allUnitsObj;

                public GameObject allCitiesObj;

                public List<UnitAction> unitActions;

                public List<UnitType> unitTypes;

                public List<UnitGrade> unitGrades;

                public List<UnitAbility> unitAbilities;

                public Material unitSymbolMaterial;

                public GameObject unitActionMenu;

                private CircularMenu _unityActionCircularMenu;

                /// <summary>
                /// Currently selected unit; AddCommercialExchange and ShowDiplomacy clear it after
                /// hiding the unit action panel.
                /// </summary>
                public Unit unitSelected;

                public Unit unitSelectedForAnimation;

                private List<HexData> _unitPath = new List<HexData>();

                public GameObject unitActionPanel;

                public UnityEngine.UI.GraphicRaycaster unitActionPanelRayCaster;

                [HideInInspector]
                public bool bMoveStart;

                private UnitActionEnum _unitActionSelected = UnitActionEnum.Nothing;

                public GameObject unitPathObject;

                MeshFilter _unitPathFilter;

                [HideInInspector]
                public bool unitIsMoving;

                int _unitMovingNextIndexPath;

                float _unitMovingSpeed = 50;

                float _flyingUnitMovingSpeed = 80;

                Vector3 _unitDestPos;

                public bool bFastUnitMovement;

                [HideInInspector]
                public bool isEndOfTurn;

                [HideInInspector]
                public bool isWaitingOn;

                public GameObject waitingObject;

                private WaitingHelper _waitingHelper;

                public Text txtGold;

                public Text txtSearch;

                public Text txtTurn;

                public GameObject uiResourcePanel;

                private UnityEngine.UI.GraphicRaycaster _uiResourcePanelCaster;

                public List<BuildingType> buildingTypes;

                public GameObject inCityUIObject;

                public InCityUIHelper _inCityUIHelper;

                private UnityEngine.UI.GraphicRaycaster _inCityUICaster;

                public City citySelected;

                public GameObject uiWorkingTerrainsObject;

                public GameObject allCitiesCanvas;

                public GameObject txtCityNameObject;


                public List<TechnologyType> technologies;

                public GameObject technologyUIObject;

                public TechnologyUIHelper technologyUIHelper;
            
                public GameObject hexZoneObject;

                public HexZoneHelper hexZoneHelper;

                public bool bBombardeStart;

                public List<HexData> bombardeZone;

                public List<TerrainImprovementType> terrainImprovements;

                public GameObject uiImprovementObject;

                public UIImprovementHelper uiImprovementHelper;

                public List<DiplomacyType> diplomacyTypes;

                public GameObject hexTargetObject;

                private MeshFilter _hexTargetFilter;

                private List<HexData> hexTargets = new List<HexData>();

                public GameObject cityShieldObject;

                public List<PlayerActionType> playerActionTypes;

                public List<UrbanImprovementType> urbanImprovements;

                public List<CombatResultType> combatResults;

                public GameObject unitInfoObject;

                public UIUnitInfoHelper unitInfoHelper;

                public float startBattleTime;

                public float endBattleTime;

                public Unit targetBattleUnit;

                public City targetBattleCity;

                public HexData hexBattle;

                private List<Unit> _attackedUnits = new List<Unit>();

                /// <summary>
                /// Game state saved by ShowUISettings and put back by CloseUISettings.
                /// </summary>
                public GameStateEnum oldGameState;

                public GameObject uiSettingsObject;

                public List<ExplosionType> explosions;

                public ParticleSystem explosionSelected;

                public TranslationManager translationManager;

                public bool debugUnits;

                public bool hackTechnologies;

                public bool hackProduction;

                public bool hackGold;

                public bool unitIsGoingAtHome;

                public GameObject notificationObject;

                public UINotificationHelper notificationHelper;

                public List<NotificationType> notifications;

                public bool notificationWindowsWasOpenened;

                public UrbanHelper urbanHelper;
                
                public GameObject allImprovements;

                public float roadRatio;

                public float railRoadRatio;

                public bool bEmbarkStart;

                public List<WeaponType> weapons;

                public SoundManager soundManager;

                AudioSource _currentMoveSound;

                public GameObject messageBoxObject;

                public UIMessageBoxHelper messageBoxHelper;

                public GameObject combatWindowObject;

                public UICombatHelper uiCombatHelper;

                public GameObject diplomacyObject;

                public UIDiplomacyHelper uiDiplomacyHelper;

                public GameObject troopsObject;

                public UITroopsHelper uiTroopsHelper;

                public GameObject citiesObject;

                public UICitiesHelper uiCitiesHelper;

                public GameObject inputBoxObject;

                public UIInputBoxHelper inputBoxHelper;

                public GameObject playersObject;

                public UIPlayersHelper uiPlayersHelper;


                public GameObject commercialObject;

                public UICommBoardHelper uiCommBoardHelper;

                /// <summary>
                /// Active trade routes; CheckCommercialExchanges counts them down and removes
                /// expired ones.
                /// </summary>
                public List<CommercialExchange> allCommExchanges = new List<CommercialExchange>();

                public List<Unit> lstUnitsNoAction = new List<Unit>();

                private UnityAction usernameentered;

                private UnityAction declarewarconfirmed;

                private UnityAction declarewarcanceled;

                private UnityAction deleteunitconfirmed;

                private UnityAction deleteunitcanceled;

                public UnityAction sendErrorLogConfirmed;

                public UnityAction sendErrorLogCanceled;

                private HexData hexSelectedForWar;

                public CameraTutorialHelper cameraTutorial;

                public UIDebugHelper debugHelper;

                /// <summary>
                /// Kept next to worldParam.onlyAI; when that flag is set, incoming diplomacy
                /// propositions are refused automatically in ShowDiplomacy(prop).
                /// </summary>
                public float onlyAIStartTime;

                public UINotificationButton unitsNoActionButton;

                public GameObject miniMapObject;

                public UIMiniMapHelper miniMapHelper;

                public List<Civilization> civilizations;

                public GameObject uiTradeObject;

                public UITradeHelper uiTrade;

                public GameObject miniMapButtonObject;

                public List<int> tradeTurns;

                public GameObject uiInCityPrefab;

                public GameObject uiTechnologyPrefab;

                public GameObject uiMessageBoxPrefab;

                public GameObject uiCombatInfoPrefab;

                public GameObject uiDiplomacyPrefab;

                public GameObject uiTroopsPrefab;

                public GameObject uiCitiesPrefab;

                public GameObject uiPlayersPrefab;

                public GameObject uiInputBoxPrefab;

                public GameObject uiCommBoardPrefab;

                public GameObject uiMiniMapPrefab;

                public GameObject uiTradePrefab;

                /// <summary>
                /// volatile only affects reads and writes of the list reference, not operations on
                /// the list.
                /// </summary>
                public volatile List<Weapon> weaponsPlayed = new List<Weapon>();

                public bool bGameCrashed;

                public int lastUnitSelected;

                public int lastCitySelected;

                public int lastTargetUnitSelected;

                public int lastTargetCitySelected;

                public Unit unitSelectedForBattle;

                /// <summary>
                /// Read-only views of the grid bounds held in _worldHexWidth and _worldHexHeight.
                /// </summary>
                public int worldHexWidth { get { return _worldHexWidth; } }

                public int worldHexHeight { get { return _worldHexHeight; } }

                /// <summary>
                /// Flips the debug window's active state.
                /// </summary>
                public void ShowHideDebugWindow()
                {
                    if (debugHelper.gameObject.activeSelf)
                    {
                        debugHelper.gameObject.SetActive(false);
                    }
                    else
                    {
                        debugHelper.gameObject.SetActive(true);
                    }
                }

                /// <summary>
                /// Disables the fog overlay and sets every cell in the worldHexWidth by
                /// worldHexHeight range to Visible, which reveals the whole map.
                /// </summary>
                public void HideFogOfWar()
                {
                    _fogObj.SetActive(false);

                    for (int i = 0; i < _worldHexWidth; ++i)
                        for (int j = 0; j < _worldHexHeight; ++j)
                        {
                            _hexes[i, j].visibility = HexVisibility.Visible;
                        }
                }

                /// <summary>
                /// Decrements each exchange's remaining turns once and removes it when the count
                /// reaches zero or below; surviving exchanges refresh their info widget if they
                /// have one.
                /// </summary>
                public void CheckCommercialExchanges()
                {
                    for (int i=0;i<allCommExchanges.Count;i++)
                    {
                        var comm = allCommExchanges[i];

                        comm.nbTurns--;

                        if (comm.nbTurns<=0)
                        {
                            // RemoveCommercialExchange takes the item out of allCommExchanges, so
                            // the next item slides into index i; stepping i back makes the loop
                            // visit it. Example: [A with 1 turn, B with 3] gives A 0, A is
                            // removed, i goes to -1 then 0, and B drops to 2.
                            RemoveCommercialExchange(comm);
                            i--;
                        }
                        else
                        {
                            if (comm.infoHelper != null)
                            {
                                comm.infoHelper.UpdateInfo();
                            }
                        }
                    }
                }

                /// <summary>
                /// Registers the exchange globally and with both endpoint cities; the trade board
                /// only shows it when the user owns at least one of the two cities.
                /// </summary>
                public void AddCommercialExchange(CommercialExchange comm)
                {
                    allCommExchanges.Add(comm);
                    comm.fromCity.city.AddCommercialExchange(comm);
                    comm.toCity.city.AddCommercialExchange(comm);

                    if (comm.fromCity.city.owner== userPlayer || comm.toCity.city.owner == userPlayer)
                    {
                        uiCommBoardHelper.AddCommercial(comm);
                    }

                    // A route created with a unit consumes that unit. It is deleted, its panels
                    // are closed, the selection is cleared and focus moves on to the next unit
                    // with no action, so the UI does not keep pointing at a deleted unit.
                    if (comm.withUnit!=null)
                    {
                        DeleteUnit(comm.withUnit);
                        HideUnitActionPanel();
                        HideUnitInfo();
                        unitSelected = null;
                        GoToNextUnitWithoutAction();
                    }
                    
                }

                /// <summary>
                /// Reverses AddCommercialExchange: drops the exchange from the global list and from
                /// both cities, then destroys its info widget's GameObject when it has one.
                /// </summary>
                public void RemoveCommercialExchange(CommercialExchange comm)
                {
                    allCommExchanges.Remove(comm);
                    comm.toCity.city.RemoveCommercialExchange(comm);
                    comm.fromCity.city.RemoveCommercialExchange(comm);

                    if (comm.infoHelper!=null)
                    {
                        DestroyObject(comm.infoHelper.gameObject);
                    }
                }

                /// <summary>
                /// Carries out an accepted trade between two players in a fixed order. First player
                /// 1's gold, technologies, cities and units go to player 2, then player 2's go to
                /// player 1. The resource display is then refreshed if the user takes part, and
                /// finally the new diplomatic state is applied.
                /// </summary>
                public void AcceptDiplomacyProposition(PlayersDiplomacyProposition prop, DiplomacyPropositionResult result)
                {
                    var p1 = prop.player1;
                    var p2 = prop.player2;

                    //We exchange gold

                    if (p1.gold>0)
                    {
                        p1.player.gold -= p1.gold;
                        p2.player.gold += p1.gold;
                    }

                    //We exchange technologies known

                    foreach (var tech in p1.technologies)
                    {
                        p2.player.EarnTechnology(tech);

                        // If the receiver was researching the technology it just got, its research
                        // is reset to None and searchPoint is set to 0. Points already spent on
                        // that technology are not carried over.
                        if (p2.player.currentSearch.type== tech)
                        {
                            p2.player.currentSearch = instance.GetTechnologyType(TechnologyTypeEnum.None);
                            p2.player.searchPoint = 0;
                        }
                    }

                    //We exchange cities

                    if (p2.player== userPlayer)
                    {
                        foreach (var city in p1.cities)
                        {
                            SetCityOwner(city, p2.player);

                            foreach (var terr in city.ownedTerrains)
                            {
                                // Terrain is revealed with no distance argument, while units below
                                // pass their distanceVisibility.
                                SetMapVisibility(terr.worldPosition.x, terr.worldPosition.y, HexVisibility.Visible);
                            }

                            if (miniMapHelper != null)
                            {
                                miniMapHelper.UpdateBigMap(city.ownedTerrains);
                            }
                        }
                    }
                    else if (p1.player == userPlayer)
                    {
                        foreach (var city in p1.cities)
                        {
                            SetCityOwner(city, p2.player);
                        }

                        foreach (var city in p2.cities)
                        {
                            SetCityOwner(city, p1.player);

                            foreach (var terr in city.ownedTerrains)
                            {
                                SetMapVisibility(terr.worldPosition.x, terr.worldPosition.y, HexVisibility.Visible);
                            }
                            
                            if (miniMapHelper != null)
                            {
                                miniMapHelper.UpdateBigMap(city.ownedTerrains);
                            }
                        }
                    }
                    else
                    {
                        foreach (var city in p1.cities)
                        {
                            SetCityOwner(city, p2.player);
                        }
                    }

                    //We exchange units

                    if (p2.player==userPlayer)
                    {
                        foreach (var u in p1.units)
                        {
                            SetUnitOwner(u, p2.player);

                            SetMapVisibility(u.position.x, u.position.y, HexVisibility.Visible, u.distanceVisibility);

                            // Units busy improving terrain keep that order. Any other order is
                            // reset to None with every target cleared, so the unit does not act on
                            // the previous owner's plans.
                            if (u.currentAction != UnitActionEnum.Improve)
                            {
                                u.currentAction = UnitActionEnum.None;
                                u.targetCity = null;
                                u.targetPosition = null;
                                u.targetUnit = null;
                            }
                            
                            if (miniMapHelper != null)
                            {
                                miniMapHelper.UpdateBigMap(u.unitHexData);
                            }
                        }
                    }
                    else
                    {
                        foreach (var u in p1.units)
                        {
                            SetUnitOwner(u, p2.player);
                        }
                    }

                    // Gold from player 2's side moves the same way as player 1's gold above and
                    // also moves only when positive.
                    if (p2.gold>0)
                    {
                        p1.player.gold += p2.gold;
                        p2.player.gold -= p2.gold;
                    }

                    foreach (var tech in p2.technologies)
                    {
                        p1.player.EarnTechnology(tech);
                        
                        if (p1.player.currentSearch.type== tech)
                        {
                            p1.player.currentSearch = instance.GetTechnologyType(TechnologyTypeEnum.None);
                            p1.player.searchPoint = 0;
                        }
                    }
                    
                    // Runs in every branch. When player 1 is the user, these cities were already
                    // handed over and revealed above.
                    foreach (var city in p2.cities)
                    {
                        SetCityOwner(city, p1.player);
                    }

                    // Units received by player 1 are revealed and have their orders cleared only
                    // when player 1 is the user.
                    foreach (var u in p2.units)
                    {
                        SetUnitOwner(u, p1.player);

                        if (p1.player == userPlayer)
                        {
                            SetMapVisibility(u.position.x, u.position.y, HexVisibility.Visible, u.distanceVisibility);

                            if (u.currentAction != UnitActionEnum.Improve)
                            {
                                u.currentAction = UnitActionEnum.None;
                                u.targetCity = null;
                                u.targetPosition = null;
                                u.targetUnit = null;
                            }

                            if (miniMapHelper != null)
                            {
                                miniMapHelper.UpdateBigMap(u.unitHexData);
                            }
                        }
                    }

                    // UpdateResources is called only when the user is one of the two parties;
                    // AI-to-AI trades skip it.
                    if (p1.player == userPlayer || p2.player==userPlayer)
                    {
                        UpdateResources();
                    }

                    // An explicit diplomacy result takes precedence over the treaty in player 1's
                    // offer, and the treaty is only used when no result is given. The nullable
                    // value is cast only after it has been checked for null.
                    if (result.diplomacyResult!=null)
                    {
                        p1.player.SetDiplomacy(p2.player, (DiplomacyTypeEnum)result.diplomacyResult);

                        // Any outcome other than War cancels each side's tactics aimed at the
                        // other. A tactic's target player is its target city's owner, or its
                        // target unit's owner when no city is set.
                        if (result.diplomacyResult.Value !=DiplomacyTypeEnum.War)
                        {
                            for (int i = 0; i < p1.player.tacticals.Count; i++)
                            {
                                var tact = p1.player.tacticals[i];
                                var player = tact.targetCity == null ? tact.targetUnit.owner: tact.targetCity.owner;
                                if (player == p2.player)
                                {
                                    p1.player.CancelTactic(tact);
                                    // Stepping i back re-reads the same index, which keeps the
                                    // scan in step when CancelTactic drops the entry from
                                    // tacticals.
                                    i--;
                                }
                            }

                            for (int i = 0; i < p2.player.tacticals.Count; i++)
                            {
                                var tact = p2.player.tacticals[i];
                                var player = tact.targetCity == null ? tact.targetUnit.owner : tact.targetCity.owner;
                                if (player == p1.player)
                                {
                                    p2.player.CancelTactic(tact);
                                    i--;
                                }
                            }
                        }
                    }
                    else if (p1.treaty!=null)
                    {
                        p1.player.SetDiplomacy(p2.player, (DiplomacyTypeEnum)p1.treaty);

                        if (p1.treaty.Value != DiplomacyTypeEnum.War)
                        {
                            for (int i=0;i< p1.player.tacticals.Count;i++)
                            {
                                var tact = p1.player.tacticals[i];
                                var player = tact.targetCity == null ? tact.targetUnit.owner : tact.targetCity.owner;
                                if (player == p2.player)
                                {
                                    p1.player.CancelTactic(tact);
                                    i--;
                                }
                            }

                            for (int i =0;i<p2.player.tacticals.Count;i++)
                            {
                                var tact = p2.player.tacticals[i];
                                var player = tact.targetCity == null ? tact.targetUnit.owner : tact.targetCity.owner;
                                if (player == p1.player)
                                {
                                    p2.player.CancelTactic(tact);
                                    i--;
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Toggles the players panel after closing the troops, cities and commercial
                /// panels. Because every Switch method for these four panels does the same, at most
                /// one of them is open after a toggle. Does nothing at end of turn.
                /// </summary>
                public void SwitchUIPlayers()
                {
                    if (!isEndOfTurn)
                    {
                        troopsObject.SetActive(false);
                        citiesObject.SetActive(false);
                        commercialObject.SetActive(false);

                        if (playersObject.activeSelf)
                        {
                            playersObject.SetActive(false);
                        }
                        else
                        {
                            playersObject.SetActive(true);
                        }
                    }
                }

                /// <summary>
                /// Closes the players panel directly, without checking isEndOfTurn.
                /// </summary>
                public void HideUIPlayers()
                {
                    playersObject.SetActive(false);
                }

                /// <summary>
                /// The current gameState is passed to the helper before it is overwritten with
                /// InputBox, so the earlier state is captured before this method changes it. The
                /// placeholder defaults to empty.
                /// </summary>
                public void ShowInputBox(string message, bool withInputField, UIInputBoxHelper.InputBoxTypeEnum type, string inputBoxPlaceHolder = "")
                {
                    inputBoxHelper.Show(message, withInputField, type, inputBoxPlaceHolder, gameState);

                    inputBoxObject.SetActive(true);

                    gameState = GameStateEnum.InputBox;
                }

                /// <summary>
                /// Toggles the cities panel after closing the other three list panels; does nothing
                /// at end of turn.
                /// </summary>
                public void SwitchUICities()
                {
                    if (!isEndOfTurn)
                    {
                        troopsObject.SetActive(false);
                        playersObject.SetActive(false);
                        commercialObject.SetActive(false);

                        if (citiesObject.activeSelf)
                        {
                            citiesObject.SetActive(false);
                        }
                        else
                        {
                            citiesObject.SetActive(true);
                        }
                    }
                }

                public void HideUICities()
                {
                    citiesObject.SetActive(false);
                }

                /// <summary>
                /// Toggles the troops panel after closing the cities, players and commercial
                /// panels; does nothing at end of turn.
                /// </summary>
                public void SwitchUITroops()
                {
                    if (!isEndOfTurn)
                    {
                        citiesObject.SetActive(false);
                        playersObject.SetActive(false);
                        commercialObject.SetActive(false);

                        if (troopsObject.activeSelf)
                        {
                            troopsObject.SetActive(false);
                        }
                        else
                        {
                            troopsObject.SetActive(true);
                        }
                    }
                }

                /// <summary>
                /// Toggles the commercial board after closing the cities, players and troops
                /// panels; does nothing at end of turn.
                /// </summary>
                public void SwitchUICommercial()
                {
                    if (!isEndOfTurn)
                    {
                        citiesObject.SetActive(false);
                        playersObject.SetActive(false);
                        troopsObject.SetActive(false);

                        if (commercialObject.activeSelf)
                        {
                            commercialObject.SetActive(false);
                        }
                        else
                        {
                            commercialObject.SetActive(true);
                        }
                    }
                }

                public void HideUITroops()
                {
                    troopsObject.SetActive(false);
                }

                public void HideUICommBoard()
                {
                    commercialObject.SetActive(false);
                }

                /// <summary>
                /// Always returns to World, whatever state was active before the window opened.
                /// </summary>
                public void HideDiplomacy()
                {
                    diplomacyObject.SetActive(false);

                    gameState = GameStateEnum.World;
                }

                /// <summary>
                /// Does nothing unless both the minimap object and its helper are assigned; the
                /// helper decides whether to show or hide.
                /// </summary>
                public void SwitchMiniMap()
                {
                    if (miniMapObject != null && miniMapHelper != null)
                    {
                        miniMapHelper.ShowHide();
                    }
                }

                /// <summary>
                /// Opens the diplomacy window between two players. The unit action panel is hidden
                /// and the selection is cleared first, and the game enters the Diplomacy state.
                /// </summary>
                public void ShowDiplomacy(Player player1, Player player2)
                {
                    HideUnitActionPanel();
                    unitSelected = null;

                    uiDiplomacyHelper.Init(player1, player2);

                    diplomacyObject.SetActive(true);

                    gameState = GameStateEnum.Diplomacy;
                }

                /// <summary>
                /// Shows an incoming proposition without changing gameState. In AI-only games it is
                /// refused and closed at once, and closing sets gameState to World.
                /// </summary>
                public void ShowDiplomacy(PlayersDiplomacyProposition prop)
                {
                    uiDiplomacyHelper.Init(prop);

                    diplomacyObject.SetActive(true);

                    if (worldParam.onlyAI)
                    {
                        uiDiplomacyHelper.RefuseProposition();
                        HideDiplomacy();
                    }
                }

                /// <summary>
                /// Passes the attacker, defender, city, action and target hex to the combat helper,
                /// then shows the window.
                /// </summary>
                public void ShowCombatWindow(Unit attacker, Unit defender,City city, UnitActionEnum action, HexData targetHex)
                {
                    uiCombatHelper.Init(attacker, defender, city,action,targetHex);

                    combatWindowObject.SetActive(true);
                }

                /// <summary>
                /// Shows a message box for timeToDisplay, two by default, with the timing handled
                /// by the helper.
                /// </summary>
                public void ShowMessageBox(string message, float timeToDisplay = 2)
                {
                    messageBoxHelper.SetMessage(message, timeToDisplay);

                    messageBoxObject.SetActive(true);
                }

                /// <summary>
                /// Returns the first weapon definition of the given type, or null when none
                /// matches.
                /// </summary>
                public WeaponType GetWeapon(WeaponTypeEnum type)
                {
                    return weapons.Find(w => w.type == type);
                }

                public NotificationType GetNotification(NotificationTypeEnum type)
                {
                    return notifications.Find(n => n.type == type);
                }

                /// <summary>
                /// Opens or closes the notification window based on its current active state; does
                /// nothing at end of turn.
                /// </summary>
                public void SwitchNotificationWindow()
                {
                    if (!isEndOfTurn)
                    {
                        if (notificationObject.activeSelf)
                        {
                            HideNotificationWindow();
                        }
                        else
                        {
                            ShowNotificationWindow();
                        }
                    }
                }

                /// <summary>
                /// Asks the notification helper to empty its list; the window's visibility is not
                /// changed.
                /// </summary>
                public void ClearNotificationWindow()
                {
                    notificationHelper.ClearList();
                }

                public void ShowNotificationWindow()
                {
                    notificationObject.SetActive(true);
                }

                public void HideNotificationWindow()
                {
                    notificationObject.SetActive(false);
                }

                /// <summary>
                /// Returns the first explosion definition of the given type, or null when none
                /// matches.
                /// </summary>
                public ExplosionType GetExplosion(ExplosionTypeEnum explosionType)
                {
                    return explosions.Find(e => e.explosionType == explosionType);
                }

                /// <summary>
                /// Opens settings and initialises its helper, saving the current gameState in
                /// oldGameState before switching to Settings so that CloseUISettings can restore
                /// it.
                /// </summary>
                public void ShowUISettings()
                {
                    uiSettingsObject.SetActive(true);

                    uiSettingsObject.GetComponent<UISettingsHelper>().Init();

                    oldGameState = gameState;

                    gameState = GameStateEnum.Settings;
                }

                /// <summary>
                /// Hides settings and returns to the state saved by ShowUISettings.
                /// </summary>
                public void CloseUISettings()
                {
                    uiSettingsObject.SetActive(false);

                    gameState = oldGameState;
                }

                /// <summary>
                /// Writes a local auto-save to a fixed file name in the saved-games folder. It then
                /// shows an OK-only input box whose OK button quits the game, and World is passed
                /// as the state to hand back.
                /// </summary>
                public void SaveCrashedGame()
                {
                    var txt = SaveGame(savedGameFolder + "AutoSaveCrash.myciv", "AutoSave Crash",FilePlaceEnum.Local);
                    inputBoxHelper.btnOk.onClick.AddListener(() =>
                    {
                        QuitGame();
                    });
                    inputBoxHelper.Show(translationManager.GetTranslation("AutoSaveCrash"), false, UIInputBoxHelper.InputBoxTypeEnum.Ok, "",GameStateEnum.World);

                    inputBoxObject.SetActive(true);
                }

                /// <summary>
                /// Releases the camera helper's touch input and clears the Global static variables
                /// before loading the main menu scene, so no state from this game carries into the
                /// next scene.
                /// </summary>
                public void QuitGame()
                {
                    _camHelper.ReleaseEasyTouch();

                    DalreLor.MyCiv.Global.ClearVariables();

                    SceneManager.LoadScene(mainMenuScene);
                }

                /// <summary>
                /// Returns the first civilization whose race matches, or null when none does.
                /// </summary>
                public Civilization GetCivilization(CivilizationEnum civ)
                {
                    return civilizations.Find(c => c.race == civ);
                }
        }
}
