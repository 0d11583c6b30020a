/*
 * Serializable pairing of a civilization enum value with a name.
 */
using System;

namespace DalreLor.Shared.Game {
	[Serializable]
	public class Leader {
	
		public CivilizationEnum race;
		public string name;
	
	}
}
