/*
 * Runs one end of turn as a Unity coroutine, yielding frames so that camera moves, unit walks and
 * combat animations can play between steps. It first advances the human player's standing orders:
 * moving along paths, finishing improvements, and counting idle and defending turns. Then, for
 * each AI player, it runs diplomacy and refreshes tacticals, and drives that player's units
 * through a per-unit action state machine that moves, embarks, disembarks, attacks or bombards
 * until move points are spent. It ends the game when the human player has no units and no cities
 * (unless the world is AI-only). Otherwise it resets movement, runs the human cities and turns the
 * cities and units hit this pass into notifications, then handles trade, resources, the turn
 * counter, the map and an autosave. Shared fields such as isEndOfTurn, unitIsMoving,
 * lstUnitsNoAction and _attackedUnits carry state between this pass and other HexWorld members.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DalreLor.Shared.Hex.Pathfinding;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Game;
using DalreLor.MyCiv;
using DalreLor.Shared.UI;

namespace DalreLor.Shared.Hex
{
    public partial class HexWorld : MonoBehaviour
    {
        /// <summary>
        /// The pass spans many frames, because every yield of WaitForEndOfFrame returns control to
        /// Unity until the current frame ends. Code elsewhere that runs in the meantime therefore
        /// sees a turn that is only half done, and isEndOfTurn is the flag raised for that window.
        /// The local lists of attacked cities and units live only for this pass and become
        /// notifications near its end.
        /// </summary>
        private IEnumerator EndOfTurn_New()
        {
            // Stays raised through the unit phases and the notification building, and is lowered
            // just before resources are updated for the new turn.
            isEndOfTurn = true;

            // Statistics go out when the turn number is a multiple of 100, for example on turns
            // 100 and 200. With integer modulo, turn 0 also matches.
            if (MyCiv.Global.turnNumber % 100 == 0)
            {
                SendPlayerStatistics();
            }
            // Human-owned units and cities hit by AI attacks or bombardments are gathered here. A
            // Contains check adds each one only once. They become destroyed, captured or attacked
            // notifications after every AI player has acted.
            List<Unit> unitsNotifications = new List<Unit>();
            List<City> citiesNotifications = new List<City>();
            // Rebuilt on every pass. Human units that end the first loop with no action are added,
            // and Alert units woken by nearby enemies are added later. Dead or destroyed entries
            // are removed before the no-action notification is raised.
            lstUnitsNoAction.Clear();

            // The previous turn's notification window is hidden and emptied first, so that only
            // entries created by this pass appear when the window reopens at the end.
            HideNotificationWindow();
            ClearNotificationWindow();

            // First phase: the human player's standing orders. An index loop is used instead of
            // foreach because a finished WorkBoat is deleted from this list during the loop. The
            // index is then stepped back so the unit that slid into the freed slot is not skipped.
            for (int u = 0; u < Global.userPlayer.units.Count; u++)
            {
                Unit unit = Global.userPlayer.units[u];

                // Only the actions listed here advance by themselves at end of turn. A human unit
                // in any other action, such as None or Sentry, passes through this switch
                // unchanged, and only the no-action check after it applies.
                switch (unit.currentAction)
                {
                    case UnitActionEnum.Move:
                        // A Move order with no target, or whose target is the unit's own hex, is
                        // finished. It is cleared to None so the unit is reported as waiting for
                        // orders.
                        if (!unit.targetPosition.HasValue)
                        {
                            unit.currentAction = UnitActionEnum.None;
                        }
                        else if (unit.targetPosition.Value == unit.position)
                        {
                            unit.currentAction = UnitActionEnum.None;
                        }
                        else if (unit.currentMovePoints > 0)
                        {
                            // Only attempted while move points remain, so a unit with none keeps
                            // its Move order for a later turn. The path comes from the owning
                            // player, and a null result means no route exists, so the order is
                            // dropped.
                            List<HexData> path = unit.owner.GetUnitPath(unit);
                            if (path == null)
                            {
                                unit.currentAction = UnitActionEnum.None;
                            }
                            else
                            {
                                // The camera glides toward the moving unit, with 0.1f passed to
                                // the helper, so the player can follow each automatic human move.
                                _camHelper.MovePositionToGameObjectSlowly(unit.unityMainObject, 0.1f);

                                // Walks the path one hex at a time. The move-point test at the top
                                // of each step relies on currentMovePoints being lowered by the
                                // movement code, because this loop never changes it. Once the
                                // points reach zero, the rest of the path waits for a later turn.
                                foreach (HexData hex in path)
                                {
                                    // Checked before each step, so a unit whose points are
                                    // exhausted does not start another step even if the target is
                                    // one hex away.
                                    if (unit.currentMovePoints <= 0)
                                    {
                                        break;
                                    }
                                    // Only on the final hex: a city, or a unit stack, of a player
                                    // this unit is at war with stops the walk before the unit
                                    // enters, and the order is cleared. Human units therefore
                                    // never start a fight by finishing a Move. For a unit stack,
                                    // only the first unit's owner is checked.
                                    if (hex.worldPosition == unit.targetPosition.Value)
                                    {
                                        if (hex.city != null)
                                        {
                                            if (hex.city.owner != unit.owner && unit.owner.GetDiplomacy(hex.city.owner) == DiplomacyTypeEnum.War)
                                            {
                                                unit.currentAction = UnitActionEnum.None;
                                                break;
                                            }
                                        }
                                        else if (hex.units.Count > 0 && hex.units[0].owner != unit.owner && unit.owner.GetDiplomacy(hex.units[0].owner) == DiplomacyTypeEnum.War)
                                        {
                                            unit.currentAction = UnitActionEnum.None;
                                            break;
                                        }

                                    }

                                    // MoveUnitToHex starts the animated move, and the coroutine
                                    // then waits frame by frame until unitIsMoving drops. This
                                    // keeps the next step from beginning while the previous one is
                                    // still animating. Afterwards, the map around the new hex is
                                    // made visible out to the unit's visibility distance.
                                    MoveUnitToHex(unit, hex);
                                    do
                                    {
                                        yield return new WaitForEndOfFrame();
                                    } while (unitIsMoving);
                                    SetMapVisibility(hex.worldPosition.x, hex.worldPosition.y, HexVisibility.Visible, unit.distanceVisibility);
                                }
                                // If move points ran out before arrival, the Move order stays in
                                // place and resumes at the next end of turn. Only arrival clears
                                // it.
                                if (unit.position == unit.targetPosition.Value)
                                {
                                    unit.currentAction = UnitActionEnum.None;
                                }
                            }
                        }
                        break;
                    // Improvements count down once per end of turn and finish on the pass where
                    // the counter reaches exactly zero. For example, a counter of 3 completes at
                    // the third end of turn after the order.
                    case UnitActionEnum.Improve:
                        unit.turnsForEndingAction--;
                        if (unit.turnsForEndingAction == 0)
                        {
                            // Roads and railroads are requested as terrain improvements but are
                            // placed through the urban improvement path. Every other improvement
                            // type goes through PlaceTerrainImprovement at the unit's position.
                            if (unit.improvement == TerrainImprovementTypeEnum.Roads)
                            {
                                PlaceUrbanImprovement(unit.position, UrbanImprovementTypeEnum.Roads);
                            }
                            else if (unit.improvement == TerrainImprovementTypeEnum.Railroads)
                            {
                                PlaceUrbanImprovement(unit.position, UrbanImprovementTypeEnum.Railroads);
                            }
                            else
                            {
                                PlaceTerrainImprovement(unit.position, unit.improvement);
                            }
                            // Once the improvement is placed, the worker is freed. Its action goes
                            // back to None, so it is listed as waiting for orders, and its
                            // improvement type is cleared.
                            unit.currentAction = UnitActionEnum.None;
                            unit.improvement = TerrainImprovementTypeEnum.None;
                            // A human worker that finishes plays the Nothing animation, while AI
                            // workers use None. Either animation plays only when unit animation is
                            // enabled in worldParam.
                            if (worldParam.isUnitsAnimated)
                            {
                                PlayUnitAnimation(unit, UnitActionEnum.Nothing);
                            }
                            // A WorkBoat is consumed by the improvement it builds. Deleting it
                            // removes it from the list being iterated, so the index is stepped
                            // back to keep the next unit from being skipped.
                            if (unit.type.type == UnitTypeEnum.WorkBoat)
                            {
                                DeleteUnit(unit);
                                u--;
                            }
                        }
                        // Working counts as activity, so the idle counter restarts on every
                        // Improve turn, whether or not the work finished.
                        unit.nbTurnDoingNothing = 0;
                        break;
                    // Doing nothing heals only from the second idle turn onward. A fresh unit has
                    // counter 0, so its first Nothing turn only raises the counter to 1, and
                    // healing starts on the second turn. The action is then reset to None, so the
                    // unit comes back as waiting for orders.
                    case UnitActionEnum.Nothing:
                        if (unit.nbTurnDoingNothing > 0)
                        {
                            unit.HealItSelf();
                        }
                        unit.nbTurnDoingNothing++;
                        unit.currentAction = UnitActionEnum.None;
                        break;
                    // Alert healing also reads the idle counter, which this case leaves unchanged.
                    // The defending counter rises and is capped at 2, for example 0, 1, 2, 2. An
                    // Alert unit keeps its action, and is woken near the end of this pass if an
                    // enemy at war comes close.
                    case UnitActionEnum.Alert:
                        if (unit.nbTurnDoingNothing > 0)
                        {
                            unit.HealItSelf();
                        }
                        unit.nbTurnDefending++;
                        if (unit.nbTurnDefending > 2)
                        {
                            unit.nbTurnDefending = 2;
                        }
                        break;
                    // Defending heals from the second consecutive defending turn. That turn is
                    // tracked by the defending counter, which here has no cap, unlike under Alert.
                    // Defending also resets the idle counter.
                    case UnitActionEnum.Defend:
                        if (unit.nbTurnDefending > 0)
                        {
                            unit.HealItSelf();
                        }
                        unit.nbTurnDefending++;
                        unit.nbTurnDoingNothing = 0;
                        break;
                    // Rest heals like Nothing from the second consecutive turn, but keeps the Rest
                    // action, so the unit goes on resting without asking for new orders.
                    case UnitActionEnum.Rest:
                        if (unit.nbTurnDoingNothing > 0)
                        {
                            unit.HealItSelf();
                        }
                        unit.nbTurnDoingNothing++;
                        break;
                }
                // Only units standing on the map are reported as waiting. A unit aboard a
                // transport is skipped even when its action is None.
                if (unit.transportedInUnit == null && unit.currentAction == UnitActionEnum.None)
                {
                    lstUnitsNoAction.Add(unit);
                }
            }

            // The waiting message is shown, and one frame is yielded so the text is on screen
            // before the AI phase starts its work.
            ShowWaitingMessage(translationManager.GetTranslation("AI is playing, please wait ..."));
            yield return new WaitForEndOfFrame();

            // Second phase: each AI player in turn. Index 0 is skipped because the diplomacy code
            // below handles it as the human player. When an eliminated player is deleted, the
            // index is stepped back so the next player is not skipped.
            for (int p = 1; p < Global.players.Count; p++)
            {
                Player player = Global.players[p];
                // gestion de la diplomatie avec le joueur 0 (humain)
                player.DoEndOfTurn();
                // Each AI player looks at every player, including itself and the human at index 0.
                // First it talks diplomacy with known players, then it makes sure every war it is
                // in has an attack plan.
                for (int op = 0; op < Global.players.Count; op++)
                {
                    Player otherPlayer = Global.players[op];
                    // The relationship record from player toward otherPlayer. Its
                    // lastCommunication, lastProposition, lastPropositionResult and nbSame are
                    // updated in place below.
                    PlayerDiplomacy dipl = player.GetPlayerDiplomacy(otherPlayer);

                    if (op == 0)
                    {
                        // Players still Unknown to each other exchange no propositions. During AI
                        // moves, first contact is made when territories or cities come into sight.
                        if (dipl.diplomacy != DiplomacyTypeEnum.Unknown)
                        {
                            // A null result from DiplomacyAnalyse means there is nothing to
                            // propose this turn.
                            PlayersDiplomacyProposition prop = player.DiplomacyAnalyse(otherPlayer);
                            if (prop != null)
                            {
                                // A proposition is worth showing to the human when either side
                                // gains more than one point, or when a treaty is attached. For
                                // example, points of 1 and 1 with no treaty only refresh
                                // lastCommunication.
                                if (prop.player1.point > 1 || prop.player2.point > 1 || prop.player1.treaty != null)
                                {
                                    // The coroutine waits while the diplomacy window stays open,
                                    // so the whole AI phase pauses until the human answers.
                                    ShowDiplomacy(prop);
                                    while (diplomacyObject.activeSelf)
                                    {
                                        yield return new WaitForEndOfFrame();
                                    }
                                }
                                else
                                {
                                    dipl.lastCommunication = MyCiv.Global.turnNumber;
                                }
                            }
                        }
                    }
                    else if (otherPlayer != player)
                    {
                        // gestion de la diplomatie avec les IA
                        if (dipl.diplomacy != DiplomacyTypeEnum.Unknown)
                        {
                            PlayersDiplomacyProposition prop = player.DiplomacyAnalyse(otherPlayer);
                            if (prop != null)
                            {
                                // Between AI players the same worth test applies. The other AI
                                // answers immediately through ReceiveDiplomacyProposition, and an
                                // accepted proposition is applied at once.
                                if (prop.player1.point > 1 || prop.player2.point > 1 || prop.player1.treaty != null)
                                {
                                    DiplomacyPropositionResult result = otherPlayer.ReceiveDiplomacyProposition(prop);
                                    if (result.result == true)
                                    {
                                        AcceptDiplomacyProposition(prop, result);
                                    }
                                    // Every AI-to-AI exchange is recorded: the turn of contact,
                                    // the proposition, and the answer that the next exchange will
                                    // be compared against.
                                    dipl.lastCommunication = MyCiv.Global.turnNumber;
                                    dipl.lastProposition = prop;
                                    // nbSame counts how many answers in a row matched the previous
                                    // one. Starting from 0 after a change, the second, third and
                                    // fourth refusals raise it to 1, 2 and 3. The threat test
                                    // below therefore first fires on the fourth refusal in a row.
                                    if (dipl.lastPropositionResult.result == result.result)
                                    {
                                        dipl.nbSame++;
                                    }
                                    else
                                    {
                                        dipl.nbSame = 0;
                                    }
                                    dipl.lastPropositionResult = result;
                                    // After repeated refusals, an AI that is more than twice as
                                    // strong, in army power or in overall power, plans an attack.
                                    // For example, army power 41 against 20 qualifies because 41 >
                                    // 40, while exactly 40 does not.
                                    if (dipl.nbSame >= 3 && !result.result)
                                    {
                                        int otherPower = otherPlayer.GetPower();
                                        int otherArmyPower = otherPlayer.GetArmyPower();
                                        int myPower = player.GetPower();
                                        int myArmyPower = player.GetArmyPower();
                                        if (myArmyPower > (otherArmyPower * 2) || myPower > (otherPower * 2)) // attack
                                        {
                                            player.PrepareAttack(otherPlayer, 20);
                                        }
                                    }
                                    // Any refused proposition cools a Friend relationship down to
                                    // None, whatever the length of the refusal streak.
                                    if (!result.result && dipl.diplomacy == DiplomacyTypeEnum.Friend)
                                    {
                                        player.SetDiplomacy(otherPlayer, DiplomacyTypeEnum.None);
                                    }

                                }
                                else
                                {
                                    dipl.lastCommunication = MyCiv.Global.turnNumber;
                                }
                            }
                        }
                    }

                    // if at war, attack enemy (even if it's the human player...)
                    if (dipl.diplomacy == DiplomacyTypeEnum.War)
                    {
                        // At war, an attack is prepared only if none of this player's tacticals
                        // already aims at that enemy. A tactical's target player is the owner of
                        // its target city, or the owner of its target unit when there is no city.
                        // This avoids calling PrepareAttack again each turn while a tactical
                        // against the enemy exists.
                        bool tacticalFound = false;
                        for (int t = 0; t < player.tacticals.Count; t++)
                        {
                            Tactical tac = player.tacticals[t];
                            Player targetPlayer = tac.targetCity != null ? tac.targetCity.owner : tac.targetUnit.owner;
                            if (targetPlayer == otherPlayer)
                            {
                                tacticalFound = true;
                                break;
                            }
                        }
                        if (!tacticalFound)
                        {
                            // Attacks are planned against the human player as well as against
                            // other AIs.
                            player.PrepareAttack(otherPlayer, 20);
                        }
                    }
                } // end player loop
                // A frame is yielded between diplomacy and the tactical check, and again before
                // units move, so the screen can refresh during long AI turns.
                yield return new WaitForEndOfFrame();
                // gestion des unités de l'ia
                player.CheckTacticals();
                yield return new WaitForEndOfFrame();
                // Marks the start of this player's unit phase. Together with the wait loop after
                // the units, it makes each AI player take at least about 100 milliseconds of
                // wall-clock time from this point.
                DateTime startTime = DateTime.Now;
                DateTime currentTime = DateTime.Now;

                // Third step for each AI player: every unit is updated and moved. An index loop is
                // used again, because units can be deleted mid-loop (finished WorkBoats, or units
                // killed in combat), and the index is stepped back after each deletion.
                for (int u = 0; u < player.units.Count; u++)
                {
                    Unit unit = player.units[u];
                    // A unit aboard a transport acts only once its carrier has reached its target.
                    // If the carrier has no target, or is still travelling, the passenger is
                    // skipped for this turn. Its move points are not refilled either, since the
                    // refill happens at the end of this loop body.
                    if (unit.transportedInUnit != null)
                    {
                        if (unit.transportedInUnit.targetPosition != null)
                        {
                            if (unit.transportedInUnit.position != unit.transportedInUnit.targetPosition.Value)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }

                    // A target unit that no longer appears in its owner's unit list is treated as
                    // gone and forgotten. A live target is chased by copying its current position
                    // into targetPosition. This is skipped during embark and disembark, where
                    // targetUnit is the transport partner and targetPosition is a coast hex that
                    // must not be overwritten.
                    if (unit.targetUnit != null)
                    {
                        if (!unit.targetUnit.owner.units.Contains(unit.targetUnit))
                        {
                            unit.targetUnit = null;
                        }
                        else if (unit.currentAction != UnitActionEnum.GoForEmbark && unit.currentAction != UnitActionEnum.GoForDesembark)
                        {
                            if (unit.targetUnit.position != unit.targetPosition)
                            {
                                unit.targetPosition = unit.targetUnit.position;
                            }
                        }
                    }
                    // In the same way, a target city that is no longer in its recorded owner's
                    // city list is dropped.
                    if (unit.targetCity != null)
                    {
                        if (!unit.targetCity.owner.cities.Contains(unit.targetCity))
                        {
                            unit.targetCity = null;
                        }
                    }

                    // Per-type checks before acting. Worker, WorkBoat, Caravan and CargoShip are
                    // left alone here. Any other unit outside a tactical that still holds a target
                    // is given a fresh action.
                    switch (unit.type.type)
                    {
                        case UnitTypeEnum.Settler:
                            // settler pas d'emplacement trouvé, on passe son tour
                            if (unit.currentAction == UnitActionEnum.Move && unit.nbTimesFindingNoPlace > 3)
                            {
                                // A settler that failed to find a site more than three times stops
                                // its Move and idles, which feeds the stuck handling further down.
                                unit.currentAction = UnitActionEnum.Nothing;
                            }

                            break;
                        case UnitTypeEnum.Worker:
                        case UnitTypeEnum.WorkBoat:
                        case UnitTypeEnum.Caravan:
                        case UnitTypeEnum.CargoShip:
                            break;
                        default:
                            if (unit.tactical == null)
                            {
                                if (unit.targetCity != null || unit.targetUnit != null)
                                {
                                    // Embark, disembark and wait-on-transport flows keep their
                                    // targets, because there targetUnit and targetPosition
                                    // describe the transport pairing rather than an enemy.
                                    if (unit.currentAction != UnitActionEnum.GoForEmbark && unit.currentAction != UnitActionEnum.GoForDesembark && unit.currentAction != UnitActionEnum.WaitOnUnit)
                                    {
                                        unit.targetCity = null;
                                        unit.targetPosition = null;
                                        unit.targetUnit = null;
                                        // Targets are cleared before UnitChooseNextAction, so the
                                        // new choice starts from an empty state instead of chasing
                                        // the old target.
                                        player.UnitChooseNextAction(unit);
                                    }
                                }
                            }
                            break;
                    }
                    // AI improvements count down as they do for the human player. On completion,
                    // the hex's terrainImprovement is also set, using a resource-specific
                    // improvement when the hex has a resource. UpdateNumbers is then called on the
                    // hex's territory when the hex has one.
                    if (unit.currentAction == UnitActionEnum.Improve)
                    {
                        unit.turnsForEndingAction--;
                        if (unit.turnsForEndingAction == 0)
                        {
                            if (unit.improvement == TerrainImprovementTypeEnum.Roads)
                            {
                                PlaceUrbanImprovement(unit.position, UrbanImprovementTypeEnum.Roads);
                            }
                            else if (unit.improvement == TerrainImprovementTypeEnum.Railroads)
                            {
                                PlaceUrbanImprovement(unit.position, UrbanImprovementTypeEnum.Railroads);
                            }
                            else
                            {
                                PlaceTerrainImprovement(unit.position, unit.improvement);
                            }
                            if (unit.unitHexData.resourceType != ResourceTypeEnum.None)
                            {
                                unit.unitHexData.terrainImprovement = GetTerrainImprovementTypeWithResource(unit.improvement, unit.unitHexData.resourceType);
                            }
                            else
                            {
                                unit.unitHexData.terrainImprovement = GetTerrainImprovement(unit.improvement);
                            }

                            unit.currentAction = UnitActionEnum.None;
                            unit.improvement = TerrainImprovementTypeEnum.None;
                            if (worldParam.isUnitsAnimated)
                            {
                                PlayUnitAnimation(unit, UnitActionEnum.None);
                            }
                            if (unit.unitHexData.territory != null)
                            {
                                unit.unitHexData.territory.UpdateNumbers();
                            }
                            // A spent WorkBoat is deleted. Stepping the index back and continuing
                            // skips the rest of the body, including the move-point refill, for a
                            // unit that is no longer in the list.
                            if (unit.type.type == UnitTypeEnum.WorkBoat)
                            {
                                DeleteUnit(unit);
                                u--;
                                continue;
                            }
                        }
                        // Any Improve turn resets the idle counter, so a working unit never
                        // reaches the stuck threshold below.
                        unit.nbTurnDoingNothing = 0;
                    }
                    else if (unit.currentAction == UnitActionEnum.Nothing)
                    {
                        // Each Nothing turn raises the idle counter and hands the unit back to
                        // action selection through None.
                        unit.nbTurnDoingNothing++;
                        unit.currentAction = UnitActionEnum.None;

                        // A unit idle for more than three turns, or one that failed to find a
                        // place more than three times, is treated as stuck. For example, the
                        // fourth consecutive Nothing turn raises the counter to 4 and triggers
                        // this. Only settlers get a remedy: being carried by sea.
                        if (unit.nbTurnDoingNothing > 3 || unit.nbTimesFindingNoPlace > 3) // no action found
                        {
                            switch (unit.type.type)
                            {
                                // Picks the nearest own naval unit that can carry passengers and
                                // is not busy attacking, bombarding, defending or in an embark
                                // flow. Distances are compared with a strict less-than, so among
                                // equally near ships the first one in the unit list wins.
                                case UnitTypeEnum.Settler:
                                    Unit navalUnitSelected = null;
                                    int distance = 0;
                                    for (int n = 0; n < player.units.Count; n++)
                                    {
                                        Unit navalUnit = player.units[n];
                                        if (navalUnit.type.dimension == UnitDimensionEnum.Naval && navalUnit.transportCapacity > 0 && navalUnit.currentAction != UnitActionEnum.Attack && navalUnit.currentAction != UnitActionEnum.Bombarde && navalUnit.currentAction != UnitActionEnum.Defend && navalUnit.currentAction != UnitActionEnum.GoForEmbark && navalUnit.currentAction != UnitActionEnum.GoForDesembark)
                                        {
                                            if (navalUnitSelected == null)
                                            {
                                                navalUnitSelected = navalUnit;
                                                distance = unit.position.DistanceTo(navalUnit.position);
                                            }
                                            else
                                            {
                                                int distance2 = unit.position.DistanceTo(navalUnit.position);
                                                if (distance2 < distance)
                                                {
                                                    distance = distance2;
                                                    navalUnitSelected = navalUnit;
                                                }
                                            }
                                        }
                                    }
                                    // Without a free ship, own cities within radius 10 are tried
                                    // in list order. A city must be at ocean distance 1, on the
                                    // settler's map and not under attack. The first city that ends
                                    // up building a naval unit becomes the settler's embark point.
                                    if (navalUnitSelected == null) // no navalUnit found => recruit new navalUnit
                                    {
                                        List<HexData> hexes = GetHexDataInRadius(unit.position, 10);
                                        for (int h = 0; h < hexes.Count; h++)
                                        {
                                            HexData hex = hexes[h];
                                            if (hex.city != null && hex.city.owner == player && hex.city.distanceToOcean == 1 && hex.map == unit.unitHexData.map && !hex.city.isAttacked)
                                            {
                                                // A city building something flagged unique in
                                                // civilization or unique in world is left alone. Any
                                                // other building is replaced through
                                                // ConstructMostEquilibratedUnit with the Naval
                                                // dimension.
                                                if (hex.city.constructType == ConstructTypeEnum.Building)
                                                {
                                                    if (hex.city.buildingInConstruction.isUniqueInCivilization || hex.city.buildingInConstruction.isUniqueInWorld)
                                                    {

                                                    }
                                                    else
                                                    {
                                                        player.ConstructMostEquilibratedUnit(hex.city, UnitDimensionEnum.Naval);
                                                        // The settler commits only if a naval unit really
                                                        // ended up in production. Its break leaves the hex
                                                        // loop, so at most one city is chosen.
                                                        if (hex.city.unitInConstruction != null && hex.city.unitInConstruction.dimension == UnitDimensionEnum.Naval)
                                                        {
                                                            unit.currentAction = UnitActionEnum.GoForEmbark;
                                                            unit.targetCity = hex.city;
                                                            unit.targetPosition = hex.city.position;
                                                            break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // A city building nothing, or building a non-naval
                                                    // unit, is switched to a naval unit. A city already
                                                    // building a naval unit keeps its current
                                                    // production.
                                                    if (hex.city.constructType == ConstructTypeEnum.None)
                                                    {
                                                        player.ConstructMostEquilibratedUnit(hex.city, UnitDimensionEnum.Naval);
                                                    }
                                                    else if (hex.city.unitInConstruction.dimension != UnitDimensionEnum.Naval)
                                                    {
                                                        player.ConstructMostEquilibratedUnit(hex.city, UnitDimensionEnum.Naval);
                                                    }
                                                    if (hex.city.unitInConstruction != null && hex.city.unitInConstruction.dimension == UnitDimensionEnum.Naval)
                                                    {
                                                        unit.currentAction = UnitActionEnum.GoForEmbark;
                                                        unit.targetCity = hex.city;
                                                        unit.targetPosition = hex.city.position;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                    }
                                    else // navalUnit found
                                    {
                                        // With a ship available, two coast paths are computed: by
                                        // water from the ship toward the settler, and by land from
                                        // the settler toward the ship. The last hex of each path
                                        // becomes that unit's meeting point. Each unit also
                                        // records the other as targetUnit, which the WaitOnUnit
                                        // and GoForEmbark cases use to find their partner.
                                        HexPath<HexData> path = HexPathFinder.FindWaterPathToNearestCoast(navalUnitSelected.unitHexData, unit.unitHexData, navalUnitSelected);
                                        if (path != null)
                                        {
                                            List<HexData> navalPath = path.GetPath();
                                            UpdateWaterPathToNearestCoast(navalPath);
                                            path = HexPathFinder.FindLandPathToNearestCoast(unit.unitHexData, navalUnitSelected.unitHexData, unit);
                                            if (path != null)
                                            {
                                                List<HexData> landPath = path.GetPath();
                                                UpdateLandPathToNearestCoast(landPath);
                                                // Both paths must still contain at least one hex
                                                // after the Update helpers have processed them.
                                                // Otherwise neither unit gets an embark order, and
                                                // the settler stays stuck for another turn.
                                                if (landPath.Count > 0 && navalPath.Count > 0)
                                                {
                                                    navalUnitSelected.currentAction = UnitActionEnum.GoForEmbark;
                                                    navalUnitSelected.targetPosition = navalPath[navalPath.Count - 1].worldPosition;
                                                    navalUnitSelected.targetUnit = unit;
                                                    unit.currentAction = UnitActionEnum.GoForEmbark;
                                                    unit.targetPosition = landPath[landPath.Count - 1].worldPosition;
                                                    unit.targetUnit = navalUnitSelected;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // Stuck Workers and WorkBoats get no remedy here. Their action is
                                // None, so they simply choose a new action just below.
                                case UnitTypeEnum.Worker:
                                    break;
                                case UnitTypeEnum.WorkBoat:
                                    break;
                            }
                        }
                    }
                    // Any unit left with None by the steps above picks a new action before the
                    // action loop starts.
                    if (unit.currentAction == UnitActionEnum.None)
                    {
                        player.UnitChooseNextAction(unit);
                    }

                    // Counts iterations of the action loop below. Each iteration handles one
                    // action, and an action may hand over to another in the same turn, for example
                    // Attack to Move or Move to Bombarde. After ten iterations the loop is forced
                    // to stop.
                    int loop = 0;
                    // plusieurs fois le while, si le unit n'arrive pas à detecter un prochain mouvement pas ex...
                    while (unit.currentMovePoints > 0)
                    {
                        // The loop runs while move points remain. Each case must spend the points,
                        // set them to zero or switch to another action; otherwise the next
                        // iteration handles the same state again, until the cap is reached.
                        switch (unit.currentAction)
                        {
                            // WaitOnUnit has two sides: a ground unit waiting for a ship, and a
                            // naval unit holding its settler until a landing place is found.
                            case UnitActionEnum.WaitOnUnit:
                                if (unit.type.dimension == UnitDimensionEnum.Ground)
                                {
                                    // The code treats the first hex returned by GetHexDataInRadius
                                    // as the unit's own hex. So hexes[0] is where it stands, and
                                    // the other entries are its neighbours.
                                    List<HexData> hexes = GetHexDataInRadius(unit.position, 1);
                                    bool isTransported = false;
                                    // With a partner ship, only an adjacent shallow-ocean hex
                                    // holding that very ship counts. If the ship has free
                                    // capacity, the unit steps aboard through GoForEmbark. A full
                                    // ship breaks the pairing on both sides and returns both units
                                    // to None.
                                    if (unit.targetUnit != null)
                                    {
                                        for (int h = 0; h < hexes.Count; h++)
                                        {
                                            HexData hex = hexes[h];
                                            if (hex.biome == BiomeEnum.OceanShallow && hex.units.Count > 0)
                                            {
                                                for (int nu = 0; nu < hex.units.Count; nu++)
                                                {
                                                    Unit navalUnit = hex.units[nu];
                                                    if (navalUnit.owner == unit.owner && navalUnit == unit.targetUnit)
                                                    {
                                                        // Free capacity is transportCapacity minus the
                                                        // passengers already aboard. For example, capacity 2
                                                        // with one unit aboard leaves 1.
                                                        int freeCapacity = navalUnit.transportCapacity - navalUnit.transportedUnits.Count;
                                                        if (freeCapacity > 0)
                                                        {
                                                            unit.currentAction = UnitActionEnum.GoForEmbark;
                                                            unit.targetUnit = navalUnit;
                                                            unit.targetPosition = navalUnit.position;
                                                            isTransported = true;
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            unit.currentAction = UnitActionEnum.None;
                                                            unit.targetUnit = null;
                                                            navalUnit.currentAction = UnitActionEnum.None;
                                                            navalUnit.targetUnit = null;
                                                            isTransported = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (isTransported)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        // The partner is not adjacent but is also waiting, so the
                                        // ship is sent once more toward the coast next to this
                                        // unit. If no water path exists, or the processed path is
                                        // empty, both units fall back to Nothing.
                                        if (!isTransported && unit.targetUnit.currentAction == UnitActionEnum.WaitOnUnit)
                                        {
                                            Unit navalUnit = unit.targetUnit;
                                            HexPath<HexData> hexPath = HexPathFinder.FindWaterPathToNearestCoast(navalUnit.unitHexData, unit.unitHexData, navalUnit);
                                            if (hexPath != null)
                                            {
                                                List<HexData> path = hexPath.GetPath();
                                                UpdateWaterPathToNearestCoast(path);
                                                if (path.Count > 0)
                                                {
                                                    navalUnit.targetPosition = path[path.Count - 1].worldPosition;
                                                    navalUnit.currentAction = UnitActionEnum.GoForEmbark;
                                                }
                                                else
                                                {
                                                    unit.currentAction = UnitActionEnum.Nothing;
                                                    navalUnit.currentAction = UnitActionEnum.Nothing;
                                                }
                                            }
                                            else
                                            {
                                                unit.currentAction = UnitActionEnum.Nothing;
                                                navalUnit.currentAction = UnitActionEnum.Nothing;
                                            }
                                        }
                                    }
                                    else if (hexes[0].city != null)
                                    {
                                        // Without a partner, a ground unit standing in a city
                                        // boards the first own naval unit there that has room.
                                        // Boarding adds the unit to the ship's passengers, links
                                        // it through transportedInUnit and hides its game object.
                                        HexData hex = hexes[0];
                                        if (hex.units.Count > 0)
                                        {
                                            for (int nu = 0; nu < hex.units.Count; nu++)
                                            {
                                                Unit navalUnit = hex.units[nu];
                                                if (navalUnit.owner == unit.owner && navalUnit.type.dimension == UnitDimensionEnum.Naval)
                                                {
                                                    int freeCapacity = navalUnit.transportCapacity - navalUnit.transportedUnits.Count;
                                                    if (freeCapacity > 0)
                                                    {
                                                        navalUnit.transportedUnits.Add(unit);
                                                        unit.transportedInUnit = navalUnit;
                                                        unit.unityMainObject.SetActive(false);
                                                        isTransported = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (isTransported)
                                            {
                                                // While aboard, the unit is removed from the hex's
                                                // unit list. It returns to the map only when it
                                                // disembarks.
                                                unit.unitHexData.units.Remove(unit);
                                                // From here the flag is reused to mean that a
                                                // settler found a destination, so it is cleared
                                                // after boarding.
                                                isTransported = false;
                                                unit.currentMovePoints = 0f;
                                                unit.currentAction = UnitActionEnum.Nothing;
                                                // A settler aboard plans where to land. currentMap
                                                // is taken from the first non-ocean neighbour, which
                                                // is the map the settler is leaving. Land hexes from
                                                // GetHexDataInRadius with 10 and 25 that lie on
                                                // another map and outside any territory are tried in
                                                // order. The search stops at the first one for which
                                                // FindBestPlaceForSettler returns a hex the ship can
                                                // reach by water.
                                                if (unit.type.type == UnitTypeEnum.Settler)
                                                {
                                                    // recherche des cases plus loins pour embarquer
                                                    hexes = GetHexDataInRadius(unit.position, 1);
                                                    HexMap currentMap = null;
                                                    for (int h = 0; h < hexes.Count; h++)
                                                    {
                                                        if (hexes[h].biome != BiomeEnum.OceanShallow)
                                                        {
                                                            currentMap = hexes[h].map;
                                                            break;
                                                        }
                                                    }
                                                    hexes = GetHexDataInRadius(unit.position, 10, 25);
                                                    for (int h = 0; h < hexes.Count; h++)
                                                    {
                                                        hex = hexes[h];
                                                        if (hex.map != currentMap && hex.biome != BiomeEnum.OceanShallow && hex.territory == null)
                                                        {
                                                            HexData buildHex = unit.owner.FindBestPlaceForSettler(hex.worldPosition, 1, true);
                                                            if (buildHex != null)
                                                            {
                                                                // The path is computed for the carrier, from the
                                                                // carrier's own hex, because the ship is the one
                                                                // that moves.
                                                                HexPath<HexData> hexPath = HexPathFinder.FindWaterPathToNearestCoast(unit.transportedInUnit.unitHexData, buildHex, unit.transportedInUnit);
                                                                if (hexPath != null)
                                                                {
                                                                    List<HexData> path = hexPath.GetPath();
                                                                    // The first hex of the water path is dropped before
                                                                    // processing, since the code treats it as the ship's
                                                                    // current hex. If anything remains, the ship goes
                                                                    // into GoForDesembark toward the last hex, and the
                                                                    // settler keeps the build hex as its own target.
                                                                    path.RemoveAt(0);
                                                                    UpdateWaterPathToNearestCoast(path);
                                                                    if (path.Count > 0)
                                                                    {
                                                                        unit.targetPosition = buildHex.worldPosition;
                                                                        unit.transportedInUnit.currentAction = UnitActionEnum.GoForDesembark;
                                                                        unit.transportedInUnit.targetPosition = path[path.Count - 1].worldPosition;
                                                                        isTransported = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                // This break leaves the switch, not the action loop.
                                                // The move points were set to zero on boarding, so
                                                // the while condition then ends the loop for this
                                                // unit.
                                                break;
                                            }
                                        }
                                    }
                                    // Last resort for a waiting ground unit: any adjacent own ship
                                    // that is itself waiting and has room, whether or not it is
                                    // the partner. The unit then walks aboard on the next
                                    // iteration through GoForEmbark.
                                    if (!isTransported)
                                    {
                                        for (int h = 0; h < hexes.Count; h++)
                                        {
                                            HexData hex = hexes[h];
                                            if (hex.biome == BiomeEnum.OceanShallow && hex.units.Count > 0)
                                            {
                                                for (int nu = 0; nu < hex.units.Count; nu++)
                                                {
                                                    Unit navalUnit = hex.units[nu];
                                                    if (navalUnit.owner == unit.owner && navalUnit.currentAction == UnitActionEnum.WaitOnUnit)
                                                    {
                                                        int freeCapacity = navalUnit.transportCapacity - navalUnit.transportedUnits.Count;
                                                        if (freeCapacity > 0)
                                                        {
                                                            unit.currentAction = UnitActionEnum.GoForEmbark;
                                                            unit.targetUnit = navalUnit;
                                                            unit.targetPosition = navalUnit.position;
                                                            isTransported = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (isTransported)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // Nothing was found, so the ground unit waits in place for the
                                    // rest of the turn.
                                    if (!isTransported)
                                    {
                                        unit.currentMovePoints = 0;
                                    }
                                }
                                else
                                {
                                    // A ship in WaitOnUnit that already carries its settler
                                    // partner looks for a landing place the same way a boarding
                                    // settler does. The differences are that it calls
                                    // FindBestPlaceForSettler with 5 instead of 1, and does not
                                    // exclude hexes inside a territory. On success, the settler
                                    // gets the build hex as its target, and the ship goes into
                                    // GoForDesembark toward the last water hex.
                                    if (unit.type.dimension == UnitDimensionEnum.Naval && unit.targetUnit != null && unit.transportedUnits.Contains(unit.targetUnit) && unit.targetUnit.type.type == UnitTypeEnum.Settler)
                                    {
                                        List<HexData> hexes = GetHexDataInRadius(unit.position, 1);
                                        HexMap currentMap = null;
                                        for (int h = 0; h < hexes.Count; h++)
                                        {
                                            if (hexes[h].biome != BiomeEnum.OceanShallow)
                                            {
                                                currentMap = hexes[h].map;
                                                break;
                                            }
                                        }
                                        hexes = GetHexDataInRadius(unit.position, 10, 25);
                                        for (int h = 0; h < hexes.Count; h++)
                                        {
                                            HexData hex = hexes[h];
                                            if (hex.map != currentMap && hex.biome != BiomeEnum.OceanShallow)
                                            {
                                                HexData buildHex = unit.owner.FindBestPlaceForSettler(hex.worldPosition, 5, true);
                                                if (buildHex != null)
                                                {
                                                    // update aussi le désembarquement
                                                    HexPath<HexData> hexPath = HexPathFinder.FindWaterPathToNearestCoast(unit.unitHexData, buildHex, unit);
                                                    if (hexPath != null)
                                                    {
                                                        List<HexData> path = hexPath.GetPath();
                                                        UpdateWaterPathToNearestCoast(path);
                                                        if (path.Count > 0)
                                                        {
                                                            unit.targetUnit.targetPosition = buildHex.worldPosition;
                                                            unit.currentAction = UnitActionEnum.GoForDesembark;
                                                            unit.targetPosition = path[path.Count - 1].worldPosition;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            // A unit still working spends the rest of its turn. The countdown
                            // itself happens once per turn, before this loop.
                            case UnitActionEnum.Improve:
                                unit.currentMovePoints = 0;
                                break;
                            // Sentry outside a tactical just picks a new action. Inside a
                            // tactical, nearby hexes are scanned with the unit's own hex at index
                            // 0 skipped. Ranged units scan within rangedAttackDistance and switch
                            // to Bombarde; others scan within 2 and switch to Attack.
                            case UnitActionEnum.Sentry:
                                if (unit.tactical == null)
                                {
                                    player.UnitChooseNextAction(unit);
                                }
                                else
                                {
                                    if (unit.rangedAttackDistance > 0)
                                    {
                                        List<HexData> hexes = GetHexDataInRadius(unit.position, unit.rangedAttackDistance);
                                        for (int h = 1; h < hexes.Count; h++)
                                        {
                                            HexData hex = hexes[h];
                                            if (hex.units.Count > 0)
                                            {
                                                // A hex with units is judged by its first unit's
                                                // owner, and an empty hex by its city's owner. The
                                                // first hex belonging to a player at war becomes the
                                                // target. For a unit stack, GetBestDefendingUnit
                                                // picks which unit receives the strike.
                                                if (player.GetDiplomacy(hex.units[0].owner) == DiplomacyTypeEnum.War)
                                                {
                                                    unit.currentAction = UnitActionEnum.Bombarde;
                                                    unit.targetUnit = hex.GetBestDefendingUnit(unit);
                                                    break;
                                                }
                                            }
                                            else if (hex.city != null)
                                            {
                                                if (player.GetDiplomacy(hex.city.owner) == DiplomacyTypeEnum.War)
                                                {
                                                    unit.currentAction = UnitActionEnum.Bombarde;
                                                    unit.targetCity = hex.city;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        List<HexData> hexes = GetHexDataInRadius(unit.position, 2);
                                        for (int h = 1; h < hexes.Count; h++)
                                        {
                                            HexData hex = hexes[h];
                                            if (hex.units.Count > 0)
                                            {
                                                if (player.GetDiplomacy(hex.units[0].owner) == DiplomacyTypeEnum.War)
                                                {
                                                    unit.currentAction = UnitActionEnum.Attack;
                                                    unit.targetUnit = hex.GetBestDefendingUnit(unit);
                                                    break;
                                                }
                                            }
                                            else if (hex.city != null)
                                            {
                                                if (player.GetDiplomacy(hex.city.owner) == DiplomacyTypeEnum.War)
                                                {
                                                    unit.currentAction = UnitActionEnum.Attack;
                                                    unit.targetCity = hex.city;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // With no enemy in reach, the unit stays on guard and ends its
                                    // turn.
                                    if (unit.currentAction == UnitActionEnum.Sentry)
                                    {
                                        unit.currentMovePoints = 0;
                                    }
                                }
                                break;
                            // Nothing ends the unit's turn immediately.
                            case UnitActionEnum.Nothing:
                                unit.currentMovePoints = 0;
                                break;
                            // None asks the player to act for the unit. If that leaves Nothing,
                            // the turn ends; if the action is still None, a new action is chosen
                            // so the next iteration has something to do.
                            case UnitActionEnum.None:
                                player.DoUnitAction(unit);
                                if (unit.currentAction == UnitActionEnum.Nothing)
                                {
                                    unit.currentMovePoints = 0;
                                }
                                else if (unit.currentAction == UnitActionEnum.None)
                                {
                                    player.UnitChooseNextAction(unit);
                                }
                                break;
                            // The movement-type actions share this case. Defend is included
                            // because a defender first walks to its target hex and only guards
                            // once it is there.
                            case UnitActionEnum.Move:
                            case UnitActionEnum.Defend:
                            case UnitActionEnum.GoForEmbark:
                            case UnitActionEnum.GoForDesembark:
                                if (unit.currentAction == UnitActionEnum.Defend)
                                {
                                    // On its guard hex, a defender heals 2 hit points. If it is
                                    // still below its maximum, its turn ends. Once it reaches or
                                    // passes the maximum, hit points are capped: for example, 9 of
                                    // 10 goes to 11 and back to 10. A capped defender with no city
                                    // to guard then chooses a new action and keeps its move
                                    // points.
                                    if (unit.targetPosition == unit.position)
                                    {
                                        unit.currentHitPoints += 2;
                                        if (unit.currentHitPoints > unit.hitPoints)
                                        {
                                            unit.currentHitPoints = unit.hitPoints;
                                            if (unit.targetCity == null)
                                            {
                                                unit.owner.UnitChooseNextAction(unit);
                                            }
                                        }
                                        else
                                        {
                                            unit.currentMovePoints = 0;
                                        }
                                        break;
                                    }
                                }
                                // A ship heading to pick up a ground unit recomputes its water
                                // path toward that unit on every iteration, so it follows a
                                // partner that is still walking. No path, or an empty one, cancels
                                // the pairing: the ground unit is set to Nothing and the ship's
                                // targets are cleared.
                                if (unit.currentAction == UnitActionEnum.GoForEmbark && unit.type.dimension == UnitDimensionEnum.Naval)
                                {
                                    if (unit.targetUnit != null)
                                    {
                                        HexPath<HexData> path = HexPathFinder.FindWaterPathToNearestCoast(unit.unitHexData, unit.targetUnit.unitHexData, unit);
                                        if (path != null)
                                        {
                                            List<HexData> navalPath = path.GetPath();
                                            UpdateWaterPathToNearestCoast(navalPath);
                                            if (navalPath.Count > 0)
                                            {
                                                unit.targetPosition = navalPath[navalPath.Count - 1].worldPosition;
                                            }
                                            else
                                            {
                                                unit.targetUnit.currentAction = UnitActionEnum.Nothing;
                                                unit.targetUnit = null;
                                                unit.targetPosition = null;
                                                unit.currentAction = UnitActionEnum.Nothing;
                                                break;
                                            }

                                        }
                                        else
                                        {
                                            unit.targetUnit.currentAction = UnitActionEnum.Nothing;
                                            unit.targetUnit = null;
                                            unit.targetPosition = null;
                                            unit.currentAction = UnitActionEnum.Nothing;
                                            break;
                                        }
                                        // A partner with no hit points left is abandoned by
                                        // clearing every target. The null target position then
                                        // turns this ship's action to None just below.
                                        if (unit.targetUnit.currentHitPoints <= 0)
                                        {
                                            unit.targetPosition = null;
                                            unit.targetCity = null;
                                            unit.targetUnit = null;
                                        }
                                    }
                                    else if (unit.targetUnit == null && unit.unitHexData.city != null)
                                    {
                                        // A ship in GoForEmbark with no partner, standing in a
                                        // city, makes sure that city builds a naval unit instead
                                        // of another kind of unit.
                                        City cityForEmbark = unit.unitHexData.city;
                                        if (cityForEmbark.unitInConstruction != null && cityForEmbark.unitInConstruction.dimension != UnitDimensionEnum.Naval)
                                        {
                                            unit.owner.ConstructMostEquilibratedUnit(cityForEmbark, UnitDimensionEnum.Naval);
                                        }
                                    }

                                }
                                // Without a target position there is nothing to walk toward, so
                                // the unit goes back to None.
                                if (unit.targetPosition == null)
                                {
                                    unit.currentAction = UnitActionEnum.None;
                                }
                                else if (unit.targetPosition.Value == unit.position)
                                {
                                    // Arrival in an embark flow. A ship starts waiting for its
                                    // passenger and ends its turn. A ground unit looks for the
                                    // next land leg toward the coast: a non-empty leg retargets it
                                    // to the leg's last hex, and an empty one switches it to
                                    // WaitOnUnit.
                                    if (unit.currentAction == UnitActionEnum.GoForEmbark)
                                    {
                                        if (unit.type.dimension == UnitDimensionEnum.Naval)
                                        {
                                            unit.currentAction = UnitActionEnum.WaitOnUnit;
                                            unit.currentMovePoints = 0;
                                        }
                                        else
                                        {
                                            // The target position is the coast hex chosen earlier.
                                            // A fresh land path toward it is requested from where
                                            // the unit now stands.
                                            HexData targetHex = GetHexData(unit.targetPosition.Value);
                                            HexPath<HexData> path = HexPathFinder.FindLandPathToNearestCoast(unit.unitHexData, targetHex, unit);
                                            if (path != null)
                                            {
                                                List<HexData> landPath = path.GetPath();
                                                UpdateWaterPathToNearestCoast(landPath);
                                                if (landPath.Count > 0)
                                                {
                                                    unit.targetPosition = landPath[landPath.Count - 1].worldPosition;
                                                }
                                                else
                                                {
                                                    unit.currentAction = UnitActionEnum.WaitOnUnit;
                                                }
                                            }
                                        }
                                    }
                                    else if (unit.currentAction == UnitActionEnum.GoForDesembark)
                                    {
                                        // Arrival in a disembark flow. An empty ship simply stops.
                                        // A loaded ship orders each ground passenger to disembark
                                        // and ends its own turn; the passengers move off when the
                                        // unit loop reaches them, this turn or the next.
                                        if (unit.transportedUnits.Count == 0)
                                        {
                                            unit.currentAction = UnitActionEnum.Nothing;
                                            unit.targetPosition = null;
                                        }
                                        else
                                        {
                                            for (int nu = 0; nu < unit.transportedUnits.Count; nu++)
                                            {
                                                Unit transUnit = unit.transportedUnits[nu];
                                                if (transUnit.type.dimension == UnitDimensionEnum.Ground)
                                                {
                                                    transUnit.currentAction = UnitActionEnum.GoForDesembark;
                                                }
                                            }
                                            unit.currentMovePoints = 0;
                                        }
                                    }
                                    else
                                    {
                                        // Arrival for a plain Move. Outside a tactical, the unit
                                        // is reset and the player acts for it at once. Inside a
                                        // tactical, the unit takes the tactical's action.
                                        if (unit.tactical == null)
                                        {
                                            unit.currentAction = UnitActionEnum.None;
                                            player.DoUnitAction(unit);
                                        }
                                        else
                                        {
                                            unit.currentAction = unit.tactical.action;
                                        }
                                    }
                                }
                                else if (unit.currentMovePoints > 0)
                                {
                                    // Path building. A ground unit that is disembarking or
                                    // embarking advances one hex per iteration: the code treats
                                    // path[0] as its current hex and keeps only path[1]. All other
                                    // movement uses the owner's GetUnitPath.
                                    List<HexData> path = null;
                                    if (unit.currentAction == UnitActionEnum.GoForDesembark && unit.type.dimension == UnitDimensionEnum.Ground)
                                    {
                                        // A disembarking passenger is routed from its carrier's
                                        // hex toward its target. As soon as a next hex exists, the
                                        // unit leaves the ship: it is removed from the carrier's
                                        // passengers, unlinked and made visible again before it
                                        // steps ashore.
                                        HexPath<HexData> hexPath = HexPathFinder.FindWaterPathToNearestCoast(unit.transportedInUnit.unitHexData, GetHexData(unit.targetPosition.Value), unit.transportedInUnit);
                                        if (hexPath != null)
                                        {
                                            path = hexPath.GetPath();
                                            // A path of one hex holds only the starting hex, so
                                            // there is no step to take and the path is dropped.
                                            if (path.Count > 1)
                                            {
                                                path = new List<HexData>() { path[1] };
                                                unit.transportedInUnit.transportedUnits.Remove(unit);
                                                unit.transportedInUnit = null;
                                                unit.unityMainObject.SetActive(true);
                                            }
                                            else
                                            {
                                                path = null;
                                            }
                                        }
                                        else
                                        {
                                            path = null;
                                        }
                                    }
                                    else if (unit.currentAction == UnitActionEnum.GoForEmbark && unit.type.dimension == UnitDimensionEnum.Ground)
                                    {
                                        // Embarking walks one land hex per iteration toward the
                                        // chosen coast hex, trimmed to one step in the same way.
                                        HexPath<HexData> hexPath = HexPathFinder.FindLandPathToNearestCoast(unit.unitHexData, GetHexData(unit.targetPosition.Value), unit);
                                        if (hexPath != null)
                                        {
                                            path = hexPath.GetPath();
                                            if (path.Count > 1)
                                            {
                                                path = new List<HexData>() { path[1] };
                                            }
                                            else
                                            {
                                                path = null;
                                            }
                                        }
                                        else
                                        {
                                            path = null;
                                        }
                                    }
                                    else
                                    {
                                        path = unit.owner.GetUnitPath(unit);
                                    }

                                    // When there is no path, a unit outside a tactical chooses a
                                    // new action, and a fresh path is tried if that action is
                                    // again a movement action. If there is still no path, the unit
                                    // gets Nothing and its turn ends. A path found by this retry
                                    // is not walked here; the walk happens on the next iteration
                                    // of the action loop.
                                    if (path == null)
                                    {
                                        if (unit.tactical == null)
                                        {
                                            player.UnitChooseNextAction(unit);
                                            if (unit.currentAction == UnitActionEnum.Move || unit.currentAction == UnitActionEnum.Defend || unit.currentAction == UnitActionEnum.GoForEmbark || unit.currentAction == UnitActionEnum.GoForDesembark)
                                            {
                                                path = unit.owner.GetUnitPath(unit);
                                                if (path == null)
                                                {
                                                    unit.currentAction = UnitActionEnum.Nothing;
                                                    unit.currentMovePoints = 0;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // remove unit tactical :
                                            HexPath<HexData> directPath = HexPathFinder.FindPath(unit.unitHexData, unit.tactical.targetCity != null ? unit.tactical.targetCity.cityHexData : unit.tactical.targetUnit.unitHexData);
                                            // A tactical unit that cannot find a path leaves its
                                            // tactical. The tactical's currentPower drops by the
                                            // larger of the unit's rangedAttack and attack, for
                                            // example 6 for attack 4 and ranged 6, and the unit is
                                            // removed from the tactical's units list.
                                            if (HexPathFinder.PathTraverseOcean(directPath) == true)
                                            {
                                                unit.tactical.currentPower -= unit.rangedAttack > unit.attack ? unit.rangedAttack : unit.attack;
                                                unit.tactical.units.Remove(unit);
                                                unit.tactical = null;
                                            }
                                            else
                                            {
                                                unit.tactical.currentPower -= unit.rangedAttack > unit.attack ? unit.rangedAttack : unit.attack;
                                                unit.tactical.units.Remove(unit);
                                                unit.tactical = null;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // mouvement
                                        if (unit.unitHexData.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                        {
                                            // The camera follows an AI unit only when the unit's
                                            // hex is visible to the player and enemy actions are
                                            // set to be shown.
                                            _camHelper.MovePositionToGameObject(unit.unityMainObject);
                                        }
                                        // Each step first checks that the action is still a
                                        // movement action. The surroundings scan at the end of a
                                        // step can switch the unit to Attack or Bombarde, and the
                                        // next step then stops the walk.
                                        foreach (HexData hex in path)
                                        {
                                            if (unit.currentAction == UnitActionEnum.Move ||
                                                unit.currentAction == UnitActionEnum.Defend ||
                                                unit.currentAction == UnitActionEnum.GoForEmbark ||
                                                unit.currentAction == UnitActionEnum.GoForDesembark)
                                            {
                                                // Steps stop as soon as move points are used up,
                                                // leaving the rest of the route for a later turn.
                                                if (unit.currentMovePoints <= 0)
                                                {
                                                    break;
                                                }
                                                // On the step onto the target hex, a unit outside a
                                                // tactical stops short of a hostile city or unit
                                                // stack at war. Its action becomes None, so the next
                                                // iteration picks an attack. Inside a tactical, the
                                                // tactical's action takes over at that point, and
                                                // the unit does not enter the hex.
                                                if (hex.worldPosition == unit.targetPosition.Value)
                                                {
                                                    if (unit.tactical == null)
                                                    {
                                                        if (hex.city != null)
                                                        {
                                                            if (hex.city.owner != unit.owner && unit.owner.GetDiplomacy(hex.city.owner) == DiplomacyTypeEnum.War)
                                                            {
                                                                unit.currentAction = UnitActionEnum.None;
                                                                break;
                                                            }
                                                        }
                                                        else if (hex.units.Count > 0 && hex.units[0].owner != unit.owner && unit.owner.GetDiplomacy(hex.units[0].owner) == DiplomacyTypeEnum.War)
                                                        {
                                                            unit.currentAction = UnitActionEnum.None;
                                                            break;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        unit.currentAction = unit.tactical.action;
                                                        break;
                                                    }
                                                }
                                                // Moves of a visible unit are animated and awaited
                                                // frame by frame. Hidden moves pass true as the
                                                // third argument to MoveUnitToHex and do not wait.
                                                if (unit.unitHexData.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                                {
                                                    MoveUnitToHex(unit, hex);
                                                    do
                                                    {
                                                        yield return new WaitForEndOfFrame();
                                                    } while (unitIsMoving);
                                                }
                                                else
                                                {
                                                    MoveUnitToHex(unit, hex, true);
                                                }


                                                // Passengers travel with their carrier: each one is
                                                // moved to the same hex after every step, so its
                                                // position stays in step with the ship's.
                                                if (unit.transportedUnits.Count > 0)
                                                {
                                                    for (int tu = 0; tu < unit.transportedUnits.Count; tu++)
                                                    {
                                                        MoveUnit(unit.transportedUnits[tu], hex.worldPosition);
                                                    }
                                                }

                                                // A ground unit that has just stepped ashore ends
                                                // its turn, and its idle and no-place counters
                                                // restart. A settler that has landed therefore
                                                // starts fresh against the stuck thresholds.
                                                if (unit.type.dimension == UnitDimensionEnum.Ground)
                                                {
                                                    if (unit.currentAction == UnitActionEnum.GoForDesembark)
                                                    {
                                                        unit.currentMovePoints = 0;
                                                        unit.nbTurnDoingNothing = 0;
                                                        unit.nbTimesFindingNoPlace = 0;
                                                    }
                                                    // A ground unit stepping onto shallow ocean or a
                                                    // lake boards the first own unit on that hex with
                                                    // free capacity. It is hidden and removed from the
                                                    // hex, and a settler plans its landing the same way
                                                    // as when boarding in a city. The unit ends as None
                                                    // with no move points, and the walk stops.
                                                    if (hex.biome == BiomeEnum.OceanShallow || hex.biome == BiomeEnum.Lake)
                                                    {
                                                        // recherche d'un navire pour embarquer ???
                                                        bool hasEmbarked = false;
                                                        // Any own unit on the water hex with spare capacity
                                                        // is accepted; its dimension is not checked.
                                                        for (int nu = 0; nu < hex.units.Count; nu++)
                                                        {
                                                            Unit navalUnit = hex.units[nu];
                                                            if (navalUnit.owner == unit.owner)
                                                            {
                                                                int freeCapacity = navalUnit.transportCapacity - navalUnit.transportedUnits.Count;
                                                                if (freeCapacity > 0)
                                                                {
                                                                    unit.currentAction = UnitActionEnum.Nothing;
                                                                    unit.currentMovePoints = 0;
                                                                    navalUnit.transportedUnits.Add(unit);
                                                                    unit.transportedInUnit = navalUnit;
                                                                    unit.unityMainObject.SetActive(false);
                                                                    hasEmbarked = true;
                                                                    break;
                                                                }
                                                            }
                                                        }

                                                        if (hasEmbarked)
                                                        {
                                                            // The boarded unit is taken out of the water hex's
                                                            // list, so it no longer counts as standing there.
                                                            hex.units.Remove(unit);
                                                            if (unit.type.type == UnitTypeEnum.Settler)
                                                            {
                                                                // recherche des cases plus loins pour embarquer
                                                                List<HexData> hexes = GetHexDataInRadius(unit.position, 1);
                                                                HexMap currentMap = null;
                                                                for (int h = 0; h < hexes.Count; h++)
                                                                {
                                                                    if (hexes[h].biome != BiomeEnum.OceanShallow)
                                                                    {
                                                                        currentMap = hexes[h].map;
                                                                        break;
                                                                    }
                                                                }
                                                                hexes = GetHexDataInRadius(unit.position, 10, 25);
                                                                for (int h = 0; h < hexes.Count; h++)
                                                                {
                                                                    HexData newHex = hexes[h];
                                                                    if (newHex.map != currentMap && newHex.biome != BiomeEnum.OceanShallow && newHex.territory == null)
                                                                    {
                                                                        HexData buildHex = unit.owner.FindBestPlaceForSettler(newHex.worldPosition, 1, true);
                                                                        if (buildHex != null)
                                                                        {
                                                                            HexPath<HexData> hexPath = HexPathFinder.FindWaterPathToNearestCoast(unit.transportedInUnit.unitHexData, buildHex, unit.transportedInUnit);
                                                                            if (hexPath != null)
                                                                            {
                                                                                List<HexData> newPath = hexPath.GetPath();
                                                                                newPath.RemoveAt(0);
                                                                                UpdateWaterPathToNearestCoast(newPath);
                                                                                if (newPath.Count > 0)
                                                                                {
                                                                                    unit.targetPosition = buildHex.worldPosition;
                                                                                    unit.transportedInUnit.currentAction = UnitActionEnum.GoForDesembark;
                                                                                    unit.transportedInUnit.targetPosition = newPath[newPath.Count - 1].worldPosition;
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            unit.currentAction = UnitActionEnum.None;
                                                            unit.currentMovePoints = 0;
                                                            break;
                                                        }
                                                    }
                                                }

                                                // vérifier la diplo des cases autours et aussi echange de diplo...
                                                List<HexData> aroundHexes = GetHexDataInRadius(unit.position, unit.distanceVisibility);
                                                // After every step, the area within the unit's
                                                // visibility distance is scanned. A territory, or a
                                                // city that is not the target, of a player still
                                                // Unknown sets that relationship to None. A break
                                                // inside this scan leaves only the scan, not the
                                                // walk.
                                                for (int h = 0; h < aroundHexes.Count; h++) // distance de visibilité
                                                {
                                                    HexData ah = aroundHexes[h];

                                                    if (ah.territory != null)
                                                    {
                                                        if (ah.territory.owner != unit.owner)
                                                        {
                                                            PlayerDiplomacy dip = unit.owner.GetPlayerDiplomacy(ah.territory.owner);
                                                            if (dip.diplomacy == DiplomacyTypeEnum.Unknown)
                                                            {
                                                                unit.owner.SetDiplomacy(ah.territory.owner, DiplomacyTypeEnum.None);
                                                            }
                                                        }

                                                    }
                                                    if (ah.units.Count > 0)
                                                    {
                                                        // A hex with units is judged by its first unit's
                                                        // owner. The target checks then search the whole
                                                        // stack for the unit being chased.
                                                        if (ah.units[0].owner != unit.owner)
                                                        {
                                                            // A unit chasing a target during Move switches to
                                                            // Bombarde when the target is within
                                                            // rangedAttackDistance, or to Attack when the target
                                                            // is adjacent.
                                                            if (unit.targetUnit != null && unit.currentAction == UnitActionEnum.Move)
                                                            {
                                                                if (unit.rangedAttack > 0)
                                                                {
                                                                    bool isTargetable = false;
                                                                    for (int u2 = 0; u2 < ah.units.Count; u2++)
                                                                    {
                                                                        if (unit.targetUnit == ah.units[u2])
                                                                        {
                                                                            // Ranged units may strike from any distance up to
                                                                            // rangedAttackDistance, for example 2 hexes for a
                                                                            // range of 2. Melee units must be exactly 1 hex
                                                                            // away.
                                                                            if (unit.position.DistanceTo(ah.units[u2].position) <= unit.rangedAttackDistance)
                                                                            {
                                                                                isTargetable = true;
                                                                            }
                                                                            break;
                                                                        }
                                                                    }

                                                                    if (isTargetable)
                                                                    {
                                                                        unit.currentAction = UnitActionEnum.Bombarde;
                                                                        unit.targetPosition = unit.targetUnit.position;
                                                                        break;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    bool isAttackable = false;
                                                                    for (int u2 = 0; u2 < ah.units.Count; u2++)
                                                                    {
                                                                        if (unit.targetUnit == ah.units[u2])
                                                                        {
                                                                            if (unit.position.DistanceTo(ah.units[u2].position) == 1)
                                                                            {
                                                                                isAttackable = true;
                                                                            }
                                                                            break;
                                                                        }
                                                                    }
                                                                    if (isAttackable)
                                                                    {
                                                                        unit.currentAction = UnitActionEnum.Attack;
                                                                        unit.targetPosition = unit.targetUnit.position;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            PlayerDiplomacy dip = unit.owner.GetPlayerDiplomacy(ah.units[0].owner);
                                                            if (dip.diplomacy == DiplomacyTypeEnum.Unknown)
                                                            {
                                                                unit.owner.SetDiplomacy(ah.units[0].owner, DiplomacyTypeEnum.None);
                                                            }
                                                        }
                                                    }
                                                    else if (ah.city != null)
                                                    {
                                                        // A target city that comes into sight triggers the
                                                        // same switch, but only while the unit is in Move.
                                                        if (unit.targetCity != null && ah.city == unit.targetCity)
                                                        {
                                                            if (unit.currentAction == UnitActionEnum.Move)
                                                            {
                                                                if (unit.rangedAttack > 0)
                                                                {
                                                                    if (unit.position.DistanceTo(ah.city.position) <= unit.rangedAttackDistance)
                                                                    {
                                                                        unit.currentAction = UnitActionEnum.Bombarde;
                                                                        unit.targetPosition = unit.targetCity.position;
                                                                        break;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (unit.position.DistanceTo(unit.targetCity.position) == 1)
                                                                    {
                                                                        unit.currentAction = UnitActionEnum.Attack;
                                                                        unit.targetPosition = unit.targetCity.position;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            PlayerDiplomacy dip = unit.owner.GetPlayerDiplomacy(ah.city.owner);
                                                            if (dip.diplomacy == DiplomacyTypeEnum.Unknown)
                                                            {
                                                                unit.owner.SetDiplomacy(ah.city.owner, DiplomacyTypeEnum.None);
                                                            }
                                                        }
                                                    }

                                                }
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                        // After the walk, reaching the target completes an embark
                                        // or disembark leg, or hands a Move back to the player
                                        // when the unit is outside a tactical. A disembarking
                                        // ground unit that has not reached its target waits as
                                        // None for the next iteration.
                                        if (unit.position == unit.targetPosition.Value)
                                        {
                                            if (unit.currentAction == UnitActionEnum.GoForEmbark || unit.currentAction == UnitActionEnum.GoForDesembark)
                                            {
                                                if (unit.currentAction == UnitActionEnum.GoForDesembark)
                                                {
                                                    if (unit.type.dimension == UnitDimensionEnum.Ground)
                                                    {
                                                        unit.currentAction = UnitActionEnum.None;
                                                        player.DoUnitAction(unit);
                                                    }
                                                }
                                                else if (unit.currentAction == UnitActionEnum.GoForEmbark)
                                                {
                                                    // A ground unit at its embark point waits there for
                                                    // the ship and ends its turn.
                                                    unit.currentAction = UnitActionEnum.WaitOnUnit;
                                                    unit.currentMovePoints = 0;
                                                }
                                            }
                                            else
                                            {
                                                // Inside a tactical nothing changes here, because
                                                // the tactical's action was already applied when the
                                                // walk reached the target hex.
                                                if (unit.tactical == null)
                                                {
                                                    unit.currentAction = UnitActionEnum.None;
                                                    player.DoUnitAction(unit);
                                                }
                                            }
                                        }
                                        else if (unit.currentAction == UnitActionEnum.GoForDesembark && unit.type.dimension == UnitDimensionEnum.Ground)
                                        {
                                            // plus de chemin route, on attend
                                            unit.currentAction = UnitActionEnum.None;
                                        }
                                    }

                                }
                                break;
                            case UnitActionEnum.Attack:
                                if (unit.currentMovePoints <= 0)
                                {
                                    break;
                                }

                                // A missing target position is rebuilt from the target city, or
                                // else from the target unit. With neither, the attack is dropped.
                                if (unit.targetPosition == null)
                                {
                                    if (unit.targetCity != null)
                                    {
                                        unit.targetPosition = unit.targetCity.position;
                                    }
                                    else if (unit.targetUnit != null)
                                    {
                                        unit.targetPosition = unit.targetUnit.position;
                                    }
                                    else
                                    {
                                        unit.currentAction = UnitActionEnum.None;
                                        break;
                                    }
                                }
                                // The target hex is read once here and reused by the display code
                                // and by the advance rules below.
                                HexData hexTarget = GetHexData(unit.targetPosition.Value);
                                Unit targetUnit = null;
                                // When the target is a city, any units on its hex must be beaten
                                // first: GetBestDefendingUnit picks the defender. The city itself
                                // is attacked only when its hex holds no units.
                                if (unit.targetCity != null && hexTarget.units.Count > 0)
                                {
                                    targetUnit = hexTarget.GetBestDefendingUnit(unit);
                                }

                                if (unit.targetCity != null && targetUnit == null)
                                {
                                    // A city now owned by the attacker, or missing from its
                                    // owner's city list, is no longer a target, and all targets
                                    // are cleared.
                                    if (unit.targetCity.owner == unit.owner || !unit.targetCity.owner.cities.Contains(unit.targetCity))
                                    {
                                        unit.currentAction = UnitActionEnum.None;
                                        unit.targetCity = null;
                                        unit.targetUnit = null;
                                        unit.targetPosition = null;
                                        break;
                                    }
                                    // A human city is queued for a notification as soon as it is
                                    // targeted, even if the attacker still has to walk.
                                    if (unit.targetCity.owner == Global.userPlayer)
                                    {
                                        if (!citiesNotifications.Contains(unit.targetCity))
                                        {
                                            citiesNotifications.Add(unit.targetCity);
                                        }

                                    }
                                    // Combat happens only from an adjacent hex. Otherwise the unit
                                    // switches to Move toward the city, and the next iteration
                                    // does the walking.
                                    if (unit.position.DistanceTo(unit.targetCity.position) == 1)
                                    {
                                        if (unit.targetCity.owner == Global.userPlayer)
                                        {
                                            _camHelper.MovePositionToGameObject(unit.targetCity.unityCityObject);
                                            yield return new WaitForEndOfFrame();
                                        }
                                        // The fight is shown when the attacker is visible and
                                        // enemy actions are shown, or whenever the city belongs to
                                        // the human player, because && binds tighter than ||.
                                        if (unit.unitHexData.visibility == HexVisibility.Visible && worldParam.showEnemyActions || unit.targetCity.owner == Global.userPlayer)
                                        {
                                            RotateUnit(unit, GetAngleBetweenHex(unit.unitHexData, hexTarget));
                                            if (worldParam.isUnitsAnimated)
                                            {
                                                PlayUnitAnimation(unit, UnitActionEnum.Attack);

                                                // Waits for the animation. The loop ends early once
                                                // the unit stops playing and no weapon effect is
                                                // active. Otherwise it runs for up to about 2
                                                // seconds, and after 2 seconds it continues only
                                                // while weaponsPlayed is not empty.
                                                float start = Time.time;
                                                float end = Time.time + 2;
                                                while (start < end || weaponsPlayed.Count > 0)
                                                {
                                                    start = Time.time;
                                                    yield return new WaitForEndOfFrame();
                                                    if (!UnitIsPlaying(unit) && weaponsPlayed.Count == 0)
                                                    {
                                                        break;
                                                    }
                                                }
                                                // The idle animation is restored once the wait ends.
                                                PlayUnitAnimation(unit, UnitActionEnum.None);
                                            }
                                        }
                                        // Damage from the CombatInfo is applied to both sides. A
                                        // city at 0 hit points or below is clamped to 0, the
                                        // attacker moves onto its hex and takes it over with
                                        // SetCityOwner, and its turn ends. Otherwise the attack
                                        // alone ends the turn.
                                        CombatInfo info = unit.AttackCity(unit.targetCity, UnitActionEnum.Attack);
                                        unit.currentHitPoints -= info.damageToAttacker;
                                        unit.targetCity.hp -= info.damageToDefender;
                                        if (unit.targetCity.hp <= 0)
                                        {
                                            unit.targetCity.hp = 0;
                                            // The animated move into the city is used only when
                                            // the attacker's own hex is visible and enemy actions
                                            // are shown.
                                            if (unit.unitHexData.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                            {
                                                MoveUnitToHex(unit, unit.targetCity.cityHexData);
                                                do
                                                {
                                                    yield return new WaitForEndOfFrame();
                                                } while (unitIsMoving);
                                            }
                                            else
                                            {
                                                MoveUnitToHex(unit, unit.targetCity.cityHexData, true);
                                            }
                                            SetCityOwner(unit.targetCity, unit.owner);

                                            unit.currentAction = UnitActionEnum.Nothing;
                                            unit.currentMovePoints = 0;
                                        }
                                        else
                                        {
                                            unit.currentMovePoints = 0;
                                        }
                                    }
                                    else
                                    {
                                        // Not adjacent yet, so the unit walks toward the city and
                                        // attacks on a later iteration.
                                        unit.currentAction = UnitActionEnum.Move;
                                        unit.targetPosition = unit.targetCity.position;
                                    }
                                }
                                else
                                {
                                    // Unit combat. The defender is the best defender on the target
                                    // hex when the target is a city, and otherwise the unit's own
                                    // targetUnit. A missing or already removed target drops the
                                    // attack.
                                    if (targetUnit == null)
                                    {
                                        targetUnit = unit.targetUnit;
                                    }
                                    if (targetUnit == null)
                                    {
                                        unit.currentAction = UnitActionEnum.None;
                                        break;
                                    }
                                    if (!targetUnit.owner.units.Contains(targetUnit))
                                    {
                                        unit.currentAction = UnitActionEnum.None;
                                        break;
                                    }
                                    // Only adjacent units fight.
                                    int unitDistance = unit.position.DistanceTo(targetUnit.position);
                                    if (unitDistance == 1)
                                    {
                                        // AttackUnit computes the result, and the damage is
                                        // applied to both sides right after, before any animation.
                                        // The outcome is therefore decided whatever is shown on
                                        // screen. _attackedUnits records the defender, which keeps
                                        // its lastTurnAttacked flag from being cleared at the end
                                        // of the pass.
                                        CombatInfo info = unit.AttackUnit(targetUnit, UnitActionEnum.Attack);
                                        if (!_attackedUnits.Contains(targetUnit))
                                        {
                                            _attackedUnits.Add(targetUnit);
                                        }
                                        unit.currentHitPoints -= info.damageToAttacker;
                                        targetUnit.currentHitPoints -= info.damageToDefender;
                                        // When the defender is human, the camera jumps to it and a
                                        // frame is yielded before the animation.
                                        if (targetUnit.owner == Global.userPlayer)
                                        {
                                            _camHelper.MovePositionToGameObject(targetUnit.unityMainObject);
                                            yield return new WaitForEndOfFrame();
                                        }
                                        // Attacker and defender are turned to face each other
                                        // before both play their attack animations.
                                        if (unit.unitHexData.visibility == HexVisibility.Visible && worldParam.showEnemyActions || targetUnit.owner == Global.userPlayer)
                                        {
                                            RotateUnit(unit, GetAngleBetweenHex(unit.unitHexData, hexTarget));
                                            RotateUnit(targetUnit, GetAngleBetweenHex(hexTarget, unit.unitHexData));
                                            if (worldParam.isUnitsAnimated)
                                            {
                                                PlayUnitAnimation(unit, UnitActionEnum.Attack, targetUnit);
                                                PlayUnitAnimation(targetUnit, UnitActionEnum.Attack, unit);
                                                float start = Time.time;
                                                float end = Time.time + 2;
                                                while (start < end || weaponsPlayed.Count > 0)
                                                {
                                                    start = Time.time;
                                                    yield return new WaitForEndOfFrame();
                                                    if (!UnitIsPlaying(unit) && weaponsPlayed.Count == 0)
                                                    {
                                                        break;
                                                    }
                                                }
                                                PlayUnitAnimation(unit, UnitActionEnum.None);
                                                if (targetUnit.currentAction == UnitActionEnum.Defend)
                                                {
                                                    PlayUnitAnimation(targetUnit, UnitActionEnum.Defend);
                                                }
                                                else
                                                {
                                                    PlayUnitAnimation(targetUnit, UnitActionEnum.None);
                                                }
                                            }
                                        }

                                        // Human defenders are queued once for an attacked,
                                        // captured or destroyed notification.
                                        if (targetUnit.owner == Global.userPlayer)
                                        {
                                            if (!unitsNotifications.Contains(targetUnit))
                                            {
                                                unitsNotifications.Add(targetUnit);
                                            }

                                        }

                                        // When both sides reach 0 or less, the one with fewer hit
                                        // points loses, and the other is left at 1. For example,
                                        // attacker -3 and defender -1 leaves the defender at 1,
                                        // and the attacker is deleted by the check after the
                                        // switch. Equal values are settled by a coin flip.
                                        if (unit.currentHitPoints <= 0)
                                        {
                                            if (targetUnit.currentHitPoints <= 0)
                                            {
                                                if (unit.currentHitPoints < targetUnit.currentHitPoints)
                                                {
                                                    targetUnit.currentHitPoints = 1;
                                                }
                                                else if (targetUnit.currentHitPoints < unit.currentHitPoints)
                                                {
                                                    // The defender dies and the attacker survives at 1
                                                    // hit point; it may then advance onto the hex.
                                                    DeleteUnit(targetUnit);
                                                    unit.currentHitPoints = 1;
                                                    // The winner advances only if the hex is now empty.
                                                    // It can move onto open terrain that matches its
                                                    // kind: ground units onto non-water, naval units
                                                    // onto shallow ocean or lake. It can also move into
                                                    // a city whose hit points are gone, which it then
                                                    // captures.
                                                    if (hexTarget.units.Count == 0)
                                                    {
                                                        if (hexTarget.city == null)
                                                        {
                                                            bool willMove = false;
                                                            if (unit.type.dimension == UnitDimensionEnum.Ground)
                                                            {
                                                                if (hexTarget.biome != BiomeEnum.OceanShallow && hexTarget.biome != BiomeEnum.Lake)
                                                                {
                                                                    willMove = true;
                                                                }
                                                            }
                                                            else if (unit.type.dimension == UnitDimensionEnum.Naval)
                                                            {
                                                                if (hexTarget.biome == BiomeEnum.OceanShallow || hexTarget.biome == BiomeEnum.Lake)
                                                                {
                                                                    willMove = true;
                                                                }
                                                            }
                                                            if (willMove)
                                                            {
                                                                if (hexTarget.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                                                {
                                                                    MoveUnitToHex(unit, hexTarget);
                                                                    do
                                                                    {
                                                                        yield return new WaitForEndOfFrame();
                                                                    } while (unitIsMoving);
                                                                }
                                                                else
                                                                {
                                                                    MoveUnitToHex(unit, hexTarget, true);
                                                                }
                                                            }
                                                        }
                                                        else if (hexTarget.city.hp <= 0)
                                                        {
                                                            if (hexTarget.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                                            {
                                                                MoveUnitToHex(unit, hexTarget);
                                                                do
                                                                {
                                                                    yield return new WaitForEndOfFrame();
                                                                } while (unitIsMoving);
                                                            }
                                                            else
                                                            {
                                                                MoveUnitToHex(unit, hexTarget, true);
                                                            }
                                                            SetCityOwner(hexTarget.city, unit.owner);
                                                        }
                                                    }
                                                    // A surviving attacker outside a tactical picks a
                                                    // new action. Inside a tactical, it switches to
                                                    // Sentry if that is the tactical's action, and to
                                                    // Attack for any other action.
                                                    if (unit.tactical == null)
                                                    {
                                                        player.UnitChooseNextAction(unit);
                                                    }
                                                    else
                                                    {
                                                        // The unit re-aims at the tactical's city, or at its
                                                        // unit when there is no city, and targetPosition
                                                        // follows that choice.
                                                        unit.targetCity = unit.tactical.targetCity;
                                                        unit.targetUnit = unit.tactical.targetUnit;
                                                        unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                                                        if (unit.tactical.action == UnitActionEnum.Sentry)
                                                        {
                                                            unit.currentAction = UnitActionEnum.Sentry;
                                                        }
                                                        else
                                                        {
                                                            unit.currentAction = UnitActionEnum.Attack;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // UnityEngine.Random.Range with integers excludes
                                                    // the upper bound, so 0 and 1 come out about equally
                                                    // often. A 0 kills the defender.
                                                    int random = UnityEngine.Random.Range(0, 2);
                                                    if (random == 0)
                                                    {
                                                        DeleteUnit(targetUnit);
                                                        unit.currentHitPoints = 1;
                                                        if (hexTarget.units.Count == 0)
                                                        {
                                                            if (hexTarget.city == null)
                                                            {
                                                                bool willMove = false;
                                                                if (unit.type.dimension == UnitDimensionEnum.Ground)
                                                                {
                                                                    if (hexTarget.biome != BiomeEnum.OceanShallow && hexTarget.biome != BiomeEnum.Lake)
                                                                    {
                                                                        willMove = true;
                                                                    }
                                                                }
                                                                else if (unit.type.dimension == UnitDimensionEnum.Naval)
                                                                {
                                                                    if (hexTarget.biome == BiomeEnum.OceanShallow || hexTarget.biome == BiomeEnum.Lake)
                                                                    {
                                                                        willMove = true;
                                                                    }
                                                                }
                                                                if (willMove)
                                                                {
                                                                    if (hexTarget.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                                                    {
                                                                        MoveUnitToHex(unit, hexTarget);
                                                                        do
                                                                        {
                                                                            yield return new WaitForEndOfFrame();
                                                                        } while (unitIsMoving);
                                                                    }
                                                                    else
                                                                    {
                                                                        MoveUnitToHex(unit, hexTarget, true);
                                                                    }
                                                                }
                                                            }
                                                            else if (hexTarget.city.hp <= 0)
                                                            {
                                                                if (hexTarget.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                                                {
                                                                    MoveUnitToHex(unit, hexTarget);
                                                                    do
                                                                    {
                                                                        yield return new WaitForEndOfFrame();
                                                                    } while (unitIsMoving);
                                                                }
                                                                else
                                                                {
                                                                    MoveUnitToHex(unit, hexTarget, true);
                                                                }
                                                                SetCityOwner(hexTarget.city, unit.owner);
                                                            }
                                                        }
                                                        if (unit.tactical == null)
                                                        {
                                                            player.UnitChooseNextAction(unit);
                                                        }
                                                        else
                                                        {
                                                            unit.targetCity = unit.tactical.targetCity;
                                                            unit.targetUnit = unit.tactical.targetUnit;
                                                            unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                                                            if (unit.tactical.action == UnitActionEnum.Sentry)
                                                            {
                                                                unit.currentAction = UnitActionEnum.Sentry;
                                                            }
                                                            else
                                                            {
                                                                unit.currentAction = UnitActionEnum.Attack;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The defender survives at 1 hit point. The
                                                        // attacker, still at 0 or less, is removed by the
                                                        // check after the switch.
                                                        targetUnit.currentHitPoints = 1;
                                                    }
                                                }
                                            }
                                        }
                                        else if (targetUnit.currentHitPoints <= 0)
                                        {
                                            // Only the defender died: it is deleted, and the
                                            // attacker advances under the same rules as above.
                                            // Here the animated move depends on the visibility of
                                            // the attacker's own hex rather than the target hex.
                                            DeleteUnit(targetUnit);
                                            if (hexTarget.units.Count == 0)
                                            {
                                                if (hexTarget.city == null)
                                                {
                                                    bool willMove = false;
                                                    if (unit.type.dimension == UnitDimensionEnum.Ground)
                                                    {
                                                        if (hexTarget.biome != BiomeEnum.OceanShallow && hexTarget.biome != BiomeEnum.Lake)
                                                        {
                                                            willMove = true;
                                                        }
                                                    }
                                                    else if (unit.type.dimension == UnitDimensionEnum.Naval)
                                                    {
                                                        if (hexTarget.biome == BiomeEnum.OceanShallow || hexTarget.biome == BiomeEnum.Lake)
                                                        {
                                                            willMove = true;
                                                        }
                                                    }
                                                    if (willMove)
                                                    {

                                                        if (unit.unitHexData.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                                        {
                                                            MoveUnitToHex(unit, hexTarget);
                                                            do
                                                            {
                                                                yield return new WaitForEndOfFrame();
                                                            } while (unitIsMoving);
                                                        }
                                                        else
                                                        {
                                                            MoveUnitToHex(unit, hexTarget, true);
                                                        }
                                                    }
                                                }
                                                else if (hexTarget.city.hp <= 0)
                                                {
                                                    if (unit.unitHexData.visibility == HexVisibility.Visible && worldParam.showEnemyActions)
                                                    {
                                                        MoveUnitToHex(unit, hexTarget);
                                                        do
                                                        {
                                                            yield return new WaitForEndOfFrame();
                                                        } while (unitIsMoving);
                                                    }
                                                    else
                                                    {
                                                        MoveUnitToHex(unit, hexTarget, true);
                                                    }
                                                    SetCityOwner(hexTarget.city, unit.owner);
                                                }
                                            }
                                            if (unit.tactical == null)
                                            {
                                                player.UnitChooseNextAction(unit);
                                            }
                                            else
                                            {
                                                unit.targetCity = unit.tactical.targetCity;
                                                unit.targetUnit = unit.tactical.targetUnit;
                                                unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                                                if (unit.tactical.action == UnitActionEnum.Sentry)
                                                {
                                                    unit.currentAction = UnitActionEnum.Sentry;
                                                }
                                                else
                                                {
                                                    unit.currentAction = UnitActionEnum.Attack;
                                                }
                                            }
                                        }
                                        // An adjacent attack always ends the attacker's turn,
                                        // whatever the outcome.
                                        unit.currentMovePoints = 0;
                                    }
                                    else if (unitDistance < (unit.movePoints * 2))
                                    {
                                        // A target within twice the unit's move points is chased
                                        // with Move; for example, with 2 move points, distances 2
                                        // and 3 qualify. Farther targets are given up, or replaced
                                        // by the tactical's target.
                                        unit.currentAction = UnitActionEnum.Move;
                                        unit.targetPosition = targetUnit.position;
                                    }
                                    else
                                    {
                                        if (unit.tactical == null)
                                        {
                                            player.UnitChooseNextAction(unit);
                                        }
                                        else
                                        {
                                            unit.targetCity = unit.tactical.targetCity;
                                            unit.targetUnit = unit.tactical.targetUnit;
                                            unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                                            if (unit.tactical.action == UnitActionEnum.Sentry)
                                            {
                                                unit.currentAction = UnitActionEnum.Sentry;
                                            }
                                            else
                                            {
                                                unit.currentAction = UnitActionEnum.Attack;
                                            }
                                        }
                                    }
                                }
                                break;
                            // Ranged attack. The attacker never moves onto the target hex: cities
                            // are only worn down to 0 hit points, and units are killed in place.
                            case UnitActionEnum.Bombarde:
                                if (unit.currentMovePoints <= 0)
                                {
                                    break;
                                }
                                // Unlike Attack, a missing target position is not rebuilt; both
                                // targets are cleared and the unit returns to None.
                                if (unit.targetPosition == null)
                                {
                                    unit.targetCity = null;
                                    unit.targetUnit = null;
                                    unit.currentAction = UnitActionEnum.None;
                                    break;
                                }
                                // Bombarde reuses the hexTarget and targetUnit variables declared
                                // in the Attack case, and resets both for this iteration.
                                hexTarget = GetHexData(unit.targetPosition.Value);
                                targetUnit = null;
                                if (unit.targetCity != null && hexTarget.units.Count > 0)
                                {
                                    targetUnit = hexTarget.GetBestDefendingUnit(unit);
                                }

                                if (unit.targetCity != null && targetUnit == null)
                                {
                                    // The same ownership test as for Attack drops a city that has
                                    // changed hands or disappeared.
                                    if (unit.targetCity.owner == unit.owner || !unit.targetCity.owner.cities.Contains(unit.targetCity))
                                    {
                                        unit.targetCity = null;
                                        unit.targetUnit = null;
                                        unit.targetPosition = null;
                                        unit.currentAction = UnitActionEnum.None;
                                    }
                                    else
                                    {
                                        // The city is hit from any distance up to
                                        // rangedAttackDistance. Move points are spent before
                                        // combat, so a unit bombards at most once per turn.
                                        if (unit.position.DistanceTo(unit.targetCity.position) <= unit.rangedAttackDistance)
                                        {
                                            if (unit.targetCity.owner == Global.userPlayer)
                                            {
                                                if (!citiesNotifications.Contains(unit.targetCity))
                                                {
                                                    citiesNotifications.Add(unit.targetCity);
                                                }

                                            }

                                            unit.currentMovePoints = 0;
                                            CombatInfo info = unit.AttackCity(unit.targetCity, UnitActionEnum.Bombarde);
                                            unit.currentHitPoints -= info.damageToAttacker;
                                            unit.targetCity.hp -= info.damageToDefender;

                                            if (unit.targetCity.owner == Global.userPlayer)
                                            {
                                                _camHelper.MovePositionToGameObject(unit.targetCity.unityCityObject);
                                                yield return new WaitForEndOfFrame();
                                            }
                                            // Shown under the same visible-or-human-city rule as
                                            // the melee attack.
                                            if (hexTarget.visibility == HexVisibility.Visible && worldParam.showEnemyActions || unit.targetCity.owner == Global.userPlayer)
                                            {
                                                // The path to the target is computed only to turn
                                                // the unit toward its first step. The first path hex
                                                // is removed, since the code treats it as the unit's
                                                // own hex.
                                                List<HexData> path = HexPathFinder.FindPath(unit.unitHexData, hexTarget).GetPath();
                                                if (path.Count > 0)
                                                {
                                                    path.RemoveAt(0);
                                                    RotateUnit(unit, GetAngleBetweenHex(unit.unitHexData, path[0]));
                                                }
                                                if (worldParam.isUnitsAnimated)
                                                {
                                                    PlayUnitAnimation(unit, UnitActionEnum.Bombarde);
                                                    float start = Time.time;
                                                    float end = Time.time + 2;
                                                    while (start < end || weaponsPlayed.Count > 0)
                                                    {
                                                        start = Time.time;
                                                        yield return new WaitForEndOfFrame();
                                                        if (!UnitIsPlaying(unit) && weaponsPlayed.Count == 0)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    PlayUnitAnimation(unit, UnitActionEnum.None);
                                                }
                                            }
                                            // A city at 0 hit points is clamped and the unit picks
                                            // a new action; bombardment never captures it.
                                            if (unit.targetCity.hp <= 0)
                                            {
                                                unit.targetCity.hp = 0;
                                                player.UnitChooseNextAction(unit);
                                            }
                                        }
                                        else
                                        {
                                            // Out of range, the unit walks toward the city and
                                            // bombards on a later iteration, once it is close
                                            // enough.
                                            unit.currentAction = UnitActionEnum.Move;
                                            unit.targetPosition = unit.targetCity.position;
                                        }
                                    }
                                }
                                else
                                {
                                    if (targetUnit == null)
                                    {
                                        targetUnit = unit.targetUnit;
                                    }
                                    if (targetUnit == null)
                                    {
                                        unit.currentAction = UnitActionEnum.None;
                                    }
                                    else if (!targetUnit.owner.units.Contains(targetUnit))
                                    {
                                        unit.currentAction = UnitActionEnum.None;
                                    }
                                    else
                                    {
                                        // Units are bombarded from up to rangedAttackDistance
                                        // away, with move points spent before combat. The survivor
                                        // rules match Attack: the side with fewer hit points
                                        // loses, ties are a coin flip, and the loser is deleted.
                                        // Neither side moves.
                                        int unitDistance = unit.position.DistanceTo(targetUnit.position);
                                        if (unitDistance <= unit.rangedAttackDistance)
                                        {
                                            if (unit.currentMovePoints > 0)
                                            {
                                                unit.currentMovePoints = 0;
                                                CombatInfo info = unit.AttackUnit(targetUnit, UnitActionEnum.Bombarde);
                                                if (!_attackedUnits.Contains(targetUnit))
                                                {
                                                    _attackedUnits.Add(targetUnit);
                                                }
                                                unit.currentHitPoints -= info.damageToAttacker;
                                                targetUnit.currentHitPoints -= info.damageToDefender;

                                                if (targetUnit.owner == Global.userPlayer)
                                                {
                                                    if (!unitsNotifications.Contains(targetUnit))
                                                    {
                                                        unitsNotifications.Add(targetUnit);
                                                    }
                                                    _camHelper.MovePositionToGameObject(targetUnit.unityMainObject);
                                                    yield return new WaitForEndOfFrame();
                                                }
                                                if (hexTarget.visibility == HexVisibility.Visible && worldParam.showEnemyActions || targetUnit.owner == Global.userPlayer)
                                                {
                                                    List<HexData> path = HexPathFinder.FindPath(unit.unitHexData, hexTarget).GetPath();
                                                    if (path.Count > 0)
                                                    {
                                                        // The target is turned toward the path hex next to
                                                        // its own, and the attacker toward the first step
                                                        // after its own hex.
                                                        RotateUnit(targetUnit, GetAngleBetweenHex(hexTarget, path[path.Count - 2]));
                                                        path.RemoveAt(0);
                                                        RotateUnit(unit, GetAngleBetweenHex(unit.unitHexData, path[0]));
                                                    }
                                                    if (worldParam.isUnitsAnimated)
                                                    {
                                                        PlayUnitAnimation(unit, UnitActionEnum.Bombarde, targetUnit);
                                                        PlayUnitAnimation(targetUnit, UnitActionEnum.Defend);
                                                        float start = Time.time;
                                                        float end = Time.time + 2;
                                                        while (start < end || weaponsPlayed.Count > 0)
                                                        {
                                                            start = Time.time;
                                                            yield return new WaitForEndOfFrame();
                                                            if (!UnitIsPlaying(unit) && weaponsPlayed.Count == 0)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        // The target ends on its Defend animation if it is
                                                        // defending, and on the idle one otherwise.
                                                        if (targetUnit.currentAction == UnitActionEnum.Defend)
                                                        {
                                                            PlayUnitAnimation(targetUnit, UnitActionEnum.Defend);
                                                        }
                                                        else
                                                        {
                                                            PlayUnitAnimation(targetUnit, UnitActionEnum.None);
                                                        }
                                                    }
                                                }
                                                if (unit.currentHitPoints <= 0)
                                                {
                                                    if (targetUnit.currentHitPoints <= 0)
                                                    {
                                                        if (unit.currentHitPoints < targetUnit.currentHitPoints)
                                                        {
                                                            targetUnit.currentHitPoints = 1;
                                                        }
                                                        else if (targetUnit.currentHitPoints < unit.currentHitPoints)
                                                        {
                                                            DeleteUnit(targetUnit);
                                                            unit.currentHitPoints = 1;
                                                            if (unit.tactical == null)
                                                            {
                                                                player.UnitChooseNextAction(unit);
                                                            }
                                                            else
                                                            {
                                                                unit.targetCity = unit.tactical.targetCity;
                                                                unit.targetUnit = unit.tactical.targetUnit;
                                                                unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                                                                if (unit.tactical.action == UnitActionEnum.Sentry)
                                                                {
                                                                    unit.currentAction = UnitActionEnum.Sentry;
                                                                }
                                                                else
                                                                {
                                                                    unit.currentAction = UnitActionEnum.Bombarde;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            int random = UnityEngine.Random.Range(0, 2);
                                                            if (random == 0)
                                                            {
                                                                DeleteUnit(targetUnit);
                                                                unit.currentHitPoints = 1;
                                                                if (unit.tactical == null)
                                                                {
                                                                    player.UnitChooseNextAction(unit);
                                                                }
                                                                else
                                                                {
                                                                    unit.targetCity = unit.tactical.targetCity;
                                                                    unit.targetUnit = unit.tactical.targetUnit;
                                                                    unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                                                                    if (unit.tactical.action == UnitActionEnum.Sentry)
                                                                    {
                                                                        unit.currentAction = UnitActionEnum.Sentry;
                                                                    }
                                                                    else
                                                                    {
                                                                        unit.currentAction = UnitActionEnum.Bombarde;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                targetUnit.currentHitPoints = 1;
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (targetUnit.currentHitPoints <= 0)
                                                {
                                                    // Only the target died: it is deleted where it
                                                    // stands, and the bombarding unit re-targets.
                                                    DeleteUnit(targetUnit);
                                                    if (unit.tactical == null)
                                                    {
                                                        player.UnitChooseNextAction(unit);
                                                    }
                                                    else
                                                    {
                                                        unit.targetCity = unit.tactical.targetCity;
                                                        unit.targetUnit = unit.tactical.targetUnit;
                                                        unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                                                        if (unit.tactical.action == UnitActionEnum.Sentry)
                                                        {
                                                            unit.currentAction = UnitActionEnum.Sentry;
                                                        }
                                                        else
                                                        {
                                                            unit.currentAction = UnitActionEnum.Bombarde;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (unitDistance < ((unit.movePoints * 2) + unit.rangedAttackDistance))
                                        {
                                            // A target within twice the move points plus the range
                                            // is approached; for example, 1 move point and range 2
                                            // allow distances up to 3. Farther targets are
                                            // dropped, or replaced by the tactical's target.
                                            unit.currentAction = UnitActionEnum.Move;
                                            unit.targetPosition = targetUnit.position;
                                        }
                                        else
                                        {
                                            if (unit.tactical == null)
                                            {
                                                player.UnitChooseNextAction(unit);
                                            }
                                            else
                                            {
                                                unit.targetCity = unit.tactical.targetCity;
                                                unit.targetUnit = unit.tactical.targetUnit;
                                                unit.targetPosition = unit.targetCity != null ? unit.targetCity.position : unit.targetUnit.position;
                                                if (unit.tactical.action == UnitActionEnum.Sentry)
                                                {
                                                    unit.currentAction = UnitActionEnum.Sentry;
                                                }
                                                else
                                                {
                                                    unit.currentAction = UnitActionEnum.Bombarde;
                                                }
                                            }
                                        }
                                    }


                                }
                                break;
                        }
                        // A unit killed during its own action is deleted, the index is stepped
                        // back, and the action loop is left.
                        if (unit.currentHitPoints <= 0)
                        {
                            DeleteUnit(unit);
                            u--;
                            break;
                        }
                        loop++;
                        // Iteration cap: after ten iterations without spending the move points,
                        // the loop ends and a message naming the unit type, id, player index and
                        // position is logged.
                        if (loop >= 10)
                        {
                            Debug.Log("Error : Infinity Loop for " + unit.type.name + " (" + unit.id + ") Player " + p + " at " + unit.position.ToString());
                            break;
                        }
                    }
                    // Move points are refilled right after the unit acts, so each AI unit that
                    // reaches this point starts its next turn with full points.
                    unit.currentMovePoints = unit.movePoints;
                    // A defender standing on its guard hex, or one with no guard hex at all, plays
                    // its defend animation and adds one defending turn. A defender still walking
                    // does neither.
                    if (unit.currentAction == UnitActionEnum.Defend)
                    {
                        if (unit.targetPosition != null)
                        {
                            if (unit.targetPosition.Value == unit.position)
                            {
                                PlayUnitAnimation(unit, UnitActionEnum.Defend);
                                unit.nbTurnDefending += 1;
                            }
                        }
                        else
                        {
                            PlayUnitAnimation(unit, UnitActionEnum.Defend);
                            unit.nbTurnDefending += 1;
                        }
                    }
                }


                // After its units, the player chooses city constructions. A player left with no
                // units and no cities is deleted, and the index is stepped back.
                player.ChooseCitiesConstruction();
                if (player.units.Count == 0 && player.cities.Count == 0)
                {
                    DeletePlayer(player);
                    p--;
                }
                // Pacing: frames are yielded until 100 ms have passed since the unit phase began.
                // For example, a player that took 30 ms waits about 70 ms more.
                currentTime = DateTime.Now;
                while ((currentTime - startTime).TotalMilliseconds < 100)
                {
                    yield return new WaitForEndOfFrame();
                    currentTime = DateTime.Now;
                }

            }
            // The game ends when the human player has neither units nor cities, unless the world
            // runs AI-only. The rest of the pass is then skipped.
            if (Global.userPlayer.units.Count == 0 && Global.userPlayer.cities.Count == 0 && !worldParam.onlyAI)
            {
                QuitGame();
            }
            else
            {
                yield return new WaitForEndOfFrame();
                // Movement is reset through ResetUnitMovement and the human player's cities act,
                // with a frame yielded after each step.
                ResetUnitMovement();
                yield return new WaitForEndOfFrame();
                DoCitiesActions(Global.userPlayer);
                yield return new WaitForEndOfFrame();

                // Collects human Alert units woken during this pass; they are used only to decide
                // extra notifications.
                List<Unit> enemyUnitsApproaching = new List<Unit>();

                // Final scan over all players: every unit that was not attacked during this pass
                // has lastTurnAttacked cleared.
                for (int p = 0; p < Global.players.Count; p++)
                {
                    Player player = Global.players[p];
                    if (player == Global.userPlayer)
                    {
                        for (int u = 0; u < player.units.Count; u++)
                        {
                            Unit unit = player.units[u];
                            if (!_attackedUnits.Contains(unit))
                            {
                                unit.lastTurnAttacked = false;
                            }

                            // A human unit on Alert wakes when a unit stack owned by a player at
                            // war stands within its visibility plus one hex, its own hex excluded.
                            // It becomes None and is added to both the approaching-enemy list and
                            // the no-action list.
                            if (unit.currentAction == UnitActionEnum.Alert)
                            {
                                List<HexData> hexes = GetHexDataInRadius(unit.position, unit.distanceVisibility + 1);
                                for (int h = 1; h < hexes.Count; h++)
                                {
                                    HexData hex = hexes[h];
                                    if (hex.units.Count > 0 && player.GetDiplomacy(hex.units[0].owner) == DiplomacyTypeEnum.War)
                                    {
                                        unit.currentAction = UnitActionEnum.None;
                                        if (worldParam.isUnitsAnimated)
                                        {
                                            PlayUnitAnimation(unit, UnitActionEnum.None);
                                        }
                                        enemyUnitsApproaching.Add(unit);
                                        lstUnitsNoAction.Add(unit);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // AI units only have the lastTurnAttacked flag cleared; Alert handling
                        // applies to human units alone.
                        for (int u = 0; u < player.units.Count; u++)
                        {
                            Unit unit = player.units[u];
                            if (!_attackedUnits.Contains(unit))
                            {
                                unit.lastTurnAttacked = false;
                            }
                        }
                    }
                }
                // Cleared only after the scan, so the record always covers exactly one pass.
                _attackedUnits.Clear();

                // Each city's notification is picked in order: hit points at 0 or below report
                // destruction, a non-human owner reports capture, and otherwise an attack is
                // reported.
                for (int n = 0; n < citiesNotifications.Count; n++)
                {
                    City city = citiesNotifications[n];

                    if (city.hp <= 0)
                    {
                        notificationHelper.AddNotification(GetNotification(NotificationTypeEnum.CityDestroyed), null, city, null, null);
                    }
                    else if (city.owner != Global.userPlayer)
                    {
                        notificationHelper.AddNotification(GetNotification(NotificationTypeEnum.CityCaptured), null, city, null, null);
                    }
                    else
                    {
                        notificationHelper.AddNotification(GetNotification(NotificationTypeEnum.CityAttacked), null, city, null, null);
                    }
                }

                // Unit notifications follow the same order: no hit points left, then a non-human
                // owner, then a plain attack.
                for (int n = 0; n < unitsNotifications.Count; n++)
                {
                    Unit unit = unitsNotifications[n];

                    if (unit.currentHitPoints <= 0)
                    {
                        notificationHelper.AddNotification(GetNotification(NotificationTypeEnum.UnitDestroyed), unit, null, null, null);
                    }
                    else if (unit.owner != Global.userPlayer)
                    {
                        notificationHelper.AddNotification(GetNotification(NotificationTypeEnum.UnitCaptured), unit, null, null, null);
                    }
                    else
                    {
                        notificationHelper.AddNotification(GetNotification(NotificationTypeEnum.UnitAttacked), unit, null, null, null);
                    }
                }

                // Woken Alert units are reported as enemies approaching only when they are not
                // already reported as attacked.
                for (int e = 0; e < enemyUnitsApproaching.Count; e++)
                {
                    Unit unit = enemyUnitsApproaching[e];
                    if (!unitsNotifications.Contains(unit))
                    {
                        notificationHelper.AddNotification(GetNotification(NotificationTypeEnum.EnemyUnitsApproaching), unit, null, null, null);
                    }
                }

                // Every human city with nothing in construction gets its own queue-empty
                // notification; all of them share one notification type fetched once.
                NotificationType queueEmpty = GetNotification(NotificationTypeEnum.CityConstructionQueueEmpty);
                for (int c = 0; c < Global.userPlayer.cities.Count; c++)
                {
                    City city = Global.userPlayer.cities[c];
                    if (city.constructType == ConstructTypeEnum.None)
                    {
                        notificationHelper.AddNotification(queueEmpty, null, city, null, null);
                    }
                }

                // remove units that have already lost...
                for (int u = 0; u < lstUnitsNoAction.Count; u++)
                {
                    Unit unit = lstUnitsNoAction[u];
                    // Drops units whose game object is gone or whose hit points are used up;
                    // Unity's == null also matches destroyed objects. The index is stepped back
                    // after each removal so the next entry is not skipped.
                    if (unit.unityMainObject == null || unit.currentHitPoints <= 0)
                    {
                        lstUnitsNoAction.RemoveAt(u);
                        u--;
                    }
                }
                if (lstUnitsNoAction.Count > 0)
                {
                    // One notification covers all idle units, and its button is kept in
                    // unitsNoActionButton.
                    unitsNoActionButton = notificationHelper.AddNotification(GetNotification(NotificationTypeEnum.UnitNoAction), null, null, null, null);
                }
                // The window opens only when at least one notification entry was added to its
                // grid.
                if (notificationHelper.gridNotification.transform.childCount > 0)
                {
                    ShowNotificationWindow();
                }

                // A frame is yielded so the notification window can draw before the remaining
                // updates.
                yield return new WaitForEndOfFrame();

                // Commercial exchanges run only after every notification of this pass has been
                // built.
                CheckCommercialExchanges();

                // isEndOfTurn is lowered before EndOfTurnResourcesUpdate, so that update and
                // everything after it see the turn as finished.
                isEndOfTurn = false;
                EndOfTurnResourcesUpdate();

                // The turn number advances and the big map refreshes only after resources are
                // updated.
                UpdateTurnNumber();
                miniMapHelper.UpdateBigMap();

                // GoFirstUnit is called once the map reflects the new turn.
                GoFirstUnit();

                // onlyAIStartTime restarts from this moment, measured with Time.time.
                onlyAIStartTime = Time.time;

                // Autosaves to Autosave.myciv in savedGameFolder. The second argument fills
                // autoSavePattern with the current local day, formatted as yyyy-MM-dd, and the
                // turn number.
                SaveGame(MyCiv.Global.savedGameFolder + "Autosave.myciv", string.Format(MyCiv.Global.autoSavePattern, DateTime.Now.ToString("yyyy-MM-dd") , MyCiv.Global.turnNumber), FilePlaceEnum.Local);

                // The waiting message shown at the start of the AI phase is hidden only here,
                // after the save.
                HideWaitingMessage();
            }
        }
    }
}
