/*
 * Serializable unit grade made of a name, an icon and a list of abilities.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DalreLor.Shared.Game
{
	[System.Serializable]
	public class UnitGrade
	{
		public string name;
		public Sprite icon;
		public List<UnitAbility> abilities;
	}
}
