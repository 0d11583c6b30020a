/*
 * A live unit on the hex map. It is built from a UnitType, and takes a unique id from a shared
 * global counter. The combat methods layer ability, fortification, biome and fort bonuses onto
 * base stats, turn the attack-to-defense ratio into damage estimates, and the Attack methods
 * randomize those estimates. DoEndOfTurn then advances the current Move, Improve or Nothing action
 * through HexWorld.instance and the owner's pathing. HealItSelf, the defense calculation and
 * DoEndOfTurn read the cached unitHexData, so it must describe the unit's current hex.
 */
using System.Collections.Generic;
using DalreLor.MyCiv;
using DalreLor.Shared.Hex;
using DalreLor.Shared.UI;
using UnityEngine;

namespace DalreLor.Shared.Game
{
	public class Unit
	{
		public string name;
		public Player owner;
		public HexPoint position;
		public GameObject unityGameObject;
		public GameObject unityMainObject;
		public GameObject unitSymbolObject;
		int _hitPoints;

		/// <summary>
		/// Maximum hit points: HealItSelf caps currentHitPoints at this value. Assigning it
		/// refreshes the troop info display when a helper is attached.
		/// </summary>
		public int hitPoints
		{
			get { return _hitPoints; }
			set {
				_hitPoints = value;
				if (troopInfoHelper != null)
				{
					troopInfoHelper.UpdateInfo();
				}
			}
		}

		/// <summary>
		/// Live hit points, raised by HealItSelf and zeroed for a WorkBoat that finishes an
		/// improvement.
		/// </summary>
		public int currentHitPoints;
		public int attack;
		public int defense;
		public int movePoints;
		public float currentMovePoints;
		public int distanceVisibility;
		public int rangedAttack;
		public int rangedAttackDistance;
		public UnitGrade grade;
		public UnitType type;
		public int turnsForEndingAction;
		public TerrainImprovementTypeEnum improvement;
		public HexPoint? targetPosition;
		public Unit targetUnit;
		public City targetCity;
		public float angle;
		public City origin;
		public bool lastTurnAttacked;
		/// <summary>
		/// Idle-turn counter kept by DoEndOfTurn: incremented on Nothing, reset to 0 on Improve and
		/// on every other action.
		/// </summary>
		public int nbTurnDoingNothing;
		public int transportCapacity;
		public List<Unit> transportedUnits;
		public Unit transportedInUnit;
		public int id;
		public UITroopInfoHelper troopInfoHelper;
		/// <summary>
		/// Fortification counter read by CalculateDefenseAgainstUnit; the currentAction setter
		/// zeroes it.
		/// </summary>
		public int nbTurnDefending;
		public HexData unitHexData;
		public Tactical tactical;
		public int nbTimesFindingNoPlace;

		UnitActionEnum _currentAction = UnitActionEnum.None;
		public UnitActionEnum currentAction
		{
			get {
				return _currentAction;
			}
			set {
				// Resets the counter only when switching into Defend, so assigning Defend again to
				// a unit already defending keeps its accumulated count.
				if (value == UnitActionEnum.Defend && _currentAction != UnitActionEnum.Defend)
				{
					nbTurnDefending = 0;
				}
				_currentAction = value;
			}
		}

		public List<UnitDecision> orders = new List<UnitDecision>();

		public Unit(string name, Player player, HexPoint position, UnitType unitType, City origin)
		{
			// The lock keeps concurrent constructions from reading the same counter value; each
			// unit receives the counter after its increment.
			lock (Global.lockObject)
			{
				Global.currentUnitId++;
				this.id = Global.currentUnitId;
			}
			this.name = name;
			this.owner = player;
			this.position = position;
			this.type = unitType;
			// Goes through the property setter, but troopInfoHelper is still null here, so no
			// display update happens.
			this.hitPoints = unitType.hp;
			this.currentHitPoints = unitType.hp;
			this.attack = unitType.attack;
			this.defense = unitType.defense;
			this.movePoints = unitType.mp;
			this.currentMovePoints = unitType.mp;
			this.distanceVisibility = unitType.distanceVisibility;
			this.rangedAttack = unitType.rangedAttack;
			this.rangedAttackDistance = unitType.rangedAttackDistance;
			this.origin = origin;
			this.nbTurnDoingNothing = 0;
			this.transportCapacity = unitType.transportCapacity;
			this.transportedUnits = new List<Unit>();
			// Caches the spawn hex; later healing, fort checks and improvement placement read this
			// cache rather than looking up position again.
			this.unitHexData = HexWorld.instance.GetHexData(position);
		}

