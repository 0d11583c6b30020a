/*
 * Drives the world's startup and the player's unit orders. Start runs the init steps in a fixed
 * order. It loads civilization and leader names and translates display names when the language
 * isn't English. It then either builds a new world and sends analytics, or loads a saved one.
 * UnitAction_MoveOk turns the path in _unitPath into movement for unitSelected, either instantly
 * hex by hex or by handing a trimmed path to the animated move state. The Ok, Cancel and Nothing
 * handlers and UnSelectUnit reset the shared selection flags, unitSelected and Global.gameState,
 * while MoveUnit and DeleteUnit keep a unit's GameObject, position, hex and lists in step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DalreLor.Shared.Utils;
using DalreLor.Shared.Hex;
using DalreLor.MyCiv;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Game;
using DalreLor.Shared.UI;

namespace DalreLor.Shared.Hex
{
	public partial class HexWorld : MonoBehaviour {
        /// <summary>
        /// Unity calls this once before the first frame. instance is set first because the move
        /// code below reaches the world through HexWorld.instance. InitWorldParam must come before
        /// InitTranslation and the analytics call, since both read worldParam. InitTranslation
        /// renames entries of technologies, unitTypes and the other type lists in place, so those
        /// lists must already hold their data when it runs.
        /// </summary>
        void Start	(){
            instance = this;
            // StartCoroutine runs InitScreen up to its first yield right away, so the orientation
            // settings apply before the rest of Start continues.
            StartCoroutine(InitScreen());
            InitProgressLoading();
            InitHexWorld(hexSize);
            InitWorldParam();
            InitObjects();
            InitSelector();
            InitNumVerticesPerMountain();
            InitTranslation();
            LoadCitiesName();
            
            // An empty save name means a new game: water is set up, the world parameters go to
            // analytics and the world is generated. Otherwise the named save is loaded. Both run
            // as coroutines, so Start returns before either one finishes.
            if (Global.savedGameToLoad == string.Empty)
            {
                InitWater();
                SendUnityAnalyticsWorldParam();
                StartCoroutine(GenerateWorld());
            }
            else
            {
                StartCoroutine(LoadWorld());
            }
		}

        /// <summary>
        /// Builds one Civilization per text asset under the Civilizations resources folder. The
        /// asset name must match a CivilizationEnum member, since Enum.Parse throws otherwise, and
        /// each line of the asset becomes one city name. Leader names come from the Leaders
        /// resource, which is deserialized once before the loop and searched per civilization.
        /// </summary>
        private void LoadCitiesName()
        {
            UnityEngine.Object[] fileCityNames = Resources.LoadAll("Civilizations");
            UnityEngine.Object fileGreatLeaderNames = Resources.Load("Leaders");
            string greatLeaderText = fileGreatLeaderNames.ToString();
            List<Leader> lstLeaders = DalreLor.Shared.Utils.Utils.Deserialize<List<Leader>>(greatLeaderText);

            // The two-character "\r\n" is listed before the single characters so that a Windows
            // line break is matched as one separator rather than as "\r" and "\n" with an empty
            // entry between them.
            string[] arrayNewLines = {
                "\r\n",
                "\r",
                "\n"
            };
            foreach (UnityEngine.Object o in fileCityNames)
            {
                // abilities starts empty here and cities is filled from the asset text just below;
                // race and name both come from the same asset name.
                Civilization civ = new Civilization
                {
                    race = (CivilizationEnum)Enum.Parse(typeof(CivilizationEnum), o.name),
                    cities = new List<string>(),
                    abilities = new List<CivilizationAbility>(),
                    name = o.name
                };
                // StringSplitOptions.None keeps empty entries, so a blank line or a trailing line
                // break in the asset adds an empty string to cities.
                civ.cities.AddRange(o.ToString().Split(arrayNewLines, StringSplitOptions.None));
                // Find returns the first leader with the same race, or null when none matches; in
                // that case leaderName is simply not assigned.
                Leader leader = lstLeaders.Find(l => l.race == civ.race);
                if (leader != null)
                {
                    civ.leaderName = leader.name;
                }
                civilizations.Add(civ);
            }
        }

        /// <summary>
        /// Loads the World translation table into the TranslationManager on this GameObject. For
        /// any language other than "en", it then replaces the display names of technologies, unit
        /// types, buildings, terrain and urban improvements, resources and UI Text components. Each
        /// current name is the lookup key, and a null result keeps the existing name, so entries
        /// without a translation stay as they were.
        /// </summary>
        private void InitTranslation()
        {
            // A TranslationManager must sit on the same GameObject as this world, since the result
            // is used without a check.
            translationManager = GetComponent<TranslationManager>();
            UnityEngine.Object file = Resources.Load("Translations/World");
            string text = file.ToString();
            translationManager.LoadFromString(text);
            if (worldParam.language != "en")
            {
                //all technologies
                for (int i = 0; i < technologies.Count; i++)
                {
                    TechnologyType tech = technologies[i];
                    string techName = translationManager.GetTranslation(tech.name);
                    if (techName != null)
                    {
                        // Names are overwritten in place, so after this runs the untranslated name
                        // is no longer available as a key for these objects; the same holds for
                        // every loop below.
                        tech.name = techName;
                    }
                }

                //all Units
                for (int i = 0; i < unitTypes.Count; i++)
                {
                    UnitType tech = unitTypes[i];
                    string techName = translationManager.GetTranslation(tech.name);
                    if (techName != null)
                    {
                        tech.name = techName;
                    }
                }
                //all buildings
                for (int i = 0; i < buildingTypes.Count; i++)
                {
                    BuildingType bldg = buildingTypes[i];
                    string bldgName = translationManager.GetTranslation(bldg.name);
                    if (bldgName != null)
                    {
                        bldg.name = bldgName;
                    }
                }
                //terrain improvements
                for (int i = 0; i < terrainImprovements.Count; i++)
                {
                    TerrainImprovementType imp = terrainImprovements[i];
                    string impName = translationManager.GetTranslation(imp.name);
                    if (impName != null)
                    {
                        imp.name = impName;
                    }
                }
                //urban improvements
                for (int i = 0; i < urbanImprovements.Count; i++)
                {
                    UrbanImprovementType imp = urbanImprovements[i];
                    string impName = translationManager.GetTranslation(imp.name);
                    if (impName != null)
                    {
                        imp.name = impName;
                    }
                }
                //ressources
                for (int i = 0; i < resources.Count; i++)
                {
                    Resource res = resources[i];
                    string resName = translationManager.GetTranslation(res.name);
                    if (resName != null)
                    {
                        res.name = resName;
                    }
                }
                //UI texts
                UnityEngine.UI.Text[] uiTexts = Resources.FindObjectsOfTypeAll<UnityEngine.UI.Text>();
                // FindObjectsOfTypeAll also returns Text components on inactive objects, so hidden
                // panels are translated too. Each Text's current string is used as its key.
                foreach (UnityEngine.UI.Text uiText in uiTexts)
                {
                    string resName = translationManager.GetTranslation(uiText.text);
                    if (resName != null)
                    {
                        uiText.text = resName;
                    }
                }
            }
        }

        /// <summary>
        /// Sends two custom analytics events for a new game. The first carries the display and
        /// gameplay options, and the second carries the island counts and terrain percentages used
        /// for generation. Each result is only written to the log, so a failed send does not stop
        /// world generation.
        /// </summary>
        private void SendUnityAnalyticsWorldParam()
        {
            string eventName = "StartNewGameWithParam";
            UnityEngine.Analytics.AnalyticsResult analyticsResult;
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("BumpMapping", worldParam.bumpMapping);
            // fogOfWar is sent as its string form rather than as its raw value; the other options
            // go in as they are.
            parameters.Add("FogOfWar", worldParam.fogOfWar.ToString());
            parameters.Add("IsIsland", worldParam.isIsland);
            parameters.Add("ResourceAnimated", worldParam.isResourceAnimated);
            parameters.Add("UnitsAnimated", worldParam.isUnitsAnimated);
            parameters.Add("NbTrees", worldParam.nbTrees);
            parameters.Add("NbBillboards", worldParam.nbBillBoards);
            parameters.Add("ResourcesAmount", worldParam.resourcesAmount);
            parameters.Add("Shadow", worldParam.shadow);
            parameters.Add("Language", worldParam.language);
            analyticsResult = UnityEngine.Analytics.Analytics.CustomEvent(eventName, parameters);
            Debug.Log("GameParam Analytics : " + analyticsResult);
            
            eventName = "StartNewGameWorldParam";
            parameters = new Dictionary<string, object>();
            parameters.Add("VeryBigIslands", worldParam.numExtraBigIslands);
            parameters.Add("BigIslands", worldParam.numBigIslands);
            parameters.Add("MediumIslands", worldParam.numMedIslands);
            parameters.Add("SmallIslands", worldParam.numSmallIslands);
            parameters.Add("PlainPercent", worldParam.plainPercent);
            parameters.Add("ForestPercent", worldParam.forestPercent);
            parameters.Add("DesertPercent", worldParam.desertPercent);
            parameters.Add("LakePercent", worldParam.lakePercent);
            analyticsResult = UnityEngine.Analytics.Analytics.CustomEvent(eventName, parameters);
            Debug.Log("WorldParam Analytics : " + analyticsResult);
        }

        /// <summary>
        /// Allows autorotation between the two landscape sides only and starts in LandscapeLeft.
        /// The single yield just lets the coroutine finish at the end of the frame.
        /// </summary>
        IEnumerator InitScreen()
        {
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Carries out a confirmed move of unitSelected along _unitPath, which must hold at least
        /// one hex, listed in the order they are entered. In fast mode the unit jumps hex by hex
        /// right away. Otherwise the reachable part of the path is collected into lstPath and
        /// handed to the animated move state. Both ways spend currentMovePoints per hex and can
        /// stop short at an enemy city or unit on the target hex when at war.
        /// </summary>
        public void UnitAction_MoveOk()
        {
            unitSelected.currentAction = UnitActionEnum.Move;
            // The destination is compared with each path hex below, so only the final hex triggers
            // the enemy checks; hexes before it are entered without looking at who stands there.
            unitSelected.targetPosition = _unitPath[_unitPath.Count - 1].worldPosition;

            // Fast mode: the unit is taken out of its hex's unit list before the walk and added
            // back to the list of whichever hex it ends on. MoveUnit only updates the unit's own
            // position and hex reference, so this removal and re-add keep the hex lists right.
            if (bFastUnitMovement)
            {
                //remove from hex
                unitSelected.unitHexData.units.Remove(unitSelected);

                // Units that ignore terrain pay a flat 1 per hex, land and naval alike, before any
                // road or railroad division; any other dimension pays 0.
                if (unitSelected.type.abilities.Exists(ua => ua.abilityType == UnitAbilityTypeEnum.IgnoreTerrainCost))
                {
                    //self move, enemy city not ok
                    foreach (HexData pathHex in _unitPath)
                    {
                        // Points are checked before entering a hex, so a unit with any points left
                        // always enters the next one even when it costs more than it has. For
                        // example, 0.5 points left and a cost of 1 gives -0.5, the loop then
                        // stops, and the clamp after the move branches resets it to 0.
                        if (unitSelected.currentMovePoints <= 0)
                        {
                            break;
                        }
                        // On the destination only, an at-war city there, or failing that an at-war
                        // first unit, ends the walk with the unit on the previous hex and its
                        // action set to Nothing, because fast mode never starts combat.
                        if (pathHex.worldPosition == unitSelected.targetPosition.Value)
                        {
                            //there's a city or a unit at the target, stop (no attack in fast mode)
                            if (pathHex.city != null)
                            {
                                //enemy city
                                if (pathHex.city.owner != unitSelected.owner && unitSelected.owner.GetDiplomacy(pathHex.city.owner) == DiplomacyTypeEnum.War)
                                {
                                    unitSelected.currentAction = UnitActionEnum.Nothing;
                                    break;
                                }
                            }
                            else if (pathHex.units.Count > 0)
                            {
                                if (pathHex.units[0].owner != unitSelected.owner && unitSelected.owner.GetDiplomacy(pathHex.units[0].owner) == DiplomacyTypeEnum.War)
                                {
                                    unitSelected.currentAction = UnitActionEnum.Nothing;
                                    break;
                                }
                            }
                        }
                        float movementCost = 0;
                        // Only Land and Naval set a base cost here; the road and railroad step
                        // below works on whatever this leaves.
                        switch (unitSelected.type.dimension)
                        {
                            case UnitDimensionEnum.Land:
                                movementCost = 1f;
                                break;
                            case UnitDimensionEnum.Naval:
                                movementCost = 1f;
                                break;
                            default:
                                break;
                        }
                        // Roads and railroads divide the cost. For example, with a base cost of 1
                        // and a roadRatio of 3, a road hex costs about 0.33 points, so three road
                        // hexes use one point.
                        if (pathHex.urbanImprovement != null)
                        {
                            switch (pathHex.urbanImprovement.type)
                            {
                                case UrbanImprovementTypeEnum.Roads:
                                    movementCost = movementCost / roadRatio;
                                    break;
                                case UrbanImprovementTypeEnum.Railroads:
                                    movementCost = movementCost / railRoadRatio;
                                    break;
                                default:
                                    break;
                            }
                        }
                        // The cost is charged before the unit moves. The rotation that follows
                        // uses the unit's current hex, so it must run before MoveUnit replaces
                        // unitHexData with pathHex.
                        unitSelected.currentMovePoints -= movementCost;

                        //rotate
                        RotateUnit(unitSelected, GetAngleBetweenHex(unitSelected.unitHexData, pathHex));

                        //move
                        MoveUnit(unitSelected, pathHex.worldPosition);

                        //Revele map
                        SetMapVisibility(unitSelected.position.x, unitSelected.position.y, HexVisibility.Visible, unitSelected.distanceVisibility);

                        // Every hex within sight is scanned for another player's territory, or,
                        // where a hex has no territory, another player's first unit. An Unknown
                        // relationship becomes None, which marks first contact. A hex inside
                        // territory is judged by the territory owner alone, even when that owner
                        // is this unit's own player.
                        List<HexData> hexDataInRadius = HexWorld.instance.GetHexDataInRadius(unitSelected.position, unitSelected.distanceVisibility);
                        for (int nEnemy = 0; nEnemy < hexDataInRadius.Count; nEnemy++)
                        {
                            HexData hexEnemy = hexDataInRadius[nEnemy];
                            if (hexEnemy.territory != null)
                            {
                                if (hexEnemy.territory.owner != unitSelected.owner)
                                {
                                    //check if it's an enemy AI
                                    PlayerDiplomacy pd = unitSelected.owner.GetPlayerDiplomacy(hexEnemy.territory.owner);
                                    // Only Unknown relations change, so existing peace or war with
                                    // a player seen again is kept as it is.
                                    if (pd.diplomacy == DiplomacyTypeEnum.Unknown)
                                    {
                                        unitSelected.owner.SetDiplomacy(hexEnemy.territory.owner, DiplomacyTypeEnum.None);
                                    }
                                }
                            }
                            else if (hexEnemy.units.Count > 0)
                            {
                                if (hexEnemy.units[0].owner != unitSelected.owner)
                                {
                                    //check if it's an enemy AI
                                    PlayerDiplomacy pd = unitSelected.owner.GetPlayerDiplomacy(hexEnemy.units[0].owner);
                                    if (pd.diplomacy == DiplomacyTypeEnum.Unknown)
                                    {
                                        unitSelected.owner.SetDiplomacy(hexEnemy.units[0].owner, DiplomacyTypeEnum.None);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    //self move, enemy city not ok
                    foreach (HexData pathHex in _unitPath)
                    {
                        if (unitSelected.currentMovePoints <= 0)
                        {
                            break;
                        }
                        if (pathHex.worldPosition == unitSelected.targetPosition.Value)
                        {
                            //there's a city or a unit at the target, stop (no attack in fast mode)
                            if (pathHex.city != null)
                            {
                                //enemy city
                                if (pathHex.city.owner != unitSelected.owner && unitSelected.owner.GetDiplomacy(pathHex.city.owner) == DiplomacyTypeEnum.War)
                                {
                                    unitSelected.currentAction = UnitActionEnum.Nothing;
                                    break;
                                }
                            }
                            else if (pathHex.units.Count > 0)
                            {
                                if (pathHex.units[0].owner != unitSelected.owner && unitSelected.owner.GetDiplomacy(pathHex.units[0].owner) == DiplomacyTypeEnum.War)
                                {
                                    unitSelected.currentAction = UnitActionEnum.Nothing;
                                    break;
                                }
                            }
                        }
                        // Same walk as the branch above, except that each hex costs its biome's
                        // price from GetLandCostFromBiome or GetMaritimeCostFromBiome, which roads
                        // or railroads then divide.
                        float movementCost = 0;
                        switch (unitSelected.type.dimension)
                        {
                            case UnitDimensionEnum.Land:
                                movementCost = GetLandCostFromBiome(pathHex.biome);
                                break;
                            case UnitDimensionEnum.Naval:
                                movementCost = GetMaritimeCostFromBiome(pathHex.biome);
                                break;
                            default:
                                break;
                        }
                        if (pathHex.urbanImprovement != null)
                        {
                            switch (pathHex.urbanImprovement.type)
                            {
                                case UrbanImprovementTypeEnum.Roads:
                                    movementCost = movementCost / roadRatio;
                                    break;
                                case UrbanImprovementTypeEnum.Railroads:
                                    movementCost = movementCost / railRoadRatio;
                                    break;
                                default:
                                    break;
                            }
                        }
                        unitSelected.currentMovePoints -= movementCost;

                        //rotate
                        RotateUnit(unitSelected, GetAngleBetweenHex(unitSelected.unitHexData, pathHex));
                        
                        //move
                        MoveUnit(unitSelected, pathHex.worldPosition);
                        
                        //Revele map
                        SetMapVisibility(unitSelected.position.x, unitSelected.position.y, HexVisibility.Visible, unitSelected.distanceVisibility);

                        // Unlike the terrain-ignoring branch, a first contact here also opens the
                        // diplomacy view for the user player and stops this scan. At most one new
                        // contact is made and shown per hex entered, and later contacts wait for a
                        // later step.
                        List<HexData> hexDataInRadius = HexWorld.instance.GetHexDataInRadius(unitSelected.position, unitSelected.distanceVisibility);
                        for (int nEnemy = 0; nEnemy < hexDataInRadius.Count; nEnemy++)
                        {
                            HexData hexEnemy = hexDataInRadius[nEnemy];
                            if (hexEnemy.territory != null)
                            {
                                if (hexEnemy.territory.owner != unitSelected.owner)
                                {
                                    //check if it's an enemy AI
                                    PlayerDiplomacy pd = unitSelected.owner.GetPlayerDiplomacy(hexEnemy.territory.owner);
                                    if (pd.diplomacy == DiplomacyTypeEnum.Unknown)
                                    {
                                        unitSelected.owner.SetDiplomacy(hexEnemy.territory.owner, DiplomacyTypeEnum.None);
                                        ShowDiplomacy(Global.userPlayer, hexEnemy.territory.owner);
                                        break;
                                    }
                                }
                            }
                            else if (hexEnemy.units.Count > 0)
                            {
                                if (hexEnemy.units[0].owner != unitSelected.owner)
                                {
                                    //check if it's an enemy AI
                                    PlayerDiplomacy pd = unitSelected.owner.GetPlayerDiplomacy(hexEnemy.units[0].owner);
                                    if (pd.diplomacy == DiplomacyTypeEnum.Unknown)
                                    {
                                        unitSelected.owner.SetDiplomacy(hexEnemy.units[0].owner, DiplomacyTypeEnum.None);
                                        ShowDiplomacy(Global.userPlayer, hexEnemy.units[0].owner);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                //add to hex
                unitSelected.unitHexData.units.Add(unitSelected);
            }
            else
            {
                //start animation
                unitSelectedForAnimation = unitSelected;
                // Animated mode: the hexes the unit can actually reach are gathered into lstPath,
                // which later replaces _unitPath. Move points are spent here up front, before any
                // animation plays.
                List<HexData> lstPath = new List<HexData>();
                // A unit riding in a transport moves at most one hex, the first on the path, and
                // only if it has points left. Leaving the transport then uses up all its points.
                if (unitSelected.transportedInUnit != null)
                {
                    if (unitSelected.currentMovePoints > 0)
                    {
                        lstPath.Add(_unitPath[0]);
                        unitSelected.currentMovePoints = 0;
                    }
                }
                else if (unitSelected.type.abilities.Exists(ua => ua.abilityType == UnitAbilityTypeEnum.IgnoreTerrainCost))
                {
                    //self move, enemy city ok
                    foreach (HexData pathHex in _unitPath)
                    {
                        if (unitSelected.currentMovePoints <= 0)
                        {
                            break;
                        }
                        // On the target hex, an at-war city or first unit ends the walk short of
                        // that hex and opens the combat window. This is a melee Attack if attack
                        // is above 0, else a Bombarde if rangedAttack is above 0, and no window at
                        // all otherwise. Against units, the defender comes from
                        // GetBestDefendingUnit.
                        if (pathHex.worldPosition == unitSelected.targetPosition.Value)
                        {
                            //there's a city or a unit at the target, stop this is a enemy move
                            if (pathHex.city != null)
                            {
                                //enemy city
                                if (pathHex.city.owner != unitSelected.owner && unitSelected.owner.GetDiplomacy(pathHex.city.owner) == DiplomacyTypeEnum.War)
                                {
                                    unitSelected.currentAction = UnitActionEnum.Nothing;
                                    if (unitSelected.attack > 0)
                                    {
                                        ShowCombatWindow(unitSelected, null, pathHex.city, UnitActionEnum.Attack, pathHex);
                                    }
                                    else if (unitSelected.rangedAttack > 0)
                                    {
                                        ShowCombatWindow(unitSelected, null, pathHex.city, UnitActionEnum.Bombarde, pathHex);
                                    }
                                    break;
                                }
                            }
                            else if (pathHex.units.Count > 0)
                            {
                                if (pathHex.units[0].owner != unitSelected.owner && unitSelected.owner.GetDiplomacy(pathHex.units[0].owner) == DiplomacyTypeEnum.War)
                                {
                                    unitSelected.currentAction = UnitActionEnum.Nothing;
                                    if (unitSelected.attack > 0)
                                    {
                                        ShowCombatWindow(unitSelected, pathHex.GetBestDefendingUnit(unitSelected), null, UnitActionEnum.Attack, pathHex);
                                    }
                                    else if (unitSelected.rangedAttack > 0)
                                    {
                                        ShowCombatWindow(unitSelected, pathHex.GetBestDefendingUnit(unitSelected), null, UnitActionEnum.Bombarde, pathHex);
                                    }
                                    break;
                                }
                            }
                        }
                        float movementCost = 0;
                        switch (unitSelected.type.dimension)
                        {
                            case UnitDimensionEnum.Land:
                                {
                                    //in lake ?
                                    movementCost = 1f;
                                    if (pathHex.biome == BiomeEnum.Lake || pathHex.biome == BiomeEnum.Ocean)
                                    {
                                        movementCost = 100f;
                                    }
                                }
                                break;
                            case UnitDimensionEnum.Naval:
                                movementCost = 1f;
                                break;
                            default:
                                break;
                        }
                        if (pathHex.urbanImprovement != null)
                        {
                            switch (pathHex.urbanImprovement.type)
                            {
                                case UrbanImprovementTypeEnum.Roads:
                                    movementCost = movementCost / roadRatio;
                                    break;
                                case UrbanImprovementTypeEnum.Railroads:
                                    movementCost = movementCost / railRoadRatio;
                                    break;
                                default:
                                    break;
                            }
                        }
                        unitSelected.currentMovePoints -= movementCost;
                        lstPath.Add(pathHex);
                    }
                }
                else
                {
                    //user move, enemy city not ok
                    foreach (HexData pathHex in _unitPath)
                    {
                        if (unitSelected.currentMovePoints <= 0)
                        {
                            break;
                        }
                        // Same target check and combat window as the terrain-ignoring branch; the
                        // only difference in this loop is the biome-based cost below.
                        if (pathHex.worldPosition == unitSelected.targetPosition.Value)
                        {
                            //there's a city or a unit at the target, stop this is a enemy move
                            if (pathHex.city != null)
                            {
                                //enemy city
                                if (pathHex.city.owner != unitSelected.owner && unitSelected.owner.GetDiplomacy(pathHex.city.owner) == DiplomacyTypeEnum.War)
                                {
                                    unitSelected.currentAction = UnitActionEnum.Nothing;
                                    if (unitSelected.attack > 0)
                                    {
                                        ShowCombatWindow(unitSelected, null, pathHex.city, UnitActionEnum.Attack, pathHex);
                                    }
                                    else if (unitSelected.rangedAttack > 0)
                                    {
                                        ShowCombatWindow(unitSelected, null, pathHex.city, UnitActionEnum.Bombarde, pathHex);
                                    }
                                    break;
                                }
                            }
                            else if (pathHex.units.Count > 0)
                            {
                                if (pathHex.units[0].owner != unitSelected.owner && unitSelected.owner.GetDiplomacy(pathHex.units[0].owner) == DiplomacyTypeEnum.War)
                                {
                                    unitSelected.currentAction = UnitActionEnum.Nothing;
                                    if (unitSelected.attack > 0)
                                    {
                                        ShowCombatWindow(unitSelected, pathHex.GetBestDefendingUnit(unitSelected), null, UnitActionEnum.Attack, pathHex);
                                    }
                                    else if (unitSelected.rangedAttack > 0)
                                    {
                                        ShowCombatWindow(unitSelected, pathHex.GetBestDefendingUnit(unitSelected), null, UnitActionEnum.Bombarde, pathHex);
                                    }
                                    break;
                                }
                            }
                        }
                        // Biome costs apply here, then roads or railroads divide them as in fast
                        // mode, and the hex is added to the path only after its cost is charged.
                        float movementCost = 0;
                        switch (unitSelected.type.dimension)
                        {
                            case UnitDimensionEnum.Land:
                                movementCost = GetLandCostFromBiome(pathHex.biome);
                                break;
                            case UnitDimensionEnum.Naval:
                                movementCost = GetMaritimeCostFromBiome(pathHex.biome);
                                break;
                            default:
                                break;
                        }
                        if (pathHex.urbanImprovement != null)
                        {
                            switch (pathHex.urbanImprovement.type)
                            {
                                case UrbanImprovementTypeEnum.Roads:
                                    movementCost = movementCost / roadRatio;
                                    break;
                                case UrbanImprovementTypeEnum.Railroads:
                                    movementCost = movementCost / railRoadRatio;
                                    break;
                                default:
                                    break;
                            }
                        }
                        unitSelected.currentMovePoints -= movementCost;
                        lstPath.Add(pathHex);
                    }
                }
                // When at least one hex is reachable, the unit leaves its hex's unit list and the
                // minimap is refreshed for that hex. _unitPath is then replaced by the trimmed
                // path and the first step's destination is set. unitIsMoving and
                // _unitMovingNextIndexPath carry the walk from here. With an empty lstPath, such
                // as a passenger without points, the unit stays where it is.
                if (lstPath.Count > 0)
                {
                    //remove from hex
                    unitSelected.unitHexData.units.Remove(unitSelected);
                    miniMapHelper.UpdateBigMap(unitSelected.unitHexData);

                    _unitPath = lstPath;
                    _unitMovingNextIndexPath = 0;
                    HexData firstPath = _unitPath[_unitMovingNextIndexPath];
                    // The pixel target keeps the unit's current height, so only its placement on
                    // the map changes.
                    _unitDestPos = HexToPixel3(firstPath.worldPosition.x, firstPath.worldPosition.y, unitSelected.unityMainObject.transform.position.y);
                    unitIsMoving = true;
                    //rotate
                    HexPoint pp = firstPath.worldPosition;
                    // Visibility is revealed around the first hex as soon as the animation starts,
                    // before the unit reaches it.
                    SetMapVisibility(pp.x, pp.y, HexVisibility.Visible, unitSelected.distanceVisibility);
                    RotateUnit(unitSelected, GetAngleBetweenHex(unitSelected.unitHexData, firstPath));
                    //start move animation
                    if (worldParam.isUnitsAnimated)
                    {
                        // The move animation plays only when units are animated; the position
                        // change itself does not depend on this setting.
                        PlayUnitAnimation(unitSelected, UnitActionEnum.Move, null, null);
                    }
                }
            }
            // Entering a hex that costs more than the points left leaves a negative value, which
            // is clamped to 0 here for every mode.
            if (unitSelected.currentMovePoints < 0)
            {
                unitSelected.currentMovePoints = 0;
            }
            // A carrier whose passenger was selected has its model shown again once the move is
            // made.
            if (unitSelected.transportedInUnit != null)
            {
                unitSelected.transportedInUnit.unityMainObject.SetActive(true);
            }
            // The unit no longer counts as waiting for orders. CheckUnitsNoAction removes the
            // reminder button once that list is empty, and the game goes back to the World state.
            lstUnitsNoAction.Remove(unitSelected);
            CheckUnitsNoAction();
            Global.gameState = Global.GameStateEnum.World;
        }

        /// <summary>
        /// Places a unit on hex pt at once. The GameObject keeps its height, and position and
        /// unitHexData are updated. It does not touch any hex's units list, so callers such as the
        /// fast move add or remove the unit there themselves.
        /// </summary>
        public void MoveUnit(Unit unit, HexPoint pt)
        {
            unit.unityMainObject.transform.position = HexToPixel3(pt.x, pt.y, unit.unityMainObject.transform.position.y);
            unit.position = pt;
            unit.unitHexData = _hexes[pt.x, pt.y];
        }

        /// <summary>
        /// Clears the current selection. A passenger's model is hidden again and its carrier shown,
        /// and the action panel, unit info, target, zone and path overlays are hidden. The move,
        /// embark and bombard flags and the chosen action are reset. unitSelected may already be
        /// null when this is called.
        /// </summary>
        public void UnSelectUnit()
        {
            if (unitSelected != null && unitSelected.transportedInUnit != null)
            {
                unitSelected.unityMainObject.SetActive(false);
                unitSelected.transportedInUnit.unityMainObject.SetActive(true);
            }
            HideUnitActionPanel();
            HideUnitInfo();
            HideHexTarget();
            HideHexZone();
            HideUnitPath();
            bMoveStart = false;
            bEmbarkStart = false;
            bBombardeStart = false;
            _unitActionSelected = UnitActionEnum.None;
            unitSelected = null;
            Global.gameState = Global.GameStateEnum.World;
        }

        /// <summary>
        /// Shows only the children named "Ok" and "Cancel", stacked upward from y 90 in steps of
        /// the first child's height. For example, with children 40 high, the first match sits at 90
        /// and the second at 130. Every other child is hidden, and a panel with no children is left
        /// as it is.
        /// </summary>
        public void ShowUnitActionPanelOkCancel()
        {
            int nChilds = unitActionPanel.transform.childCount;
            int startY = 90;
            if (nChilds > 0)
            {
                float height = unitActionPanel.transform.GetChild(0).GetComponent<RectTransform>().rect.height;
                float yAdd = startY;
                for (int i = 0; i < nChilds; i++)
                {
                    GameObject go = unitActionPanel.transform.GetChild(i).gameObject;
                    if (go.name == "Ok" || go.name == "Cancel")
                    {
                        RectTransform rt = go.GetComponent<RectTransform>();
                        go.SetActive(true);
                        rt.localPosition = new Vector3(0, yAdd, 0);
                        rt.position = rt.localPosition;
                        yAdd += height;
                    }
                    else
                    {
                        go.SetActive(false);
                    }
                }
                unitActionPanel.SetActive(true);
            }
        }

        /// <summary>
        /// Same layout as ShowUnitActionPanelOkCancel, but only the child named "Cancel" stays
        /// visible, placed at y 90.
        /// </summary>
        public void ShowUnitActionPanelCancel()
        {
            int nChilds = unitActionPanel.transform.childCount;
            int startY = 90;
            if (nChilds > 0)
            {
                float height = unitActionPanel.transform.GetChild(0).GetComponent<RectTransform>().rect.height;
                float yAdd = startY;
                for (int i = 0; i < nChilds; i++)
                {
                    GameObject go = unitActionPanel.transform.GetChild(i).gameObject;
                    if (go.name == "Cancel")
                    {
                        RectTransform rt = go.GetComponent<RectTransform>();
                        go.SetActive(true);
                        rt.localPosition = new Vector3(0, yAdd, 0);
                        rt.position = rt.localPosition;
                        yAdd += height;
                    }
                    else
                    {
                        go.SetActive(false);
                    }
                }
                unitActionPanel.SetActive(true);
            }
        }

        /// <summary>
        /// Opens the improvements choice for the selected unit and closes the action panel.
        /// </summary>
        public void UnitAction_Improve()
        {
            ShowImprovements();
            HideUnitActionPanel();
        }

        /// <summary>
        /// Confirms the pending action. Only Move is handled; for any other selected action this
        /// just closes the panel. A passenger's carrier model is shown before the move runs.
        /// </summary>
        public void UnitAction_Ok()
        {
            HideUnitActionPanel();
            switch(_unitActionSelected)
            {
                case UnitActionEnum.Move:
                    if (unitSelected.transportedInUnit != null)
                    {
                        unitSelected.transportedInUnit.unityMainObject.SetActive(true);
                    }
                    bMoveStart = false;
                    UnitAction_MoveOk();
                    HideUnitPath();
                    lstUnitsNoAction.Remove(unitSelected);
                    CheckUnitsNoAction();
                    break;
            }
        }

        /// <summary>
        /// The reminder button is destroyed only once no units are left without orders. The field
        /// is then set to null, so later calls do nothing.
        /// </summary>
        public void CheckUnitsNoAction()
        {
            if (lstUnitsNoAction.Count == 0 && unitsNoActionButton != null)
            {
                Destroy(unitsNoActionButton.gameObject);
                unitsNoActionButton = null;
            }
        }

        /// <summary>
        /// Cancels the pending action and drops the selection. Each case undoes the state its
        /// action set up: move and embark flags with the path overlays, the bombard zone, or the
        /// attack target. Bombard and attack also reset the unit's currentAction to None.
        /// unitSelected must not be null, since it is read after the switch.
        /// </summary>
        public void UnitAction_Cancel()
        {
            HideUnitActionPanel();
            switch (_unitActionSelected)
            {
                case UnitActionEnum.Move:
                    bMoveStart = false;
                    bEmbarkStart = false;
                    HideUnitPath();
                    HideHexTarget();
                    break;
                case UnitActionEnum.Bombarde:
                    HideHexZone();
                    bBombardeStart = false;
                    unitSelected.currentAction = UnitActionEnum.None;
                    break;
                case UnitActionEnum.Attack:
                    HideHexTarget();
                    unitSelected.currentAction = UnitActionEnum.None;
                    break;
                default:
                    bMoveStart = false;
                    bEmbarkStart = false;
                    bBombardeStart = false;
                    HideUnitPath();
                    HideHexTarget();
                    break;

            }
            // A selected passenger's model is hidden again and its carrier shown, the same swap
            // UnSelectUnit makes.
            if (unitSelected.transportedInUnit != null)
            {
                unitSelected.unityMainObject.SetActive(false);
                unitSelected.transportedInUnit.unityMainObject.SetActive(true);
            }
            unitSelected = null;
            Global.gameState = Global.GameStateEnum.World;
        }

        /// <summary>
        /// Gives the selected unit no orders for this turn. Its currentAction becomes Nothing, it
        /// leaves the no-orders list, the panel closes and the selection moves on to the next unit
        /// still waiting. The animation is played before unitSelected is cleared, since it needs
        /// the unit.
        /// </summary>
        public void UnitAction_Nothing()
        {
            if (unitSelected.transportedInUnit != null)
            {
                unitSelected.unityMainObject.SetActive(false);
                unitSelected.transportedInUnit.unityMainObject.SetActive(true);
            }
            if (worldParam.isUnitsAnimated)
            {
                PlayUnitAnimation(unitSelected, UnitActionEnum.Nothing, null, null);
            }
            lstUnitsNoAction.Remove(unitSelected);
            CheckUnitsNoAction();
            unitSelected.currentAction = UnitActionEnum.Nothing;
            unitSelected = null;
            HideUnitActionPanel();
            Global.gameState = Global.GameStateEnum.World;
            GoToNextUnitWithoutAction();
        }

        /// <summary>
        /// Removes a unit and everything it carries from the game. Cargo goes first, then the
        /// unit's entry in the no-orders list (user units only), its owner's list, its GameObject,
        /// its hex, its origin's list, its carrier's cargo list and its troop info display.
        /// </summary>
        public void DeleteUnit(Unit unit)
        {
            if (unit.transportedUnits.Count > 0)
            {
                // The increment clause leaves i unchanged, so each pass reads index 0 again. The
                // loop moves on only because the recursive call removes the passenger from this
                // list through its transportedInUnit link further down.
                for (int i = 0; i < unit.transportedUnits.Count; i--, i++)
                {
                    Unit t = unit.transportedUnits[i];
                    DeleteUnit(t);
                }
            }
            // Only the user player's units are tracked in lstUnitsNoAction, so other players skip
            // the reminder update.
            if (unit.owner == Global.userPlayer)
            {
                lstUnitsNoAction.Remove(unit);
                CheckUnitsNoAction();
            }
            unit.owner.units.Remove(unit);
            UnityEngine.Object.Destroy(unit.unityMainObject);
            unit.unitHexData.units.Remove(unit);
            if (unit.origin != null)
            {
                unit.origin.units.Remove(unit);
            }
            // A deleted passenger's carrier has its model shown again and loses the passenger from
            // its cargo list.
            if (unit.transportedInUnit != null)
            {
                unit.transportedInUnit.unityMainObject.SetActive(true);
                unit.transportedInUnit.transportedUnits.Remove(unit);
            }
            if (unit.troopInfoHelper != null)
            {
                Destroy(unit.troopInfoHelper.transform.gameObject);
            }
        }
    }
}
