/*
 * Factory methods that turn a candidate AI action into a scored UnitDecision. Each kind starts
 * from a fixed base score: DefendCity 5, DefendUnit 4, AttackUnit 3, AttackCity 2, DefendItSelf
 * and GoForEmbark 1. A strength or health ratio is added, and the sum is divided by the distance
 * to the target, so nearer targets score higher. Attack decisions also carry the Unit's combat
 * estimate.
 */
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Pathfinding;

namespace DalreLor.Shared.Game
{
	public struct UnitDecision
	{
		public Unit unit;
		public float point;
		public UnitActionEnum action;
		public City targetCity;
		public Unit targetUnit;
		public HexPoint? targetPosition;
		public int distance;
		public CombatInfo info;

		public static UnitDecision AttackUnit(Unit fromUnit, Unit toUnit)
		{
			// A unit with any ranged attack bombards; otherwise it attacks in melee.
			UnitDecision decision = new UnitDecision(){unit = fromUnit, targetUnit=toUnit, action= (fromUnit.rangedAttack > 0 ? UnitActionEnum.Bombarde : UnitActionEnum.Attack), point=3};

			// Both sums are ints, so the quotient is truncated before it becomes float: 20 against
			// 15 gives 1, 10 against 15 gives 0.
			float calc = (fromUnit.attack+fromUnit.rangedAttack+fromUnit.defense+fromUnit.currentHitPoints) / (toUnit.attack+toUnit.rangedAttack+toUnit.defense+toUnit.currentHitPoints);
			decision.point += calc;
			 
			decision.distance = fromUnit.position.DistanceTo(toUnit.position) ;
			decision.point /= decision.distance;
			decision.targetPosition = toUnit.position;
			decision.info = fromUnit.EstimateAttackToUnit(toUnit, (fromUnit.rangedAttack > 0 ? UnitActionEnum.Bombarde : UnitActionEnum.Attack));
			return decision;
		}

		public static UnitDecision AttackCity(Unit fromUnit, City toCity)
		{
			UnitDecision decision = new UnitDecision(){unit = fromUnit, targetCity=toCity, action= (fromUnit.rangedAttack > 0 ? UnitActionEnum.Bombarde : UnitActionEnum.Attack), point=2};

			// The city side counts defense and hp twice each; integer division truncates as in
			// AttackUnit.
			float calc = (fromUnit.attack+fromUnit.rangedAttack+fromUnit.defense+fromUnit.currentHitPoints) / (toCity.defense+toCity.defense+toCity.hp+toCity.hp);
			decision.point += calc;
			 
			decision.distance = fromUnit.position.DistanceTo(toCity.position) ;
			decision.point /= decision.distance;
			decision.targetPosition = toCity.position;
			decision.info = fromUnit.EstimateAttackToCity(toCity, (fromUnit.rangedAttack > 0 ? UnitActionEnum.Bombarde : UnitActionEnum.Attack));
			return decision;
		}

		public static UnitDecision DefendUnit(Unit fromUnit, Unit toUnit)
		{
			UnitDecision decision = new UnitDecision(){unit = fromUnit, targetUnit=toUnit, action=UnitActionEnum.Defend, point=4};

			// Integer division: gives 1 only at full health and 0 below it (5 of 10 gives 0).
			float calc = toUnit.currentHitPoints / toUnit.hitPoints;
			decision.point += calc;
			 
			decision.distance = fromUnit.position.DistanceTo(toUnit.position) ;
			decision.point /= decision.distance;
			decision.targetPosition = toUnit.position;
			return decision;
		}

		public static UnitDecision DefendCity(Unit fromUnit, City toCity)
		{
			UnitDecision decision = new UnitDecision(){unit = fromUnit, targetCity=toCity, action=UnitActionEnum.Defend, point=5};

			// Integer division of (defense + hpMax) by current hp, so the score grows as the city
			// loses hit points: defense 5, hpMax 20, hp 10 gives 2.
			float calc = (toCity.defense+toCity.hpMax) / toCity.hp;
			decision.point += calc;
			 
			decision.distance = fromUnit.position.DistanceTo(toCity.position) ;
			// At distance zero the score is left undivided.
			if (decision.distance > 0)
				decision.point /= decision.distance;
			decision.targetPosition = toCity.position;
			return decision;
		}

		public static UnitDecision DefendItSelf(Unit fromUnit)
		{
			// Self-defense has distance 0 and no ratio, so its score is exactly 1.
			UnitDecision decision = new UnitDecision(){unit = fromUnit, targetUnit=fromUnit, action=UnitActionEnum.Defend, point=1, distance=0};
			decision.targetPosition = fromUnit.position;
			return decision;
		}

		public static UnitDecision GoForEmbark(Unit fromUnit, Unit toUnit)
		{
			UnitDecision decision = new UnitDecision(){unit = fromUnit, targetUnit=toUnit, action=UnitActionEnum.GoForEmbark, point=1};

			// Land units path to the nearest coast and naval units through water. For any other
			// dimension, or when no path is found, targetPosition stays null and distance stays 0.
			if (fromUnit.type.dimension == UnitDimensionEnum.Land)
			{
				HexPath<HexData> path = HexPathFinder.FindLandPathToNearestCoast(fromUnit.unitHexData, toUnit.unitHexData, fromUnit);
				if (path != null)
				{
					var list = path.GetPath();
					HexWorld.instance.UpdateLandPathToNearestCoast(list);
					if (list.Count > 0)
					{
						// The last hex of the path is the meeting point on the coast.
						decision.targetPosition = list[list.Count-1].worldPosition;
						decision.distance = fromUnit.position.DistanceTo(decision.targetPosition.Value);
					}
				}
			}
			else if (fromUnit.type.dimension == UnitDimensionEnum.Naval)
			{
				HexPath<HexData> path = HexPathFinder.FindWaterPathToNearestCoast(fromUnit.unitHexData, toUnit.unitHexData, fromUnit);
				if (path != null)
				{
					var list = path.GetPath();
					HexWorld.instance.UpdateWaterPathToNearestCoast(list);
					if (list.Count > 0)
					{
						decision.targetPosition = list[list.Count-1].worldPosition;
						decision.distance = fromUnit.position.DistanceTo(decision.targetPosition.Value);
					}
				}
				
			}

			return decision;
		}
	}
}
