/*
 * Serializable pairing of a civilization ability enum value with an integer.
 */
using UnityEngine;

namespace DalreLor.Shared.Game {
	[System.Serializable]
	public class CivilizationAbility {

		public CivilizationAbilityEnum ability;

		public int value;
	}
}
