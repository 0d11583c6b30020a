/*
 * Runs the turn cycle and sets up the players for the hex world, and holds the ring-by-ring
 * searches used to collect hexes around a point. EndOfTurn is a coroutine that moves the game
 * through a fixed order: the user's unit actions, every AI player, a movement reset, the user's
 * cities, then gold and research, the turn counter and the choice of the next unit to select.
 * InitPlayers builds the user and AI players, places a settler for each and fills the diplomacy
 * lists, then opens a name prompt whose answer finishes setup in UserNameEntered. The partial
 * class keeps its state in Global (players, userPlayer, turnNumber, gameState) and in the mini map
 * and camera helpers, which UpdateCameraMinMax reads to bound the camera.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;

using DalreLor.MyCiv;

using DalreLor.Shared.UI;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex.Generator;

namespace DalreLor.Shared.Hex
{
    public partial class HexWorld : MonoBehaviour
    {
        /// <summary>
        /// Takes a player out of the game. Every remaining player's diplomacy entry for it is
        /// removed, its info panel object is destroyed if it has one, and it is dropped from
        /// Global.players. Its units and cities are not touched here.
        /// </summary>
        public void DeletePlayer(Player playerToDelete)
        {
            //on supprime les diplomacies avec les autres pays
            for (int i = 0; i < Global.players.Count; i++)
            {
                Player player = Global.players[i];
                for (int j = 0; j < player.diplomacy.Count; j++)
                {
                    PlayerDiplomacy diploItem = player.diplomacy[j];
                    // Each player holds at most one entry per other player, so the loop stops at
                    // the first match. The deleted player's own list is scanned too, which removes
                    // its entry about itself.
                    if (diploItem.player == playerToDelete)
                    {
                        player.diplomacy.RemoveAt(j);
                        j--;
                        break;
                    }
                }
            }

            if (playerToDelete.playerInfoHelper != null)
            {
                // playerInfoHelper is optional, so the null check lets players with no info panel
                // be deleted.
                DestroyObject(playerToDelete.playerInfoHelper.gameObject);
            }

            Global.players.Remove(playerToDelete);
        }

        /// <summary>
        /// Cuts the list in place down to its leading run of ocean hexes. From the first non-ocean
        /// hex to the end, every item is removed. For example [Ocean, Ocean, Plain, Ocean] becomes
        /// [Ocean, Ocean]. An empty list, or one made only of ocean, is left as it is.
        /// </summary>
        public void UpdateWaterPathToNearestCoast(List<HexData> hexes)
        {
            for (int i = 0; i < hexes.Count; i++)
            {
                HexData hex = hexes[i];
                if (hex.biome != BiomeEnum.Ocean)
                {
                    // j is never read. The loop keeps removing at index i until the count drops to
                    // i, which truncates the list at that point.
                    for (int j = i; j < hexes.Count;)// supprime les autres
                    {
                        hexes.RemoveAt(i);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Mirror of UpdateWaterPathToNearestCoast. It keeps the leading run of non-ocean hexes and
        /// cuts the list at the first ocean hex, so [Plain, Forest, Ocean, Plain] becomes [Plain,
        /// Forest]. The caller's list is modified in place.
        /// </summary>
        public void UpdateLandPathToNearestCoast(List<HexData> hexes)
        {
            for (int i = 0; i < hexes.Count; i++)
            {
                HexData hex = hexes[i];
                if (hex.biome == BiomeEnum.Ocean)
                {
                    for (int j = i; j < hexes.Count;)// supprime les autres
                    {
                        hexes.RemoveAt(i);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Coroutine for one full end of turn. The flag isEndOfTurn blocks a second run while one
        /// is in progress, and a turn cannot end while a unit is still moving. Each
        /// WaitForEndOfFrame lets a frame render between the heavy steps, so the waiting message is
        /// visible while the AI plays.
        /// </summary>
        private IEnumerator EndOfTurn()
        {
            if (!isEndOfTurn && !unitIsMoving)
            {
                // Set before the first yield, so a second call made in a later frame finds the
                // flag and does nothing until this run clears it at the end.
                isEndOfTurn = true;
                
                ShowWaitingMessage("IA is playing, please wait ...");
                yield return new WaitForEndOfFrame();
                
                // The user's units act first and the selection is cleared, so the AI turns see the
                // results of the user's moves.
                DoUnitActions();
                yield return new WaitForEndOfFrame();

                // DoIA runs as a separate coroutine. This one waits for it to finish before the
                // steps below run.
                yield return StartCoroutine(DoIA());
                yield return new WaitForEndOfFrame();
                                    
                // Move points are refilled only after the AI has played. Only the user's units are
                // reset here.
                ResetUnitMovement();
                yield return new WaitForEndOfFrame();

                HideWaitingMessage();

                // Only the user's cities are handled here. AI cities are left to each AI player's
                // own DoEndOfTurn.
                DoCitiesActions(Global.userPlayer);
                
                // Gold and research are applied after the cities' end of turn, so the per-turn
                // values reflect any change the cities made this turn.
                EndOfTurnResourcesUpdate();
                
                UpdateTurnNumber();

                // Leaves the game in World state with the first idle unit selected, ready for the
                // user's next turn.
                GoFirstUnit();

                isEndOfTurn = false;
            }
        }

        /// <summary>
        /// Runs each city's end-of-turn step. Any city whose size falls to zero or below is
        /// destroyed right away.
        /// </summary>
        public void DoCitiesActions(Player player)
        {
            for (int i = 0; i < player.cities.Count; i++)
            {
                City city = player.cities[i];

                city.DoEndOfTurn();

                if (city.size <= 0)
                {
                    DestroyCity(city);
                    // If DestroyCity removes the city from player.cities, stepping the index back
                    // keeps the city that slides into this slot from being skipped.
                    i--;
                }
            }
        }

        /// <summary>
        /// Adds the user's gold income. When a search is in progress, it also adds research points.
        /// When the points reach the cost, the technology is granted and the surplus carries over.
        /// For example, 95 points plus 10 per turn against a cost of 100 leaves 5 points and grants
        /// the tech. The search is then reset to the None type and the technology screen opens so
        /// the user can pick the next one. At most one technology is gained per turn.
        /// </summary>
        private void EndOfTurnResourcesUpdate()
        {
            Global.userPlayer.gold += Global.userPlayer.goldPerTurn;

            if (Global.userPlayer.currentSearch.type != TechnologyTypeEnum.None)
            {
                Global.userPlayer.searchPoint += Global.userPlayer.searchPointPerTurn;

                if (Global.userPlayer.searchPoint >= Global.userPlayer.currentSearch.cost)
                {
                    Global.userPlayer.searchPoint -= Global.userPlayer.currentSearch.cost;
                    Global.userPlayer.EarnTechnology(Global.userPlayer.currentSearch.type);
                    Global.userPlayer.currentSearch = GetTechnologyType(TechnologyTypeEnum.None);

                    OpenTechnologyUI();
                }
            }

            // Refreshes the gold and research texts in every case, including when no search is
            // active.
            UpdateResources();
        }

        /// <summary>
        /// Selects and shows the first of the user's units that has no current action and is not
        /// carried inside another unit. If no unit qualifies, nothing is selected, but the state is
        /// still set back to World.
        /// </summary>
        private void GoFirstUnit()
        {
            Global.gameState = Global.GameStateEnum.World;
            if (Global.userPlayer.units.Count > 0)
            {
                for (int i = 0; i < Global.userPlayer.units.Count; i++)
                {
                    Unit unit = Global.userPlayer.units[i];

                    if (unit.currentAction == UnitActionEnum.None && unit.transportedInUnit == null)
                    {
                        SelectUnitAndSeeIt(unit);
                        break;
                    }
                }
            }
        }

        private void ResetUnitMovement()
        {
            foreach (Unit unit in Global.userPlayer.units)
            {
                unit.currentMovePoints = unit.movePoints;
            }
        }

        /// <summary>
        /// Runs each user unit's end-of-turn step and deletes units whose hit points are exactly
        /// zero afterwards. Then it clears the selection and hides the action panel, because the
        /// selected unit may have been deleted.
        /// </summary>
        private void DoUnitActions()
        {
            for (int i = 0; i < Global.userPlayer.units.Count; i++)
            {
                Unit unit = Global.userPlayer.units[i];

                unit.DoEndOfTurn();

                if (unit.currentHitPoints == 0)
                {
                    DeleteUnit(unit);
                    // If DeleteUnit removes the unit from the list, stepping back keeps the next
                    // unit from being skipped.
                    i--;
                }
            }

            unitSelected = null;
            HideUnitActionPanel();
        }

        /// <summary>
        /// Plays each non-user player's turn in list order and yields a frame after each one.
        /// EndOfTurn starts this with StartCoroutine and waits for it to finish.
        /// </summary>
        private IEnumerator DoIA()
        {
            for (int i = 0; i < Global.players.Count; i++)
            {
                Player player = Global.players[i];
                if (player != Global.userPlayer)
                {
                    player.DoEndOfTurn();                    
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// Turns the camera helper on. InitPlayers builds the players only when savedGameToLoad is
        /// empty. Otherwise the players are expected from the loaded save. The state is set to
        /// World in both cases.
        /// </summary>
        private void StartGame()
        {
            _camHelper.enabled = true;

            if (Global.savedGameToLoad == String.Empty)
            {
                InitPlayers();
            }

            Global.gameState = Global.GameStateEnum.World;
        }

        /// <summary>
        /// Looks up the definition in diplomacyTypes whose type matches, taking the first match.
        /// </summary>
        public DiplomacyType GetDiplomacyType(DiplomacyTypeEnum type)
        {
            return diplomacyTypes.Find(delegate (DiplomacyType d) { return d.type == type; });
        }

        /// <summary>
        /// Hides the mini map button and sets the mini map bounds to the whole world, from 0 to
        /// width-1 and 0 to height-1. UpdateCameraMinMax then lets the camera cover the full map.
        /// </summary>
        public void DisableMiniMap()
        {
            miniMapButtonObject.SetActive(false);

            miniMapHelper.minX = 0;
            miniMapHelper.minY = 0;
            miniMapHelper.maxX = worldHexWidth - 1;
            miniMapHelper.maxY = worldHexHeight - 1;
        }


        /// <summary>
        /// Makes sure uiTrade and uiTradeObject are set. If no helper is assigned, it searches with
        /// Resources.FindObjectsOfTypeAll, which also returns inactive objects, and takes the first
        /// result. If a helper is assigned but its object is not, the object is taken from the
        /// helper. When nothing is found, both stay null.
        /// </summary>
        private void InitTradeUI()
        {
            if (uiTrade == null)
            {
                UITradeHelper[] helpers = Resources.FindObjectsOfTypeAll<UITradeHelper>();
                if (helpers.Length > 0)
                {
                    uiTrade = helpers[0];
                    uiTradeObject = uiTrade.gameObject;
                }
            }
            else
            {
                if (uiTradeObject == null)
                {
                    uiTradeObject = uiTrade.gameObject;
                }
            }
        }

        /// <summary>
        /// Gets a mini map helper ready in one of three ways: reuse the assigned one, take it from
        /// miniMapObject (adding the component if it is missing), or, with no miniMapObject, add a
        /// helper to this GameObject. In the last case the helper is marked isOnError and the mini
        /// map is disabled so the camera bounds cover the whole world. InitBigMap is not called on
        /// that fallback helper.
        /// </summary>
        private void InitMiniMap()
        {
            if (miniMapHelper != null)
            {
                miniMapHelper.InitBigMap();
            }
            else
            {
                if (miniMapObject != null)
                {
                    miniMapHelper = miniMapObject.GetComponent<UIMiniMapHelper>();

                    if (miniMapHelper == null)
                    {
                        miniMapHelper = miniMapObject.AddComponent<UIMiniMapHelper>();
                        miniMapHelper.InitBigMap();
                    }
                    else
                    {
                        miniMapHelper.InitBigMap();
                    }
                }
                else
                {

                    Global.WriteLog("MiniMapObject = null");

                    miniMapHelper = gameObject.AddComponent<UIMiniMapHelper>();
                    miniMapHelper.isOnError = true;
                    DisableMiniMap();
                }
            }

        }

        /// <summary>
        /// Sets up a new game. The user player gets the selected civilization, its chosen abilities
        /// and colour, and a settler on a random suitable tile. Each AI player gets a colour, a
        /// civilization and a settler away from other units. Every player then gets a diplomacy
        /// entry for every player. The setup ends with the name prompt, and UserNameEntered
        /// continues from there.
        /// </summary>
        private void InitPlayers()
        {
            // The mini map must be ready before UpdateCameraMinMax reads its bounds after the name
            // is entered.
            InitMiniMap();
            InitTradeUI();

            List<Civilization> civsAvailables = new List<Civilization>();
            civsAvailables.AddRange(civilizations);

            //user
            Race raceUnknown = new Race();
            Player playerUser = new Player("Human", raceUnknown, Global.playerColor, PlayerControlEnum.Human);
            Global.players.Add(playerUser);
            Global.userPlayer = playerUser;
            playerUser.civilization = Global.civSelected;
            // Removes the first civilization whose race matches the user's, so no AI picks it. If
            // none matches, Find gives null and nothing is removed.
            civsAvailables.Remove(civsAvailables.Find(delegate (Civilization c) { return c.race == playerUser.civilization.race; }));

            if (hackGold)
            {
                playerUser.gold = 100000;
            }

            // Only abilities with a positive value are given to the user. Each one is copied into
            // a new object, so later changes to the player's abilities do not alter the entries in
            // Global.abilities.
            foreach (CivilizationAbility ability in Global.abilities)
            {
                if (ability.value > 0)
                {
                    CivilizationAbility cloned = new CivilizationAbility() { ability = ability.ability, value = ability.value };
                    playerUser.abilities.Add(cloned);
                }
            }

            List<Color> colsAvailables = new List<Color>();
            colsAvailables.AddRange(Global.playerColors);
            // The user's colour is taken out of the pool. AI player iAI later takes
            // colsAvailables[iAI - 1], so the pool needs at least nbAI colours left.
            colsAvailables.Remove(Global.playerColor);

            if (hackTechnologies)
            {
                foreach (TechnologyType tech in instance.technologies)
                {
                    playerUser.EarnTechnology(tech.type);
                }
            }

            //user random pos
            HexPoint ptRand = new HexPoint(UnityEngine.Random.Range(0, worldHexWidth), UnityEngine.Random.Range(0, worldHexHeight));
            // The user's start tile is redrawn until it is not ocean, lake, mountain, desert or
            // marsh. The map must have at least one such tile for the loop to end.
            HexData tile = _hexes[ptRand.x, ptRand.y];
            while (tile.biome == BiomeEnum.Ocean
                 || tile.biome == BiomeEnum.Lake || tile.biome == BiomeEnum.Mountain || tile.biome == BiomeEnum.Desert || tile.biome == BiomeEnum.Marsh)
            {
                ptRand.x = UnityEngine.Random.Range(0, worldHexWidth);
                ptRand.y = UnityEngine.Random.Range(0, worldHexHeight);

                // Called after each redraw of x and y, before the point is used again.
                ptRand.RecalculateVector3();

                tile = _hexes[ptRand.x, ptRand.y];
            }
            // The settler is placed before the AI loop, so the unit check around each AI start
            // also keeps the AI away from the user's start.
            PlaceUnit(UnitTypeEnum.Settler, ptRand, playerUser);
            SetMapVisibility(ptRand.x, ptRand.y, HexVisibility.Visible, 1);

            //ai
            for (int iAI = 1; iAI <= worldParam.nbAI; iAI++)
            {
                Race raceAI = new Race();
                Player playerAI = new Player("IA " + iAI, raceAI, colsAvailables[iAI - 1], PlayerControlEnum.IA);
                playerAI.ChooseRandomAbilities();

                Civilization civAI = playerAI.ChooseRandomCivilization(civsAvailables);
                // The chosen civilization leaves the pool, so no two AI players share one.
                civsAvailables.Remove(civAI);

                Global.players.Add(playerAI);

                //test position
                ptRand = new HexPoint(UnityEngine.Random.Range(0, worldHexWidth), UnityEngine.Random.Range(0, worldHexHeight));
                tile = _hexes[ptRand.x, ptRand.y];
                bool ok = true;

                // Keeps drawing until the tile is not ocean, lake or mountain and no hex within
                // radius 2 holds any unit. Unlike the user's start, desert and marsh are allowed.
                // On failure, a fresh point is drawn and the biome check runs again on it.
                while (true)
                {
                    ok = true;
                    while (tile.biome == BiomeEnum.Ocean
                        || tile.biome == BiomeEnum.Lake || tile.biome == BiomeEnum.Mountain)
                    {
                        ptRand.x = UnityEngine.Random.Range(0, worldHexWidth);
                        ptRand.y = UnityEngine.Random.Range(0, worldHexHeight);

                        ptRand.RecalculateVector3();

                        tile = _hexes[ptRand.x, ptRand.y];
                    }

                    // Radius 2 means the center and its two rings, up to 19 hexes away from the
                    // map edge.
                    List<HexData> hexes = GetHexDataInRadius(ptRand, 2);
                    for (int i = 0; i < hexes.Count; i++)
                    {
                        if (hexes[i].units.Count > 0)
                        {
                            ok = false;
                            break;
                        }
                    }
                    if (ok)
                    {
                        break;
                    }

                    ptRand.x = UnityEngine.Random.Range(0, worldHexWidth);
                    ptRand.y = UnityEngine.Random.Range(0, worldHexHeight);

                    ptRand.RecalculateVector3();

                    tile = _hexes[ptRand.x, ptRand.y];
                }

                PlaceUnit(UnitTypeEnum.Settler, ptRand, playerAI);
            }

            //diplomacy
            for (int i = 0; i < Global.players.Count; i++)
            {
                Player player1 = Global.players[i];
                for (int j = 0; j < Global.players.Count; j++)
                {
                    Player player2 = Global.players[j];

                    player1.diplomacy.Add(new PlayerDiplomacy() { diplomacy = DiplomacyTypeEnum.Unknown, player = player2 });
                }

            }
            UpdateResources();

            uiResourcePanel.SetActive(true);
            // Without fog of war, every pair of distinct players is set to None in place of
            // Unknown. Each player's entry about itself stays Unknown.
            if (!worldParam.useFogOfWar)
            {
                for (int i = 0; i < Global.players.Count; i++)
                {
                    Player player1 = Global.players[i];
                    for (int j = 0; j < Global.players.Count; j++)
                    {
                        Player player2 = Global.players[j];
                        if (player1 != player2)
                        {
                            player1.SetDiplomacy(player2, DiplomacyTypeEnum.None);
                        }
                    }
                }
            }

            // The test load is added only after the normal setup, so it runs on the real players
            // and their diplomacy lists.
            if (worldParam.testPerformances)
            {
                TestPerformances();
            }


            // The listener stays on the OK button until a non-blank name is accepted. At that
            // point it is removed in UserNameEntered.
            inputBoxHelper.btnOk.onClick.AddListener(usernameentered);
            ShowInputBox(translationManager.GetTranslation("Please, enter your name :"), true, UIInputBoxHelper.InputBoxTypeEnum.Ok);
        }

        /// <summary>
        /// Fills the game with a heavy load for testing. For each player it grants 60 to 79 random
        /// available technologies. It places 5 to 19 cities on land hexes whose radius-1
        /// neighbourhood has no territory, adds 2 to 5 random units in each city, and sets every
        /// diplomacy entry of that player to War, including its entry about itself.
        /// </summary>
        private void TestPerformances()
        {
            for (int i = 0; i < Global.players.Count; i++)
            {
                Player player = Global.players[i];

                //TECHS
                int nbTechs = UnityEngine.Random.Range(60, 80);
                for (int iTech = 0; iTech < nbTechs; iTech++)
                {
                    // The list of available searches is fetched again on each pass, because
                    // earning a technology changes what can be researched next.
                    List<TechnologyType> availablesTech = player.GetAvailableSearches();

                    int random = UnityEngine.Random.Range(0, availablesTech.Count);

                    player.EarnTechnology(availablesTech[random].type);
                }



                //VILLES
                int nbCities = UnityEngine.Random.Range(5, 20);
                for (int iCity = 0; iCity < nbCities; iCity++)
                {
                    bool addCity = true;

                    // Retries with a new random point until a city is placed. A point is rejected
                    // on lake, ocean or mountain, or when any hex within radius 1 already belongs
                    // to a territory, which keeps new cities from touching existing land claims.
                    while (addCity)
                    {
                        addCity = false;

                        // The 3-hex margin keeps test cities away from the map edges.
                        int x = UnityEngine.Random.Range(3, worldHexWidth - 3);
                        int y = UnityEngine.Random.Range(3, worldHexHeight - 3);

                        HexPoint pt = new HexPoint(x, y);
                        HexData hexData = GetHexData(x, y);
                        if (hexData.biome != BiomeEnum.Lake && hexData.biome != BiomeEnum.Ocean && hexData.biome != BiomeEnum.Mountain)
                        {
                            List<HexData> hexes = GetHexDataInRadius(pt, 1);
                            for (int iHex = 0; iHex < hexes.Count; iHex++)
                            {
                                if (hexes[iHex].territory != null)
                                {
                                    addCity = true;
                                    break;
                                }
                            }

                            if (!addCity)
                            {
                                Vector3 pos = HexToPixel3(pt.x, pt.y);
                                // AI players take names from their own name generator. The user's
                                // test cities are named "NewCity 0", "NewCity 1" and so on, after
                                // the loop index.
                                if (player != Global.userPlayer)
                                {
                                    PlaceCity(pos, pt, player.civilizationAge.age, 1, player.GetNewCityName(), player);
                                }
                                else
                                {
                                    PlaceCity(pos, pt, player.civilizationAge.age, 1, "NewCity " + iCity, player);
                                }
                            }


                        }
                        else
                        {
                            addCity = true;
                        }
                    }

                }

                // Runs after all of this player's cities exist. Each unit is placed on its city's
                // position, and the city is passed as the unit's origin.
                for (int iCity = 0; iCity < player.cities.Count; iCity++)
                {
                    int nbUnits = UnityEngine.Random.Range(2, 6);
                    City city = player.cities[iCity];

                    for (int iUnit = 0; iUnit < nbUnits; iUnit++)
                    {
                        List<UnitType> availablesUnits = city.GetAvailableUnits();

                        int random = UnityEngine.Random.Range(0, availablesUnits.Count);

                        PlaceUnit(availablesUnits[random].type, city.position, player, city);
                    }

                }

                for (int i2 = 0; i2 < player.diplomacy.Count; i2++)
                {
                    player.diplomacy[i2].diplomacy = DiplomacyTypeEnum.War;
                }

            }

        }

        /// <summary>
        /// Handles the OK press of the name prompt. A blank or whitespace-only entry reopens the
        /// prompt. Otherwise the trimmed name is stored, the listener is removed, and the camera is
        /// handed either to the tutorial camera or to the normal flow. The normal flow selects the
        /// next unit and bounds the camera. When onlyAI is set, the start time is recorded.
        /// </summary>
        private void UserNameEntered()
        {
            Debug.Log(inputBoxHelper.inputField.text.Trim());
            if (string.IsNullOrEmpty(inputBoxHelper.inputField.text.Trim()))
            {
                ShowInputBox(translationManager.GetTranslation("Please, enter your name :"), true, UIInputBoxHelper.InputBoxTypeEnum.Ok);
            }
            else
            {
                Global.userPlayer.name = inputBoxHelper.inputField.text.Trim();

                inputBoxHelper.btnOk.onClick.RemoveListener(usernameentered);

                if (worldParam.bTutorial)
                {
                    // The tutorial uses its own camera. The world camera helper is turned off so
                    // the two don't both move the view.
                    _camHelper.enabled = false;
                    cameraTutorial.enabled = true;

                    SetMinMaxCameraTutorial();
                    cameraTutorial.InitTutorial();
                }
                else
                {
                    GoToNextUnit();
                    UpdateCameraMinMax();
                }

                if(worldParam.onlyAI)
                {
                    onlyAIStartTime = Time.time;
                }
            }
        }

        /// <summary>
        /// Test helper that puts a farm on each land hex (not ocean, lake or mountain) with a draw
        /// from 0 to 99 above 50. That is 49 values out of 100, so about 49 percent of those hexes
        /// get one.
        /// </summary>
        private void PlaceIrrigationForTest()
        {
            for (int y = 0; y < worldHexHeight; y++)
            {
                for (int x = 0; x < worldHexWidth; x++)
                {
                    HexData hexData = _hexes[x, y];
                    if (hexData.biome != BiomeEnum.Ocean && hexData.biome != BiomeEnum.Lake && hexData.biome != BiomeEnum.Mountain)
                    {
                        int random = UnityEngine.Random.Range(0, 100);
                        if (random > 50)
                        {
                            PlaceTerrainImprovement(hexData.worldPosition, TerrainImprovementTypeEnum.Farm);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works out the camera's movement limits from the mini map bounds and the screen shape.
        /// The camera height is turned into a depth at 65 and at 35 degrees, and their difference
        /// sets the margins. For example, at height 10: 10 / cos65 ≈ 23.66 and 10 / cos35 ≈ 12.21,
        /// a difference of about 11.45. On a 1080×1920 screen, v = 0.5625, which gives about 6.44.
        /// The margins are then 5.73 and 3.22.
        /// </summary>
        public void UpdateCameraMinMax()
        {
            Transform cam = _camHelper.transform;

            float depth = cam.position.y / Mathf.Cos(65f * Mathf.Deg2Rad);//65°  //HYPOTENUSE
            float depthMin = cam.position.y / Mathf.Cos(35f * Mathf.Deg2Rad);//35°   //BASE

            float diffDepth = depth - depthMin;

            float v = ((float)Screen.height / (float)Screen.width);//16:9
            float diffHeigth = v * diffDepth;

            float xMinCam = diffDepth * 0.5f;
            float zMinCam = diffHeigth * 0.5f;

            // Half the span of the mini map bounds, in hexes. It is used below to center the
            // camera when a limit range turns out empty.
            int differenceX = (int)(miniMapHelper.maxX - miniMapHelper.minX);
            int differenceY = (int)(miniMapHelper.maxY - miniMapHelper.minY);

            int halfDifferenceX = differenceX / 2;
            int halfDifferenceY = differenceY / 2;

            // The x range is widened by 4 hexes on each side and clamped to column 0 through the
            // last column, _worldHexWidth - 1. The y range uses the mini map bounds unchanged.
            float xMin = miniMapHelper.minX - 4;
            if (xMin < 0)
            {
                xMin = 0;
            }

            float xMax = miniMapHelper.maxX + 4;
            if (xMax > _worldHexWidth - 1)
            {
                xMax = _worldHexWidth - 1;
            }

            Vector3 vecMin = HexToPixel3((int)xMin, (int)miniMapHelper.minY);
            Vector3 vecMax = HexToPixel3((int)xMax, (int)miniMapHelper.maxY);

            float zMin = depthMin;
            float xCamMinLimit = vecMin.x + xMinCam;
            // The lower x limit moves inward by xMinCam, and the upper x limit moves inward by
            // zMinCam.
            float xCamMaxLimit = vecMax.x - zMinCam;
            // When the margins cross on a narrow area, both x limits are pinned to the x of the
            // hex halfway across, so the camera cannot move sideways.
            if (xCamMinLimit > xCamMaxLimit)
            {
                xCamMinLimit = xCamMaxLimit = HexToPixel3((int)(miniMapHelper.minX + halfDifferenceX), (int)miniMapHelper.minY).x;
            }
            // Both z limits are shifted back by depthMin, the distance at 35 degrees from the
            // camera height. If they cross, both are pinned to the hex halfway down the range.
            float zCamMinLimit = vecMin.z - zMin;
            float zCamMaxLimit = vecMax.z - zMin;
            if (zCamMinLimit > zCamMaxLimit)
            {
                zCamMinLimit = zCamMaxLimit = HexToPixel3((int)xMin, (int)(miniMapHelper.minY + halfDifferenceY)).z - zMin;
            }

            _camHelper.minX = xCamMinLimit;
            _camHelper.maxX = xCamMaxLimit;
            _camHelper.minZ = zCamMinLimit;
            _camHelper.maxZ = zCamMaxLimit;
        }

        /// <summary>
        /// Return all the points within the given radius
        /// </summary>
        public List<HexData> GetHexDataInRadius(HexPoint ptCenter, int radius)
        {
            List<HexData> hexes = new List<HexData>();

            HexData hexData = GetHexData(ptCenter);

            if (hexData != null)
            {
                hexes.Add(hexData);

                if (radius > 0)
                {
                    //store last ring added to the hexes
                    List<HexData> ringLast = new List<HexData>();

                    //add ring 1
                    for (int iNeighbor = 0; iNeighbor < 6; iNeighbor++)
                    {
                        // neighbors always has six slots. Slots beyond the map edge are null and
                        // are skipped.
                        HexData hex = hexData.neighbors[iNeighbor];
                        if (hex != null)
                        {
                            ringLast.Add(hex);
                            hexes.Add(hex);
                        }
                    }

                    //compute other ring
                    List<HexData> ringNew = new List<HexData>();
                    for (int iRadius = 2; iRadius <= radius; iRadius++)
                    {
                        ringNew.Clear();

                        for (int iHex = 0; iHex < ringLast.Count; iHex++)
                        {
                            HexData hex = ringLast[iHex];
                            for (int iNeighbor = 0; iNeighbor < 6; iNeighbor++)
                            {
                                HexData hexNeibhor = hex.neighbors[iNeighbor];
                                // The check against everything collected so far stops a hex that
                                // touches two hexes of the last ring from being added twice. It
                                // also stops inner rings from being added again. This scan is
                                // linear, so the cost grows quickly with the radius.
                                if (hexNeibhor != null && !hexes.Contains(hexNeibhor))
                                {
                                    ringNew.Add(hexNeibhor);
                                    hexes.Add(hexNeibhor);
                                }
                            }
                        }
                        ringLast.Clear();
                        // The new ring becomes the frontier for the next step. It is copied,
                        // because ringNew is cleared at the start of the next pass.
                        for (int i = 0; i < ringNew.Count; i++)
                        {
                            ringLast.Add(ringNew[i]);
                        }
                    }
                }
            }

            return hexes;
        }

        /// <summary>
        /// Returns the hexes whose ring distance from the center lies between radiusMin and
        /// radiusMax, inclusive. A max below the min is raised to the min. A min of zero or less
        /// returns only the center, whatever the max is. A center off the map gives an empty list.
        /// </summary>
        public List<HexData> GetHexDataInRadius(HexPoint ptCenter, int radiusMin, int radiusMax)
        {
            List<HexData> hexes = new List<HexData>();

            HexData hexData = GetHexData(ptCenter);

            if (radiusMax < radiusMin)
            {
                radiusMax = radiusMin;
            }

            if (hexData != null)
            {
                if (radiusMin > 0)
                {
                    // When min equals max, the disc is walked ring by ring and only its last ring
                    // is kept.
                    if (radiusMin == radiusMax)
                    {
                        // The center is added only so that the Contains checks below never walk
                        // back into it. The list is replaced by the final ring at the end.
                        hexes.Add(hexData);

                        //store last ring added to the hexes
                        List<HexData> ringLast = new List<HexData>();

                        //add ring 1
                        for (int iNeighbor = 0; iNeighbor < 6; iNeighbor++)
                        {
                            HexData hex = hexData.neighbors[iNeighbor];
                            if (hex != null)
                            {
                                ringLast.Add(hex);
                                hexes.Add(hex);
                            }
                        }

                        //compute other ring
                        List<HexData> ringNew = new List<HexData>();
                        for (int iRadius = 2; iRadius <= radiusMin; iRadius++)
                        {
                            ringNew.Clear();

                            for (int iHex = 0; iHex < ringLast.Count; iHex++)
                            {
                                HexData hex = ringLast[iHex];
                                for (int iNeighbor = 0; iNeighbor < 6; iNeighbor++)
                                {
                                    HexData hexNeibhor = hex.neighbors[iNeighbor];
                                    if (hexNeibhor != null && !hexes.Contains(hexNeibhor))
                                    {
                                        ringNew.Add(hexNeibhor);
                                        hexes.Add(hexNeibhor);
                                    }
                                }
                            }
                            ringLast.Clear();
                            for (int i = 0; i < ringNew.Count; i++)
                            {
                                ringLast.Add(ringNew[i]);
                            }
                        }
                        // For example, with min = max = 2, the walk builds the center, ring 1 and
                        // ring 2, and only the ring 2 hexes are returned.
                        hexes.Clear();
                        hexes.AddRange(ringLast);
                    }
                    else
                    {
                        List<HexData> ringLast = new List<HexData>();

                        // With a min of 1, the center is left out and neighbors up to radiusMax
                        // are collected. The loop then adds rings 2 to radiusMax.
                        if (radiusMin == 1)
                        {
                            for (int i = 0; i < 6; i++)
                            {
                                HexData neighbor = hexData.neighbors[i];
                                if (neighbor != null)
                                {
                                    ringLast.Add(neighbor);
                                    hexes.Add(neighbor);
                                }
                            }


                            List<HexData> ringNew = new List<HexData>();
                            for (int iRadius = radiusMin + 1; iRadius <= radiusMax; iRadius++)
                            {
                                ringNew.Clear();

                                for (int iHex = 0; iHex < ringLast.Count; iHex++)
                                {
                                    HexData hex = ringLast[iHex];
                                    for (int iNeighbor = 0; iNeighbor < 6; iNeighbor++)
                                    {
                                        HexData hexNeibhor = hex.neighbors[iNeighbor];
                                        // The center is not in hexes in this branch, so it has to
                                        // be left out explicitly when ring 2 is built from ring 1.
                                        if (hexNeibhor != null && hexNeibhor != hexData && !hexes.Contains(hexNeibhor))
                                        {
                                            ringNew.Add(hexNeibhor);
                                            hexes.Add(hexNeibhor);
                                        }
                                    }
                                }
                                ringLast.Clear();
                                for (int i = 0; i < ringNew.Count; i++)
                                {
                                    ringLast.Add(ringNew[i]);
                                }
                            }
                        }
                        else
                        {
                            // toDelete gathers the center and rings 1 to radiusMin - 1. Only hexes
                            // outside it are kept afterwards.
                            List<HexData> toDelete = new List<HexData>();
                            toDelete.Add(hexData);

                            for (int i = 0; i < 6; i++)
                            {
                                HexData neighbor = hexData.neighbors[i];
                                if (neighbor != null)
                                {
                                    ringLast.Add(neighbor);
                                    toDelete.Add(neighbor);
                                }
                            }

                            List<HexData> ringNew = new List<HexData>();
                            // Builds the rings up to radiusMin - 1 into toDelete. At the end,
                            // ringLast holds ring radiusMin - 1, which is the frontier for the
                            // kept rings. For example, with min 2 and max 3, this loop does not
                            // run, toDelete is the center plus ring 1, and ringLast is ring 1.
                            for (int iRadius = 2; iRadius < radiusMin; iRadius++)
                            {
                                ringNew.Clear();

                                for (int iHex = 0; iHex < ringLast.Count; iHex++)
                                {
                                    HexData hex = ringLast[iHex];
                                    for (int iNeighbor = 0; iNeighbor < 6; iNeighbor++)
                                    {
                                        HexData hexNeibhor = hex.neighbors[iNeighbor];
                                        if (hexNeibhor != null && !toDelete.Contains(hexNeibhor))
                                        {
                                            ringNew.Add(hexNeibhor);
                                            toDelete.Add(hexNeibhor);
                                        }
                                    }
                                }
                                ringLast.Clear();
                                for (int i = 0; i < ringNew.Count; i++)
                                {
                                    ringLast.Add(ringNew[i]);
                                }
                            }

                            hexes.Clear();
                            // Continuing that example, the pass for radius 2 adds ring 2 and the
                            // pass for radius 3 adds ring 3. Hexes already in toDelete or already
                            // kept are skipped.
                            for (int iRadius = radiusMin; iRadius <= radiusMax; iRadius++)
                            {
                                ringNew.Clear();

                                for (int iHex = 0; iHex < ringLast.Count; iHex++)
                                {
                                    HexData hex = ringLast[iHex];
                                    for (int iNeighbor = 0; iNeighbor < 6; iNeighbor++)
                                    {
                                        HexData hexNeibhor = hex.neighbors[iNeighbor];
                                        // The center is in toDelete, so it is never added back
                                        // from ring 1.
                                        if (hexNeibhor != null && !toDelete.Contains(hexNeibhor) && !hexes.Contains(hexNeibhor))
                                        {
                                            ringNew.Add(hexNeibhor);
                                            hexes.Add(hexNeibhor);
                                        }
                                    }
                                }
                                ringLast.Clear();
                                for (int i = 0; i < ringNew.Count; i++)
                                {
                                    ringLast.Add(ringNew[i]);
                                }
                            }
                        }
                    }


                }
                else
                {
                    hexes.Add(hexData);
                }
            }

            return hexes;
        }



        /// <summary>
        /// Same ring-by-ring walk as GetHexDataInRadius, but it returns each hex's worldPosition in
        /// place of the hex. The center point is returned only when centerInclusive is set, and it
        /// is the ptCenter that was passed in. The center is always kept in hexes, so it is never
        /// added again from ring 1. A center off the map gives an empty list.
        /// </summary>
        public List<HexPoint> GetHexPointInRadius(HexPoint ptCenter, int radius, bool centerInclusive)
        {
            List<HexData> hexes = new List<HexData>();
            List<HexPoint> points = new List<HexPoint>();

            HexData hexData = GetHexData(ptCenter);

            if (hexData != null)
            {
                hexes.Add(hexData);
                if (centerInclusive)
                {
                    points.Add(ptCenter);
                }

                if (radius > 0)
                {
                    //store last ring added to the hexes
                    List<HexData> ringLast = new List<HexData>();

                    //add ring 1
                    for (int iNeighbor = 0; iNeighbor < 6; iNeighbor++)
                    {
                        HexData hex = hexData.neighbors[iNeighbor];
                        if (hex != null)
                        {
                            ringLast.Add(hex);
                            hexes.Add(hex);
                            points.Add(hex.worldPosition);
                        }
                    }

                    //compute other ring
                    List<HexData> ringNew = new List<HexData>();
                    for (int iRadius = 2; iRadius <= radius; iRadius++)
                    {
                        ringNew.Clear();

                        for (int iHex = 0; iHex < ringLast.Count; iHex++)
                        {
                            HexData hex = ringLast[iHex];
                            for (int iNeighbor = 0; iNeighbor < 6; iNeighbor++)
                            {
                                HexData hexNeibhor = hex.neighbors[iNeighbor];
                                if (hexNeibhor != null && !hexes.Contains(hexNeibhor))
                                {
                                    ringNew.Add(hexNeibhor);
                                    hexes.Add(hexNeibhor);
                                    points.Add(hexNeibhor.worldPosition);
                                }
                            }
                        }
                        ringLast.Clear();
                        for (int i = 0; i < ringNew.Count; i++)
                        {
                            ringLast.Add(ringNew[i]);
                        }
                    }
                }
            }

            return points;
        }

        /// <summary>
        /// Test helper that places 200 medieval cities, all owned by the user. It uses the same
        /// rejection rules as TestPerformances: a 3-hex margin from the edge, no lake, ocean or
        /// mountain, and no territory within radius 1.
        /// </summary>
        private void PlaceCitiesForPerformance()
        {
            for (int i = 0; i < 200; i++)
            {
                bool addCity = true;

                while (addCity)
                {
                    addCity = false;

                    int x = UnityEngine.Random.Range(3, worldHexWidth - 3);
                    int y = UnityEngine.Random.Range(3, worldHexHeight - 3);

                    HexPoint pt = new HexPoint(x, y);
                    HexData hexData = GetHexData(x, y);
                    if (hexData.biome != BiomeEnum.Lake && hexData.biome != BiomeEnum.Ocean && hexData.biome != BiomeEnum.Mountain)
                    {
                        List<HexData> hexes = GetHexDataInRadius(pt, 1);
                        for (int j = 0; j < hexes.Count; j++)
                        {
                            if (hexes[j].territory != null)
                            {
                                addCity = true;
                                break;
                            }
                        }

                        if (!addCity)
                        {
                            Vector3 pos = HexToPixel3(pt.x, pt.y);
                            PlaceCity(pos, pt, CivilizationAgeEnum.Medieval, 1, "New City", Global.userPlayer);
                        }


                    }
                    else
                    {
                        addCity = true;
                    }
                }

            }

        }

        /// <summary>
        /// Test helper that places 200 user frigates, each on a random ocean hex inside the 3-hex
        /// margin that holds no unit yet. Any other hex causes a redraw, so the map needs at least
        /// 200 such hexes for this to finish.
        /// </summary>
        private void PlaceUnitsForPerformance()
        {
            for (int i = 0; i < 200; i++)
            {
                bool addUnits = true;

                while (addUnits)
                {
                    addUnits = false;

                    int x = UnityEngine.Random.Range(3, worldHexWidth - 3);
                    int y = UnityEngine.Random.Range(3, worldHexHeight - 3);

                    HexPoint pt = new HexPoint(x, y);
                    HexData hexData = GetHexData(x, y);
                    if (hexData.biome == BiomeEnum.Ocean)
                    {
                        if (hexData.units.Count > 0)
                        {
                            addUnits = true;
                        }

                        if (!addUnits)
                        {
                            PlaceUnit(UnitTypeEnum.Frigate, pt, Global.userPlayer);
                        }


                    }
                    else
                    {
                        addUnits  = true;
                    }
                }

            }

        }

        /// <summary>
        /// Advances the global turn counter and shows it with the translated label, giving for
        /// example "TURN : 12" in the untranslated text.
        /// </summary>
        private void UpdateTurnNumber()
        {
            Global.turnNumber++;
            txtTurn.text = translationManager.GetTranslation("TURN") + " : " + Global.turnNumber;
        }

        /// <summary>
        /// Rewrites the gold and research texts. Income shows a plus sign for zero and above, so
        /// 120 gold with +5 reads "120 (+5)", zero income reads "120 (+0)", and -3 reads "120
        /// (-3)". The research line shows the current search's name and the turns left.
        /// </summary>
        public void UpdateResources()
        {
            if (Global.userPlayer.goldPerTurn >= 0)
            {
                txtGold.text = Global.userPlayer.gold + " (+" + Global.userPlayer.goldPerTurn + ")";
            }
            else
            {
                txtGold.text = Global.userPlayer.gold + " (" + Global.userPlayer.goldPerTurn + ")";
            }

            // Reads currentSearch.name directly, so currentSearch must be set even when no search
            // is active. EndOfTurnResourcesUpdate keeps it set by storing the None technology
            // type.
            int iNumTaunsToSearchTechnology = GetNumTurnsToSearchTechnology(Global.userPlayer, Global.userPlayer.currentSearch);
            txtSearch.text = Global.userPlayer.currentSearch.name + " (" + Convert.ToString(iNumTaunsToSearchTechnology) + " " + translationManager.GetTranslation("turns") + ")";
        }

        /// <summary>
        /// Turns left until the player's research points reach the technology's cost. This is
        /// rounded up, because a partial turn still needs a full turn. It returns 0 for a null
        /// technology or for a zero research rate, which also prevents a division by zero.
        /// </summary>
        public int GetNumTurnsToSearchTechnology(Player player, TechnologyType tech)
        {
            if (tech == null)
            {
                return 0;
            }
            if (player.searchPointPerTurn == 0)
            {
                return 0;
            }

            int techCost = tech.cost;
            // If the player already holds more points than the cost, costRemaining is negative.
            // The remainder is then not above zero, so the result is zero or negative.
            int costRemaining = techCost - player.searchPoint;

            int timeTurns = costRemaining / player.searchPointPerTurn;

            // Rounds the division up. For example, a cost of 100 with 30 points already held at 20
            // per turn leaves 70. That gives 70 / 20 = 3 with 10 left over, so the result is 4
            // turns.
            int timeTurnsMod = (costRemaining % player.searchPointPerTurn) > 0 ? 1 : 0;

            timeTurns += timeTurnsMod;

            return timeTurns;
        }
    }
}