		/// <summary>
		/// Offensive strength only: attack plus rangedAttack, ignoring defense and hit points
		/// (attack 4, ranged 3 gives 7).
		/// </summary>
		public int GetUnitPoints()
		{
			int points = 0;
			points += attack;
			points += rangedAttack;
			return points;
		}

		/// <summary>
		/// Returns true at the first hex within radius that is the player's territory or holds any
		/// unit owned by the player; false if none match.
		/// </summary>
		public bool isNearPlayer(Player player, int radius)
		{
			List<HexData> hexDatas = HexWorld.instance.GetHexDataInRadius(position, radius);
			for (int i = 0; i < hexDatas.Count; i++)
			{
				HexData hexData = hexDatas[i];
				if (hexData.territory != null)
				{
					if (hexData.territory.owner == player)
					{
						return true;
					}
				}
				if (hexData.units.Count > 0)
				{
					for (int u = 0; u < hexData.units.Count; u++)
					{
						if (hexData.units[u].owner == player)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Heals 2 in own or allied territory and 1 elsewhere or outside any territory, then caps
		/// at hitPoints: 9 of 10 in own territory becomes 11, clamped to 10.
		/// </summary>
		public void HealItSelf()
		{
			if (unitHexData.territory != null)
			{
				if (unitHexData.territory.owner == owner)
				{
					currentHitPoints += 2;
				}
				else if (owner.GetDiplomacy(unitHexData.territory.owner) == DiplomacyTypeEnum.Ally)
				{
					currentHitPoints += 2;
				}
				else
				{
					currentHitPoints += 1;
				}
			}
			else
			{
				currentHitPoints += 1;
			}
			if (currentHitPoints > this.hitPoints)
			{
				currentHitPoints = this.hitPoints;
			}
		}

		/// <summary>
		/// Damage is three times the attack-to-defense ratio, truncated: atk 6 against def 4 gives
		/// 4 to the defender and counter-damage 3×4/6 = 2 to the attacker. Bonuses are the
		/// truncated adjusted value minus the base stat. Bombarde uses rangedAttack and takes no
		/// counter-damage; any other action returns info as freshly constructed.
		/// </summary>
		public CombatInfo EstimateAttackToUnit(Unit unit, UnitActionEnum action)
		{
			CombatInfo info = new CombatInfo();
			switch(action)
			{
				case UnitActionEnum.Attack:
					float atk = CalculateAttackAgainstUnit(unit, this.attack);
					float def = unit.CalculateDefenseAgainstUnit(this);
					float damage = (atk / def) * 3;
					float contreDamage = (def / atk) * 3;

					info.damageToAttacker = (int)contreDamage;
					info.damageToDefender = (int)damage;
					info.bonusToAttacker = (int)atk - this.attack;
					info.bonusToDefender = (int)def - unit.defense;
					break;
				case UnitActionEnum.Bombarde:
					atk = CalculateAttackAgainstUnit(unit, this.rangedAttack);
					def = unit.CalculateDefenseAgainstUnit(this);
					damage = (atk / def) * 3;

					info.damageToAttacker = 0;
					info.damageToDefender = (int)damage;
					info.bonusToAttacker = (int)atk - this.rangedAttack;
					info.bonusToDefender = (int)def - unit.defense;
					break;
			}
			return info;
		}

		public CombatInfo EstimateAttackToCity(City city, UnitActionEnum action)
		{
			CombatInfo info = new CombatInfo();
			switch(action)
			{
				case UnitActionEnum.Attack:
					float atk = this.CalculateAttackAgainstCity(city, this.attack);
					// City defense is scaled by the biome bonus percent of the city hex: defense
					// 10 on a 25% biome gives 12.5. City attacks never deal counter-damage.
					float def = city.defense * ((100f + HexWorld.instance.GetDefenseBonusFromBiome(city.cityHexData.biome)) / 100f);
					float damage = (atk / def) * 3;
					
					info.damageToAttacker = 0;
					info.damageToDefender = (int)damage;
					info.bonusToAttacker = (int)atk - this.attack;
					info.bonusToDefender = (int)def - city.defense;
					break;
				case UnitActionEnum.Bombarde:
					atk = this.CalculateAttackAgainstCity(city, this.rangedAttack);
					def = city.defense * ((100f + HexWorld.instance.GetDefenseBonusFromBiome(city.cityHexData.biome)) / 100f);
					damage = (atk / def) * 3;
					
					info.damageToAttacker = 0;
					info.damageToDefender = (int)damage;
					info.bonusToAttacker = (int)atk - this.rangedAttack;
					info.bonusToDefender = (int)def - city.defense;
					break;
			}
			return info;
		}

		/// <summary>
		/// Fortification adds 10% per turn spent defending: 0, 10, 20 or 30 for 0 to 3 turns, and
		/// 30% from 4 on. Matching abilities add either percent or flat defense, NoDefenseBonus
		/// drops biome and fort bonuses, and the summed percent is applied last to the flat-boosted
		/// defense. Example: defense 4, flat +2, 2 turns (20), biome 25 gives 6 × 1.45 = 8.7.
		/// </summary>
		public float CalculateDefenseAgainstUnit(Unit attackingUnit)
		{
			float defense = this.defense;
			float bonus = 0;

			if (nbTurnDefending < 4)
			{
				bonus = nbTurnDefending * 10;
			}
			else
			{
				bonus = 30;
			}

			bool hasBonusFromBiome = true;
			for (int i = 0; i < type.abilities.Count; i++)
			{
				var ability = type.abilities[i];
				switch(ability.abilityType)
				{
					case UnitAbilityTypeEnum.BonusAgainstUnitType:
						// Any one match among unit type, combat type or dimension is enough to
						// apply the bonus.
						if (ability.againstUnitType == attackingUnit.type.type || 
							ability.againstCombatType == attackingUnit.type.combatType ||
							ability.againstDimension == attackingUnit.type.dimension)
						{
							if (ability.defenseBonusIsPercent)
							{
								bonus += ability.defenseBonus;
							}
							else
							{
								defense += ability.defenseBonus;
							}
						}
						break;
					// Matches on the attacker's combat type only.
					case UnitAbilityTypeEnum.RangedBonus:
						if (ability.againstCombatType == attackingUnit.type.combatType)
						{
							if (ability.defenseBonusIsPercent)
							{
								bonus += ability.defenseBonus;
							}
							else
							{
								defense += ability.defenseBonus;
							}
						}
						break;
					case UnitAbilityTypeEnum.NoDefenseBonus:
						hasBonusFromBiome = false;
						break;
				}
			}

			if (hasBonusFromBiome)
			{
				bonus += HexWorld.instance.GetDefenseBonusFromBiome(position);
				if (this.unitHexData.terrainImprovement != null && this.unitHexData.terrainImprovement.type == TerrainImprovementTypeEnum.Fort)
				{
					bonus += 50;
				}
			}
			
			defense += (defense * bonus) / 100;
			return defense;
		}

		/// <summary>
		/// Only BonusAgainstUnitType abilities apply. The percent is taken on the attack after flat
		/// additions: base 5, flat +1, 50% gives 6 + 3 = 9.
		/// </summary>
		public float CalculateAttackAgainstUnit(Unit defendingUnit, int baseAttack)
		{
			float attack = baseAttack;
			float bonus = 0;
			for (int i = 0; i < type.abilities.Count; i++)
			{
				var ability = type.abilities[i];
				switch(ability.abilityType)
				{
					case UnitAbilityTypeEnum.BonusAgainstUnitType:
						if (ability.againstUnitType == defendingUnit.type.type || 
							ability.againstCombatType == defendingUnit.type.combatType ||
							ability.againstDimension == defendingUnit.type.dimension)
						{
							if (ability.attackBonusIsPercent)
							{
								bonus += ability.attackBonus;
							}
							else
							{
								attack += ability.attackBonus;
							}
						}
						break;
				}
			}
			attack += (attack * bonus) / 100;
			return attack;
		}

		/// <summary>
		/// Only CityBonus abilities apply, unconditionally. Here the percent is taken on baseAttack
		/// rather than on the flat-boosted value: base 5, flat +1, 50% gives 6 + 2.5 = 8.5.
		/// </summary>
		public float CalculateAttackAgainstCity(City defendingCity, int baseAttack)
		{
			float attack = baseAttack;
			float bonus = 0;
			for (int i = 0; i < type.abilities.Count; i++)
			{
				var ability = type.abilities[i];
				switch(ability.abilityType)
				{
					case UnitAbilityTypeEnum.CityBonus:
						if (ability.attackBonusIsPercent)
						{
							bonus += ability.attackBonus;
						}
						else
						{
							attack += ability.attackBonus;
						}
						break;
				}
			}
			attack += (baseAttack * bonus) / 100;
			return attack;
		}

		/// <summary>
		/// Rolls defender damage between 0.5 and 1.5 times the estimate (estimate 4 gives 2 to 6,
		/// truncated). Counter-damage is rolled only when positive. No hit points change here; the
		/// returned info carries the result, and the defender is flagged as attacked this turn.
		/// </summary>
		public CombatInfo AttackUnit(Unit unit, UnitActionEnum action)
		{
			var info = EstimateAttackToUnit(unit, action);
			var damageMin = info.damageToDefender * 0.5f;
			var damageMax = info.damageToDefender * 1.5f;
			var damage = UnityEngine.Random.Range(damageMin, damageMax);

			if (info.damageToAttacker > 0)
			{
				var damageAttackerMin = info.damageToAttacker * 0.5f;
				var damageAttackerMax = info.damageToAttacker * 1.5f;
				var damageAttacker = UnityEngine.Random.Range(damageAttackerMin, damageAttackerMax);
				info.damageToAttacker = (int)damageAttacker;
			}

			info.damageToDefender = (int)damage;
			unit.lastTurnAttacked = true;

			return info;
		}

		/// <summary>
		/// Same random spread as AttackUnit on the city estimate, then flags the city as attacked;
		/// city hit points are not changed here.
		/// </summary>
		public CombatInfo AttackCity(City city, UnitActionEnum action)
		{
			CombatInfo info = EstimateAttackToCity(city, action);
			var damageMin = info.damageToDefender * 0.5f;
			var damageMax = info.damageToDefender * 1.5f;
			var damage = UnityEngine.Random.Range(damageMin, damageMax);
			info.damageToDefender = (int)damage;
			city.isAttacked = true;
			return info;
		}

		/// <summary>
		/// Called once per unit at turn end; each action either completes and resets to None or
		/// stays set for the next turn.
		/// </summary>
		public void DoEndOfTurn()
		{
			switch (currentAction)
			{
				case UnitActionEnum.Move:
					if (targetPosition == null)
					{
						currentAction = UnitActionEnum.None;
					}
					else if (targetPosition.Value == position)
					{
						currentAction = UnitActionEnum.None;
					}
					else
					{
						if (currentMovePoints > 0)
						{
							// A null path means no route, so the move order is dropped.
							List<HexData> path = owner.GetUnitPath(this);
							if (path == null)
							{
								currentAction = UnitActionEnum.None;
							}
							else
							{
								// Walks the path hex by hex. The loop only stops early when
								// currentMovePoints drops to zero or below, or when the target is
								// blocked.
								foreach (HexData next in path)
								{
									if (currentMovePoints <= 0)
									{
										break;
									}

									// Refuses to step into the target hex when it holds a city or
									// units of a player at war with the owner; the unit stops
									// short.
									if (next.worldPosition == targetPosition.Value)
									{
										if (next.city != null)
										{
											if (next.city.owner != owner && owner.GetDiplomacy(next.city.owner) == DiplomacyTypeEnum.War)
											{
												currentAction = UnitActionEnum.None;
												break;
											}
										}
										else if (next.units.Count > 0)
										{
											// Only the first unit in the hex is checked for
											// ownership and war.
											if (next.units[0].owner != owner && owner.GetDiplomacy(next.units[0].owner) == DiplomacyTypeEnum.War)
											{
												currentAction = UnitActionEnum.None;
												break;
											}
										}
									}

									HexWorld.instance.MoveUnitToHex(this, next, true);
								}
								// Move stays set when the target is not reached, so walking
								// resumes next turn.
								if (position == targetPosition.Value)
								{
									currentAction = UnitActionEnum.None;
								}
							}
						}
					}
					break;
				case UnitActionEnum.Improve:
					turnsForEndingAction--;
					// The improvement is placed only on the turn the countdown reaches exactly 0.
					if (turnsForEndingAction == 0)
					{
						HexWorld.instance.PlaceTerrainImprovement(position, improvement);
						
						// Hexes with a resource get the resource-specific improvement variant;
						// others get the plain one.
						if (this.unitHexData.resourceType != ResourceTypeEnum.None)
						{
							this.unitHexData.terrainImprovement = HexWorld.instance.GetTerrainImprovementTypeWithResource(improvement, this.unitHexData.resourceType);
						}
						else
						{
							this.unitHexData.terrainImprovement = HexWorld.instance.GetTerrainImprovement(improvement);
						}
						
						currentAction = UnitActionEnum.None;
						improvement = TerrainImprovementTypeEnum.None;

						if (HexWorld.instance.worldParam.isUnitsAnimated)
						{
							HexWorld.instance.PlayUnitAnimation(this, UnitActionEnum.Nothing, null, null);
						}

						if (this.unitHexData.territory != null)
						{
							// Refreshes the territory's totals so they include the new
							// improvement.
							this.unitHexData.territory.UpdateNumbers();
						}
						

						// A WorkBoat is used up by finishing an improvement: its hit points drop
						// to zero.
						if (type.type == UnitTypeEnum.WorkBoat)
						{
							currentHitPoints = 0;
						}
					}
					nbTurnDoingNothing = 0;
					break;
				case UnitActionEnum.Nothing:
					// Nothing lasts one turn: it is counted as idle, then cleared so a new action
					// must be chosen.
					nbTurnDoingNothing++;
					currentAction = UnitActionEnum.None;
					break;
				default:
					nbTurnDoingNothing = 0;
					break;
			}
		}
	}
}
