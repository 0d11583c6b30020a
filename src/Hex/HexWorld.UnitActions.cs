/*
 * Carries out the player's unit orders on the hex map and moves units one hex at a time. A menu
 * choice goes through ApplyUnitAction to one of the UnitAction_ handlers. Each handler either
 * finishes at once (it clears unitSelected, returns Global.gameState to World and moves on to the
 * next idle unit) or fills shared state for a later pick: hexTargets, bombardeZone, _unitPath and
 * the bMoveStart, bBombardeStart and bEmbarkStart flags, with a Cancel or OK/Cancel panel shown.
 * MoveUnitToHex spends movement points with the biome cost functions, then either places the unit
 * at once or prepares fields for an animated step.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using DalreLor.Shared.Camera;
using DalreLor.MyCiv;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Pathfinding;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Game;
using DalreLor.Shared.UI;

namespace DalreLor.Shared.Hex
{
    public partial class HexWorld : MonoBehaviour
    {
        /// <summary>
        /// Land movement cost of a hex, charged by MoveUnitToHex for Bottom units before any road
        /// or railroad division. Water biomes cost 100 and any biome not listed costs 10000, so
        /// such hexes take far more points than a land unit normally holds.
        /// </summary>
        public int GetLandCostFromBiome(BiomeEnum biome)
        {
            switch (biome)
            {
                case BiomeEnum.Plain:
                case BiomeEnum.Grassland:
                case BiomeEnum.Desert:
                case BiomeEnum.Tundra:
                    return 1;

                case BiomeEnum.Marsh:
                case BiomeEnum.Forest:
                case BiomeEnum.Jungle:
                    return 2;

                case BiomeEnum.Ocean:
                case BiomeEnum.Lake:
                    return 100;

                default:
                    return 10000;

            }
        }

        /// <summary>
        /// Naval units pay a flat 1 per hex, whatever the biome.
        /// </summary>
        public int GetMaritimeCostFromBiome(BiomeEnum biome)
        {
            return 1;
        }

        /// <summary>
        /// Returns a flat 1 per hex for any biome.
        /// </summary>
        public int GetAirCostFromBiome(BiomeEnum biome)
        {
            return 1;
        }

        /// <summary>
        /// Runs a unit order chosen by name. Enum.Parse throws if action is not a UnitActionEnum
        /// name. The matching UnitAction entry gives a GameObject and a method name, and
        /// SendMessage calls that method by name on the object's components.
        /// </summary>
        public void ApplyUnitAction(string action)
        {
            HideUnitActionCircular();
            // Resets the camera helper's touch flag so the tap that picked the action is not also
            // read as a map touch.
            _camHelper._newTouch = false;

            UnitActionEnum mptEnum = (UnitActionEnum)Enum.Parse(typeof(UnitActionEnum), action);
            UnitAction ua = GetUnitAction(mptEnum);
            ua.actionObject.SendMessage(ua.functionName);
        }

        /// <summary>
        /// Founds a city on the selected unit's hex, then removes the unit. The city is always
        /// created for Global.userPlayer, with that player's current age, the literal 1 and a fresh
        /// city name, whatever the unit's owner.
        /// </summary>
        public void UnitAction_City()
        {
            Vector3 pos = HexToPixel3(unitSelected.position.x, unitSelected.position.y);
            City c = PlaceCity(pos, unitSelected.position, Global.userPlayer.civilizationAge.age, 1, Global.userPlayer.GetNewCityName(), Global.userPlayer);
            // The city exists before the unit is deleted, and the camera then centres on the new
            // city object and selects it.
            DeleteUnit(unitSelected);
            _camHelper.MovePositionToGameObject(c.unityCityObject);
            SelectCity(c);
            lstUnitsNoAction.Remove(unitSelected);
            CheckUnitsNoAction();
            
        }

        /// <summary>
        /// Disbanding only asks for confirmation here. The Yes and No buttons get the
        /// deleteunitconfirmed and deleteunitcanceled listeners, and the deletion itself happens in
        /// the Yes handler.
        /// </summary>
        public void UnitAction_Disband()
        {
            inputBoxHelper.btnYes.onClick.AddListener(deleteunitconfirmed);
            inputBoxHelper.btnNo.onClick.AddListener(deleteunitcanceled);
            ShowInputBox(translationManager.GetTranslation("Are you sure you want to delete this unit ?"),
                false, UIInputBoxHelper.InputBoxTypeEnum.YesNo);
        }

        /// <summary>
        /// Starts a move. Air units cannot pick a free hex. They can only pick a landing spot
        /// within their remaining move points (cast down to int, so 2.7 points gives radius 2): a
        /// city of their own owner or of an ally, or a hex holding one of their owner's units that
        /// has free transport room for them. Other dimensions only set bMoveStart and wait for a
        /// destination, which UnitAction_Move_GeneratePath then turns into a path.
        /// </summary>
        public void UnitAction_Move()
        {
            if (unitSelected.type.dimension == UnitDimensionEnum.Air)
            {
                hexTargets.Clear();
                bombardeZone = GetHexDataInRadius(unitSelected.position, (int)unitSelected.currentMovePoints);
                // The loop starts at index 1, so the first entry returned by GetHexDataInRadius is
                // never a landing target.
                for (int i = 1; i < bombardeZone.Count; i++)
                {
                    HexData hexData = bombardeZone[i];
                    // A hex with a city is judged only by the city's owner. Units standing on a
                    // city hex are never checked as carriers.
                    if (hexData.city != null)
                    {
                        if (hexData.city.owner == unitSelected.owner)
                        {
                            hexTargets.Add(hexData);
                        }
                        else
                        {
                            if (unitSelected.owner.GetDiplomacy(hexData.city.owner) == DiplomacyTypeEnum.Ally)
                            {
                                hexTargets.Add(hexData);
                            }
                        }
                    }
                    else if (hexData.units.Count > 0)
                    {
                        for (int j = 0; j < hexData.units.Count; j++)
                        {
                            Unit u = hexData.units[j];
                            if (u.owner == unitSelected.owner)
                            {
                                // A carrier qualifies only if it still has room (for example
                                // capacity 2 with 1 unit aboard) and it accepts either the air
                                // unit's dimension or its exact unit type. The dimension list is
                                // checked first, and the type list only when the dimension does
                                // not match.
                                if (u.transportCapacity > 0 && u.transportCapacity > u.transportedUnits.Count)
                                {
                                    bool canTransport = false;

                                    for (int k = 0; k < u.type.transportUnitDimensions.Count; k++)
                                    {
                                        if (u.type.transportUnitDimensions[k] == unitSelected.type.dimension)
                                        {
                                            canTransport = true;
                                            break;
                                        }
                                    }
                                    if (!canTransport)
                                    {
                                        for (int k = 0; k < u.type.transportUnitTypes.Count; k++)
                                        {
                                            if (u.type.transportUnitTypes[k] == unitSelected.type.type)
                                            {
                                                canTransport = true;
                                                break;
                                            }
                                        }
                                    }

                                    if (canTransport)
                                    {
                                        hexTargets.Add(hexData);
                                        // One qualifying carrier is enough, so the hex is added
                                        // once and the remaining units on it are skipped.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // bEmbarkStart tells the later hex pick that this is an air landing rather than a
                // normal move.
                if (hexTargets.Count > 0)
                {
                    UpdateHexTarget();
                    ShowUnitActionPanelCancel();
                    bEmbarkStart = true;
                }
                else
                {
                    // An air unit that is carried had its own object shown for the order. Giving
                    // up hides it again and shows the carrier.
                    if (unitSelected.transportedInUnit != null)
                    {
                        unitSelected.unityMainObject.SetActive(false);
                        unitSelected.transportedInUnit.unityMainObject.SetActive(true);
                    }
                    HideHexTarget();
                    HideHexZone();
                    HideUnitActionPanel();
                    unitSelected = null;
                    Global.gameState = Global.GameStateEnum.World;
                    ShowMessageBox(translationManager.GetTranslation("No Transport Available"),2.0f);
                }
            }
            else
            {
                bMoveStart = true;
                HideUnitActionPanel();
            }
        }
        /// <summary>
        /// Defend, Alert and Rest share one pattern. They set currentAction, take the unit out of
        /// lstUnitsNoAction, refresh that list, drop the selection, return to World state and move
        /// on to the next idle unit. The removal comes before GoToNextUnitWithoutAction, so the
        /// unit is already out of lstUnitsNoAction when the next one is sought.
        /// </summary>
        public void UnitAction_Defend()
        {
            HideUnitActionPanel();
            if (worldParam.isUnitsAnimated)
            {
                PlayUnitAnimation(unitSelected, UnitActionEnum.Defend);
            }

            unitSelected.currentAction = UnitActionEnum.Defend;
            lstUnitsNoAction.Remove(unitSelected);
            CheckUnitsNoAction();
            unitSelected = null;
            Global.gameState = Global.GameStateEnum.World;
            GoToNextUnitWithoutAction();
        }
        public void UnitAction_Alert()
        {
            if (worldParam.isUnitsAnimated)
            {
                PlayUnitAnimation(unitSelected, UnitActionEnum.Alert);
            }

            unitSelected.currentAction = UnitActionEnum.Alert;
            lstUnitsNoAction.Remove(unitSelected);
            CheckUnitsNoAction();
            HideUnitActionPanel();
            unitSelected = null;
            Global.gameState = Global.GameStateEnum.World;
            GoToNextUnitWithoutAction();
        }
        /// <summary>
        /// Rest plays the Nothing animation but stores Rest as the current action.
        /// </summary>
        public void UnitAction_Rest()
        {
            if (worldParam.isUnitsAnimated)
            {
                PlayUnitAnimation(unitSelected, UnitActionEnum.Nothing);
            }

            unitSelected.currentAction = UnitActionEnum.Rest;
            lstUnitsNoAction.Remove(unitSelected);
            CheckUnitsNoAction();
            HideUnitActionPanel();
            unitSelected = null;
            Global.gameState = Global.GameStateEnum.World;
            GoToNextUnitWithoutAction();
        }

        /// <summary>
        /// Builds the list of cities a Caravan or CargoShip can open a trade route to, then opens
        /// the trade window with them. Any other unit type adds no cities and ends in the "No
        /// cities available" branch. Diplomacy is checked against Global.userPlayer, not the unit's
        /// owner.
        /// </summary>
        public void UnitAction_Trade()
        {
            List<City> tradeCities = new List<City>();

            // List all cities available
            switch (unitSelected.type.type)
            {
                case UnitTypeEnum.Caravan:
                    // Caravans consider only cities on the same HexMap as the hex the caravan
                    // stands on.
                    List<City> cityList = GetAllCitiesFromMap(unitSelected.unitHexData.map);
                    bool isMyCivOrFriendOrAlly = false;
                    for (int i = 0; i < cityList.Count; i++)
                    {
                        City c = cityList[i];
                        // The city on the unit's own hex is excluded, so a unit cannot trade with
                        // the city it stands in.
                        if (c != unitSelected.unitHexData.city)
                        {
                            if (c.owner == Global.userPlayer)
                            {
                                isMyCivOrFriendOrAlly = true;
                            }
                            else
                            {
                                DiplomacyTypeEnum diplo = Global.userPlayer.GetDiplomacy(c.owner);
                                // Civil, Friend and Ally all allow trade. Any other diplomacy
                                // state leaves the flag false and the city is skipped.
                                if (diplo == DiplomacyTypeEnum.Civil || diplo == DiplomacyTypeEnum.Friend ||
                                    diplo == DiplomacyTypeEnum.Ally)
                                {
                                    isMyCivOrFriendOrAlly = true;
                                }
                            }
                            if (isMyCivOrFriendOrAlly)
                            {
                                HexPath<HexData> hexPath = HexPathFinder.FindLandPath(unitSelected.unitHexData, c.cityHexData);
                                if (hexPath != null)
                                {
                                    List<HexData> citiesPath = hexPath.GetPathInverted();
                                    // A land route is accepted only if the path list has at most
                                    // 20 hexes. A 21-hex path rules the city out.
                                    if (citiesPath.Count <= 20)
                                    {
                                        // check if not already trade with this city
                                        if (c.GetCommercialExchange(unitSelected.unitHexData.city) == null)
                                        {
                                            tradeCities.Add(c);
                                        }
                                    }
                                }
                                // The flag is declared outside the loop. Resetting it after each
                                // accepted check stops a true value from carrying over to the next
                                // city.
                                isMyCivOrFriendOrAlly = false;
                            }
                        }
                    }
                    break;
                case UnitTypeEnum.CargoShip:
                    // Cargo ships use every coastal city of every player, with no map filter, and
                    // the route must be found over water.
                    List<City> coastalCities = GetAllCoastalCities();
                    bool isMyCivOrFriendOrAlly2 = false;
                    for (int i = 0; i < coastalCities.Count; i++)
                    {
                        City c = coastalCities[i];
                        if (c != unitSelected.unitHexData.city)
                        {
                            if (c.owner == Global.userPlayer)
                            {
                                isMyCivOrFriendOrAlly2 = true;
                            }
                            else
                            {
                                DiplomacyTypeEnum diplo = Global.userPlayer.GetDiplomacy(c.owner);
                                if (diplo == DiplomacyTypeEnum.Civil || diplo == DiplomacyTypeEnum.Friend ||
                                    diplo == DiplomacyTypeEnum.Ally)
                                {
                                    isMyCivOrFriendOrAlly2 = true;
                                }
                            }
                            if (isMyCivOrFriendOrAlly2)
                            {
                                HexPath<HexData> hexPath =
                                    HexPathFinder.FindWaterPath(unitSelected.unitHexData, c.cityHexData);
                                if (hexPath != null)
                                {
                                    List<HexData> citiesPath = hexPath.GetPathInverted();
                                    // Sea routes allow up to 30 hexes, compared with 20 for land
                                    // routes.
                                    if (citiesPath.Count <= 30)
                                    {
                                        // check if not already trade with this city
                                        if (c.GetCommercialExchange(unitSelected.unitHexData.city) == null)
                                        {
                                            tradeCities.Add(c);
                                        }
                                    }
                                }
                                isMyCivOrFriendOrAlly2 = false;
                            }
                        }
                    }
                    break;

            }

            if (tradeCities.Count > 0)
            {
                // tradeTurns is passed with the candidate list, and Global.gameState switches to
                // Trade while the window is open. HideTradeWindow undoes both.
                uiTrade.Init(unitSelected, tradeCities, tradeTurns);
                uiTradeObject.SetActive(true);
                Global.gameState = Global.GameStateEnum.Trade;
            }
            else
            {
                ShowMessageBox(translationManager.GetTranslation("No cities available"), 2.0f);
                HideUnitActionPanel();
                // With nothing to trade with, the unit is still treated as having acted this turn.
                // It leaves lstUnitsNoAction and control passes to the next idle unit.
                lstUnitsNoAction.Remove(unitSelected);
                CheckUnitsNoAction();
                GoToNextUnitWithoutAction();
            }
        }

        /// <summary>
        /// Closes the trade window. The lists are cleared first, so the next UnitAction_Trade
        /// starts from an empty uiTrade.
        /// </summary>
        public void HideTradeWindow()
        {
            uiTrade.ClearLists();
            uiTradeObject.SetActive(false);
            Global.gameState = Global.GameStateEnum.World;
        }

        /// <summary>
        /// Walks every player's cities and keeps those whose hex belongs to the given map. On an
        /// empty player list the result is an empty list.
        /// </summary>
        public List<City> GetAllCitiesFromMap(HexMap map)
        {
            List<City> cities = new List<City>();

            for (int j = 0; j < Global.players.Count; j++)
            {
                Player player = Global.players[j];

                for (int i = 0; i < player.cities.Count; i++)
                {
                    City city = player.cities[i];
                    if (city.cityHexData.map == map)
                    {
                        cities.Add(city);
                    }
                }
            }

            return cities;
        }

        /// <summary>
        /// A city counts as coastal only when its distanceToOcean is exactly 1. The scan covers all
        /// players and all maps.
        /// </summary>
        public List<City> GetAllCoastalCities()
        {
            List<City> coastalCities = new List<City>();

            for (int j = 0; j < Global.players.Count; j++)
            {
                Player player = Global.players[j];

                for (int i = 0; i < player.cities.Count; i++)
                {
                    City city = player.cities[i];
                    if (city.distanceToOcean == 1)
                    {
                        coastalCities.Add(city);
                    }
                }
            }

            return coastalCities;
        }

        /// <summary>
        /// Collects melee targets within radius 1 of the selected unit and, if there are any, marks
        /// the unit as attacking and offers Cancel while the player picks one.
        /// </summary>
        public void UnitAction_Attack()
        {
            List<HexData> neighbors = GetHexDataInRadius(unitSelected.position, 1);
            hexTargets.Clear();
            for (int i = 0; i < neighbors.Count; i++)
            {
                HexData target = neighbors[i];
                if (target.units.Count > 0)
                {
                    // Only the first unit on a hex decides its owner. A hex whose first unit
                    // belongs to the attacker is skipped even if it holds an enemy city, because
                    // the city test is an else branch.
                    if (target.units[0].owner != unitSelected.owner)
                    {
                        hexTargets.Add(target);
                    }
                }
                else if(target.city != null && target.city.owner != unitSelected.owner)
                {
                    hexTargets.Add(target);
                }
                
            }
           
            if (hexTargets.Count > 0)
            {
                UpdateHexTarget();
                ShowUnitActionPanelCancel();
                unitSelected.currentAction = UnitActionEnum.Attack;
            }
            else
            {
                // With no target, only the target markers are hidden. The selection and game state
                // are left as they were.
                HideHexTarget();
            }
        }

        /// <summary>
        /// Ranged version of UnitAction_Attack. The candidate area is every hex within
        /// rangedAttackDistance, as returned and displayed by ShowHexZone. bBombardeStart is set
        /// before any target is known, and bombardeZone keeps the area for the later pick.
        /// </summary>
        public void UnitAction_Bombarde()
        {
            bBombardeStart = true;

            bombardeZone = ShowHexZone(unitSelected.position, unitSelected.rangedAttackDistance);
            
            hexTargets.Clear();
            // Unlike the air move search, this loop starts at index 0 and includes the first
            // returned hex. The owner tests match UnitAction_Attack.
            for (int i = 0; i < bombardeZone.Count; i++)
            {
                HexData target = bombardeZone[i];
                if (target.units.Count > 0)
                {
                    if (target.units[0].owner != unitSelected.owner)
                    {
                        hexTargets.Add(target);
                    }
                }
                else if (target.city != null && target.city.owner != unitSelected.owner)
                {
                    hexTargets.Add(target);
                }
            }
           
            if (hexTargets.Count > 0)
            {
                UpdateHexTarget();
                ShowUnitActionPanelCancel();
                unitSelected.currentAction = UnitActionEnum.Bombarde;
            }
            else
            {
                // Cancelling a carried unit's order hides it again and shows its carrier, as in
                // the air move branch.
                if (unitSelected.transportedInUnit != null)
                {
                    unitSelected.unityMainObject.SetActive(false);
                    unitSelected.transportedInUnit.unityMainObject.SetActive(true);
                }
                HideHexZone();
                HideHexTarget();
                HideUnitActionPanel();
                unitSelected = null;
                Global.gameState = Global.GameStateEnum.World;
                ShowMessageBox(translationManager.GetTranslation("No Target"), 2.0f);
            }
        }

        /// <summary>
        /// Turns a tapped destination into the planned move path of the selected unit. Bottom units
        /// use a land path and Naval units a water path, both found with the unit passed in. Any
        /// other dimension leaves hexPath null and falls into the failure branch.
        /// </summary>
        public void UnitAction_Move_GeneratePath(HexPoint destination)
        {
            if (unitSelected != null)
            {
                HexPath<HexData> hexPath = null;
                if (unitSelected.type.dimension == UnitDimensionEnum.Bottom)
                {
                    hexPath = HexPathFinder.FindLandPath(unitSelected.unitHexData, _hexes[destination.x, destination.y],
                        unitSelected);
                }
                else if (unitSelected.type.dimension == UnitDimensionEnum.Naval)
                {
                    hexPath = HexPathFinder.FindWaterPath(unitSelected.unitHexData, _hexes[destination.x, destination.y],
                        unitSelected);
                }

                // Failure resets the move: it empties the path, clears bMoveStart, returns to
                // World state and, for a carried unit, shows the carrier instead of the unit.
                if (hexPath == null)
                {
                    _unitPath.Clear();
                    bMoveStart = false;
                    Global.gameState = Global.GameStateEnum.World;
                    HideUnitPath();
                    if (unitSelected.transportedInUnit != null)
                    {
                        unitSelected.transportedInUnit.unityMainObject.SetActive(true);
                        unitSelected.unityMainObject.SetActive(false);
                    }
                }
                else
                {
                    _unitPath = hexPath.GetPath();
                    // The first entry of the found path is dropped before use. A path that had
                    // only that entry is left empty and handled like no path at all.
                    _unitPath.RemoveAt(0);
                    if (_unitPath.Count == 0)
                    {
                        _unitPath.Clear();
                        bMoveStart = false;
                        Global.gameState = Global.GameStateEnum.World;
                        HideUnitPath();
                        if (unitSelected.transportedInUnit != null)
                        {
                            unitSelected.transportedInUnit.unityMainObject.SetActive(true);
                            unitSelected.unityMainObject.SetActive(false);
                        }
                    }
                    else
                    {
                        // The path is only drawn and awaits OK. _unitActionSelected records that
                        // OK must carry out a Move.
                        UpdateUnitPath();
                        ShowUnitActionPanelOkCancel();
                        _unitActionSelected = UnitActionEnum.Move;
                    }
                }
            }
            else
            {
                bMoveStart = false;
                Global.gameState = Global.GameStateEnum.World;
                HideUnitPath();
            }
        }

        /// <summary>
        /// Facing angle for a step to an adjacent hex. Neighbor slot i maps to i*60+30 degrees, so
        /// slot 0 gives 30 and slot 2 gives 150. If endHex is not among the six neighbors, the loop
        /// ends with i = 6 and the result is 390.
        /// </summary>
        public float GetAngleBetweenHex(HexData startHex, HexData endHex)
        {
            float angle = 0;
            int i = 0;

            for (i = 0; i < 6; i++)
            {
                if (endHex == startHex.neighbors[i])
                {
                    break;
                }
            }

            angle = (i * 60) + 30;

            return angle;
        }

        /// <summary>
        /// Heading in degrees from startPoint to endPoint on the XZ plane, measured from +z toward
        /// +x, in the range 0 to 360. Each quadrant takes Atan of positive offsets and shifts it.
        /// For example, an offset of (+1, -1) in x and z gives 180 - 45 = 135, and (-1, -1) gives
        /// 180 + 45 = 225.
        /// </summary>
        public float GetAngleBetweenPoint(Vector3 startPoint, Vector3 endPoint)
        {
            float angle = 0;

            if (endPoint.x >= startPoint.x)
            {
                if (endPoint.z >= startPoint.z)
                {
                    // When the z offsets are equal and x grows, the float division gives +Infinity
                    // and Atan returns 90 degrees. The mirror case on the left gives 360 - 90 =
                    // 270.
                    angle = Mathf.Atan((endPoint.x - startPoint.x) / (endPoint.z - startPoint.z)) * Mathf.Rad2Deg;
                }
                else
                {
                    angle = 180f - (Mathf.Atan((endPoint.x - startPoint.x) / (startPoint.z - endPoint.z)) * Mathf.Rad2Deg);
                }
            }
            else
            {
                if (endPoint.z >= startPoint.z)
                {
                    angle = 360f - (Mathf.Atan((startPoint.x - endPoint.x) / (endPoint.z - startPoint.z)) * Mathf.Rad2Deg);
                }
                else
                {
                    angle = 180f + (Mathf.Atan((startPoint.x - endPoint.x) / (startPoint.z - endPoint.z)) * Mathf.Rad2Deg);
                }
            }

            return angle;
        }

        /// <summary>
        /// Only the yaw changes. The current x and z Euler angles are kept, and the unit type's
        /// baseRotation.y is added to the angle. unit.angle stores the angle without that base
        /// offset.
        /// </summary>
        public void RotateUnit(Unit unit, float angle)
        {
            float x = unit.unityGameObject.transform.rotation.eulerAngles.x;
            float z = unit.unityGameObject.transform.rotation.eulerAngles.z;
            float y = unit.type.baseRotation.y + angle;
            unit.unityGameObject.transform.rotation = Quaternion.Euler(x, y, z);
            unit.angle = angle;
        }

        /// <summary>
        /// Moves a unit by one hex and spends its movement points. It does nothing once the points
        /// are at or below 0, but a step may take the total below 0: 1 point entering a Forest
        /// leaves -1. The unit leaves its old hex's unit list before the cost is computed.
        /// </summary>
        public void MoveUnitToHex(Unit unit, HexData direction, bool fastMovement = true)
        {
            // if no more points, return
            if (unit.currentMovePoints <= 0)
            {
                return;
            }

            unit.unitHexData.units.Remove(unit);
            // Units that ignore terrain pay 1 per hex before road division. With a roadRatio of 2
            // a road hex costs 0.5, so such a unit with 2 points can cross 4 road hexes.
            if (unit.type.abilities.Exists(ua => ua.abilityType == UnitAbilityTypeEnum.IgnoreTerrainCost))
            {
                float cost = 1;

                if (direction.urbanImprovement != null)
                {
                    switch (direction.urbanImprovement.type)
                    {
                        case UrbanImprovementTypeEnum.Roads:
                            cost /= roadRatio;
                            break;

                        case UrbanImprovementTypeEnum.Railroads:
                            cost /= railRoadRatio;
                            break;
                    }
                }

                unit.currentMovePoints -= cost;
            }
            else
            {
                // Normal units pay the biome cost for their dimension, then divide it by the road
                // or railroad ratio. A Forest hex (2) on a road with a roadRatio of 2 costs 1.
                float cost = 0;
                if (unit.type.dimension == UnitDimensionEnum.Bottom)
                {
                    cost = GetLandCostFromBiome(direction.biome);
                }
                else if (unit.type.dimension == UnitDimensionEnum.Naval)
                {
                    cost = GetMaritimeCostFromBiome(direction.biome);
                }

                if (direction.urbanImprovement != null)
                {
                    switch (direction.urbanImprovement.type)
                    {
                        case UrbanImprovementTypeEnum.Roads:
                            cost /= roadRatio;
                            break;

                        case UrbanImprovementTypeEnum.Railroads:
                            cost /= railRoadRatio;
                            break;
                    }
                }

                unit.currentMovePoints -= cost;
            }
            
            // The instant path runs when animation is off or fastMovement is requested.
            // fastMovement defaults to true, so callers must pass false to get an animated step.
            if (!worldParam.isUnitsAnimated || fastMovement)
            {
                // No animation
                RotateUnit(unit, GetAngleBetweenHex(unit.unitHexData, direction));

                MoveUnit(unit, direction.worldPosition);

                if (unit.owner == Global.userPlayer)
                {
                    // Fog is lifted only for the human player's units, around unit.position as
                    // MoveUnit leaves it, out to the unit's view distance.
                    SetMapVisibility(unit.position.x, unit.position.y, HexVisibility.Visible, unit.distanceVisibility);
                }
                // Every hex in view is scanned. A foreign territory owner or foreign unit owner
                // still at Unknown diplomacy becomes None, marking first contact.
                List<HexData> neighbors = instance.GetHexDataInRadius(unit.position, unit.distanceVisibility);

                if (unit.owner == Global.userPlayer)
                {
                    // For the human player, a hex with territory is judged by its territory owner
                    // only. Units on it are checked only when the hex has no territory.
                    for (int i = 0; i < neighbors.Count; i++)
                    {
                        HexData target = neighbors[i];
                        if (target.territory != null)
                        {
                            if (target.territory.owner != unit.owner)
                            {
                                PlayerDiplomacy pd = unit.owner.GetPlayerDiplomacy(target.territory.owner);
                                if (pd.diplomacy == DiplomacyTypeEnum.Unknown)
                                {
                                    unit.owner.SetDiplomacy(target.territory.owner, DiplomacyTypeEnum.None);
                                }
                            }
                        }
                        else if (target.units.Count > 0)
                        {
                            if (target.units[0].owner != unit.owner)
                            {
                                PlayerDiplomacy pd = unit.owner.GetPlayerDiplomacy(target.units[0].owner);
                                if (pd.diplomacy == DiplomacyTypeEnum.Unknown)
                                {
                                    unit.owner.SetDiplomacy(target.units[0].owner, DiplomacyTypeEnum.None);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // For other owners, territory and units are tested separately. The unit test
                    // also switches the unit into Bombarde or Attack when its chosen target comes
                    // into reach.
                    for (int i = 0; i < neighbors.Count; i++)
                    {
                        HexData target = neighbors[i];
                        if (target.territory != null)
                        {
                            if (target.territory.owner != unit.owner)
                            {
                                PlayerDiplomacy pd = unit.owner.GetPlayerDiplomacy(target.territory.owner);
                                if (pd.diplomacy == DiplomacyTypeEnum.Unknown)
                                {
                                    unit.owner.SetDiplomacy(target.territory.owner, DiplomacyTypeEnum.None);
                                }
                            }
                        }
                        if (target.units.Count > 0)
                        {
                            if (target.units[0].owner != unit.owner)
                            {
                                // With a targetUnit set, the target must be on this hex. A ranged
                                // unit (rangedAttack above 0) switches to Bombarde within
                                // rangedAttackDistance. A melee unit switches to Attack only at
                                // distance exactly 1. The inner loop stops at the first match.
                                if (unit.targetUnit != null)
                                {
                                    if (unit.rangedAttack > 0)
                                    {
                                        bool success = false;
                                        for (int k = 0; k < target.units.Count; k++)
                                        {
                                            if (unit.targetUnit == target.units[k])
                                            {
                                                if (unit.position.DistanceTo(target.units[k].position) <=
                                                    unit.rangedAttackDistance)
                                                {
                                                    success = true;
                                                }
                                                break;
                                            }
                                        }
                                        if (success)
                                        {
                                            unit.currentAction = UnitActionEnum.Bombarde;
                                        }
                                    }
                                    else
                                    {
                                        bool success = false;
                                        for (int k = 0; k < target.units.Count; k++)
                                        {
                                            if (unit.targetUnit == target.units[k])
                                            {
                                                if (unit.position.DistanceTo(target.units[k].position) == 1)
                                                {
                                                    success = true;
                                                }
                                                break;
                                            }
                                        }
                                        if (success)
                                        {
                                            unit.currentAction = UnitActionEnum.Attack;
                                        }
                                    }

                                }
                                else if (unit.targetCity != null)
                                {
                                    // targetCity is only looked at on hexes that hold foreign
                                    // units, and it must be this hex's city.
                                    if (unit.rangedAttack > 0)
                                    {
                                        if (target.city != null && target.city == unit.targetCity && unit.position.DistanceTo(target.city.position) <= unit.rangedAttackDistance)
                                        {
                                            unit.currentAction = UnitActionEnum.Bombarde;
                                        }
                                    }
                                    else
                                    {
                                        if (target.city != null && target.city == unit.targetCity && unit.position.DistanceTo(unit.targetCity.position) == 1)
                                        {
                                            unit.currentAction = UnitActionEnum.Attack;
                                        }
                                    }
                                }
                                else
                                {
                                    PlayerDiplomacy pd = unit.owner.GetPlayerDiplomacy(target.units[0].owner);
                                    if (pd.diplomacy == DiplomacyTypeEnum.Unknown)
                                    {
                                        unit.owner.SetDiplomacy(target.units[0].owner, DiplomacyTypeEnum.None);
                                    }
                                }
                            }
                        }
                    }
                }

                // The unit joins the list of the hex it entered only on the instant path.
                direction.units.Add(unit);
            }
            else
            {
                // Animation
                unitSelectedForAnimation = unit;

                _unitPath.Clear();
                _unitPath.Add(direction);

                _unitMovingNextIndexPath = 0;
                // The destination is converted to a world position with the hex's worldPosition x
                // and y, as UnitAction_City does with a hex position.
                _unitDestPos = HexToPixel3(direction.worldPosition.x, direction.worldPosition.y);

                RotateUnit(unit, GetAngleBetweenHex(unit.unitHexData, direction));

                // unitIsMoving is set only after the step fields and the rotation are ready, right
                // before the move animation starts.
                unitIsMoving = true;

                PlayUnitAnimation(unit, UnitActionEnum.Move);
            }
        }
    }
}
