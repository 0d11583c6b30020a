using System.Collections.Generic;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex.Generator;
using UnityEngine;

namespace DalreLor.Shared.Hex
{
	/// <summary>
	/// One hex of the world: its terrain, what stands on it, who owns it, and its place in its
	/// island's meshes.
	/// </summary>
	public class HexData
	{
		/// <summary>Column and row in the whole world.</summary>
		public HexPoint worldPosition;
		public BiomeEnum biome;
		/// <summary>The island map (or the shared ocean map) the hex belongs to.</summary>
		public HexMap map;
		public HexIsland island;

		/// <summary>The city built on the hex.</summary>
		public City city;
		/// <summary>The city whose territory the hex is in.</summary>
		public City territory;
		public List<Unit> units = new List<Unit>();
		/// <summary>The six hexes around, by direction (0 north-east, clockwise); null past the world's edge.</summary>
		public HexData[] neighbors = new HexData[6];

		public ResourceTypeEnum resourceType = ResourceTypeEnum.None;
		public GameObject resourceObject;
		public TerrainImprovementType terrainImprovement;
		public GameObject terrainImprovementObject;
		public UrbanImprovementType urbanImprovement;
		public HexVisibility visibility;

		/// <summary>Set once a beach is drawn along one of its sides.</summary>
		public bool hasCoast;
		/// <summary>First of the hex's vertices in its island's terrain mesh.</summary>
		public int vertexIndex;
		public HexVertex[] vertices;
		/// <summary>The combined forest or jungle object holding the hex's trees, and their vertex range in it.</summary>
		public GameObject forestjungleObject;
		public int forestjungleStartVertex;
		public int forestjungleNbVertices;

		/// <summary>x and y are the hex's column and row in its map.</summary>
		public HexData(int x, int y, HexMap map, HexTypeEnum type, BiomeEnum biome)
		{
			this.map = map;
			this.biome = biome;
			this.worldPosition = new HexPoint(x + map.hexOffset.x, y + map.hexOffset.y);
			this.vertices = new HexVertex[type == HexTypeEnum.SixVertices ? 6 : 7];
		}

		/// <summary>Links the six neighbours from the world; every hex of the world must exist by then.</summary>
		public void SetNeightbors()
		{
			for (int dir = 0; dir < 6; dir++)
			{
				HexPoint pt = Hex.GetNeighbor(worldPosition.x, worldPosition.y, dir);
				neighbors[dir] = map.world.GetHexData(pt.x, pt.y);
			}
		}

		/// <summary>
		/// The unit that defends the hex: the one with the highest defence against the attacker (its
		/// plain defence when there is no attacker), scaled by its remaining hit points. Units carried
		/// by a transport do not defend while another unit can. Null when the hex is empty.
		/// </summary>
		public Unit GetBestDefendingUnit(Unit attacker)
		{
			Unit best = null;
			float bestValue = float.MinValue;
			for (int i = 0; i < units.Count; i++)
			{
				Unit unit = units[i];
				if (unit.transportedInUnit != null)
				{
					continue;
				}
				float defense = attacker != null ? unit.CalculateDefenseAgainstUnit(attacker) : unit.defense;
				float value = defense * unit.currentHitPoints / Mathf.Max(1, unit.hitPoints);
				if (value > bestValue)
				{
					best = unit;
					bestValue = value;
				}
			}
			if (best == null && units.Count > 0)
			{
				best = units[0];
			}
			return best;
		}

		/// <summary>
		/// The hex's yields: those of its terrain (as the hex tooltip shows them), plus those of its
		/// terrain improvement (the resource's variant when the hex has a resource) and of its
		/// urban improvement.
		/// </summary>
		public void GetFoodProductionGold(out int food, out int prod, out int gold, out int search)
		{
			food = 0;
			prod = 0;
			gold = 0;
			search = 0;
			switch (biome)
			{
				case BiomeEnum.Forest:
				case BiomeEnum.Plain:
					food = 1;
					prod = 1;
					break;
				case BiomeEnum.Grassland:
				case BiomeEnum.Jungle:
				case BiomeEnum.Lake:
					food = 2;
					break;
				case BiomeEnum.Hill:
					prod = 2;
					break;
				case BiomeEnum.Marsh:
					food = -1;
					break;
				case BiomeEnum.Ocean:
				case BiomeEnum.Tundra:
					food = 1;
					break;
			}
			if (terrainImprovement != null)
			{
				food += terrainImprovement.food;
				prod += terrainImprovement.production;
				gold += terrainImprovement.gold;
				search += terrainImprovement.search;
			}
			if (urbanImprovement != null)
			{
				food += urbanImprovement.food;
				prod += urbanImprovement.production;
				gold += urbanImprovement.gold;
				search += urbanImprovement.search;
			}
		}

		/// <summary>
		/// The improvements the player's workers could build here: those the player knows that the
		/// terrain allows (or that work the hex's resource), less the one already built (roads count
		/// as built under railroads). With a resource, each comes as the resource's variant. A city's
		/// own hex takes none.
		/// </summary>
		public List<TerrainImprovementType> GetAvailableImprovements(Player player)
		{
			List<TerrainImprovementType> available = new List<TerrainImprovementType>();
			if (city != null)
			{
				return available;
			}
			HexWorld world = HexWorld.instance;
			TerrainResources terrain = world.terrains.Find(t => t.biome == biome);
			Resource resource = resourceType != ResourceTypeEnum.None ? world.GetResourceFromResourceType(resourceType) : null;
			for (int i = 0; i < player.terrainImprovements.Count; i++)
			{
				TerrainImprovementTypeEnum type = player.terrainImprovements[i].type;
				bool allowed = (terrain != null && terrain.improvements.Contains(type))
					|| (resource != null && resource.improvements.Exists(r => r.improvement == type));
				if (!allowed || IsBuilt(type) || available.Exists(a => a.type == type))
				{
					continue;
				}
				available.Add(resource != null ? world.GetTerrainImprovementTypeWithResource(type, resourceType) : player.terrainImprovements[i]);
			}
			return available;
		}

		private bool IsBuilt(TerrainImprovementTypeEnum type)
		{
			if (type == TerrainImprovementTypeEnum.Roads)
			{
				return urbanImprovement != null && (urbanImprovement.type == UrbanImprovementTypeEnum.Roads || urbanImprovement.type == UrbanImprovementTypeEnum.Railroads);
			}
			if (type == TerrainImprovementTypeEnum.Railroads)
			{
				return urbanImprovement != null && urbanImprovement.type == UrbanImprovementTypeEnum.Railroads;
			}
			return terrainImprovement != null && terrainImprovement.type == type;
		}
	}
}
