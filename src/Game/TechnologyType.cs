/*
 * Serializable definition of a technology: its cost, age and category, the technologies it
 * requires and leads to, and the lists of units, buildings, improvements and revealed resource
 * tied to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalreLor.Shared.Game
{
	[Serializable]
	public class TechnologyType
	{
		public string name;
		public TechnologyTypeEnum type;
		public int cost;
		public List<TechnologyTypeEnum> leadsTo;
		public List<UnitTypeEnum> units;
		public List<BuildingTypeEnum> buildings;
		public List<TerrainImprovementTypeEnum> improvements;
		public List<TechnologyTypeEnum> requiredTechs;
		public CivilizationAgeEnum civilizationAge;
		public Sprite icon;
		public ResourceTypeEnum resourceRevealed;
		public TechnologyCategoryEnum category;
	}
}
