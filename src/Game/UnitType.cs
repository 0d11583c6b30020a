/*
 * Serializable template for a unit kind. The Unit constructor copies its hp, attack, defense, mp,
 * visibility, ranged and transport values into each new unit, while combat calculations read
 * abilities, dimension and combat type from the template directly.
 */
using System;
using System.Collections.Generic;
using DalreLor.Shared.Hex;
using UnityEngine;

namespace DalreLor.Shared.Game
{
	[Serializable]
	public class UnitType
	{
		public string name;
		public UnitTypeEnum type;
		public Sprite icon;
		public GameObject unitObject;
		public int attack;
		public int defense;
		public int hp;
		public int mp;
		public int cost;
		public int distanceVisibility;
		public int rangedAttack;
		public int rangedAttackDistance;
		public List<UnitActionEnum> actions;
		/// <summary>
		/// Scanned by Unit's attack and defense calculations; each entry's abilityType selects
		/// which bonus branch applies.
		/// </summary>
		public List<UnitAbility> abilities;
		public UnitDimensionEnum dimension;
		public UnitCombatTypeEnum combatType;
		public AnimationClip idleAnimation;
		public AnimationClip moveAnimation;
		public AnimationClip attackAnimation;
		public AnimationClip defendAnimation;
		public AnimationClip workAnimation;
		public AnimationClip chargeBeforeAttackAnimation;
		public AnimationClip deathAnimation;
		public AnimationClip hitAnimation;
		public bool useAnimationController;
		public BuildingTypeEnum buildingRequired;
		public ResourceTypeEnum resourceRequired;
		public Vector3 baseRotation;
		public int transportCapacity;

		public List<UnitTypeEnum> transportUnitTypes;
		public List<UnitDimensionEnum> transportUnitDimensions;

		public ExplosionTypeEnum explosionType;
		public WeaponTypeEnum weaponType;
		public int nbWeaponLaunched;
		/// <summary>
		/// Starts at 1 unless serialized data supplies another value.
		/// </summary>
		public float scale = 1f;
		public string moveSound;

		public Sprite realIcon;

		public bool isAvailableForCity; 
	}
}
