/*
 * Serializable data naming an age and listing its CitySize entries for that age.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace DalreLor.Shared.Game {
	[Serializable]
	public class CivilizationAge {

		public string name;

		public List<CitySize> cities;

		public CivilizationAgeEnum age;
	}
}
