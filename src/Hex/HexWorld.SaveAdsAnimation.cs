/*
 * Serializes the running game into a line-based UTF-8 text file and reads such a file back as one
 * string, runs the Unity Ads flow, and starts unit animations, projectiles and move sounds.
 * SaveGame writes a fixed header, then map, fog, improvement, player, notification and trade
 * sections in a set order, so each value's meaning comes from its line position and its field
 * position within ';'-separated lines. ShowUnityAdvertisement saves the game state in oldGameState
 * and switches to the Advertisement state; its result callback, or the not-ready path, ends in
 * OnAdvertisementPlayed, which restores that state. UnitIsPlaying and PlayUnitAnimation pick
 * between a legacy Animation clip and a UnitController depending on the unit's type, and
 * PlayUnitAnimation also fills weaponsPlayed and _currentMoveSound.
 */
using System;
using DalreLor.MyCiv;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.Sound;
using DalreLor.Shared.UI;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace DalreLor.Shared.Hex
{
    public partial class HexWorld : MonoBehaviour
    {
        /// <summary>
        /// Reads the file line by line and appends "###" after every line, including the last, so a
        /// file holding "A" then "B" returns "A###B###" and an empty file returns an empty string.
        /// </summary>
        public string GetSavedGameContent(string fileName)
        {
            StreamReader reader = new StreamReader(fileName, Encoding.UTF8);
            string temp = reader.ReadLine();
            string s = string.Empty;
            while (temp != null)
            {
                s += temp + "###";
                temp = reader.ReadLine();
            }
            reader.Close();
            return s;
        }

        /// <summary>
        /// Returns the path it wrote, or an empty string for OneDrive, where nothing is written.
        /// Local uses filename unchanged and DropBox prefixes it with
        /// Global.savedGameTempDropBoxFolder.
        /// </summary>
        public string SaveGame(string filename, string title, FilePlaceEnum filePlace = FilePlaceEnum.Local)
        {
            string path = string.Empty;
            switch (filePlace)
            {
                case FilePlaceEnum.Local:
                    path = filename;
                    break;
                case FilePlaceEnum.DropBox:
                    path = Global.savedGameTempDropBoxFolder + filename;
                    break;
                case FilePlaceEnum.OneDrive:
                    return string.Empty;
            }

            // Passing false for append overwrites any existing file at path rather than adding to
            // it.
            StreamWriter writer = new StreamWriter(path, false, Encoding.UTF8);

            // The title and save version take the first two lines. Every later line's meaning
            // depends on how many lines come before it, so inserting or removing a write shifts
            // the whole layout.
            writer.WriteLine(title);

            writer.WriteLine(Global.saveGameVersion);

            // Camera helper position as one "x;y;z" line.
            writer.WriteLine(_camHelper.transform.position.x + ";" + _camHelper.transform.position.y + ";" + _camHelper.transform.position.z);

            // World size as "width;height", followed by one line per generation setting. The fog
            // flag is written with bool.ToString, so it reads "True" or "False".
            writer.WriteLine(_worldHexWidth + ";" + _worldHexHeight);
            writer.WriteLine(worldParam.useFogOfWar.ToString());
            writer.WriteLine(worldParam.resourcesAmount);
            writer.WriteLine(worldParam.plainPercent);
            writer.WriteLine(worldParam.grassPercent);
            writer.WriteLine(worldParam.forestPercent);
            writer.WriteLine(worldParam.desertPercent);
            writer.WriteLine(worldParam.lakePercent);
            writer.WriteLine(worldParam.junglePercent);
            writer.WriteLine(worldParam.marshPercent);
            writer.WriteLine(worldParam.mountainPercent);
            writer.WriteLine(worldParam.tundraPercent);
            // Turn number, player count and the running city and unit id counters, one per line.
            writer.WriteLine(Global.turnNumber);
            writer.WriteLine(Global.players.Count);
            writer.WriteLine(Global.currentCityId);
            writer.WriteLine(Global.currentUnitId);

            // Collects each distinct map once, matched by id, in the order first met by a
            // row-major scan (y outer, x inner). Maps sized MapEmpty are left out. For example, a
            // 2x1 world whose two hexes share map id 3 yields a single entry.
            List<HexMap> maps = new List<HexMap>();
            for (int y = 0; y < _worldHexHeight; y++)
            {
                for (int x = 0; x < _worldHexWidth; x++)
                {
                    HexData hex = _hexes[x, y];
                    HexMap map = maps.Find(m => m.id == hex.map.id);
                    if (map == null && hex.map._mapSize != HexMapSizeEnum.MapEmpty)
                    {
                        maps.Add(hex.map);
                    }
                }
            }
            // The map count line tells how many map lines follow. Each map line has ten ';'
            // fields, and its two offsets are written as "x/y".
            writer.WriteLine(maps.Count);
            for (int i = 0; i < maps.Count; i++)
            {
                HexMap map = maps[i];
                writer.WriteLine(string.Join(";", new string[]   {
                        map.id.ToString(),
                        map._tile_s.ToString(),
                        map.offset.x + "/" + map.offset.y,
                        map.hexOffset.x + "/" + map.hexOffset.y,
                        map._seed.ToString(),
                        map._islandSeed.ToString(),
                        map._shape.ToString(),
                        map._islandFactor.ToString(),
                        map._mapSize.ToString(),
                        map._randomBiome.ToString()
                    }));
            }

            // Visibility is saved only when fog of war is on, as a single line of width*height
            // integers, each followed by ';', in row-major order. A 2x2 world gives four values
            // such as "0;0;1;2;". When fog is off, the line is absent altogether.
            if (worldParam.useFogOfWar)
            {
                for (int y = 0; y < _worldHexHeight; y++)
                {
                    for (int x = 0; x < _worldHexWidth; x++)
                    {
                        writer.Write((int)_hexes[x, y].visibility + ";");
                    }
                }
                // Ends the visibility line, since the loop only used Write.
                writer.WriteLine(string.Empty);
            }

            // Terrain improvements are always written as one line with one field per hex,
            // row-major. A hex without an improvement leaves its field empty and a hex with one
            // gets the enum's integer. Three hexes (none, type 2, none) give ";2;;".
            for (int y = 0; y < _worldHexHeight; y++)
            {
                for (int x = 0; x < _worldHexWidth; x++)
                {
                    HexData hex = _hexes[x, y];
                    if (hex.terrainImprovement == null)
                    {
                        writer.Write(";");
                    }
                    else
                    {
                        writer.Write((int)hex.terrainImprovement.type + ";");
                    }
                }
            }
            // Ends the terrain improvement line.
            writer.WriteLine(string.Empty);

            // Urban improvements use the same one-line, one-field-per-hex layout as terrain
            // improvements.
            for (int y = 0; y < _worldHexHeight; y++)
            {
                for (int x = 0; x < _worldHexWidth; x++)
                {
                    HexData hex = _hexes[x, y];
                    if (hex.urbanImprovement == null)
                    {
                        writer.Write(";");
                    }
                    else
                    {
                        writer.Write((int)hex.urbanImprovement.type + ";");
                    }
                }
            }
            // Ends the urban improvement line.
            writer.WriteLine(string.Empty);

            // Each player gets a block in list order: a header line, abilities, diplomacy,
            // technologies, then the city, unit and tactical sub-sections, each led by its count.
            for (int i = 0; i < Global.players.Count; i++)
            {
                Player p = Global.players[i];
                // Eleven fields. The capital id and civilization race are empty strings when
                // absent, and the color is written as "r/g/b" float components.
                writer.WriteLine(string.Join(";", new string[] {
                    p.name,
                    p.race.raceType.ToString(),
                    p.techDirection.ToString(),
                    p.searchPoint.ToString(),
                    p.isAtWar.ToString(),
                    p.currentSearch.type.ToString(),
                    p.control.ToString(),
                    p.capital == null ? string.Empty : p.capital.id.ToString(),
                    p.color.r + "/" + p.color.g + "/" + p.color.b,
                    p.gold.ToString(),
                    p.civilization == null ? string.Empty : p.civilization.race.ToString()
                }));

                // A single list is reused for every joined line in this player's block, so each
                // section clears it before filling it.
                List<string> strs = new List<string>();

                // The ability count is always written, but the pairs line only when the count is
                // above zero. A player with no abilities therefore contributes just the "0" line
                // here.
                writer.WriteLine(p.abilities.Count);
                if (p.abilities.Count > 0)
                {
                    for (int j = 0; j < p.abilities.Count; j++)
                    {
                        CivilizationAbility ability = p.abilities[j];
                        strs.Add(ability.ability.ToString());
                        // Each ability adds two fields, name then value, so n abilities give 2n
                        // fields on the line.
                        strs.Add(Convert.ToString(ability.value));
                    }
                    writer.WriteLine(string.Join(";", strs.ToArray()));
                }

                // Needed because the ability pairs are still in the list.
                strs.Clear();
                for (int j = 0; j < p.diplomacy.Count; j++)
                {
                    DiplomacyTypeEnum relation = p.diplomacy[j].diplomacy;
                    strs.Add(relation.ToString());
                }
                // One relation per diplomacy entry, in list order. This line is written even when
                // the list is empty, which leaves a blank line.
                writer.WriteLine(string.Join(";", strs.ToArray()));

                strs.Clear();
                // A second pass over the same diplomacy list writes two fields per entry, last
                // communication then proposition result, so this line has twice as many fields as
                // the relation line.
                for (int j = 0; j < p.diplomacy.Count; j++)
                {
                    PlayerDiplomacy diplomacy = p.diplomacy[j];
                    strs.Add(diplomacy.lastCommunication.ToString());
                    strs.Add(diplomacy.lastPropositionResult.result.ToString());
                }
                writer.WriteLine(string.Join(";", strs.ToArray()));

                strs.Clear();
                for (int t = 0; t < p.technologies.Count; t++)
                {
                    TechnologyType technology = p.technologies[t];
                    strs.Add(technology.type.ToString());
                }
                // Technology type names on one line, written even when there are none.
                writer.WriteLine(string.Join(";", strs.ToArray()));

                // Each city takes five lines: header, owned terrains, working terrains, building
                // count and building types.
                writer.WriteLine(p.cities.Count);
                for (int j = 0; j < p.cities.Count; j++)
                {
                    City city = p.cities[j];
                    // Seventeen fields. Constructions that are absent are written as empty
                    // strings, and the name is stored as is.
                    writer.WriteLine(string.Join(";", new string[] {
                        city.id.ToString(),
                        city.position.x.ToString(),
                        city.position.y.ToString(),
                        city.buildingInConstruction == null ? string.Empty : city.buildingInConstruction.type.ToString(),
                        city.constructType.ToString(),
                        city.hasCoast.ToString(),
                        city.hp.ToString(),
                        city.isAttacked.ToString(),
                        city.isCapital.ToString(),
                        city.name,
                        city.nbCityExpansions.ToString(),
                        city.totalProduction.ToString(),
                        city.totalFood.ToString(),
                        city.totalCulture.ToString(),
                        city.size.ToString(),
                        city.unitInConstruction == null ? string.Empty : city.unitInConstruction.type.ToString(),
                        city.manage.ToString()
                    }));

                    strs.Clear();
                    // Tiles are flattened to x;y pairs. Owned tiles at (1,2) and (3,4) give
                    // "1;2;3;4".
                    for (int t = 0; t < city.ownedTerrains.Count; t++)
                    {
                        strs.Add(city.ownedTerrains[t].worldPosition.x.ToString());
                        strs.Add(city.ownedTerrains[t].worldPosition.y.ToString());
                    }
                    writer.WriteLine(string.Join(";", strs.ToArray()));

                    strs.Clear();
                    // Working tiles use the same flattened x;y pair layout as owned tiles.
                    for (int t = 0; t < city.workingTerrains.Count; t++)
                    {
                        strs.Add(city.workingTerrains[t].worldPosition.x.ToString());
                        strs.Add(city.workingTerrains[t].worldPosition.y.ToString());
                    }
                    writer.WriteLine(string.Join(";", strs.ToArray()));

                    strs.Clear();
                    // Unlike the abilities section, the building type line is written even when
                    // the count is zero, so it appears as a blank line.
                    writer.WriteLine(city.buildings.Count.ToString());
                    for (int k = 0; k < city.buildings.Count; k++)
                    {
                        strs.Add(city.buildings[k].type.type.ToString());
                    }
                    writer.WriteLine(string.Join(";", strs.ToArray()));
                }

                // The unit count line is followed by exactly one line per unit.
                writer.WriteLine(p.units.Count);
                for (int j = 0; j < p.units.Count; j++)
                {
                    Unit unit = p.units[j];
                    // Twenty-seven fields. Links to other cities and units are stored by id, or as
                    // empty strings when absent. The target position is "x/y", and the last field
                    // is the number of carried units.
                    string s = string.Join(";", new string[] {
                        unit.id.ToString(),
                        unit.position.x.ToString(),
                        unit.position.y.ToString(),
                        unit.angle.ToString(),
                        unit.attack.ToString(),
                        unit.currentAction.ToString(),
                        unit.currentHitPoints.ToString(),
                        unit.currentMovePoints.ToString(),
                        unit.defense.ToString(),
                        unit.distanceVisibility.ToString(),
                        unit.hitPoints.ToString(),
                        unit.improvement.ToString(),
                        unit.lastTurnAttacked.ToString(),
                        unit.movePoints.ToString(),
                        unit.name,
                        unit.nbTurnDoingNothing.ToString(),
                        unit.origin == null ? string.Empty : unit.origin.id.ToString(),
                        unit.rangedAttack.ToString(),
                        unit.rangedAttackDistance.ToString(),
                        unit.targetCity == null ? string.Empty : unit.targetCity.id.ToString(),
                        unit.targetPosition == null ? string.Empty : unit.targetPosition.Value.x + "/" + unit.targetPosition.Value.y,
                        unit.targetUnit == null ? string.Empty : unit.targetUnit.id.ToString(),
                        unit.transportCapacity.ToString(),
                        unit.transportedInUnit == null ? string.Empty : unit.transportedInUnit.id.ToString(),
                        unit.turnsForEndingAction.ToString(),
                        unit.type.type.ToString(),
                        unit.transportedUnits.Count.ToString()
                    });
                    // Only a unit that carries others gets a 28th field, holding their ids joined
                    // by '/'. Carrying ids 5 and 9 appends ";5/9".
                    if (unit.transportedUnits.Count > 0)
                    {
                        strs.Clear();
                        for (int t = 0; t < unit.transportedUnits.Count; t++)
                        {
                            strs.Add(unit.transportedUnits[t].id.ToString());
                        }
                        s += ";" + string.Join("/", strs.ToArray());
                    }
                    writer.WriteLine(s);
                }

                // Each tactical group takes two lines: a seven-field header and a line of member
                // unit ids.
                writer.WriteLine(p.tacticals.Count);
                for (int j = 0; j < p.tacticals.Count; j++)
                {
                    strs.Clear();

                    Tactical tactical = p.tacticals[j];
                    strs.Add(tactical.action.ToString());
                    // Missing references in tactical groups are written as "-1", while the other
                    // sections use empty strings.
                    strs.Add(tactical.constructionInProgress == null ? "-1" : tactical.constructionInProgress.id.ToString());
                    strs.Add(tactical.currentPower.ToString());
                    strs.Add(tactical.targetCity == null ? "-1" : tactical.targetCity.id.ToString());
                    strs.Add(tactical.targetPower.ToString());
                    strs.Add(tactical.targetUnit == null ? "-1" : tactical.targetUnit.id.ToString());
                    strs.Add(tactical.units.Count.ToString());
                    writer.WriteLine(string.Join(";", strs.ToArray()));
                    strs.Clear();
                    for (int t = 0; t < tactical.units.Count; t++)
                    {
                        strs.Add(tactical.units[t].id.ToString());
                    }
                    writer.WriteLine(string.Join(";", strs.ToArray()));
                }
            }

            // Notifications are taken from the children of the notification grid's transform, so
            // the count and order follow the UI hierarchy.
            writer.WriteLine(notificationHelper.gridNotification.transform.childCount);
            for (int n = 0; n < notificationHelper.gridNotification.transform.childCount; n++)
            {
                UINotificationButton button = notificationHelper.gridNotification.transform.GetChild(n).GetComponent<UINotificationButton>();
                // Units and cities are referenced by id, but players are referenced by name. The
                // position is "x/y".
                string s = string.Join(";", new string[] {
                    button.type.ToString(),
                    button.unit == null ? string.Empty : button.unit.id.ToString(),
                    button.city == null ? string.Empty : button.city.id.ToString(),
                    button.fromPlayer == null ? string.Empty : button.fromPlayer.name,
                    button.toPlayer == null ? string.Empty : button.toPlayer.name,
                    button.position.x + "/" + button.position.y
                });
                writer.WriteLine(s);
            }

            // Each trade exchange writes its turn count, then for the source city and again for
            // the destination city a five-field line and a resource count. A resource line follows
            // only when that count is above zero, so one exchange spans six to eight lines.
            writer.WriteLine(allCommExchanges.Count);
            for (int k = 0; k < allCommExchanges.Count; k++)
            {
                var comm = allCommExchanges[k];
                writer.WriteLine(comm.nbTurns);

                var s = string.Join(";", new string[] {
                comm.fromCity.city.id.ToString(),
                comm.fromCity.food.ToString(),
                comm.fromCity.production.ToString(),
                comm.fromCity.gold.ToString(),
                comm.fromCity.search.ToString()
                });

                writer.WriteLine(s);
                writer.WriteLine(comm.fromCity.resources.Count);
                if (comm.fromCity.resources.Count > 0)
                {
                    var strs = new List<string>();
                    for (int j = 0; j < comm.fromCity.resources.Count; j++)
                    {
                        strs.Add(comm.fromCity.resources[j].ToString());
                    }
                    s = string.Join(";", strs.ToArray());
                    writer.WriteLine(s);
                }

                s = string.Join(";", new string[] {
                comm.toCity.city.id.ToString(),
                comm.toCity.food.ToString(),
                comm.toCity.production.ToString(),
                comm.toCity.gold.ToString(),
                comm.toCity.search.ToString()
                });

                writer.WriteLine(s);
                writer.WriteLine(comm.toCity.resources.Count);
                if (comm.toCity.resources.Count > 0)
                {
                    var strs = new List<string>();
                    for (int j = 0; j < comm.toCity.resources.Count; j++)
                    {
                        strs.Add(comm.toCity.resources[j].ToString());
                    }
                    s = string.Join(";", strs.ToArray());
                    writer.WriteLine(s);
                }
            }

            // Closing flushes the buffered text to disk before the path is returned.
            writer.Close();

            return path;

        }

        /// <summary>
        /// Restores the game state captured by ShowUnityAdvertisement, so it relies on that method
        /// having set oldGameState first. The reward "Gold" adds 50 gold to the user player and
        /// refreshes the resource display. Any other name, including the empty one, only restores
        /// the state.
        /// </summary>
        public void OnAdvertisementPlayed(bool success, string rewardName, int value)
        {
            Global.gameState = oldGameState;
            switch (rewardName)
            {
                case "Gold":
                    Global.userPlayer.gold += 50;
                    UpdateResources();
                    break;
            }
            Debug.Log(Global.gameState.ToString());
        }

        /// <summary>
        /// A non-empty reward name is passed, so ShowUnityAdvertisement picks the reward placement
        /// rather than the full one.
        /// </summary>
        public void ShowFullAdvertisement()
        {
            ShowUnityAdvertisement("Gold", 50);
        }

        /// <summary>
        /// An empty or null rewardName selects the full-screen placement, and any other name
        /// selects the reward placement.
        /// </summary>
        public void ShowUnityAdvertisement(string rewardName, int value)
        {
            string placement = Global.unityAdsPlacementFull;
            if (!String.IsNullOrEmpty(rewardName))
            {
                placement = Global.unityAdsPlacementReward;
            }

            // Saved before the readiness check so that every path, including the not-ready one,
            // can restore the same state in OnAdvertisementPlayed.
            oldGameState = Global.gameState;

            // Check if UnityAds ready before calling Show method:
            if (UnityEngine.Advertisements.Advertisement.IsReady(placement))
            {
                // The game stays in the Advertisement state until the result callback runs
                // OnAdvertisementPlayed.
                Global.gameState = Global.GameStateEnum.Advertisement;
                Debug.Log(Global.gameState.ToString());
                UnityEngine.Advertisements.Advertisement.Show(placement, new UnityEngine.Advertisements.ShowOptions
                {
                    resultCallback = result =>
                    {
                        // Skipped and Failed report false and Finished reports true. In all three
                        // cases the original reward name is passed through.
                        switch (result)
                        {
                            case UnityEngine.Advertisements.ShowResult.Skipped:
                            case UnityEngine.Advertisements.ShowResult.Failed:
                                OnAdvertisementPlayed(false, rewardName, value);
                                break;
                            case UnityEngine.Advertisements.ShowResult.Finished:
                                OnAdvertisementPlayed(true, rewardName, value);
                                break;
                        }
                    }
                });
            }
            else
            {
                // An empty reward name is passed when no ad is ready, so no reward is granted and
                // the saved game state is simply restored.
                OnAdvertisementPlayed(false, string.Empty, value);
            }
        }

        /// <summary>
        /// Types that use an animation controller ask UnitController.isPlaying. Other types check
        /// the legacy Animation component and report false when the object has none.
        /// </summary>
        public bool UnitIsPlaying(Unit unit)
        {
            if (unit.type.useAnimationController)
            {
                UnitController control = unit.unityGameObject.GetComponent<UnitController>();
                return control.isPlaying();
            }
            else
            {
                Animation anim = unit.unityGameObject.GetComponent<Animation>();
                if (anim != null)
                {
                    return anim.isPlaying;
                }
            }
            return false;
        }

        /// <summary>
        /// Explicit targets override the unit's stored targetUnit and targetCity for this call
        /// only. Each action prefers a legacy clip named on the unit type. Without one, it calls
        /// the matching UnitController method if the type uses a controller and the component
        /// exists; otherwise nothing plays.
        /// </summary>
        public void PlayUnitAnimation(Unit unit, UnitActionEnum action, Unit tempTargetUnit = null, City tempTargetCity = null)
        {
            Unit targetUnit = tempTargetUnit != null ? tempTargetUnit : unit.targetUnit;
            City targetCity = tempTargetCity != null ? tempTargetCity : unit.targetCity;
            switch (action)
            {
                // Attack and Bombarde share the same animation, projectile and sound handling.
                case UnitActionEnum.Attack:
                case UnitActionEnum.Bombarde:
                    {
                        if (unit.type.attackAnimation != null)
                        {
                            unit.unityGameObject.GetComponent<Animation>().Play(unit.type.attackAnimation.name);
                        }
                        else
                        {
                            if (unit.type.useAnimationController)
                            {
                                UnitController control = unit.unityGameObject.GetComponent<UnitController>();
                                if (control != null)
                                {
                                    control.Attack();
                                }
                            }
                        }

                        // Projectiles or sounds start only for armed unit types that have a
                        // target. When both targets are set, the unit target takes precedence over
                        // the city.
                        if (unit.type.weaponType != WeaponTypeEnum.None)
                        {
                            if (targetUnit != null || targetCity != null)
                            {
                                WeaponType weaponType = GetWeapon(unit.type.weaponType);
                                if (weaponType.unityObject != null)
                                {
                                    // Fewer than two launches, including zero, spawns exactly one
                                    // projectile with a delay of 0.
                                    if (unit.type.nbWeaponLaunched < 2)
                                    {
                                        GameObject go = (GameObject)Instantiate(weaponType.unityObject, unit.unityMainObject.transform.position, Quaternion.identity);
                                        Weapon weapon = go.GetComponent<Weapon>();
                                        if (targetUnit != null)
                                        {
                                            weapon.Init(weaponType, unit.unityMainObject, targetUnit.unityMainObject, GetExplosion(unit.type.explosionType), 0);
                                        }
                                        else
                                        {
                                            weapon.Init(weaponType, unit.unityMainObject, targetCity.unityCityObject, GetExplosion(unit.type.explosionType), 0);
                                        }
                                        // Every spawned weapon is added to weaponsPlayed.
                                        weaponsPlayed.Add(weapon);
                                    }
                                    else
                                    {
                                        // The first projectile starts with a delay of 0, and each
                                        // later one gets its own random delay between 0.3 and 1.0;
                                        // the delays are not added up. Three launches give delays
                                        // of 0, r1 and r2.
                                        float delay = 0;
                                        for (int i = 0; i < unit.type.nbWeaponLaunched; i++)
                                        {
                                            GameObject go = (GameObject)Instantiate(weaponType.unityObject, unit.unityMainObject.transform.position, Quaternion.identity);
                                            Weapon weapon = go.GetComponent<Weapon>();
                                            if (targetUnit != null)
                                            {
                                                weapon.Init(weaponType, unit.unityMainObject, targetUnit.unityMainObject, GetExplosion(unit.type.explosionType), delay);
                                            }
                                            else
                                            {
                                                weapon.Init(weaponType, unit.unityMainObject, targetCity.unityCityObject, GetExplosion(unit.type.explosionType), delay);
                                            }
                                            weaponsPlayed.Add(weapon);
                                            delay = UnityEngine.Random.Range(0.3f, 1.0f);
                                        }
                                    }

                                }
                                else
                                {
                                    // A weapon type without a prefab plays only its sound.
                                    soundManager.PlayEffect(weaponType.sound);
                                }
                            }
                        }

                        // Air units also play their move sound while attacking, and the handle is
                        // kept in _currentMoveSound.
                        if (unit.type.dimension == UnitDimensionEnum.Air && unit.type.moveSound != null)
                        {
                            _currentMoveSound = soundManager.PlayEffect(unit.type.moveSound);
                        }
                    }
                    break;
                // Defend and Alert use the same defend clip or UnitController.Defend.
                case UnitActionEnum.Defend:
                case UnitActionEnum.Alert:
                    {
                        if (unit.type.defendAnimation != null)
                        {
                            unit.unityGameObject.GetComponent<Animation>().Play(unit.type.defendAnimation.name);
                        }
                        else
                        {
                            if (unit.type.useAnimationController)
                            {
                                UnitController control = unit.unityGameObject.GetComponent<UnitController>();
                                if (control != null)
                                {
                                    control.Defend();
                                }
                            }
                        }
                    }
                    break;
                case UnitActionEnum.Die:
                    {
                        if (unit.type.deathAnimation != null)
                        {
                            unit.unityGameObject.GetComponent<Animation>().Play(unit.type.deathAnimation.name);
                        }
                        else
                        {
                            if (unit.type.useAnimationController)
                            {
                                UnitController control = unit.unityGameObject.GetComponent<UnitController>();
                                if (control != null)
                                {
                                    control.Die();
                                }
                            }
                        }
                    }
                    break;
                // Nothing and None both fall back to the idle clip or UnitController.Idle.
                case UnitActionEnum.Nothing:
                case UnitActionEnum.None:
                    {
                        if (unit.type.idleAnimation != null)
                        {
                            unit.unityGameObject.GetComponent<Animation>().Play(unit.type.idleAnimation.name);
                        }
                        else
                        {
                            if (unit.type.useAnimationController)
                            {
                                UnitController control = unit.unityGameObject.GetComponent<UnitController>();
                                if (control != null)
                                {
                                    control.Idle();
                                }
                            }
                        }
                    }
                    break;
                case UnitActionEnum.Improve:
                    {
                        if (unit.type.workAnimation != null)
                        {
                            unit.unityGameObject.GetComponent<Animation>().Play(unit.type.workAnimation.name);
                        }
                        else
                        {
                            if (unit.type.useAnimationController)
                            {
                                UnitController control = unit.unityGameObject.GetComponent<UnitController>();
                                if (control != null)
                                {
                                    control.Improve();
                                }
                            }
                        }
                    }
                    break;
                case UnitActionEnum.Move:
                    {
                        if (unit.type.moveAnimation != null)
                        {
                            unit.unityGameObject.GetComponent<Animation>().Play(unit.type.moveAnimation.name);
                        }
                        else
                        {
                            if (unit.type.useAnimationController)
                            {
                                UnitController control = unit.unityGameObject.GetComponent<UnitController>();
                                if (control != null)
                                {
                                    control.Move();
                                }
                            }
                        }
                        // A Move sets _currentMoveSound to the new sound handle, or to null when
                        // the type has no move sound, so a handle from an earlier move is not
                        // kept.
                        if (unit.type.moveSound != null)
                        {
                            _currentMoveSound = soundManager.PlayEffect(unit.type.moveSound);
                        }
                        else
                        {
                            _currentMoveSound = null;
                        }
                    }
                    break;
            }
        }
    }
}
