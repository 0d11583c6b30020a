/*
 * Runs the map's per-frame game loop. It scrolls the animated fog and ends the turn on its own in
 * AI-only games. It moves the animated unit along `_unitPath` one hex per leg: it checks for first
 * contact on each hex it passes, stops short of a target held by a player it is at war with, and
 * handles boarding and leaving transports when it arrives. When the game is in Battle state it
 * resolves Attack and Bombarde actions, and otherwise it removes a finished explosion. The
 * movement fields (`unitIsMoving`, `unitSelectedForAnimation`, `_unitPath`,
 * `_unitMovingNextIndexPath`, `_unitDestPos`) must already be filled when `unitIsMoving` is true,
 * because each frame reads them. Any exception builds an error report with a saved game, shows a
 * Yes/No box and sets `bGameCrashed`, which stops every later frame.
 */
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Sound;
using DalreLor.Shared.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalreLor.Shared.Hex {
    public partial class HexWorld : MonoBehaviour {
        /// <summary>
        /// Unity calls this once per frame. Each branch does only one frame's share of work, so
        /// movement and battle animations play out over many frames. The whole body sits inside one
        /// try block, so any failure goes to the crash report at the end.
        /// </summary>
        private void Update() // Main Loop
        {
            // The catch block sets this flag. From then on every frame returns here at once, and
            // no game logic runs again.
            if (bGameCrashed)
                return;

            try
            {
                // Handle Animated Fog
                if (worldParam.fogOfWar == HexWorldParam.FogOfWarEnum.AnimatedCloud && Time.time > _fogNextAction) {
                    // Limits the fog update to at most ten steps per second, whatever the frame
                    // rate.
                    _fogNextAction = Time.time + 0.1f;
                    // Each step moves the offset by 0.001 along x. At ten steps a second the
                    // offset grows by 0.01 per second and reaches 1.0 after 100 seconds.
                    _fogOffset.x += 0.001f;
                    fogMaterial.SetTextureOffset("_MainTex", _fogOffset);
                }

                // In AI-only games the turn ends on its own once two seconds have passed since
                // `onlyAIStartTime`. The call happens on every frame in which `isEndOfTurn` is
                // false.
                if (worldParam.onlyAI && !isEndOfTurn && (Time.time - onlyAIStartTime) >= 2) {
                    DoEndOfTurn();
                }

                // While a unit is moving, `_unitDestPos` is the world position of
                // `_unitPath[_unitMovingNextIndexPath]`, the hex it is now heading for. Each frame
                // moves the unit closer; when it reaches that hex, the code below either ends the
                // move or starts the next leg.
                if (unitIsMoving) {
                    // Air units use `_flyingUnitMovingSpeed` and others use `_unitMovingSpeed`.
                    // `MoveTowards` moves at most speed × deltaTime and never passes the target.
                    // For example, a speed of 5 at a deltaTime of 0.02 gives 0.1 units per frame,
                    // and the last step lands exactly on `_unitDestPos`.
                    if (unitSelectedForAnimation.type.dimension == UnitDimensionEnum.Air)
                        unitSelectedForAnimation.unityMainObject.transform.position = Vector3.MoveTowards(unitSelectedForAnimation.unityMainObject.transform.position, _unitDestPos, _flyingUnitMovingSpeed * Time.deltaTime);
                    else
                        unitSelectedForAnimation.unityMainObject.transform.position = Vector3.MoveTowards(unitSelectedForAnimation.unityMainObject.transform.position, _unitDestPos, _unitMovingSpeed * Time.deltaTime);

                    // Pins the child model to its parent's origin, so only the main object carries
                    // the position.
                    unitSelectedForAnimation.unityGameObject.transform.localPosition = Vector3.zero;

                    // The equality test holds because `MoveTowards` returns the target itself once
                    // the target is within one step.
                    if (unitSelectedForAnimation.unityMainObject.transform.position == _unitDestPos) {
                        // If the unit has reached the last hex of the path, the move is finished
                        // here. Otherwise the else branch checks for contact and then starts the
                        // next leg.
                        if (_unitMovingNextIndexPath == _unitPath.Count - 1) {
                            unitIsMoving = false;
                            // The unit is added to a hex's `units` list only now, at the end.
                            // Hexes it passed on the way never list it.
                            HexData hexData = _unitPath[_unitMovingNextIndexPath];
                            unitSelectedForAnimation.position = hexData.worldPosition;
                            unitSelectedForAnimation.unitHexData = hexData;
                            hexData.units.Add(unitSelectedForAnimation);
                            
                            // With animations on, the unit goes back to its idle `Nothing`
                            // animation after moving.
                            if (worldParam.isUnitsAnimated)
                                PlayUnitAnimation(unitSelectedForAnimation, UnitActionEnum.Nothing, null, null);
                            
                            // If the move ran during Battle state, focus goes to the city on the
                            // arrival hex, or else to the next unit that has not yet acted. In any
                            // other state the game returns to World state.
                            if (Global.gameState == Global.GameStateEnum.Battle) {
                                if (hexData.city != null) {
                                    SelectCity(hexData.city);
                                }
                                else {
                                    GoToNextUnitWithoutAction();
                                }
                            }
                            else {
                                Global.gameState = Global.GameStateEnum.World;
                            }

                            // Transport handling depends on dimension. A land unit that ends on
                            // water boards a transport, and a land unit that ends on land leaves
                            // its transport. A non-land unit that carries cargo takes that cargo
                            // along. An air unit without cargo can land on a carrier.
                            if (unitSelectedForAnimation.type.dimension == UnitDimensionEnum.Land) {
                                // A land unit that ends on Lake or Water boards the first unit on
                                // the hex that has the same owner and free room. Free room means
                                // `transportCapacity` > 0 and fewer units carried than the
                                // capacity. For example, a capacity of 3 carrying 2 accepts the
                                // unit; carrying 3 does not.
                                if (hexData.biome == BiomeEnum.Lake || hexData.biome == BiomeEnum.Water) {
                                    for (int i = 0; i < hexData.units.Count; i++) {
                                        Unit unit = hexData.units[i];

                                        if (unit.owner == unitSelectedForAnimation.owner && unit.transportCapacity > 0 && unit.transportedUnits.Count < unit.transportCapacity) {
                                            unit.transportedUnits.Add(unitSelectedForAnimation);
                                            unitSelectedForAnimation.transportedInUnit = unit;

                                            // A boarded unit is hidden and removed from the hex's
                                            // list. The transport then stands for it on the map,
                                            // and the unit can be reached only through
                                            // `transportedUnits`.
                                            unitSelectedForAnimation.unityMainObject.SetActive(false);

                                            // Removing from `hexData.units` inside the loop over
                                            // that list works only because `break` follows at
                                            // once.
                                            hexData.units.Remove(unitSelectedForAnimation);
                                            break;
                                        }
                                    }
                                }
                                else {
                                    // A land unit that ends on dry ground is detached from any
                                    // transport it was in. It stays in the hex's list, where it
                                    // was added above.
                                    if (unitSelectedForAnimation.transportedInUnit != null) {
                                        unitSelectedForAnimation.transportedInUnit.transportedUnits.Remove(unitSelectedForAnimation);
                                        unitSelectedForAnimation.transportedInUnit = null;
                                    }
                                }
                            }
                            else {
                                // A non-land unit that carries cargo calls `MoveUnit` for each
                                // carried unit, with the arrival hex as the destination.
                                if (unitSelectedForAnimation.transportedUnits.Count > 0) {
                                    for (int i = 0; i < unitSelectedForAnimation.transportedUnits.Count; i++) {
                                        MoveUnit(unitSelectedForAnimation.transportedUnits[i], hexData.worldPosition);
                                    }
                                }
                                else {
                                    // An air unit without cargo first leaves any carrier it sat
                                    // in. Then, outside cities, it may land on a carrier on the
                                    // new hex.
                                    if (unitSelectedForAnimation.type.dimension == UnitDimensionEnum.Air) {
                                        // Check if unit have transport
                                        if (unitSelectedForAnimation.transportedInUnit != null) {
                                            // Makes the former carrier's object active again
                                            // before the air unit is removed from its cargo list.
                                            unitSelectedForAnimation.transportedInUnit.unityMainObject.SetActive(true);
                                            unitSelectedForAnimation.transportedInUnit.transportedUnits.Remove(unitSelectedForAnimation);
                                            unitSelectedForAnimation.transportedInUnit = null;
                                        }

                                        // On a city hex the air unit stays listed on the hex.
                                        // Elsewhere it joins the first friendly unit with free
                                        // room that accepts it.
                                        if (hexData.city == null) {
                                            for (int i = 0; i < hexData.units.Count; i++) {
                                                Unit unit = hexData.units[i];

                                                if (unit.owner == unitSelectedForAnimation.owner && unit.transportCapacity > 0 && unit.transportCapacity > unit.transportedUnits.Count) {
                                                    // A transport accepts the unit if its type lists the
                                                    // unit's dimension in `transportUnitDimensions`. The
                                                    // `transportUnitTypes` list is checked only when no
                                                    // dimension matches, and then the unit's own
                                                    // `type.type` must appear in it.
                                                    bool bWorkWithTransport = false;
                                                    for (int j = 0; j < unit.type.transportUnitDimensions.Count; j++) {
                                                        if (unit.type.transportUnitDimensions[j] == unitSelectedForAnimation.type.dimension) {
                                                            bWorkWithTransport = true;
                                                            break;
                                                        }
                                                    }
                                                    if (!bWorkWithTransport) {
                                                        for (int j = 0; j < unit.type.transportUnitTypes.Count; j++) {
                                                            if (unit.type.transportUnitTypes[j] == unitSelectedForAnimation.type.type) {
                                                                bWorkWithTransport = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    
                                                    if (bWorkWithTransport) {
                                                        unit.transportedUnits.Add(unitSelectedForAnimation);
                                                        unitSelectedForAnimation.transportedInUnit = unit;

                                                        // Same hiding as for boats: a unit landed on a
                                                        // carrier is not drawn and leaves the hex list.
                                                        unitSelectedForAnimation.unityMainObject.SetActive(false);

                                                        hexData.units.Remove(unitSelectedForAnimation);
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        // Every air unit that ends a move without cargo loses its
                                        // remaining move points, whether or not it landed on a
                                        // carrier.
                                        unitSelectedForAnimation.currentMovePoints = 0;
                                    }
                                }
                            }

                            // Select Territory
                            if (unitSelectedForAnimation.type.dimension != UnitDimensionEnum.Air) {
                                // After arriving, a non-air unit checks every hex within its
                                // `distanceVisibility` for first contact. A foreign territory
                                // owner, or on hexes without territory the owner of the first unit
                                // listed, whose diplomacy with the mover is still Unknown, is set
                                // to None.
                                List<HexData> hexDatas = instance.GetHexDataInRadius(hexData.worldPosition, unitSelectedForAnimation.distanceVisibility);
                                for (int i = 0; i < hexDatas.Count; i++) {
                                    HexData data = hexDatas[i];
                                    if (data.territory != null) {
                                        if (data.territory.owner != unitSelectedForAnimation.owner) {
                                            PlayerDiplomacy pD = unitSelectedForAnimation.owner.GetPlayerDiplomacy(data.territory.owner);
                                            if (pD.diplomacy == DiplomacyTypeEnum.Unknown) {
                                                unitSelectedForAnimation.owner.SetDiplomacy(data.territory.owner, DiplomacyTypeEnum.None);
                                                
                                                // For the user's player the diplomacy screen opens
                                                // and the state becomes Diplomacy. For other players
                                                // the state becomes World.
                                                if (unitSelectedForAnimation.owner == Global.userPlayer) {
                                                    ShowDiplomacy(Global.userPlayer, data.territory.owner);
                                                    Global.gameState = Global.GameStateEnum.Diplomacy;
                                                }
                                                else {
                                                    Global.gameState = Global.GameStateEnum.World;
                                                }                                                
                                            }
                                        }
                                    }
                                    else if (data.units.Count > 0) {
                                        if (data.units[0].owner != unitSelectedForAnimation.owner) {
                                            PlayerDiplomacy pD = unitSelectedForAnimation.owner.GetPlayerDiplomacy(data.units[0].owner);
                                            if (pD.diplomacy == DiplomacyTypeEnum.Unknown) {
                                                unitSelectedForAnimation.owner.SetDiplomacy(data.units[0].owner, DiplomacyTypeEnum.None);

                                                if (unitSelectedForAnimation.owner == Global.userPlayer) {
                                                    ShowDiplomacy(Global.userPlayer, data.units[0].owner);
                                                    Global.gameState = Global.GameStateEnum.Diplomacy;
                                                }
                                                else {
                                                    Global.gameState = Global.GameStateEnum.World;
                                                }

                                                // Only a contact through a unit ends the scan.
                                                // Territory contacts let it go on to further hexes,
                                                // so one arrival can meet more than one territory
                                                // owner.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // The moved unit is selected again only outside end of turn and while
                            // the diplomacy panel is hidden, so a diplomacy screen opened above
                            // keeps the focus.
                            if (!isEndOfTurn && !diplomacyObject.activeSelf)
                                SelectUnit(unitSelectedForAnimation);

                            // Update minimap
                            miniMapHelper.UpdateBigMap(unitSelectedForAnimation.unitHexData);

                            // Cleared only after the minimap call, which reads this unit's
                            // `unitHexData`.
                            unitSelectedForAnimation = null;

                            // Stops the movement sound if one is playing and clears the handle, so
                            // it is not stopped twice.
                            if (_currentMoveSound != null) {
                                soundManager.StopEffect(_currentMoveSound);
                                _currentMoveSound = null;
                            }
                        }
                        else {
                            // The unit has just reached this hex and is about to leave it, so here
                            // it is the previous hex of the next leg.
                            HexData previousHex = _unitPath[_unitMovingNextIndexPath];

                            // Update minimap
                            miniMapHelper.UpdateBigMap(previousHex);

                            // Check for diplomacy before next try
                            List<HexData> hexDatas = instance.GetHexDataInRadius(previousHex.worldPosition, unitSelectedForAnimation.distanceVisibility);
                            // This is the same first-contact scan as on arrival. Here, though, a
                            // non-air unit that meets a new player stops on `previousHex`: it is
                            // placed and listed there, its action is reset, and diplomacy is
                            // shown. Air units record the contact and keep flying.
                            for (int i = 0; i < hexDatas.Count; i++) {
                                HexData data = hexDatas[i];
                                if (data.territory != null) {
                                    if (data.territory.owner != unitSelectedForAnimation.owner) {
                                        PlayerDiplomacy pD = unitSelectedForAnimation.owner.GetPlayerDiplomacy(data.territory.owner);
                                        if (pD.diplomacy == DiplomacyTypeEnum.Unknown) {
                                            unitSelectedForAnimation.owner.SetDiplomacy(data.territory.owner, DiplomacyTypeEnum.None);

                                            // The unit keeps the move points it has left on this
                                            // path, and only its `currentAction` is reset to None.
                                            if (unitSelectedForAnimation.type.dimension != UnitDimensionEnum.Air) {
                                                unitIsMoving = false;
                                                unitSelectedForAnimation.position = previousHex.worldPosition;
                                                unitSelectedForAnimation.unitHexData = previousHex;
                                                previousHex.units.Add(unitSelectedForAnimation);

                                                if (worldParam.isUnitsAnimated)
                                                    PlayUnitAnimation(unitSelectedForAnimation, UnitActionEnum.Nothing, null, null);
                                                unitSelectedForAnimation.currentAction = UnitActionEnum.None;

                                                if (unitSelectedForAnimation.owner == Global.userPlayer) {
                                                    ShowDiplomacy(Global.userPlayer, data.territory.owner);
                                                    Global.gameState = Global.GameStateEnum.Diplomacy;
                                                }
                                                else {
                                                    Global.gameState = Global.GameStateEnum.World;
                                                }


                                                // Setting the unit to null here tells the check
                                                // below that the move has ended. The `break` leaves
                                                // the scan after the first stop.
                                                unitSelectedForAnimation = null;
                                                break;
                                            }
                                        }
                                    }
                                }
                                else if (data.units.Count > 0) {
                                    if (data.units[0].owner != unitSelectedForAnimation.owner) {
                                        PlayerDiplomacy pD = unitSelectedForAnimation.owner.GetPlayerDiplomacy(data.units[0].owner);
                                        if (pD.diplomacy == DiplomacyTypeEnum.Unknown) {
                                            unitSelectedForAnimation.owner.SetDiplomacy(data.units[0].owner, DiplomacyTypeEnum.None);

                                            if (unitSelectedForAnimation.type.dimension != UnitDimensionEnum.Air) {
                                                unitIsMoving = false;
                                                unitSelectedForAnimation.position = previousHex.worldPosition;
                                                unitSelectedForAnimation.unitHexData = previousHex;
                                                previousHex.units.Add(unitSelectedForAnimation);

                                                if (worldParam.isUnitsAnimated)
                                                    PlayUnitAnimation(unitSelectedForAnimation, UnitActionEnum.Nothing, null, null);
                                                unitSelectedForAnimation.currentAction = UnitActionEnum.None;

                                                if (unitSelectedForAnimation.owner == Global.userPlayer) {
                                                    ShowDiplomacy(Global.userPlayer, data.units[0].owner);
                                                    Global.gameState = Global.GameStateEnum.Diplomacy;
                                                }
                                                else {
                                                    Global.gameState = Global.GameStateEnum.World;
                                                }
                                                
                                                unitSelectedForAnimation = null;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // If the unit is still travelling, the index moves to the next hex.
                            // For example, on a path of four hexes (indices 0 to 3), reaching
                            // index 1 makes index 2 the new target. Reaching index 3 later goes
                            // through the end-of-move branch.
                            if (unitSelectedForAnimation != null) {
                                _unitMovingNextIndexPath++;
                                HexData hexData = _unitPath[_unitMovingNextIndexPath];

                                // Before the unit steps onto its final hex, the code checks
                                // whether that hex holds a city, or else a first-listed unit, of a
                                // player the mover is at War with. In that case the move ends one
                                // hex short, on `previousHex`, and the state goes back to World.
                                if (hexData.worldPosition == unitSelectedForAnimation.targetPosition.Value) {
                                    if (hexData.city != null) {
                                        if (hexData.city.owner != unitSelectedForAnimation.owner) {
                                            if (unitSelectedForAnimation.owner.GetDiplomacy(hexData.city.owner) == DiplomacyTypeEnum.War) {
                                                unitSelectedForAnimation.currentAction = UnitActionEnum.None;
                                                if (worldParam.isUnitsAnimated)
                                                    PlayUnitAnimation(unitSelectedForAnimation, UnitActionEnum.Nothing, null, null);
                                                Global.gameState = Global.GameStateEnum.World;

                                                previousHex.units.Add(unitSelectedForAnimation);
                                                unitSelectedForAnimation.position = previousHex.worldPosition;
                                                unitSelectedForAnimation.unitHexData = previousHex;
                                                unitSelectedForAnimation = null;
                                                unitIsMoving = false;
                                            }
                                        }
                                    }
                                    else if (hexData.units.Count > 0) {
                                        // Only the first unit listed on the hex decides whether
                                        // the hex counts as enemy-held.
                                        if (hexData.units[0].owner != unitSelectedForAnimation.owner) {
                                            if (unitSelectedForAnimation.owner.GetDiplomacy(hexData.units[0].owner) == DiplomacyTypeEnum.War) {
                                                unitSelectedForAnimation.currentAction = UnitActionEnum.None;
                                                if (worldParam.isUnitsAnimated)
                                                    PlayUnitAnimation(unitSelectedForAnimation, UnitActionEnum.Nothing, null, null);
                                                Global.gameState = Global.GameStateEnum.World;

                                                previousHex.units.Add(unitSelectedForAnimation);
                                                unitSelectedForAnimation.position = previousHex.worldPosition;
                                                unitSelectedForAnimation.unitHexData = previousHex;
                                                unitSelectedForAnimation = null;
                                                unitIsMoving = false;
                                            }
                                        }
                                    }

                                }

                                // Sets up the next leg. The new target keeps the unit's current
                                // height. Hexes around it are revealed before the unit arrives,
                                // and the unit turns to face from `previousHex` toward the new
                                // hex.
                                if (unitIsMoving) {
                                    _unitDestPos = HexToPixel3(hexData.worldPosition.x, hexData.worldPosition.y, unitSelectedForAnimation.unityMainObject.transform.position.y);

                                    HexPoint pos = _unitPath[_unitMovingNextIndexPath].worldPosition;
                                    SetMapVisibility(pos.x, pos.y, HexVisibility.Visible, unitSelectedForAnimation.distanceVisibility);

                                    RotateUnit(unitSelectedForAnimation, GetAngleBetweenHex(previousHex, hexData));
                                }
                            }

                            // A unit that halted mid-path must also stop its looping movement sound.
                            if (!unitIsMoving && _currentMoveSound != null) {
                                soundManager.StopEffect(_currentMoveSound);
                                _currentMoveSound = null;
                            }
                        }
                    }
                }
                else {
                    // When no unit is moving and the state is Battle, the chosen action (Attack or
                    // Bombarde) is resolved.
                    if (Global.gameState == Global.GameStateEnum.Battle) {
                        if(_unitActionSelected == UnitActionEnum.Attack) {
                            if (worldParam.isUnitsAnimated) {
                                // `startBattleTime` is set to the current time on every frame.
                                // `Combat` runs only once no weapon effect is in `weaponsPlayed`
                                // and either `endBattleTime` has passed or the attacker's
                                // animation has ended, so earlier animations finish first.
                                startBattleTime = Time.time;
                                if (weaponsPlayed.Count == 0) {
                                    if (startBattleTime >= endBattleTime || !UnitIsPlaying(unitSelected)) {
                                        // After `Combat`, `unitSelected` is taken from
                                        // `unitSelectedForBattle`, and everything below works on
                                        // that unit.
                                        Combat();
                                        unitSelected = unitSelectedForBattle;

                                        // Get the weapon of attacker
                                        WeaponType weapon = GetWeapon(unitSelected.type.weaponType);

                                        // An attacker that survived goes back to the None
                                        // animation. An attacker with no hit points left plays
                                        // nothing here.
                                        if (unitSelected.currentHitPoints > 0) {
                                            PlayUnitAnimation(unitSelected, UnitActionEnum.None, null, null);
                                        }
                                        if (targetBattleUnit != null) {
                                            // An explosion is drawn on the target only when the
                                            // weapon has no `unityObject` of its own.
                                            if (weapon.unityObject == null) {
                                                // Play explosion
                                                Vector3 pos = HexToPixel3(targetBattleUnit.position);
                                                PlayExplosion(unitSelected.type.explosionType, pos);
                                            }

                                            if (targetBattleUnit.currentHitPoints > 0) {
                                                // A surviving defender plays Defend if its current
                                                // action is Defend, and None otherwise.
                                                if (targetBattleUnit.currentAction == UnitActionEnum.Defend) {
                                                    PlayUnitAnimation(targetBattleUnit, UnitActionEnum.Defend, null, null);
                                                }
                                                else {
                                                    PlayUnitAnimation(targetBattleUnit, UnitActionEnum.None, null, null);
                                                }
                                            }
                                        }
                                        else {
                                            if (weapon.unityObject == null) {
                                                // Play explosion
                                                Vector3 pos = HexToPixel3(targetBattleCity.position);
                                                PlayExplosion(unitSelected.type.explosionType, pos);
                                            }
                                        }
                                    
                                        if (!unitIsMoving)
                                            Global.gameState = Global.GameStateEnum.World;

                                        // The attack uses up the unit's turn: move points become 0
                                        // and its action becomes Nothing. Then it is deselected
                                        // and the action panel is hidden.
                                        unitSelected.currentMovePoints = 0;
                                        unitSelected.currentAction = UnitActionEnum.Nothing;
                                        unitSelected = null;

                                        HideUnitActionPanel();
                                        Global.gameState = Global.GameStateEnum.World;
                                    }
                                }
                            }
                            else {
                                // Without animations the attack is resolved in this same frame.
                                // The explosion always plays, and focus goes straight to the next
                                // unit that has not yet acted.
                                Combat();
                                unitSelected = unitSelectedForBattle;
                                if (unitSelected.currentHitPoints > 0) {
                                    PlayUnitAnimation(unitSelected, UnitActionEnum.None, null, null);
                                }

                                if (targetBattleUnit != null) {
                                    // Play explosion
                                    Vector3 pos = HexToPixel3(targetBattleUnit.position);
                                    PlayExplosion(unitSelected.type.explosionType, pos);

                                    if (targetBattleUnit.currentHitPoints > 0) {
                                        if (targetBattleUnit.currentAction == UnitActionEnum.Defend) {
                                            PlayUnitAnimation(targetBattleUnit, UnitActionEnum.Defend, null, null);
                                        }
                                        else {
                                            PlayUnitAnimation(targetBattleUnit, UnitActionEnum.None, null, null);
                                        }
                                    }
                                }
                                else {
                                    // Play explosion
                                    Vector3 pos = HexToPixel3(targetBattleCity.position);
                                    PlayExplosion(unitSelected.type.explosionType, pos);
                                }

                                Global.gameState = Global.GameStateEnum.World;

                                unitSelected.currentMovePoints = 0;
                                unitSelected.currentAction = UnitActionEnum.Nothing;
                                unitSelected = null;

                                HideUnitActionPanel();
                                GoToNextUnitWithoutAction();
                            }
                        }
                        else if (_unitActionSelected == UnitActionEnum.Bombarde) {
                            // With animations, an air unit flies to `_unitDestPos`, strikes, and
                            // flies back over several frames. Other units fire from where they
                            // stand, after the same wait as an attack.
                            if (worldParam.isUnitsAnimated) {
                                if (unitSelected.type.dimension == UnitDimensionEnum.Air) {
                                    unitSelectedForAnimation.unityMainObject.transform.position = Vector3.MoveTowards(unitSelectedForAnimation.unityMainObject.transform.position, _unitDestPos, _flyingUnitMovingSpeed * Time.deltaTime);
                                    unitSelectedForAnimation.unityGameObject.transform.localPosition = Vector3.zero;

                                    // After the line above pins the child model at local zero, its
                                    // position matches the main object's, so either one works for
                                    // this arrival test.
                                    if (unitSelectedForAnimation.unityGameObject.transform.position == _unitDestPos) {
                                        // `unitIsGoingAtHome` tells the two legs apart: it is
                                        // false on the way out and true on the way back to the
                                        // unit's own hex.
                                        if (unitIsGoingAtHome) {
                                            // A unit based in a transport is hidden again when it
                                            // returns.
                                            if (unitSelectedForAnimation.transportedInUnit != null) {
                                                unitSelectedForAnimation.unityMainObject.SetActive(false);
                                            }
                                            unitSelectedForAnimation.currentMovePoints = 0;
                                            unitSelectedForAnimation.currentAction = UnitActionEnum.Nothing;
                                            unitSelected = null;
                                            unitSelectedForAnimation = null;
                                            HideUnitActionPanel();
                                            unitIsGoingAtHome = false;
                                            if (_currentMoveSound != null) {
                                                soundManager.StopEffect(_currentMoveSound);
                                                _currentMoveSound = null;
                                            }

                                            Global.gameState = Global.GameStateEnum.World;

                                            GoToNextUnitWithoutAction();
                                        }
                                        else {
                                            // Play explosion
                                            PlayExplosion(unitSelectedForAnimation.type.explosionType, _unitDestPos);
                                            // The strike happens when the unit arrives over the
                                            // target: the explosion is started there first, and
                                            // then `Combat` runs.
                                            Combat();

                                            // Check if unit is a bomb
                                            if (unitSelectedForAnimation.type.combatType == UnitCombatTypeEnum.Bomb) {
                                                // A bomb is used up in the strike and makes no
                                                // return flight.
                                                DeleteUnit(unitSelected);

                                                unitSelected = null;
                                                unitSelectedForAnimation = null;
                                                HideUnitActionPanel();
                                                Global.gameState = Global.GameStateEnum.World;
                                            }
                                            else {
                                                // The unit's logical position never changed during
                                                // the flight, so its own hex, at its current height,
                                                // is the target of the return leg.
                                                Vector3 worldPosition = HexToPixel3(unitSelected.position.x, unitSelected.position.y, unitSelected.unityMainObject.transform.position.y);

                                                // rotate
                                                RotateUnit(unitSelected, GetAngleBetweenPoint(_unitDestPos, worldPosition));

                                                _unitDestPos = worldPosition;
                                                // On the next frames this same branch runs again,
                                                // this time with the return flag set.
                                                unitIsGoingAtHome = true;
                                            }
                                        }
                                    }
                                }
                                else {
                                    // Bombardment by a non-air unit uses the same wait as an
                                    // animated attack: no weapon effect still playing, and the
                                    // timer ended or the animation finished.
                                    startBattleTime = Time.time;
                                    if (weaponsPlayed.Count == 0) {
                                        if (startBattleTime >= endBattleTime || !UnitIsPlaying(unitSelected)) {
                                            WeaponType weapon = GetWeapon(unitSelected.type.weaponType);
                                            if (weapon.unityObject == null) {
                                                // Play explosion
                                                Vector3 pos = Vector3.zero;
                                                // If neither a target unit nor a target city is set,
                                                // the explosion is placed at `Vector3.zero`.
                                                if (targetBattleUnit != null)
                                                    pos = HexToPixel3(targetBattleUnit.position.x, targetBattleUnit.position.y);
                                                else if (targetBattleCity != null)
                                                    pos = HexToPixel3(targetBattleCity.position.x, targetBattleCity.position.y);
                                                PlayExplosion(unitSelected.type.explosionType, pos);
                                            }

                                            Combat();

                                            // The unit from `unitSelectedForBattle` plays None and
                                            // has its action set to Nothing. Then its move points
                                            // are set to 0 before it is deselected.
                                            unitSelected = unitSelectedForBattle;
                                            PlayUnitAnimation(unitSelected, UnitActionEnum.None, null, null);

                                            unitSelected.currentAction = UnitActionEnum.Nothing;

                                            Global.gameState = Global.GameStateEnum.World;

                                            unitSelected.currentMovePoints = 0;
                                            unitSelected = null;

                                            HideUnitActionPanel();
                                        }
                                    }
                                }
                            }
                            else {
                                // Without animations, bombardment is resolved at once and uses up
                                // the movement points; a bomb is used up, as after its flight above.
                                Combat();
                                unitSelected = unitSelectedForBattle;
                                if (unitSelected.type.combatType == UnitCombatTypeEnum.Bomb)
                                    DeleteUnit(unitSelected);

                                Global.gameState = Global.GameStateEnum.World;

                                unitSelected.currentMovePoints = 0;
                                unitSelected.currentAction = UnitActionEnum.Nothing;
                                unitSelected = null;

                                HideUnitActionPanel();
                                GoToNextUnitWithoutAction();
                            }
                        }
                    }
                    else {
                        // Outside battle, with no unit moving, a stored explosion whose particle
                        // system has stopped is destroyed, and the field is cleared.
                        if(explosionSelected != null && explosionSelected.isStopped) {
                            Destroy(explosionSelected.gameObject);
                            explosionSelected = null;
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Builds the crash report: the exception message and stack trace, the operating
                // system, the game version and the ids of the current selections.
                ErrorLogAPI errorLog = new ErrorLogAPI();
                errorLog.message = ex.Message;
                errorLog.stackTrace = ex.StackTrace;
                errorLog.platform = SystemInfo.operatingSystem;
                errorLog.method = "Update";
                errorLog.className = "HexWorld";
                errorLog.version = Global.version;
                // Selection ids are added only for selections that exist, so a null unit or city
                // adds no id.
                if (unitSelected != null)
                    errorLog.unitSelected = unitSelected.id;
                if (citySelected != null)
                    errorLog.citySelected = citySelected.id;

                // The last-selected fields are copied into the report as they stand.
                errorLog.lastCitySelected = lastCitySelected;
                errorLog.lastUnitSelected = lastUnitSelected;
                errorLog.lastTargetCitySelected = lastTargetCitySelected;
                errorLog.lastTargetUnitSelected = lastTargetUnitSelected;

                // Save game to send...
                string name = Global.savedGameError + Guid.NewGuid().ToString() + ".myciv";
                // The save file name is `Global.savedGameError`, a new GUID and `.myciv`, so each
                // crash writes its own file. The saved content is read back from the returned path
                // into the report.
                string path = SaveGame(name, "CrashedGame", FilePlaceEnum.Local);
                errorLog.savedGame = GetSavedGameContent(path);

                // The report is kept in `Global.errorLog`. The Yes and No buttons of the input box
                // are wired to `sendErrorLogConfirmed` and `sendErrorLogCanceled`.
                Global.errorLog = errorLog;

                // `AddListener` adds one more handler on each call. After a crash, `Update` stops
                // at the top of every later frame, so this point is not reached again.
                inputBoxHelper.btnYes.onClick.AddListener(instance.sendErrorLogConfirmed);
                instance.inputBoxHelper.btnNo.onClick.AddListener(instance.sendErrorLogCanceled);

                instance.ShowInputBox(instance.translationManager.GetTranslation("GameCrashed"), false, UIInputBoxHelper.InputBoxTypeEnum.YesNo, string.Empty);

                // The flag is set last, after the report is built and the box is shown. From the
                // next frame on, `Update` returns at once.
                bGameCrashed = true;
            }
        }

        /// <summary>
        /// Looks up the explosion type and returns without doing anything if it is unknown or has
        /// no `unityExplosion` prefab. Otherwise it creates a new copy, places it, plays its
        /// particle system and plays the optional sound. The copy is not stored here, so the
        /// cleanup in `Update` handles only `explosionSelected`.
        /// </summary>
        public void PlayExplosion(ExplosionTypeEnum type, Vector3 position) {
            ExplosionType explosion = GetExplosion(type);

            if (explosion == null)
                return;

            if (explosion.unityExplosion == null)
                return;

            GameObject explosionObject = GameObject.Instantiate(explosion.unityExplosion);
            // Keeps the prefab's own height and takes x and z from the given position. For
            // example, a position of (3, 0, 5) with a prefab height of 0.5 places the copy at (3,
            // 0.5, 5).
            position.y = explosionObject.transform.position.y;
            explosionObject.transform.position = position;
            // The particle system is taken from the copy's root object. It is played after the
            // object is activated.
            ParticleSystem system = explosionObject.GetComponent<ParticleSystem>();
            explosionObject.SetActive(true);
            system.Play();

            if (!string.IsNullOrEmpty(explosion.sound))
                soundManager.PlayEffect(explosion.sound);
        }

        /// <summary>
        /// Multiplies `startSize` by `scale` for every particle system in the object and its
        /// children that has a `ParticleSystemRenderer`. The change adds up across calls: a size of
        /// 0.5 scaled by 2 twice becomes 2.
        /// </summary>
        void ScaleParticle(float scale, GameObject particleObject) {
            ParticleSystem[] particleSystems = particleObject.GetComponentsInChildren<ParticleSystem>();
            foreach(ParticleSystem particle in particleSystems) {
                ParticleSystemRenderer renderer = particle.GetComponent<ParticleSystemRenderer>();
                // Unity's object test is false when the component is missing, so systems without a
                // renderer keep their size.
                if (renderer) {
                    renderer.GetComponent<ParticleSystem>().startSize *= scale;
                }
            }
        }
    }
}
