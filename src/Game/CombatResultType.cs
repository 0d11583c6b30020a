/*
 * Serializable pairing of a name with a combat result enum value.
 */
using System;


namespace DalreLor.Shared.Game {
	[Serializable]
	public class CombatResultType {

		public string name;

		public CombatResultTypeEnum type;
	}
}
