/*
 * Resolves unit attacks on a hex, routes map clicks according to Global.gameState, hands cities
 * and units from one player to another, and opens or closes the unit-info, improvement, city,
 * technology and waiting panels. In the UnitSelected state, ClickAt checks a clicked hex against
 * hexTargets and opens the combat window for the best defender or the city. Fight rotates and
 * animates the units, records the targets and puts the game into the Battle state for two seconds.
 * AttackHex applies the damage, deletions, advance and capture. The members share unitSelected,
 * lstUnitsNoAction, hexTargets, the battle target fields and Global.gameState, so each state
 * change here also decides which UI gets raycast hits in RayCastAllUI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using System.Xml.Schema;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Pathfinding;
using DalreLor.MyCiv;
using DalreLor.Shared.UI;

namespace DalreLor.Shared.Hex
{
	public partial class HexWorld : MonoBehaviour {

		#region unit action methods

		/// <summary>
		/// Starts from the CombatInfo of the None result type and returns it unchanged on any early
		/// exit. The exits are: no hex data, a melee target that is not adjacent, a bombard target
		/// beyond rangedAttackDistance, no move points left, or no war with the defender's owner.
		/// </summary>
		public CombatInfo AttackHex(Unit unit, HexPoint pt, UnitActionEnum action, bool animated){
			CombatInfo result = new CombatInfo ();
			result.result = GetCombatResult (CombatResultTypeEnum.None);
			HexData hd = GetHexData (pt);
			if (hd == null) {	// no hexdata seem to exist at this point
				return result;
			}

			// Distance is in hexes. A melee Attack needs exactly 1. Bombarde accepts anything up
			// to rangedAttackDistance, so a range of 2 allows targets at distance 1 or 2.
			int distanceBetween = unit.position.DistanceTo (pt);
						
			// is there something to attack here
			if (action == UnitActionEnum.Attack && distanceBetween != 1) {
				return result;
			}
						
			// is there something to bombard here
			if (action == UnitActionEnum.Bombarde && distanceBetween > unit.rangedAttackDistance) {
				return result;
			}

			if (unit.currentMovePoints == 0F) {
				return result;
			}
			
			// units on the hex defend first, then the city
			Unit defendingUnit = hd.GetBestDefendingUnit(unit);
			City cityDefender = hd.city;
			// Move points are spent here, before the diplomacy checks below, so a later return
			// because there is no war still leaves the unit with 0 points.
			unit.currentMovePoints = 0;

			if (defendingUnit != null) {
				if (unit.owner.GetDiplomacy (defendingUnit.owner) != DiplomacyTypeEnum.War) {
					return result;
				}
				switch (action) {
				case UnitActionEnum.Attack:
					// AttackUnit only computes the damage. Both hit-point subtractions happen
					// here, and the outcome is then decided from the signs of the new values.
					result = unit.AttackUnit (defendingUnit, UnitActionEnum.Attack);
					unit.currentHitPoints -= result.damageToAttacker;
					defendingUnit.currentHitPoints -= result.damageToDefender;
					// When both sides drop to 0 or below, the lower value loses. For example,
					// attacker -3 against defender -1 leaves the defender at 1 HP. Defender -5
					// against attacker -2 deletes the defender and sets the attacker to 1. Equal
					// values go to a coin flip.
					if (unit.currentHitPoints <= 0) {
						if (defendingUnit.currentHitPoints <= 0) {
							if (unit.currentHitPoints < defendingUnit.currentHitPoints) {
								defendingUnit.currentHitPoints = 1;
							}else if (defendingUnit.currentHitPoints < unit.currentHitPoints) {
								DeleteUnit(defendingUnit);
								unit.currentHitPoints = 1;
								// The attacker advances only if the deletion emptied the hex. Onto
								// a city hex it advances only when the city's hp is already 0 or
								// less, and then it also captures the city.
								if (hd.units.Count == 0) {
									if (hd.city == null) {
										MoveUnitToHex (unit, hd, !animated);
									}else if (hd.city.hp <= 0) {
										instance.MoveUnitToHex(unit, hd, !animated);
										instance.SetCityOwner(hd.city, unit.owner);
									}
								}
								unit.currentAction = UnitActionEnum.Nothing;
								unit.targetPosition = null;
							}else {	// random
								// Random.Range with int arguments excludes the upper bound, so
								// this yields 0 or 1 with even odds.
								int random = UnityEngine.Random.Range(0, 2);
								if (random == 0) {
									DeleteUnit(defendingUnit);
									unit.currentHitPoints = 1;
									if (hd.units.Count == 0) {
										if (hd.city == null) {
											MoveUnitToHex (unit, hd, !animated);
										}else if (hd.city.hp <= 0) {
											MoveUnitToHex (unit, hd, !animated);
											SetCityOwner (hd.city, unit.owner);
										}
									}
									unit.currentAction = UnitActionEnum.Nothing;
									unit.targetPosition = null;
								}else {
									defendingUnit.currentHitPoints = 1;
								}
							}
						}
					}else if (defendingUnit.currentHitPoints <= 0) {
						DeleteUnit(defendingUnit);
						if (hd.units.Count == 0) {
							if (hd.city == null) {
								MoveUnitToHex (unit, hd, !animated);
							}else if (hd.city.hp <= 0) {
								MoveUnitToHex (unit, hd, !animated);
								SetCityOwner (hd.city, unit.owner);
							}
						}
						unit.currentAction = UnitActionEnum.Nothing;
						unit.targetPosition = null;
					}
					break;
				case UnitActionEnum.Bombarde:
					// Bombarde resolves HP exactly as melee but never moves the attacker onto the
					// target hex.
					result = unit.AttackUnit (defendingUnit, UnitActionEnum.Bombarde);
					unit.currentHitPoints -= result.damageToAttacker;
					defendingUnit.currentHitPoints -= result.damageToDefender;
					if (unit.currentHitPoints <= 0) {
						if (defendingUnit.currentHitPoints <= 0) {
							if (unit.currentHitPoints < defendingUnit.currentHitPoints) {
								defendingUnit.currentHitPoints = 1;
							}else if (defendingUnit.currentHitPoints < unit.currentHitPoints) {
								DeleteUnit(defendingUnit);
								unit.currentHitPoints = 1;
								unit.currentAction = UnitActionEnum.Nothing;
								unit.targetPosition = null;
							}else {	// random
								int random = UnityEngine.Random.Range(0, 2);
								if (random == 0) {
									DeleteUnit(defendingUnit);
									unit.currentHitPoints = 1;
									unit.currentAction = UnitActionEnum.Nothing;
									unit.targetPosition = null;
								}else {
									defendingUnit.currentHitPoints = 1;
								}
							}
						}
					}else if (defendingUnit.currentHitPoints <= 0) {
						DeleteUnit(defendingUnit);
						unit.currentAction = UnitActionEnum.Nothing;
						unit.targetPosition = null;
					}
					break;
		
				default:
					break;
				}

			}else if (cityDefender != null){
				if (unit.owner.GetDiplomacy (cityDefender.owner) != DiplomacyTypeEnum.War) {
					return result;
				}
				switch (action) {
				case UnitActionEnum.Attack:
					// A melee hit that takes the city to 0 hp or below clamps it at 0, moves the
					// attacker in and transfers ownership.
					result = unit.AttackCity (cityDefender, UnitActionEnum.Attack);
					unit.currentHitPoints -= result.damageToAttacker;
					cityDefender.hp -= result.damageToDefender;
					if (cityDefender.hp <= 0) {
						cityDefender.hp = 0;
						MoveUnitToHex (unit, hd, !animated);
						SetCityOwner (cityDefender, unit.owner);
					}
					break;
				case UnitActionEnum.Bombarde:
					// Bombarding can only bring a city down to 0 hp and never captures it. A later
					// melee attack on the 0-hp city then captures it, as does the unit-kill path
					// above once the hex is empty.
					result = unit.AttackCity (cityDefender, UnitActionEnum.Bombarde);
					unit.currentHitPoints -= result.damageToAttacker;
					cityDefender.hp -= result.damageToDefender;
					if (cityDefender.hp <= 0) {
						cityDefender.hp = 0;
					}
					break;
				}

			}
			return result;
		}

		#endregion

		#region info
		/// <summary>
		/// The helper is filled from the unit before the panel is activated, so it never shows
		/// stale data.
		/// </summary>
		public void ShowUnitInfo(Unit unit){
			unitInfoHelper.InitFromUnit (unit);
			unitInfoObject.SetActive (true);
		}

		
		public void HideUnitInfo(){
			unitInfoObject.SetActive (false);
		}

		/// <summary>
		/// Refreshes the numbers on the helper already set up by ShowUnitInfo.
		/// </summary>
		public void UpdateUnitInfo(){
			unitInfoHelper.UpdateNumbers ();
		}

		#endregion

		/// <summary>
		/// Every biome passed in is expected to have an entry in terrains, because the Find result
		/// is dereferenced directly.
		/// </summary>
		public int GetDefenseBonusFromBiome(BiomeEnum biome){
			return terrains.Find(t=>t.biome == biome).BonusDefensePercent;
		}

		/// <summary>
		/// A point with no hex data gives a bonus of 0.
		/// </summary>
		public int GetDefenseBonusFromBiome(HexPoint pt){
			HexData hd = GetHexData (pt);
			if(hd == null){
				return 0;
			}
			return GetDefenseBonusFromBiome (hd.biome);
		}

		public CombatResultType GetCombatResult(CombatResultTypeEnum type){
			return combatResults.Find (c => c.type == type);
		}


		#region urban improvements
		/// <summary>
		/// Like the other lookups below, this returns the first entry of its list whose type
		/// matches.
		/// </summary>
		public UrbanImprovementType GetUrbanImprovement(UrbanImprovementTypeEnum type){
			return urbanImprovements.Find (u => u.type == type);
		}

		public PlayerActionType GetPlayerActionType(PlayerActionTypeEnum actionType){
			return playerActionTypes.Find (a => a.type == actionType);
		}

		public CivilizationAge GetCivilizationAge(CivilizationAgeEnum age){
			return ages.Find (a => a.age == age);
		}

		#endregion

		#region UNIT IMPROVEMENT
		/// <summary>
		/// InitFromUnit returns how many improvements the selected unit can build. With none, a
		/// translated message appears for two seconds instead of the panel.
		/// </summary>
		public void ShowImprovements(){
			int numberOfImprovements = uiImprovementHelper.InitFromUnit (unitSelected);
			if (numberOfImprovements > 0) {
				uiImprovementObject.SetActive (true);
			} else {
				ShowMessageBox(translationManager.GetTranslation("No Improvement Available"), 2.0f);
			}
		}
		
		/// <summary>
		/// Starts or resumes terrain work for the selected unit, then deselects it and returns to
		/// the World state.
		/// </summary>
		public void ConstructImprovement(UIButtonImprovementHelper helper){
			HideImprovements ();
			if(worldParam.isUnitsAnimated){
				PlayUnitAnimation(unitSelected, UnitActionEnum.Improve, null, null);
			}
			// Only a change of improvement resets the work timer: 8 turns, or 6 when the user
			// player owns the Pyramids unique building. Choosing the improvement already in
			// progress keeps the remaining turns.
			if (unitSelected.improvement != helper.improvement.type) {
				unitSelected.turnsForEndingAction = 8;
				if(Global.userPlayer.uniqueBuildings.Exists(b=>b.type.type == BuildingTypeEnum.WW_Pyramids)){
					unitSelected.turnsForEndingAction = 6;
				}
			}
			unitSelected.currentAction = UnitActionEnum.Improve;
			unitSelected.improvement = helper.improvement.type;
			// The unit now has an action, so it leaves the idle-units list and the idle check runs
			// again.
			lstUnitsNoAction.Remove(unitSelected);
			CheckUnitsNoAction();
			
			HideUnitActionPanel ();
			unitSelected = null;
			Global.gameState = Global.GameStateEnum.World;
		}

		public void CloseUIImprovements(){
			HideImprovements();
			ShowUnitActionPanel();
		}
		
		public void HideImprovements(){
			uiImprovementObject.SetActive (false);
		}
		
		/// <summary>
		/// A resource may define its own version of an improvement, which takes precedence.
		/// Otherwise the generic terrain improvement is returned. resType must exist in resources,
		/// because res is dereferenced.
		/// </summary>
		public TerrainImprovementType GetTerrainImprovementTypeWithResource(TerrainImprovementTypeEnum type, ResourceTypeEnum resType){
			Resource res = resources.Find (r => r.resourceType == resType);
			ResourceImprovement resImprovement = res.improvements.Find (i => i.improvement == type);
			if (resImprovement == null) {
				return GetTerrainImprovement (type);
			}
			return resImprovement.ToTerrainImprovementType ();
		}

		public TerrainImprovementType GetTerrainImprovement(TerrainImprovementTypeEnum type){
			return terrainImprovements.Find (t => t.type == type);
		}
		#endregion
		
		/// <summary>
		/// Collects the hexes within radius, positions the zone helper at the center's world
		/// position, feeds it the outline points built by _hexGrid for those hexes, shows it, and
		/// returns the hex data for the caller to use.
		/// </summary>
		public List<HexData> ShowHexZone(HexPoint center, int radius){
			List<HexData> hexData = GetHexDataInRadius (center, radius);
			List<HexPoint> pts = GetHexPointsFromHexData(hexData);
			Vector3 centerPos = HexToPixel3 (center.x, center.y);
			hexZoneHelper.transform.position = centerPos;
			List<Vector3> points = _hexGrid.GetTerritoryForRageSpline (pts);
			hexZoneHelper.SetPoints(points);
			hexZoneObject.SetActive (true);
			return hexData;
		}
		

		public void HideHexZone(){
			hexZoneObject.SetActive (false);
		}

		/// <summary>
		/// The formula reduces to 15 + 7 * (size - 1): size 1 needs 15, size 2 needs 22 and size 5
		/// needs 43.
		/// </summary>
		public int FoodRequiredForCitySize(int size){
			int totalUnit = 15 + 6 * (size - 1) + (size - 1);
			return totalUnit;
		}

		/// <summary>
		/// After renaming, the city label is updated, along with the info panels of any trade
		/// exchanges that have one, since they display the city name.
		/// </summary>
		public void CityAction_ChangeCityName(City city, string newName){
			city.name = newName;
			city.unityCityObject.GetComponentInChildren<CityUIHelper> ().SetCityName (newName);
			foreach (CommercialExchange comex in city.commExchanges) {
				if(comex.infoHelper != null){
					comex.infoHelper.UpdateInfo();
				}
			}
		}
		
		/// <summary>
		/// Animation of fight
		/// </summary>
		/// <param name="attacker">Attacker.</param>
		/// <param name="defender">Defender.</param>
		/// <param name="city">City.</param>
		/// <param name="targetHex">Target hex.</param>
		/// <param name="action">Action.</param>
		public void Fight(Unit attacker, Unit defender, City city, HexData targetHex, UnitActionEnum action){	
			// Sets up the battle presentation only: facing, animations, remembered targets and a
			// two-second Battle state. The attacker becomes both the selected unit and the unit
			// being animated.
			unitSelected = attacker;
			unitSelectedForAnimation = attacker;
			if (action == UnitActionEnum.Attack) {
				RotateUnit(attacker, GetAngleBetweenHex(attacker.unitHexData, targetHex));
				targetBattleUnit = defender;
				targetBattleCity = city;
				if(targetBattleUnit != null){
					lastTargetUnitSelected = targetBattleUnit.id;
					RotateUnit(targetBattleUnit, GetAngleBetweenHex(targetHex, attacker.unitHexData));
					// The defender is added to _attackedUnits at most once per entry.
					if(!_attackedUnits.Contains(targetBattleUnit)){
						_attackedUnits.Add(targetBattleUnit);
					}
				}else if(targetBattleCity != null){
					lastTargetCitySelected = targetBattleCity.id;
				}
				if(worldParam.isUnitsAnimated){
					PlayUnitAnimation(attacker, UnitActionEnum.Attack, null, null);
					if(targetBattleUnit != null){
						PlayUnitAnimation(targetBattleUnit, UnitActionEnum.Attack, null, null);
					}
				}
				// The battle lasts two seconds of game time, starting from now.
				startBattleTime = Time.time;
				endBattleTime = startBattleTime + 2.0f;
				hexBattle = targetHex;
				_unitActionSelected = UnitActionEnum.Attack;
				Global.gameState = Global.GameStateEnum.Battle;
				// The attacker has acted, so it is removed from the idle list. Melee leaves move
				// points to AttackHex, while the bombard branch zeroes them itself.
				lstUnitsNoAction.Remove(attacker);
				CheckUnitsNoAction();
			}else if (action == UnitActionEnum.Bombarde) {
				// Both positions are computed at the attacker's current height, so the facing
				// angle ignores vertical offset. The defender then plays Defend rather than
				// Attack.
				_unitDestPos = HexToPixel3(targetHex.worldPosition.x, targetHex.worldPosition.y, attacker.unityMainObject.transform.position.y);
				Vector3 attackerPos = HexToPixel3(attacker.position.x, attacker.position.y, attacker.unityMainObject.transform.position.y);
				RotateUnit(attacker, GetAngleBetweenPoint(attackerPos, _unitDestPos));
				
				targetBattleCity = city;
				targetBattleUnit = defender;
				if(targetBattleUnit != null){
					lastTargetUnitSelected = targetBattleUnit.id;
					RotateUnit(targetBattleUnit, GetAngleBetweenPoint(_unitDestPos, attackerPos));
					if(!_attackedUnits.Contains(targetBattleUnit)){
						_attackedUnits.Add(targetBattleUnit);
					}
				}else if(targetBattleCity != null){
					lastTargetCitySelected = targetBattleCity.id;
				}
				if(worldParam.isUnitsAnimated){
					PlayUnitAnimation(attacker, UnitActionEnum.Bombarde, null, null);
					if(targetBattleUnit != null){
						PlayUnitAnimation(targetBattleUnit, UnitActionEnum.Defend, null, null);
					}
				}
				// An air unit that is carried by another unit gets its carrier's object
				// reactivated.
				if(attacker.type.dimension == UnitDimensionEnum.Air){
					unitSelectedForAnimation = attacker;
					if(unitSelectedForAnimation.transportedInUnit != null){
						unitSelectedForAnimation.transportedInUnit.unityMainObject.SetActive(true);
					}
				}
				attacker.currentMovePoints = 0;
				startBattleTime = Time.time;
				endBattleTime = startBattleTime + 2.0f;
				hexBattle = targetHex;
				_unitActionSelected = UnitActionEnum.Bombarde;
				Global.gameState = Global.GameStateEnum.Battle;
				lstUnitsNoAction.Remove(attacker);
				CheckUnitsNoAction();
			}
		}
		
		/// <summary>
		/// Returns true when the click was handled. What a click does depends on Global.gameState
		/// and, in UnitSelected, on the pending move or embark flags and the unit's current action.
		/// </summary>
		public bool ClickAt(HexPoint pt)
		{
			HexData hd = GetHexData(pt);
			if (hd != null)
			{
				switch (Global.gameState) {
				case Global.GameStateEnum.World:

					// In World state, clicks on units are ignored while a unit is moving.
					// Ownership of a stack is judged by its first unit, and an enemy stack shows
					// its strongest defender.
					if(!unitIsMoving && hd.units.Count > 0){
						if(hd.units[0].owner == Global.userPlayer){
							return SelectUnit(hd);
						}else {		// this is an enemy unit
							Unit defender = hd.GetBestDefendingUnit(null);
							ShowUnitInfo(defender);
							ShowSelector(defender.unityMainObject.transform.position);
							return true;
						}
					}
					break;
				case Global.GameStateEnum.UnitSelected:
					if(unitSelected == null){
						break;
					}
					// When a move is pending, any hex other than the unit's own starts a path.
					// This applies if the hex is unclaimed, in the owner's territory, in the
					// territory of an ally or an enemy at war, or not visible. Otherwise a
					// war-declaration prompt appears and the flag stays set. The click counts as
					// handled even on the unit's own hex.
					if(bMoveStart){
						if(hd.worldPosition != unitSelected.position){
							if(hd.territory == null || hd.territory.owner == unitSelected.owner ){
								UnitAction_Move_GeneratePath(hd.worldPosition);
								bMoveStart = false;
							}else {
								DiplomacyTypeEnum diplomacy = unitSelected.owner.GetDiplomacy(hd.territory.owner);
								if(diplomacy == DiplomacyTypeEnum.Ally || diplomacy == DiplomacyTypeEnum.War || hd.visibility != HexVisibility.Visible){
									UnitAction_Move_GeneratePath(hd.worldPosition);
									bMoveStart = false;
								}else {
									// hexSelectedForWar is kept for the Yes handler, which acts
									// after the prompt is answered.
									hexSelectedForWar = hd;	// for yes action
									inputBoxHelper.btnYes.onClick.AddListener(declarewarconfirmed);
									inputBoxHelper.btnNo.onClick.AddListener(declarewarcanceled);
									ShowInputBox(translationManager.GetTranslation("Are you sure you want to declare war ?"), false, UIInputBoxHelper.InputBoxTypeEnum.YesNo, string.Empty);
								}
							}
						}
						return true;
					}
					// An embark click counts only on a hex in hexTargets. With a non-empty path,
					// the unit leaves its hex's unit list, the first step becomes the movement
					// target, vision is revealed there, and the unit is handed to the animation
					// with GoForEmbark before deselection. The flag clears even if no path is
					// found.
					if(bEmbarkStart){
						if(hexTargets.Contains(hd)){
							HideHexTarget();
							HideUnitActionPanel();
							unitSelected.targetPosition = hd.worldPosition;
							
							HexPath<HexData> path = HexPathFinder.FindPath(unitSelected.unitHexData, hd);
							List<HexData> lstPath = path.GetPath ();
							if(lstPath.Count > 0){
								unitSelected.unitHexData.units.Remove(unitSelected);
								_unitPath = lstPath;
								_unitMovingNextIndexPath = 0;
								HexData hd2 = _unitPath[_unitMovingNextIndexPath];
								_unitDestPos = HexToPixel3(hd2.worldPosition.x, hd2.worldPosition.y, unitSelected.unityMainObject.transform.position.y);
								unitIsMoving = true;
								HexPoint nextPt = hd2.worldPosition;
								SetMapVisibility(nextPt.x, nextPt.y, HexVisibility.Visible, unitSelected.distanceVisibility);
								RotateUnit(unitSelected, GetAngleBetweenHex(unitSelected.unitHexData, hd2));
								if(worldParam.isUnitsAnimated){
									PlayUnitAnimation(unitSelected, UnitActionEnum.Move, null, null);
								}
								_unitActionSelected = UnitActionEnum.GoForEmbark;
								unitSelectedForAnimation = unitSelected;
								unitSelected = null;
								Global.gameState = Global.GameStateEnum.World;
							}
							bEmbarkStart = false;
						}
						return true;
					}
					// For Attack and Bombarde, a click outside hexTargets falls through to break
					// without checking the stack. Inside, the best defender against the selected
					// unit is preferred, and the city is the target only when there is none.
					if(unitSelected.currentAction == UnitActionEnum.Attack){
						
						if(hexTargets.IndexOf(hd) >= 0) {
							
							targetBattleCity = hd.city;
							targetBattleUnit = hd.GetBestDefendingUnit(unitSelected);
							if(targetBattleUnit != null){
								ShowCombatWindow (unitSelected, targetBattleUnit, null, UnitActionEnum.Attack, hd);
							}else {
								ShowCombatWindow (unitSelected, null, targetBattleCity, UnitActionEnum.Attack, hd);	
							}
							HideUnitActionPanel();
							return true;
						}
					}
					else if(unitSelected.currentAction == UnitActionEnum.Bombarde){
						if(hexTargets.IndexOf(hd) >= 0) {
							
							targetBattleCity = hd.city;
							targetBattleUnit = hd.GetBestDefendingUnit(unitSelected);
							if(targetBattleUnit != null){
								ShowCombatWindow (unitSelected, targetBattleUnit, null, UnitActionEnum.Bombarde, hd);
							}else {
								ShowCombatWindow (unitSelected, null, targetBattleCity, UnitActionEnum.Bombarde, hd);	
							}
							HideUnitActionPanel();
							return true;
						}
					}else if(hd.units.Count > 0){
						if(hd.units[0].owner == Global.userPlayer){
							if(unitSelected.transportedInUnit != null){
								unitSelected.unityMainObject.SetActive(false);
								unitSelected.transportedInUnit.unityMainObject.SetActive(true);
							}
							return SelectUnit(hd);
						}else {
							if(unitSelected.transportedInUnit != null){
								unitSelected.unityMainObject.SetActive(false);
								unitSelected.transportedInUnit.unityMainObject.SetActive(true);
							}
							HideUnitActionPanel();
							unitSelected = null;
							Global.gameState = Global.GameStateEnum.World;
							Unit defender = hd.GetBestDefendingUnit(null);
							ShowUnitInfo(defender);
							ShowSelector(defender.unityMainObject.transform.position);
						}
					}
					break;
				// Clicks on the map are consumed with no effect while the city screen is open.
				case Global.GameStateEnum.InCity:
					return true;
				
				default:
					break;
				}

			}
			return false;
		}
		

		
		/// <summary>
		/// Moves a city from its current owner to player: it recolors the city, shifts its per-turn
		/// gold and research totals, and reassigns the units attached to it. It drops the user's
		/// info panel, zeroes the city's gold and search, and removes every trade exchange that
		/// involves the city. Nothing happens if player already owns it.
		/// </summary>
		public void SetCityOwner(City city, Player player){
			if (city.owner == player) {
				return;
			}
			Color color = player.color;
			city.unityCityObject.GetComponentInChildren<CityUIHelper> ().SetColor (color);
			// The outline uses the player's color at 70% opacity.
			color.a = 0.7f;
			city.unityCityObject.GetComponentInChildren<HexZoneHelper> ().SetOutlineColor (color);
			city.owner.cities.Remove (city);	// remove city from current owner
			// The old owner loses this city's gold and research per turn before the city is added
			// to the new owner.
			city.owner.goldPerTurn -= city.gold;
			city.owner.searchPointPerTurn -= city.search;
			player.AddCity (city);
			for(int i = city.units.Count - 1; i >= 0; i--){
				Unit unit = city.units[i];
				switch (unit.type.type) {
				case UnitTypeEnum.Worker:
				case UnitTypeEnum.WorkBoat:
				case UnitTypeEnum.Caravan:
				case UnitTypeEnum.CargoShip:
					// Workers, work boats, caravans and cargo ships change sides. Clearing origin
					// first stops SetUnitOwner from removing them from the city's unit list, and
					// restoring it keeps them attached to the captured city. Other unit types keep
					// their owner and are only detached.
					City origin = unit.origin;
					unit.origin = null;
					SetUnitOwner(unit, player);
					unit.origin = origin;
					break;
				default:
					unit.origin = null; 
					break;
				}
			}
			// city.owner is still the previous owner here, so this removes the user's info panel
			// when the user loses the city.
			if(city.owner == Global.userPlayer && city.cityInfoHelper != null){
				Destroy(city.cityInfoHelper.transform.gameObject);
				city.cityInfoHelper = null;
			}
			city.owner = player;	// and add to new owner
			// Captured cities start with no stored gold or research.
			city.gold = 0;		// changing city captured gold and search points
			city.search = 0;
			city.UpdateNumbers ();

			if (city.owner == Global.userPlayer) {
				uiCitiesHelper.AddCityHelper (city);
			}

			// removing commercial exchange
			for (int i = 0; i < allCommExchanges.Count; i++) {
				CommercialExchange comm = allCommExchanges[i];
				if (comm.fromCity.city == city || comm.toCity.city == city) {
					RemoveCommercialExchange(comm);
					i--;
				}
			}
		}
		
		/// <summary>
		/// Reassigns a unit and, recursively, everything it carries. It detaches the unit from its
		/// origin city, removes the user's troop panel if the user loses it, moves it between the
		/// owners' lists and swaps its symbol material. Units already owned by player stop the
		/// recursion at the first check.
		/// </summary>
		public void SetUnitOwner(Unit unit, Player player){
			if (unit.owner == player) {
				return;
			}
			if (unit.origin != null) {	// removing unit from origin before changing owner
				unit.origin.units.Remove(unit);
			}
			unit.origin = null;
			
			if(unit.owner == Global.userPlayer && unit.troopInfoHelper != null){
				Destroy(unit.troopInfoHelper.transform.gameObject);
				unit.troopInfoHelper = null;
			}
			unit.owner.units.Remove (unit);
			unit.owner = player;
			unit.unitSymbolObject.GetComponent<MeshRenderer>().sharedMaterial = player.unitSymbolMaterial;
			player.AddUnit (unit);
			if (unit.owner == Global.userPlayer) {
				uiTroopsHelper.AddUnitHelper (unit);
			}

			for (int i = 0; i < unit.transportedUnits.Count; i++) {
				SetUnitOwner(unit.transportedUnits[i], player);
			}
		}

		/// <summary>
		/// Appends hits only from the UI casters relevant to the current state. Other states, such
		/// as Battle, add nothing.
		/// </summary>
		public void RayCastAllUI(PointerEventData pointerEventData, List<RaycastResult> result){
			switch(Global.gameState){
			case Global.GameStateEnum.World:
				_uiResourcePanelCaster.Raycast(pointerEventData, result);
				break;
			case Global.GameStateEnum.UnitSelected:
				_uiResourcePanelCaster.Raycast(pointerEventData, result);
				unitActionPanelRayCaster.Raycast(pointerEventData, result);
				break;
			case Global.GameStateEnum.InCity:
				_inCityUICaster.Raycast(pointerEventData, result);
				break;
			}
		}

		#region in city
		public void SelectCity(CityUIHelper helper){
			SelectCity (helper.city);
		}

		/// <summary>
		/// Non-owned cities open only for allies or in debug mode. The notification window's
		/// visibility is remembered so that GoOutFromCity can restore it. Any unit selection and
		/// map overlays are cleared, and the cities, troops and minimap UI are hidden.
		/// </summary>
		public void SelectCity(City city){
			if(city.owner != Global.userPlayer && !Global.isDebug && Global.userPlayer.GetDiplomacy(city.owner) != DiplomacyTypeEnum.Ally){
				return;
			}
			Global.gameState = Global.GameStateEnum.InCity;
			uiResourcePanel.SetActive(false);
			_camHelper.MovePositionToGameObject(city.unityCityObject);
			_inCityUIHelper.InitFromCity(city);
			city.unityCityObject.GetComponent<CityUIHelper>().HideCityInfo();
			citySelected = city;
			inCityUIObject.SetActive(true);
			lastCitySelected = citySelected.id;
			if(notificationObject.activeSelf){
				notificationWindowsWasOpenened = true;
				HideNotificationWindow();
			}else {
				notificationWindowsWasOpenened = false;
			}

			if(unitSelected != null && unitSelected.transportedInUnit != null){
				unitSelected.transportedInUnit.unityMainObject.SetActive(true);
				unitSelected.unityMainObject.SetActive(false);
			}

			HideUnitActionPanel();
			HideHexTarget ();
			HideHexZone();
			unitSelected = null;
			
			// hide ui cities and troops
			HideUICities ();
			HideUITroops ();
			miniMapHelper.Hide ();
		}

		/// <summary>
		/// Reverses SelectCity. It needs citySelected to be set, shows the city label again and
		/// clears the working-terrain and construction lists.
		/// </summary>
		public void GoOutFromCity(){
			Global.gameState = Global.GameStateEnum.World;
			inCityUIObject.SetActive(false);
			uiResourcePanel.SetActive(true);
			citySelected.unityCityObject.GetComponent<CityUIHelper>().ShowCityInfo();
			citySelected = null;
			ClearWorkingTerrains ();
			_inCityUIHelper.ClearConstructionList ();
			_inCityUIHelper.ClearBuildingList ();
			if(notificationWindowsWasOpenened){
				ShowNotificationWindow();
			}
		}
		#endregion

		#region technology
		public void CloseTechnologyUI(){
			technologyUIObject.SetActive(false);
		}

		public void OpenTechnologyUI(){
			// The technology screen cannot be opened while the turn is ending.
			if (!isEndOfTurn) {
				technologyUIHelper.Init (Global.userPlayer);
				technologyUIObject.SetActive (true);
			}

		}
		#endregion



		/// <summary>
		/// DestroyImmediate detaches each child at once, so index 0 reaches the next child every
		/// pass. A deferred Destroy would hit the same child cnt times.
		/// </summary>
		public void ClearWorkingTerrains(){
			int cnt = uiWorkingTerrainsObject.transform.childCount;
			for(int i=0; i<cnt; i++){
				DestroyImmediate(uiWorkingTerrainsObject.transform.GetChild(0).gameObject);
			}
		}

		/// <summary>
		/// Converts screen pixels to a hex point and handles it like a hex click.
		/// </summary>
		public bool ClickAt(float xPixel, float yPixel)
		{
			HexPoint pt = PixelToHex(xPixel, yPixel);
			return ClickAt(pt);
		}

		public void ShowWaitingMessage(string message){
			// isWaitingOn is raised before the message shows and is cleared only by
			// HideWaitingMessage.
			isWaitingOn = true;
			_waitingHelper.SetText(message);
			waitingObject.SetActive(true);
		}
		
		public void HideWaitingMessage(){
			waitingObject.SetActive(false);
			isWaitingOn = false;
		}

	}
}
