/*
 * Builds a bare HexWorld holding only the fields that island generation reads, sets up one small
 * radial island the way AddIsland does, and checks the generated map cell by cell. The checks
 * cover the 12 x 12 grid, the world positions shifted by the island's offset, and the biomes
 * copied from the generator's centres. They also cover the ocean ring, the six-hex neighbours and
 * the coast flags.
 */
using System.Collections.Generic;
using System.Linq;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Map generation: an island made the way HexWorld.AddIsland makes one.</summary>
	public class MapGenerationTests
	{
		[Fact]
		public void SmallIslandHasOceanRimCoastsAndHexNeighbours()
		{
			Engine.Reset();
			HexWorld world = new GameObject("HexWorld").AddComponent<HexWorld>();
			world.worldParam = new HexWorldParam();
			world.worldParam.resourcesAmount = 0;
			world.maps = new List<HexMap>();
			world.tessellationLevel = 2;
			world.mountainHeight = world.hillHeight = new Texture2D(16, 16);
			world.mountainObject = new GameObject("Mountain", typeof(MeshFilter), typeof(MeshRenderer));
			world.forestObject = new GameObject("Forest", typeof(MeshFilter), typeof(MeshRenderer), typeof(TreeCreator));
			world.jungleObject = new GameObject("Jungle", typeof(MeshFilter), typeof(MeshRenderer), typeof(TreeCreator));
			world.islandPrefab = new GameObject("IslandPrefab", typeof(MeshFilter), typeof(MeshRenderer));
			world.forests = world.jungles = new Texture2D[0];

			// As AddIsland does: the island's fields are set, then HexWorld reads its map.
			HexIsland island = new GameObject("Island", typeof(MeshFilter), typeof(MeshRenderer), typeof(HexIsland)).GetComponent<HexIsland>();
			island.hexWorld = world;
			island.hexSize = 20;
			// An x offset of 12 moves every hex 12 columns right, so grid cell (3, 5) must report
			// world position (15, 5), as the loop checks.
			island.hexOffset = new HexPoint(12, 0);
			island.seed = 4242;
			island.islandSeed = 77;
			island.islandShape = HexMapShapeEnum.Radial;
			island.islandFactor = 1.07;
			island.islandSize = HexMapSizeEnum.Small;
			HexMap map = island.hexMap;

			// The Small size gives a 12-hex width here, which bounds both loops.
			Assert.Equal(12, map.width);
			Assert.True(island._filter.sharedMesh.vertexCount > 0);
			Center[,] grid = map.centersCoord;
			int land = 0;
			for (int y = 0; y < 12; y++)
			{
				for (int x = 0; x < 12; x++)
				{
					Center c = grid[x, y];
					HexData hex = map.ptHexes[x, y];
					Assert.Equal(new HexPoint(x + 12, y), hex.worldPosition);
					Assert.Equal(c.biome, hex.biome);
					bool water = c.biome == BiomeEnum.Ocean || c.biome == BiomeEnum.Lake;
					// Rim cells must be ocean and then skip the other checks, because some of
					// their six neighbours would fall outside the 12 x 12 grid and indexing it
					// would fail.
					if (x == 0 || y == 0 || x == 11 || y == 11)
					{
						Assert.Equal(BiomeEnum.Ocean, c.biome);
						continue;
					}
					land += water ? 0 : 1;
					// The generator's Voronoi neighbours are exactly the hex's six neighbours.
					List<Center> around = c.GetNeighborsHex().Select(p => grid[p.x, p.y]).ToList();
					// Both lists are sorted by index first, so the comparison ignores the order in
					// which the generator stored the neighbours.
					Assert.Equal(around.OrderBy(n => n.index), c.neighbors.OrderBy(n => n.index));
					// A water hex has a coast on each side facing land, and a beach is drawn along it.
					bool anyCoast = false;
					for (int dir = 0; dir < 6; dir++)
					{
						// A land hex never has a coast here, because facesLand needs the hex
						// itself to be water; Ocean and Lake both count as water.
						bool facesLand = water && around[dir].biome != BiomeEnum.Ocean && around[dir].biome != BiomeEnum.Lake;
						Assert.Equal(facesLand, c.isCoast[dir]);
						anyCoast |= facesLand;
					}
					Assert.Equal(anyCoast, hex.hasCoast);
				}
			}
			// More than 10 of the 100 inner cells must be land, so an all-water island fails.
			Assert.True(land > 10);
			Assert.NotEmpty(map.lstBorders);
		}
	}
}
