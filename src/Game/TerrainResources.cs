/*
 * Serializable record tying one biome to lists of resource and terrain improvement types, plus a
 * defense bonus percent.
 */
using System;
using System.Collections.Generic;
using DalreLor.Shared.Hex.Generator;

namespace DalreLor.Shared.Game
{
	[Serializable]
	public class TerrainResources
	{
		public string name;
		public BiomeEnum biome;
		public List<ResourceTypeEnum> resources;
		public List<TerrainImprovementTypeEnum> improvements;
		public int BonusDefensePercent;
	}
}
