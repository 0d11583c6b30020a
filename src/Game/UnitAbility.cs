/*
 * Serializable ability definition with attack, defense, HP and MP bonuses. Each bonus has a flag
 * that chooses flat or percent, and the ability is filtered by the combat type, dimension and unit
 * type it applies against.
 */
using UnityEngine;

namespace DalreLor.Shared.Game
{
	[System.Serializable]
	public class UnitAbility
	{
		public string name;
		public UnitAbilityTypeEnum abilityType;
		public int attackBonus;
		public int defenseBonus;
		public int hpBonus;
		public int mpBonus;
		public UnitCombatTypeEnum againstCombatType;
		public UnitDimensionEnum againstDimension;
		public UnitTypeEnum againstUnitType;
		public bool attackBonusIsPercent;
		public bool defenseBonusIsPercent;
		public bool hpBonusIsPercent;
		public bool mpBonusIsPerent;
		public int value;
		public bool valueIsPercent;
	}
}
