/*
 * Rebuilds a saved game as a Unity coroutine by reading a UTF-8 text file line by line, in an
 * order that has to match the order the writer used. It reads the header first (camera position,
 * world size, fog flag, terrain percentages, turn, player count, selected city and unit) and sizes
 * the hex grid. It then rebuilds each island map, fills every uncovered cell with ocean, and
 * applies visibility, neighbor links, lake-to-ocean conversion, the selection grid and foam.
 * Players follow with their cities, units and tacticals; references from one object to another are
 * kept as saved ids in dictionaries and resolved only after all players are read. Diplomacy,
 * notifications and commercial exchanges are read according to the float version on the file's
 * second line, and the method yields a frame between stages while a precomputed progress step
 * advances the bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DalreLor.Shared.Utils;
using DalreLor.Shared.Game;
using DalreLor.MyCiv;
using DalreLor.Shared.UI;
using System.Text;
using System.IO;
using System;
using DalreLor.Shared.Hex.Generator;

namespace DalreLor.Shared.Hex
{
    public partial class HexWorld : MonoBehaviour
    {
        /// <summary>
        /// Load the game
        /// </summary>
        public IEnumerator LoadWorld()
        {
	        //  move camera at position [-10000, 0, 0] for safety
	        _camHelper.transform.position = new Vector3(-10000, 0, 0);

            //  seed the randomizer of the world based on the current time
	        _random.seed = (uint)System.DateTime.Now.Ticks;

	        //  used for progress bar
            int nbSteps = 1;

            //  open loading file
            StreamReader sr = new StreamReader(Global.savedGameToLoad, Encoding.UTF8);
            //  jump first line
            sr.ReadLine();
            //  get version of the file
            float version = Convert.ToSingle(sr.ReadLine());
            //  get the position of the camera
            string[] camPosition = sr.ReadLine().Split(';');
            //  get the world size
            string[] worldSize = sr.ReadLine().Split(';');
            //  get if we use fog of war
            worldParam.useFogOfWar = Convert.ToBoolean(sr.ReadLine());
            //  get the number of resources
            worldParam.resourcesAmount = Convert.ToInt32(sr.ReadLine());
            //  get the density of terrains from plain
            worldParam.plainPercent = Convert.ToInt32(sr.ReadLine());
            //  get the density of terrains from grass
            worldParam.grassPercent = Convert.ToInt32(sr.ReadLine());
            //  get the density of terrains from forest
            worldParam.forestPercent = Convert.ToInt32(sr.ReadLine());
            //  get the density of terrains from desert
            worldParam.desertPercent = Convert.ToInt32(sr.ReadLine());
            //  get the density of terrains from lake
            worldParam.lakePercent = Convert.ToInt32(sr.ReadLine());
            //  get the density of terrains from jungle
            worldParam.junglePercent = Convert.ToInt32(sr.ReadLine());
            //  get the density of terrains from marsh
            worldParam.marshPercent = Convert.ToInt32(sr.ReadLine());
            //  get the density of terrains from mountain
            worldParam.mountainPercent = Convert.ToInt32(sr.ReadLine());
            //  get the density of terrains from tundra
            worldParam.tundraPercent = Convert.ToInt32(sr.ReadLine());
            //  get the number of the turn
            Global.turnNumber = Convert.ToInt32(sr.ReadLine());
            //  get the nuimber of player participating in the game
            int nbPlayers = Convert.ToInt32(sr.ReadLine());
            //  get the current city selected by the player
            int currentCityId = Convert.ToInt32(sr.ReadLine());
            //  get the current unit selected by the player
            int currentUnitId = Convert.ToInt32(sr.ReadLine());

            //  parse the width of the world
            _worldHexWidth = Convert.ToInt32(worldSize[0]);
            //  parse the height of the world
            _worldHexHeight = Convert.ToInt32(worldSize[1]);
            //  initialize the array of hexagons
            _hexes = new HexData[_worldHexWidth, _worldHexHeight];

            //  init the mesh of the water
            InitWater();
            //  set the min-max of the camera
            SetMinMaxCamera();
            //  hide buildings
            HideEverything();

            //  init the texture atlas for the jungle and the forest
            PrepareForestAndJungleTextures();

            //  create array for the hex maps
            maps = new List<HexMap>();
            //  get nb map
            int nbMaps = Convert.ToInt32(sr.ReadLine());
            //  increment count of progress bar
            nbSteps += nbMaps;

            //  increment count of progress bar
            nbSteps += nbPlayers;

            //  if fog of war, increment count of progress bar
            if (worldParam.useFogOfWar)
            {
                // Fog of war adds one step, which matches the single progress increment made right
                // after CreateFogOfWar further down.
                nbSteps++;
            }
            //  increment count of progress bar
            nbSteps++;

            //  increment count of progress bar
            nbSteps++;

            //  increment count of progress bar
            nbSteps += _worldHexHeight;

            //  increment count of progress bar
            nbSteps += _worldHexWidth;

            //  if newer version, increment count of progress bar
            if (version >= 0.2)
            {
                // Files of version 0.2 or newer count one more step; this changes only the size of
                // each step.
                nbSteps++;
            }

            //  get the count of progress bar for one step
		    float stepPercent = 100f / nbSteps;
            // currentPercent grows by stepPercent at each stage. Example: 3 maps, 2 players, fog
            // on, a 40 by 30 world and version 0.26 give 1+3+2+1+1+1+30+40+1 = 80 steps, so each
            // stage adds 1.25 percent. The final check near the end sets the bar to 100 if the sum
            // falls short.
            float currentPercent = 0.0f;

            //  for each map
            for (int i = 0; i < nbMaps; i++)
            {
                //  parse the data
                string[] mapInfo = sr.ReadLine().Split(';');
                // A map line holds ';'-separated fields: id, tile size, world offset as "x/z", hex
                // offset as "x/y", seed, island seed, shape, island factor, size and the
                // random-biome flag. The splits assume every field is present, otherwise indexing
                // throws.
                int mapId = Convert.ToInt32(mapInfo[0]);
                float tile_s = Convert.ToSingle(mapInfo[1]);
                string[] offset = mapInfo[2].Split('/');
                float xPos = Convert.ToSingle(offset[0]);
                float zPos = Convert.ToSingle(offset[1]);
                string[] hexOffset = mapInfo[3].Split('/');
                int xStart = Convert.ToInt32(hexOffset[0]);
                int yStart = Convert.ToInt32(hexOffset[1]);
                uint seed = Convert.ToUInt32(mapInfo[4]);
                uint islandSeed = Convert.ToUInt32(mapInfo[5]);
                // Enum.Parse expects the enum member name as text and throws ArgumentException
                // when no member matches, so names written to the file must stay in sync with the
                // enums.
                HexMapShapeEnum shape = (HexMapShapeEnum)Enum.Parse(typeof(HexMapShapeEnum), mapInfo[6]);
                double islandFactor = Convert.ToDouble(mapInfo[7]);
                HexMapSizeEnum size = (HexMapSizeEnum)Enum.Parse(typeof(HexMapSizeEnum), mapInfo[8]);
                bool randomBiome = Convert.ToBoolean(mapInfo[9]);

                //  add island
                GameObject island = AddIsland(xPos, zPos, xStart, yStart, size);

                //  get the hex island component
                HexIsland hexIsland = island.GetComponent<HexIsland>();

                //  create the map based on infos
                HexMap hexMap = new HexMap(tile_s,
                                            new Vector2(xPos, zPos),
                                            new HexPoint(xStart, yStart),
                                            this,
                                            seed,
                                            islandSeed,
                                            shape,
                                            islandFactor,
                                            size,
                                            hexIsland,
                                            randomBiome);

                // The id read from the file is assigned after construction, so the map keeps its
                // saved id.
                hexMap.id = mapId;

                // The link goes both ways: the island component points back to the map that owns
                // its hexes.
                hexIsland.hexMap = hexMap;

                //  add it to the list of maps
                maps.Add(hexMap);

                // Yields once per map so a frame, including the progress bar, can draw between map
                // constructions.
                yield return new WaitForEndOfFrame();

                // Each size case copies the map's square block of hexes into the world grid with
                // its corner at (xStart, yStart). The side is the truncated square root of the
                // point count for that size. Example: a count of 1024 gives a side of 32, so
                // xStart 10 fills columns 10 to 41. A size with no case here, such as Nothing,
                // copies no hexes, and those cells become ocean later.
                switch (size)
                {
                    case HexMapSizeEnum.Small:

                        //  define the number of points for the map
                        int nbPoints = (int)Mathf.Sqrt(Hex.GetNumPointsFromHexMapSize(HexMapSizeEnum.Small));
                        //  initialize the end value
                        int xEnd = xStart + nbPoints;
                        int yEnd = yStart + nbPoints;
                        //  for each point
                        for (int iy = yStart; iy < yEnd; iy++)
                        {
                            // ptHexes is indexed relative to the map's corner. xStart + side must
                            // not exceed the world width, and the same holds for height, or the
                            // world array index throws.
                            for (int ix = xStart; ix < xEnd; ix++)
                            {
                                //  add point in the map
                                _hexes[ix, iy] = hexMap.ptHexes[ix - xStart, iy - yStart];
                            }
                        }
                        break;

                    case HexMapSizeEnum.Medium:

                        // Same computation as the Small case, using the double-based
                        // System.Math.Sqrt instead of Mathf.Sqrt.
                        int islandNbPoints = (int)System.Math.Sqrt(Hex.GetNumPointsFromHexMapSize(size));
                        xEnd = xStart + islandNbPoints;
                        yEnd = yStart + islandNbPoints;

                        for (int iy = yStart; iy < yEnd; iy++)
                        {
                            for (int ix = xStart; ix < xEnd; ix++)
                            {
                                _hexes[ix, iy] = hexMap.ptHexes[ix - xStart, iy - yStart];
                            }
                        }
                        break;

                    case HexMapSizeEnum.Large:

                        int nbPointsLarge = (int)System.Math.Sqrt(Hex.GetNumPointsFromHexMapSize(size));
                        xEnd = xStart + nbPointsLarge;
                        yEnd = yStart + nbPointsLarge;

                        for (int iy = yStart; iy < yEnd; iy++)
                        {
                            for (int ix = xStart; ix < xEnd; ix++)
                            {
                                _hexes[ix, iy] = hexMap.ptHexes[ix - xStart, iy - yStart];
                            }
                        }
                        break;

                    case HexMapSizeEnum.ExtraLarge:

                        int nbPointsExtraLarge = (int)System.Math.Sqrt(Hex.GetNumPointsFromHexMapSize(size));
                        xEnd = xStart + nbPointsExtraLarge;
                        yEnd = yStart + nbPointsExtraLarge;

                        for (int iy = yStart; iy < yEnd; iy++)
                        {
                            for (int ix = xStart; ix < xEnd; ix++)
                            {
                                _hexes[ix, iy] = hexMap.ptHexes[ix - xStart, iy - yStart];
                            }
                        }
                        break;
                }

                // Each map advances the bar by one step, matching the nbMaps steps counted above.
                currentPercent += stepPercent;
                _progress.SetPercent(currentPercent);
            }

            //  create and generate the ocean
            HexMap oceanMap = new HexMap(_tile_s, new Vector2(0, 0), new HexPoint(0, 0), this, 0, 0, HexMapShapeEnum.Square, 0, HexMapSizeEnum.Nothing, null, false);
            // The ocean map's array covers the whole world, so its hexes keep the same coordinates
            // they have in _hexes.
            oceanMap.ptHexes = new HexData[_worldHexWidth, _worldHexHeight];
            //  generate ocean
            for (int y = 0; y < _worldHexHeight; y++)
            {
                for (int x = 0; x < _worldHexWidth; x++)
                {
                    HexPoint pt = new HexPoint(x, y);
                    // Cells that received no hex from any island are the ones filled with ocean
                    // below.
                    HexData hex = GetHexData(pt);
                    if (hex == null)
                    {
                        // Each ocean hex is stored in both the ocean map and the world grid. After
                        // this loop every cell of _hexes is non-null, which the later whole-grid
                        // loops rely on because they dereference cells without checking.
                        HexData data = new HexData(x, y, oceanMap, HexTypeEnum.SevenVertices, BiomeEnum.Ocean);
                        oceanMap.ptHexes[x, y] = data;
                        _hexes[x, y] = data;
                    }
                }
            }

            //  if fog of war, creation of fog
            if (worldParam.useFogOfWar)
            {
                // The fog is created before the saved visibility is applied, so SetMapVisibility
                // has fog to act on.
                CreateFogOfWar();

                //  enable the camera in charge of the fog
                _camHelper.fogOfWarCamera.SetActive(true);

                currentPercent += stepPercent;
                _progress.SetPercent(currentPercent);

                yield return new WaitForEndOfFrame();

                // The visibility line has one value per hex, in row order with y outer and x
                // inner, so pos = y * width + x. Example: in a world 3 hexes wide, pos 4 is (1,
                // 1). A value of 1 means visible, 2 means fog of war, and any other value leaves
                // the hex as it is.
                string[] vis = sr.ReadLine().Split(';');
                int pos = 0;

                List<HexPoint> ptsVisible = new List<HexPoint>();
                List<HexPoint> ptsFogOfWar = new List<HexPoint>();

                //  for each point
                for (int y = 0; y < _worldHexHeight; y++)
                {
                    for (int x = 0; x < _worldHexWidth; x++)
                    {
                        //  parse the visibility level
                        int visibility = Convert.ToInt32(vis[pos]);
                        if (visibility == 1)
                        {
                            ptsVisible.Add(new HexPoint(x, y));
                        }
                        else if (visibility == 2)
                        {
                            ptsFogOfWar.Add(new HexPoint(x, y));
                        }
                        pos++;
                    }
                }

                //  set the visibility level
                if (ptsVisible.Count > 0)
                {
                    // Points are collected first so each visibility level is applied in one
                    // batched call, and only when the list is non-empty.
                    SetMapVisibility(ptsVisible, HexVisibility.Visible);
                }
                if (ptsFogOfWar.Count > 0)
                {
                    SetMapVisibility(ptsFogOfWar, HexVisibility.FogOfWar);
                }
            }
            else
            {
                // Without fog, every hex is marked visible directly.
                for (int y = 0; y < _worldHexHeight; y++)
                {
                    for (int x = 0; x < _worldHexWidth; x++)
                    {
                        _hexes[x, y].visibility = HexVisibility.Visible;
                    }
                }
            }

            //  terrain improvement
            string[] terrainImprovement = sr.ReadLine().Split(';');
            //  urban improvement
            string[] urbanImprovement = sr.ReadLine().Split(';');

            //  for each hexagon of the map
            for (int y = 0; y < _worldHexHeight; y++)
            {
                for (int x = 0; x < _worldHexWidth; x++)
                {
                    // Neighbors are set only after the grid is completely filled, including ocean,
                    // so every cell exists when the links are made. Each row advances the progress
                    // bar.
                    HexData hex = _hexes[x, y];
                    //  define their neibhors
                    hex.SetNeightbors();
                }
                currentPercent += stepPercent;
                _progress.SetPercent(currentPercent);

                yield return new WaitForEndOfFrame();
            }

            //  for each hexagon, a lake touching the ocean becomes ocean
            for (int y = 0; y < _worldHexHeight; y++)
            {
                for (int x = 0; x < _worldHexWidth; x++)
                {
                    HexData hex = _hexes[x, y];

                    // Lakes are converted in a single pass in scan order, and a lake already
                    // turned to ocean counts as ocean for lakes checked after it. Example: if
                    // neighboring lakes (5,2) and (6,2) exist and only (6,2) touches the ocean,
                    // (5,2) is checked first and stays a lake, while (6,2) becomes ocean.
                    if (hex.biome == BiomeEnum.Lake)
                    {
                        for (int n = 0; n < hex.neighbors.Length; n++)
                        {
                            HexData nei = hex.neighbors[n];
                            // Neighbor slots can be null, for example along the world edge, so
                            // they are checked before reading the biome.
                            if (nei != null && nei.biome == BiomeEnum.Ocean)
                            {
                                hex.biome = BiomeEnum.Ocean;
                                // One ocean neighbor is enough, so the scan stops at the first one
                                // found.
                                break;
                            }
                        }
                    }
                }
                currentPercent += stepPercent;
                _progress.SetPercent(currentPercent);

                yield return new WaitForEndOfFrame();
            }

            

            //  initialize the grid for selecting and moving the camera
            _hexGrid = new HexGrid(_worldHexWidth, _worldHexHeight, 15, true, hexSize);

            // One progress step covers building the selection and camera grid.
            currentPercent += stepPercent;
            _progress.SetPercent(currentPercent);

            yield return new WaitForEndOfFrame();

            //  generate all the foam
            GenerateMapFoam();

            // One progress step covers generating the foam.
            currentPercent += stepPercent;
            _progress.SetPercent(currentPercent);

            yield return new WaitForEndOfFrame();

            //  read players informations
            List<string[]> diplomacies = new List<string[]>();
            // diplomaciesResult is filled only for files of version 0.23 or newer; it is read by
            // index p later under the same version check.
            List<string[]> diplomaciesResult = new List<string[]>();

            // Cities and units are keyed by their saved ids across all players. Dictionary.Add
            // throws on a duplicate id, so saved ids must be unique within the file.
            Dictionary<int, City> cities = new Dictionary<int, City>();
            Dictionary<int, Unit> units = new Dictionary<int, Unit>();
            // These maps hold only ids: unit to target unit, unit to target city and carrier to
            // carried units. They are resolved after every player has been read.
            Dictionary<int, int> unitTargetUnit = new Dictionary<int, int>();
            Dictionary<int, int> unitTargetCity = new Dictionary<int, int>();
            Dictionary<int, List<int>> unitTransported = new Dictionary<int, List<int>>();

            List<Civilization> civs = new List<Civilization>();
            // civs is a separate list built from the civilizations pool, so handing out and
            // removing civilizations here leaves the pool itself unchanged.
            civs.AddRange(civilizations);

            //  for each player
            for (int p = 0; p < nbPlayers; p++)
            {
                //  parse the player information
                string[] plInfo = sr.ReadLine().Split(';');
                // Player line fields used: name at 0, technology direction at 2, search points at
                // 3, war flag at 4, current research at 5, control at 6, color "r/g/b" at 8, gold
                // at 9, and civilization at 10 from version 0.25. Fields 1 and 7 are not read.
                string name = plInfo[0];
                TechnologyCategoryEnum techDirection = (TechnologyCategoryEnum)Enum.Parse(typeof(TechnologyCategoryEnum), plInfo[2]);
                int searchPoint = Convert.ToInt32(plInfo[3]);
                bool isAtWar = Convert.ToBoolean(plInfo[4]);
                TechnologyTypeEnum currentSearch = (TechnologyTypeEnum)Enum.Parse(typeof(TechnologyTypeEnum), plInfo[5]);
                PlayerControlEnum control = (PlayerControlEnum)Enum.Parse(typeof(PlayerControlEnum), plInfo[6]);
                string[] colors = plInfo[8].Split('/');
                int gold = Convert.ToInt32(plInfo[9]);

                //  create the player
                Player player = new Player(name, new Race(), new Color(Convert.ToSingle(colors[0]), Convert.ToSingle(colors[1]), Convert.ToSingle(colors[2])), control);
                player.techDirection = techDirection;
                player.searchPoint = searchPoint;
                player.isAtWar = Convert.ToBoolean(isAtWar);
                // The saved research is an enum name, which GetTechnologyType turns into the
                // technology object the player holds.
                player.currentSearch = GetTechnologyType(currentSearch);
                player.control = control;
                player.gold = gold;

                // Set only for older files, so that those players' cities get names from their
                // newly assigned civilization.
                bool assignCityName = false;

                // From version 0.25 the civilization and its abilities are stored. An empty
                // civilization field leaves the player's civilization unset. A stored civilization
                // is taken out of the pool so it cannot be handed out again.
                if (version >= 0.25f)
                {
                    //  civilization
                    string civilization = plInfo[10];
                    if (plInfo[10] != string.Empty)
                    {
                        CivilizationEnum civ = (CivilizationEnum)Enum.Parse(typeof(CivilizationEnum), civilization);
                        player.civilization = GetCivilization(civ);
                        civs.Remove(player.civilization);
                    }

                    //  number of abilities
                    int nbAbilities = Convert.ToInt32(sr.ReadLine());
                    // The ability line is present only when the count is positive. It holds
                    // name;value pairs and is walked by its own length in steps of two, so
                    // "A;3;B;1" adds two abilities.
                    if (nbAbilities > 0)
                    {
                        //  ability and value
                        string[] abilities = sr.ReadLine().Split(';');
                        for (int a = 0; a < abilities.Length; a += 2)
                        {
                            CivilizationAbility civAbility = new CivilizationAbility();
                            civAbility.ability = (CivilizationAbilityEnum)Enum.Parse(typeof(CivilizationAbilityEnum), abilities[a]);
                            civAbility.value = Convert.ToInt32(abilities[a + 1]);
                            player.abilities.Add(civAbility);
                        }
                    }
                }
                else if (p != 0)
                {
                    //  assign civilization (randomly)
                    int rnd = UnityEngine.Random.Range(0, civs.Count);
                    // In older files every player after the first gets a random civilization from
                    // the pool. Removing it from the pool keeps two players from sharing one;
                    // Random.Range with ints excludes the upper bound.
                    player.civilization = civs[rnd];
                    civs.RemoveAt(rnd);

                    //  assign same city name
                    assignCityName = true;
                }

                // Players are appended in file order, so index p in Global.players matches index p
                // in diplomacies, and a diplomacy column d refers to Global.players[d].
                Global.players.Add(player);

                if (p == 0)
                {
                    // The first player in the file is the local user.
                    Global.userPlayer = player;
                }

                //  parse information about diplomacy
                string[] diplomacy = sr.ReadLine().Split(';');
                //  we are not maintaining players in the list ... but they are same indexes so it's OK
                diplomacies.Add(diplomacy);

                // Files of version 0.23 or newer carry a diplomacy-results line right after the
                // diplomacy line for each player.
                if (version >= 0.23f)
                {
                    string[] diplResults = sr.ReadLine().Split(';');
                    diplomaciesResult.Add(diplResults);
                }

                //  parse all techs
                string[] allTechs = sr.ReadLine().Split(';');
                //  for each tech
                for (int t = 0; t < allTechs.Length; t++)
                {
                    // The tech line lists enum names, and every listed technology except
                    // Agriculture is granted through EarnTechnology.
                    TechnologyTypeEnum tech = (TechnologyTypeEnum)Enum.Parse(typeof(TechnologyTypeEnum), allTechs[t]);

                    //  ... research it!
                    if (tech != TechnologyTypeEnum.Agriculture)
                    {
                        player.EarnTechnology(tech);
                    }
                }

                // Checked once per player. The MilitaryTradition ability makes every barracks
                // loaded below cost no maintenance.
                bool hasFreeBarracks = player.abilities.Exists(ab => ab.ability == CivilizationAbilityEnum.MilitaryTradition);

                //  number of cities
                int nbCities = Convert.ToInt32(sr.ReadLine());
                
                //  for each city
                for (int c = 0; c < nbCities; c++)
                {
                    //  parse the city information
                    string[] cityInfo = sr.ReadLine().Split(';');
                    //  owned terrains
                    string[] ownedTerrainsList = sr.ReadLine().Split(';');
                    //  terrains
                    string[] workingTerrainsList = sr.ReadLine().Split(';');
                    //  nuimber of buildings
                    int nbBuildings = Convert.ToInt32(sr.ReadLine());
                    //  buildings list
                    string[] buildingsList = sr.ReadLine().Split(';');

                    // Each city always takes five lines: info, owned terrains, working terrains,
                    // building count and building list. The building list line is read even when
                    // the count is zero. Info fields run from id and position through
                    // construction, coast, hp, attack and capital flags, name, expansions, totals,
                    // size and unit in construction; index 16 holds the manage mode from version
                    // 0.24.
                    int id = Convert.ToInt32(cityInfo[0]);
                    int x = Convert.ToInt32(cityInfo[1]);
                    int y = Convert.ToInt32(cityInfo[2]);
                    string buildingInConstruction = cityInfo[3];
                    ConstructTypeEnum constructionType = (ConstructTypeEnum)Enum.Parse(typeof(ConstructTypeEnum), cityInfo[4]);
                    bool hasCoast = Convert.ToBoolean(cityInfo[5]);
                    int hp = Convert.ToInt32(cityInfo[6]);
                    bool isAttacked = Convert.ToBoolean(cityInfo[7]);
                    bool isCapital = Convert.ToBoolean(cityInfo[8]);
                    string cityName = cityInfo[9];
                    int nbCityExpansion = Convert.ToInt32(cityInfo[10]);
                    int totalProduction = Convert.ToInt32(cityInfo[11]);
                    int totalFood = Convert.ToInt32(cityInfo[12]);
                    int totalCulture = Convert.ToInt32(cityInfo[13]);
                    int citySize = Convert.ToInt32(cityInfo[14]);
                    string unitInConstruction = cityInfo[15];

                    if (assignCityName)
                    {
                        // For older files the saved name is replaced with one generated from the
                        // player's newly assigned civilization.
                        cityName = player.GetNewCityName();
                    }

                    //  owned terrain
                    List<HexPoint> ownedTerrains = new List<HexPoint>();
                    //  parse owned terrains
                    for (int t = 0; t < ownedTerrainsList.Length; t += 2)
                    {
                        // Coordinates are flattened x;y pairs, so "3;4;3;5" gives (3,4) and (3,5).
                        ownedTerrains.Add(new HexPoint(Convert.ToInt32(ownedTerrainsList[t]), Convert.ToInt32(ownedTerrainsList[t + 1])));
                    }

                    //  parse workings terrains
                    List<HexData> workingTerrains = new List<HexData>();
                    //  parse owned terrains
                    for (int t = 0; t < workingTerrainsList.Length; t += 2)
                    {
                        // Working terrains are resolved to HexData objects right away, since the
                        // grid is already complete at this point.
                        workingTerrains.Add(GetHexData(new HexPoint(Convert.ToInt32(workingTerrainsList[t]), Convert.ToInt32(workingTerrainsList[t + 1]))));
                    }
  
                    //  create the city and add it to the player
                    City city = new City(cityName, player, citySize, new HexPoint(x, y), null, ownedTerrains, null);

                    // Working terrains are assigned after construction because the constructor
                    // receives only the owned points.
                    city.workingTerrains = workingTerrains;

                    city.id = id;

                    if (version >= 0.24f)
                    {
                        // Files older than 0.24 have no manage field, so those cities default to
                        // Custom.
                        city.manage = (CityManageEnum)Enum.Parse(typeof(CityManageEnum), cityInfo[16]);
                    }
                    else
                    {
                        city.manage = CityManageEnum.Custom;
                    }

                    // Registering the city by id lets tacticals, unit targets, notifications and
                    // exchanges find it later, including from other players.
                    cities.Add(id, city);

                    //  set the capital for the player
                    if (isCapital)
                    {
                        player.capital = city;
                    }
                    if (buildingInConstruction != string.Empty)
                    {
                        // An empty field means nothing is being built; otherwise the name is
                        // parsed and turned into its building type.
                        city.buildingInConstruction = GetBuildingType((BuildingTypeEnum)Enum.Parse(typeof(BuildingTypeEnum), buildingInConstruction));
                    }
                    city.constructType = constructionType;

                    city.hasCoast = hasCoast;
                    city.isAttacked = isAttacked;
                    city.isCapital = isCapital;
                    city.nbCityExpansions = nbCityExpansion;
                    city.totalProduction = totalProduction;
                    city.totalFood = totalFood;
                    city.totalCulture = totalCulture;
                    if (unitInConstruction != string.Empty)
                    {
                        city.unitInConstruction = GetUnitType((UnitTypeEnum)Enum.Parse(typeof(UnitTypeEnum), unitInConstruction));
                    }
                    player.AddCity(city);

                    //  parse all the buildings
	                for (int b = 0; b < nbBuildings; b++)
	                {
	                    // The building count comes from its own line and indexes buildingsList
	                    // directly, so the list must hold at least that many names.
	                    Building building = new Building(city, GetBuildingType((BuildingTypeEnum)Enum.Parse(typeof(BuildingTypeEnum), buildingsList[b])));
                        if (hasFreeBarracks && building.type.type == BuildingTypeEnum.Barracks)
                        {
                            // Sets the maintenance cost on the barracks type object that
                            // GetBuildingType returned.
                            building.type.maintenanceCost = 0;
                        }
                        if (building.type.type == BuildingTypeEnum.Science || building.type.type == BuildingTypeEnum.Wealth)
                        {
                            // Science and Wealth entries are read but never added to the city.
                            continue;
                        }
	                    city.AddBuilding(building);
                    }

                    //  apply hp
                    city.hp = hp;

                    //  create the city in 3d
                    PlaceCityFromCity(city);
                }

                //  number of units
                int nbUnits = Convert.ToInt32(sr.ReadLine());
                //  for each unit
	            for (int u = 0; u < nbUnits; u++)
	            {
	                //  parse the unit information
	                string[] uInfo = sr.ReadLine().Split(';');

                    // Unit fields run from id, position and angle through the combat, movement and
                    // visibility stats, improvement, name, idle turns, origin city id, ranged
                    // stats, targets, transport capacity, turns left, type at 25 and the
                    // carried-unit count at 26. Index 23 is not read, and index 27 holds carried
                    // ids only when that count is positive.
                    int id = Convert.ToInt32(uInfo[0]);
	                int x = Convert.ToInt32(uInfo[1]);
	                int y = Convert.ToInt32(uInfo[2]);
	                float angle = Convert.ToSingle(uInfo[3]);
	                int attack = Convert.ToInt32(uInfo[4]);
	                UnitActionEnum currentAction = (UnitActionEnum)Enum.Parse(typeof(UnitActionEnum), uInfo[5]);
	                int currentHp = Convert.ToInt32(uInfo[6]);
	                float currentMp = Convert.ToSingle(uInfo[7]);
	                int defense = Convert.ToInt32(uInfo[8]);
	                int distanceVis = Convert.ToInt32(uInfo[9]);
	                int maxHp = Convert.ToInt32(uInfo[10]);
	                TerrainImprovementTypeEnum improvement = (TerrainImprovementTypeEnum)Enum.Parse(typeof(TerrainImprovementTypeEnum), uInfo[11]);
	                bool lastTurnAttacked = Convert.ToBoolean(uInfo[12]);
	                int maxMp = Convert.ToInt32(uInfo[13]);
	                string unitName = uInfo[14];
	                int nbTurnDoingNothing = Convert.ToInt32(uInfo[15]);
	                string origin = uInfo[16];
	                int rangedAttack = Convert.ToInt32(uInfo[17]);
	                int rangedAttackDistance = Convert.ToInt32(uInfo[18]);
	                string targetCity = uInfo[19];
	                string targetPosition = uInfo[20];
	                string targetUnit = uInfo[21];
	                int transportCapacity = Convert.ToInt32(uInfo[22]);
    
	                int turnsForEndingAction = Convert.ToInt32(uInfo[24]);
	                UnitTypeEnum unitType = (UnitTypeEnum)Enum.Parse(typeof(UnitTypeEnum), uInfo[25]);
    
	                int nbTransportedUnits = Convert.ToInt32(uInfo[26]);

	                City originCity = null;
	                // The origin city is searched only among this player's cities, by saved id. It
	                // stays null when the field is empty or no city matches.
	                if (origin != string.Empty)
	                {
	                    int cityId = Convert.ToInt32(origin);
	                    originCity = player.cities.Find(q => q.id == cityId);
	                }

	                Unit unit = new Unit(unitName, player, new HexPoint(x, y), GetUnitType(unitType), originCity);
	                unit.attack = attack;
	                unit.currentAction = currentAction;
	                unit.currentHitPoints = currentHp;
	                unit.currentMovePoints = currentMp;
	                unit.defense = defense;
	                unit.distanceVisibility = distanceVis;
	                // hitPoints and movePoints hold the maximums, while currentHitPoints and
	                // currentMovePoints hold what remains.
	                unit.hitPoints = maxHp;
	                unit.improvement = improvement;
	                unit.lastTurnAttacked = lastTurnAttacked;
	                unit.movePoints = maxMp;
	                unit.nbTurnDoingNothing = nbTurnDoingNothing;
	                unit.rangedAttack = rangedAttack;
	                unit.rangedAttackDistance = rangedAttackDistance;
	                unit.transportCapacity = transportCapacity;
	                unit.turnsForEndingAction = turnsForEndingAction;
    
	                //  special case air unit
	                if (unit.type.dimension == UnitDimensionEnum.Air && unit.currentAction == UnitActionEnum.Attack && unit.attack == 0)
	                {
	                    // An air unit saved as attacking with zero attack is restored with the
	                    // Bombarde action instead.
	                    unit.currentAction = UnitActionEnum.Bombarde;
	                }

                    unit.id = id;
                    // Every unit is registered, whatever its state, so that any later id reference
                    // can find it.
                    units.Add(id, unit);
                    
                    // The target position is stored as "x/y"; target city and target unit are kept
                    // as ids until all players are loaded.
                    if (targetPosition != string.Empty)
	                {
	                    string[] targetPos = targetPosition.Split('/');
	                    unit.targetPosition = new HexPoint(Convert.ToInt32(targetPos[0]), Convert.ToInt32(targetPos[1]));
	                }
	                if (targetCity != string.Empty)
	                {
	                    unitTargetCity.Add(id, Convert.ToInt32(targetCity));
	                }
	                if (targetUnit != string.Empty)
	                {
	                    unitTargetUnit.Add(id, Convert.ToInt32(targetUnit));
	                }

                    //  transported units
                    if (nbTransportedUnits > 0)
                    {
                        // Carried unit ids are '/'-separated, for example "12/15", and are linked
                        // to their carrier after all units exist.
                        string[] transportedUnitsStr = uInfo[27].Split('/');
                        List<int> lstTransportedUnits = new List<int>();
                        for (int t = 0; t < transportedUnitsStr.Length; t++)
                        {
                            lstTransportedUnits.Add(Convert.ToInt32(transportedUnitsStr[t]));
                        }
                        unitTransported.Add(unit.id, lstTransportedUnits);
                    }

                    //  add unit in origin city
                    if (originCity != null)
	                {
	                    originCity.units.Add(unit);
	                }
	                
	                //  create the unit in the world
	                PlaceUnitFromUnit(unit);
	
	                //  apply rotation
	                RotateUnit(unit, angle);

	                player.units.Add(unit);

                    // transportedInUnit is not set yet at this point for any unit; carried units
                    // are removed from the idle list later, when transport links are resolved.
                    if (player == Global.userPlayer && unit.transportedInUnit == null && unit.currentAction == UnitActionEnum.None)
                    {
                        lstUnitsNoAction.Add(unit);
                    }
	            }

                // Tacticals exist from version 0.22. Each one takes two lines: action,
                // construction city, current power, target city, target power, target unit and
                // unit count, then the list of unit ids. "-1" marks an empty reference.
                if (version >= 0.22f)
                {
                    //  number of tacticals
                    int nbTactics = Convert.ToInt32(sr.ReadLine());

                    //  for each tactical
                    for (int t = 0; t < nbTactics; t++)
                    {
                        string[] strTac = sr.ReadLine().Split(';');

                        Tactical tac = new Tactical();
                        tac.action = (UnitActionEnum)Enum.Parse(typeof(UnitActionEnum), strTac[0]);
                        tac.currentPower = Convert.ToInt32(strTac[2]);
                        tac.targetPower = Convert.ToInt32(strTac[4]);

                        string cityTac = strTac[1];
                        if (cityTac != "-1")
                        {
                            City city = null;
                            if (cities.TryGetValue(Convert.ToInt32(cityTac), out city))
                            {
                                // The tactical and its construction city reference each other.
                                tac.constructionInProgress = city;
                                city.tactical = tac;
                            }
                        }
                        string targetCity = strTac[3];
                        if (targetCity != "-1")
                        {
                            City city = null;
                            if (cities.TryGetValue(Convert.ToInt32(targetCity), out city))
                            {
                                tac.targetCity = city;
                            }
                        }
                        string targetUnit = strTac[5];
                        if (targetUnit != "-1")
                        {
                            Unit unit = null;
                            if (units.TryGetValue(Convert.ToInt32(targetUnit), out unit))
                            {
                                tac.targetUnit = unit;
                            }
                        }

                        int nbUnitsTac = Convert.ToInt32(strTac[6]);

                        // The unit line is read before the drop check so the reader stays aligned
                        // with the file even when the tactical is discarded.
                        string[] strUnits = sr.ReadLine().Split(';');

                        // A tactical whose target city and target unit both failed to resolve is
                        // dropped, and none of its units are linked to it.
                        if (tac.targetCity == null && tac.targetUnit == null)
                        {
                            //  city has been deleted
                            continue;
                        }

                        for (int u = 0; u < nbUnitsTac; u++)
                        {
                            Unit unit = null;
                            // Ids that match no loaded unit are skipped, so a tactical may end up
                            // with fewer units than nbUnitsTac.
                            if (units.TryGetValue(Convert.ToInt32(strUnits[u]), out unit))
                            {
                                tac.units.Add(unit);
                                unit.tactical = tac;
                            }
                        }
                        player.tacticals.Add(tac);
                    }
                }
                // One progress step per player, matching the nbPlayers steps counted above.
                currentPercent += stepPercent;
                _progress.SetPercent(currentPercent);

                yield return new WaitForEndOfFrame();
            }
            
            //  for each world's hexagon
            int ti = 0;
            // The two improvement lines were read right after visibility because that is their
            // place in the file. They are applied only now, in the same row order, with ti as the
            // flat index y * width + x.
            for (int y = 0; y < _worldHexHeight; y++)
            {
                for (int x = 0; x < _worldHexWidth; x++)
                {
                    //  decode visibility, improvements, etc.
                    HexData hex = _hexes[x, y];

                    if (terrainImprovement[ti] != string.Empty)
                    {
                        // Unlike most fields, improvements are stored as integer enum values
                        // rather than names, and the cast does not check that the value is
                        // defined.
                        TerrainImprovementTypeEnum tit = (TerrainImprovementTypeEnum)Convert.ToInt32(terrainImprovement[ti]);
                        //  create the improvement in world
                        PlaceTerrainImprovement(hex.worldPosition, tit);
                    }
                    if (urbanImprovement[ti] != string.Empty)
                    {
                        UrbanImprovementTypeEnum uit = (UrbanImprovementTypeEnum)Convert.ToInt32(urbanImprovement[ti]);
                        //  create the unban improvement in world
                        PlaceUrbanImprovement(hex.worldPosition, uit);
                    }
                    ti++;
                }
            }

            //  managing special cases of units (attack, transport, etc...)
            foreach (KeyValuePair<int, int> u in unitTargetUnit)
            {
                // The key is always present, since it was added from the same unit's id. A target
                // id that matches no loaded unit leaves targetUnit null.
                Unit fromUnit = units[u.Key];
                Unit toUnit;
                if (units.TryGetValue(u.Value, out toUnit))
                {
                    fromUnit.targetUnit = toUnit;
                }
                else
                {
                    fromUnit.targetUnit = null;
                }
            }
            foreach (KeyValuePair<int, int> u in unitTargetCity)
            {
                // The same resolution for target cities: an id that matches no loaded city leaves
                // targetCity null.
                Unit fromUnit = units[u.Key];
                City toCity;
                if (cities.TryGetValue(u.Value, out toCity))
                {
                    fromUnit.targetCity = toCity;
                }
                else
                {
                    fromUnit.targetCity = null;
                }
            }
            foreach (KeyValuePair<int, List<int>> u in unitTransported)
            {
                // Carried ids that match no loaded unit are skipped without error.
                Unit fromUnit = units[u.Key];

                List<int> ids = u.Value;
                for (int i = 0; i < ids.Count; i++)
                {
                    Unit toUnit;
                    if (units.TryGetValue(ids[i], out toUnit))
                    {
                        // A carried unit is linked both ways, hidden, and removed from its hex's
                        // unit list so it only exists inside its carrier; it awaits no orders.
                        fromUnit.transportedUnits.Add(toUnit);
                        toUnit.transportedInUnit = fromUnit;
                        toUnit.unityMainObject.SetActive(false);
                        _hexes[toUnit.position.x, toUnit.position.y].units.Remove(toUnit);
                        lstUnitsNoAction.Remove(toUnit);
                    }
                }
            }

            //  managing diplomacy
            for (int p = 0; p < Global.players.Count; p++)
            {
                Debug.Log("Player : " + p);

                Player player = Global.players[p];
                // Diplomacy rows were collected in player order, so row p belongs to
                // Global.players[p].
                string[] dipl = diplomacies[p];

                Debug.Log("Diplomacies : " + dipl.Length);

                //  add diplomacy object
                for (int d = 0; d < dipl.Length; d++)
                {
                    // Entry d is the relation toward Global.players[d], including the player's own
                    // slot. The row must not be longer than the player list, or the index throws.
                    player.diplomacy.Add(new PlayerDiplomacy() { diplomacy = (DiplomacyTypeEnum)Enum.Parse(typeof(DiplomacyTypeEnum), dipl[d]), player = Global.players[d] });
                }
            }

            if (version >= 0.23f)
            {
                for (int p = 0; p < Global.players.Count; p++)
                {
                    Player player = Global.players[p];
                    // The results row holds one lastCommunication;result pair per diplomacy entry,
                    // in the same order. Example: "3;True;0;False" sets entry 0 to (3, true) and
                    // entry 1 to (0, false).
                    string[] diplResul = diplomaciesResult[p];
                    int pos = 0;
                    for (int d = 0; d < player.diplomacy.Count; d++)
                    {
                        PlayerDiplomacy dipl = player.diplomacy[d];
                        dipl.lastCommunication = Convert.ToInt32(diplResul[pos]);
                        dipl.lastPropositionResult.result = Convert.ToBoolean(diplResul[pos + 1]);
                        pos += 2;
                    }
                }
            }

            //  for each player, add players helper
            for (int p = 1; p < Global.players.Count; p++)
            {
                // Starts at 1 to skip the user, and adds a helper only for players the user has
                // met.
                if (Global.userPlayer.GetDiplomacy(Global.players[p]) != DiplomacyTypeEnum.Unknown)
                {
                    uiPlayersHelper.AddPlayerHelper(Global.players[p]);
                }
            }

            //  notification
            if (version == 0.2f)
            {
                //  number of notifications
                int nbNotif = Convert.ToInt32(sr.ReadLine());

                // Version 0.2 notification fields are type;unit id;city id;from player;to player.
                // The unit is tried first, then the city, then the two player names. A reference
                // that cannot be resolved drops the notification.
                for (int n = 0; n < nbNotif; n++)
	            {
	                string[] strNotif = sr.ReadLine().Split(';');

	                NotificationTypeEnum type = (NotificationTypeEnum)Enum.Parse(typeof(NotificationTypeEnum), strNotif[0]);
	                if (strNotif[1] != string.Empty)
	                {
	                    Unit unit;
	                    units.TryGetValue(Convert.ToInt32(strNotif[1]), out unit);

                        if (unit != null)
                        {
                            notificationHelper.AddNotification(GetNotification(type), unit);
	                    }
	                }
	                else if (strNotif[2] != string.Empty)
	                {
	                    City city;
	                    cities.TryGetValue(Convert.ToInt32(strNotif[2]), out city);

                        if (city != null)
                        {
                            notificationHelper.AddNotification(GetNotification(type), null, city);
                        }
	                }
	                else
	                {
	                    Player fromPlayer = Global.players.Find(p => p.name == strNotif[3]);
	                    Player toPlayer = Global.players.Find(p => p.name == strNotif[4]);

	                    if (fromPlayer != null && toPlayer != null)
	                    {
	                        notificationHelper.AddNotification(GetNotification(type), null, null, fromPlayer, toPlayer);
	                    }
	                }
	            }
                if (nbNotif > 0)
                {
                    ShowNotificationWindow();
                }
            }
            else if (version >= 0.21f)
            {
                //  number of notifications
                int nbNotif = Convert.ToInt32(sr.ReadLine());

                // From version 0.21, field 5 adds a position "x/y" stored on the button.
                // UnitNoAction notifications keep their button in unitsNoActionButton. Unit and
                // city notifications are created even when the lookup fails, passing null.
                for (int n = 0; n < nbNotif; n++)
                {
                    string[] strNotif = sr.ReadLine().Split(';');

                    string[] pts = strNotif[5].Split('/');
                    HexPoint pt = new HexPoint(Convert.ToInt32(pts[0]), Convert.ToInt32(pts[1]));

                    NotificationTypeEnum type = (NotificationTypeEnum)Enum.Parse(typeof(NotificationTypeEnum), strNotif[0]);
                    if (type == NotificationTypeEnum.UnitNoAction)
                    {
                        unitsNoActionButton = notificationHelper.AddNotification(GetNotification(type), null, null, null, null);
                    }
                    else if (strNotif[1] != string.Empty)
                    {
                        Unit unit;
                        units.TryGetValue(Convert.ToInt32(strNotif[1]), out unit);

                        UINotificationButton button = notificationHelper.AddNotification(GetNotification(type), unit);
                        button.position = pt;
                    }
                    else if (strNotif[2] != string.Empty)
                    {
                        City city;
                        cities.TryGetValue(Convert.ToInt32(strNotif[2]), out city);

                        UINotificationButton button = notificationHelper.AddNotification(GetNotification(type), null, city);
                        button.position = pt;
                    }
                    else
                    {
                        Player fromPlayer = Global.players.Find(p => p.name == strNotif[3]);
                        Player toPlayer = Global.players.Find(p => p.name == strNotif[4]);

                        if (fromPlayer != null && toPlayer != null)
                        {
                            notificationHelper.AddNotification(GetNotification(type), null, null, fromPlayer, toPlayer);
                        }
                    }
                }
                if (nbNotif > 0)
                {
                    ShowNotificationWindow();
                }
            }

            if (version >= 0.26f)
            {
                // Commercial exchanges exist from version 0.26. Each one reads the turn count, the
                // from side as city;food;production;gold;search, a resource count, a resource-name
                // line only when that count is positive, and then the same pattern for the to
                // side.
                int nbComm = Convert.ToInt32(sr.ReadLine());

                for (int c = 0; c < nbComm; c++)
                {
                    CommercialExchange comm = new CommercialExchange();
                    comm.nbTurns = Convert.ToInt32(sr.ReadLine());
                    string[] strComm = sr.ReadLine().Split(';');
                    comm.fromCity = new CommercialExchangeSide()
                        {
                            city = cities[Convert.ToInt32(strComm[0])],
                            food = Convert.ToInt32(strComm[1]),
                            production = Convert.ToInt32(strComm[2]),
                            gold = Convert.ToInt32(strComm[3]),
                            search = Convert.ToInt32(strComm[4])
                        };
                    int resCount = Convert.ToInt32(sr.ReadLine());
                    if (resCount > 0)
                    {
                        strComm = sr.ReadLine().Split(';');
                        foreach (string s in strComm)
                        {
                            comm.fromCity.resources.Add((ResourceTypeEnum)Enum.Parse(typeof(ResourceTypeEnum), s));
                        }
                    }

                    strComm = sr.ReadLine().Split(';');
                    comm.toCity = new CommercialExchangeSide()
                    {
                        city = cities[Convert.ToInt32(strComm[0])],
                        food = Convert.ToInt32(strComm[1]),
                        production = Convert.ToInt32(strComm[2]),
                        gold = Convert.ToInt32(strComm[3]),
                        search = Convert.ToInt32(strComm[4])
                    };
                    resCount = Convert.ToInt32(sr.ReadLine());
                    if (resCount > 0)
                    {
                        strComm = sr.ReadLine().Split(';');
                        foreach (string s in strComm)
                        {
                            comm.toCity.resources.Add((ResourceTypeEnum)Enum.Parse(typeof(ResourceTypeEnum), s));
                        }
                    }

                    // Each exchange is registered only after both sides and their resources are
                    // filled in.
                    AddCommercialExchange(comm);
                }
            }

            //  close the file
            sr.Close();

            // Creates the idle-units notification when the file did not include one but the user
            // still has idle units.
            if (unitsNoActionButton == null && lstUnitsNoAction.Count > 0)
            {
                unitsNoActionButton = notificationHelper.AddNotification(GetNotification(NotificationTypeEnum.UnitNoAction), null, null, null, null);
            }

            UpdateResources();

            Global.turnNumber--;
            UpdateTurnNumber();

            uiResourcePanel.SetActive(true);

            // The selection is restored only after every city and unit exists.
            Global.currentCityId = currentCityId;
            Global.currentUnitId = currentUnitId;

            // Makes the bar end at 100 even when the counted steps and the increments actually
            // made do not add up exactly.
            if (_progress.percent < 100)
            {
                _progress.SetPercent(100);
            }

            yield return new WaitForEndOfFrame();

            // The minimap and trade UI are initialized after the file is closed and the world is
            // fully populated.
            InitMiniMap();

            InitTradeUI();

            //-> release 
            Resources.UnloadUnusedAssets();

            // The camera leaves its parking spot at x = -10000 only at the very end, moving to the
            // saved "x;y;z" position from the header.
            _camHelper.transform.position = new Vector3(Convert.ToSingle(camPosition[0]), Convert.ToSingle(camPosition[1]), Convert.ToSingle(camPosition[2]));
        }
    }
}
