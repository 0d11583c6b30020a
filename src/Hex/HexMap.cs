/*
 * Holds one hex map: terrain blend weights for mesh vertices, tile geometry derived from a single
 * tile size, and generator state such as seeds, random generators and the center/corner/edge
 * graph. The constructor works out the hex dimensions, calls GenerateShapePoints, seeds both
 * random generators with the same seed, sizes a square grid from the map size's point count and
 * finally calls reset. GetCenter gives bounds-checked access to centersCoord. GenerateMeshSimple
 * builds a flat grid of pointy-top hexagons, in odd rows offset by half a tile, with six or seven
 * vertices per hex.
 */
namespace DalreLor.Shared.Hex
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using DalreLor.Shared.Hex.Generator;
	using Random = DalreLor.Shared.Utils.Random;

	public partial class HexMap
	{
		/// <summary>
		/// Each terrain is a weight in one of six channels: grass, desert, tundra and marsh use the
		/// colour's r, g, b and a, while hill and mountain use the UV's x and y. Plain is zero
		/// everywhere, so it is what remains when no other weight is set.
		/// </summary>
		private Color plainColor = new Color(0f,0f,0f,0f);
		private Vector2 plainUV = new Vector2(0f,0f);

		private Color grassColor = new Color(1f,0f,0f, 0f);
		private Vector2 grassUV = new Vector2(0f,0f);

		private Color desertColor = new Color(0f,1f,0f, 0f);
		private Vector2 desertUV = new Vector2(0f,0f);

		private Color tundraColor = new Color(0f,0f,1f, 0f);
		private Vector2 tundraUV = new Vector2(0f,0f);

		private Color marshColor = new Color(0f,0f,0f, 1f);
		private Vector2 marshUV = new Vector2(0f,0f);

		private Color hillColor = new Color(0f,0f,0f, 0f);
		private Vector2 hillUV = new Vector2(1f,0f);

		private Color mountainColor = new Color(0f,0f,0f, 0f);
		private Vector2 mountainUV = new Vector2(0f,1f);

		/// <summary>
		/// The Half set puts 0.5 in the same channel as the matching full entry; plain stays all
		/// zero.
		/// </summary>
		private Color plainHalfColor = new Color(0f,0f,0f,0f);
		private Vector2 plainHalfUV = new Vector2(0f,0f);

		private Color grassHalfColor = new Color(0.5f,0f,0f, 0f);
		private Vector2 grassHalfUV = new Vector2(0f,0f);

		private Color desertHalfColor = new Color(0f,0.5f,0f, 0f);
		private Vector2 desertHalfUV = new Vector2(0f,0f);

		private Color tundraHalfColor = new Color(0f,0f,0.5f, 0f);
		private Vector2 tundraHalfUV = new Vector2(0f,0f);

		private Color marshHalfColor = new Color(0f,0f,0f, 0.5f);
		private Vector2 marshHalfUV = new Vector2(0f,0f);

		private Color hillHalfColor = new Color(0f,0f,0f, 0f);
		private Vector2 hillHalfUV = new Vector2(0.5f,0f);

		private Color mountainHalfColor = new Color(0f,0f,0f, 0f);
		private Vector2 mountainHalfUV = new Vector2(0f,0.5f);

		/// <summary>
		/// The Third set uses 0.333 in the same channel, so three such weights add up to just under
		/// one.
		/// </summary>
		private Color plainThirdColor = new Color(0f,0f,0f,0f);
		private Vector2 plainThirdUV = new Vector2(0f,0f);

		private Color grassThirdColor = new Color(0.333f,0f,0f, 0f);
		private Vector2 grassThirdUV = new Vector2(0f,0f);

		private Color desertThirdColor = new Color(0f,0.333f,0f, 0f);
		private Vector2 desertThirdUV = new Vector2(0f,0f);

		private Color tundraThirdColor = new Color(0f,0f,0.333f, 0f);
		private Vector2 tundraThirdUV = new Vector2(0f,0f);

		private Color marshThirdColor = new Color(0f,0f,0f, 0.333f);
		private Vector2 marshThirdUV = new Vector2(0f,0f);

		private Color hillThirdColor = new Color(0f,0f,0f, 0f);
		private Vector2 hillThirdUV = new Vector2(0.333f,0f);

		private Color mountainThirdColor = new Color(0f,0f,0f, 0f);
		private Vector2 mountainThirdUV = new Vector2(0f,0.333f);

		private const double _lakeThreshold = .3;
		private Guid _debugGuid = Guid.NewGuid();

		public int width;
		public int height;

		public List<HexData> lstHexes;
		public HexData[,] ptHexes;
		public HexWorld world;

		public List<List<HexData>> lstBorders;

		public bool needsMoreRandomness = true;
		public Center[,] centersCoord;
		public List<Center> centers;
		public List<Corner> corners;
		public List<GraphEdge> edges;

		public HexIsland parent;
		public float _tile_s;
		private float _tile_s_med;
		private float _tile_w;
		private float _tile_w_med;
		private float _tile_h_75;
		private float _tile_height;
		public Vector2 offset;
		public HexPoint hexOffset;
		private int _bumps;
		private double _startAngle;
		private double _dipAngle;
		private double _dipWidth;
		public uint _seed;
		public uint _islandSeed;
		private Random _random;
		private Random _randomMountain;
		public HexMapShapeEnum _shape;
		public double _islandFactor;
		private double _perlinXOffset;
		private double _perlinYOffset;
		public HexMapSizeEnum _mapSize;
		private InsideDelegate IsInside;

		public bool _randomBiome;

		public int id;

		public HexMap(float tile_size, Vector2 offset, HexPoint hexOffset, HexWorld world,
			uint seed, uint islandSeed, HexMapShapeEnum shape, 
			double islandFactor, HexMapSizeEnum mapSize, HexIsland parent, bool randomBiome) 
		{
			this.lstHexes = new List<HexData>();

			this.parent = parent;

			// For tile size s, height is 2s and width is sqrt(3)/2 of that, i.e. sqrt(3)·s. For s
			// = 1 that gives height 2, width ≈ 1.732, half width ≈ 0.866 and three-quarter height
			// 1.5.
			this._tile_s = tile_size;
			this._tile_s_med = this._tile_s * (0.5f);
			this._tile_height = this._tile_s * (2.0f);
			this._tile_w = (float)Math.Sqrt(3.0) / 2.0f * this._tile_height;
			this._tile_w_med = this._tile_w * (0.5f);
			this._tile_h_75 = this._tile_height * (0.75f);
			this.offset = offset;
			this.hexOffset = hexOffset;
			this._islandFactor = islandFactor;

			this.world = world;
			this._shape = shape;

			this._random = new Random();
			this._randomMountain = new Random ();
			this._seed = seed;
			this._islandSeed = islandSeed;

			this._randomBiome = randomBiome;

			GenerateShapePoints();

			// Both generators get the same seed here, after GenerateShapePoints has already run.
			this._random.seed = seed;
			this._randomMountain.seed = seed;

			this._mapSize = mapSize;

			int numPoints = Hex.GetNumPointsFromHexMapSize (mapSize);

			// The grid is square, with its side the truncated square root of the point count. For
			// example, 1000 points gives 31 × 31 = 961 cells, so the count is rounded down to a
			// perfect square.
			width = (int)Mathf.Sqrt (numPoints);
			height = width;

			reset ();
		}

		public HexMap()
		{
		}

		/// <summary>
		/// Returns null for any coordinate outside [0, width) × [0, height), so callers at the grid
		/// edge test for null instead of indexing the array out of range.
		/// </summary>
		private Center GetCenter(int x, int y) {
			if (x < 0 || y < 0 || x >= this.width || y >= this.height) { 
				return null; 
			}
			return this.centersCoord[x,y];
		}

		/// <summary>
		/// Builds one mesh covering xTile × zTile hexes. Every hex owns its own vertices, so
		/// neighbouring hexes share no vertices and each hex's UVs span the whole texture.
		/// </summary>
		public Mesh GenerateMeshSimple(int xTile, int zTile, HexTypeEnum type) {

			int xzSize = xTile*zTile;
			int verticesPerHex = 0;
			int trianglesPerHex = 0;

			// SixVertices uses only the six corners, drawn as 4 triangles; any other type adds a
			// center vertex and draws a 6-triangle fan. The triangle array holds indices, so it
			// needs 3 entries per triangle.
			if (type == HexTypeEnum.SixVertices) {
				verticesPerHex = 6;
				trianglesPerHex = 4;
			} else {
				verticesPerHex = 7;
				trianglesPerHex = 6;
			}

			int numTriangles = xzSize * 3 * trianglesPerHex;
			int numVertices = xzSize * verticesPerHex;

			Vector3[] vertices = new Vector3 [numVertices];
			Vector3[] normals = new Vector3 [numVertices];
			Vector2[] uv = new Vector2 [numVertices];
			int[] triangles = new int [numTriangles];

			for (var z = 0; z < zTile; z++) {
				for (var x = 0; x < xTile; x++) {
					// The hex center x is x·w + w/2, plus another w/2 on odd rows; z is row·1.5s +
					// s. With s = 1, column 0 of row 1 lands at (1.732, 2.5), and the next row is
					// 1.5 above.
					var xz = new Vector3(x * this._tile_w + (z%2)*this._tile_w_med + this._tile_w_med, 0, z * this._tile_s * (1.5f) + this._tile_s);
					// Hexes are stored row by row, so hex (x, z) starts at vertex (z·xTile +
					// x)·verticesPerHex and at triangle index (z·xTile + x)·3·trianglesPerHex.
					int indexTmp = (z*xTile)+x;
					int indexVertices = indexTmp*verticesPerHex;
					int indexTriangles = indexTmp*3*trianglesPerHex;

					// The corners run from the top point through upper-right, lower-right, bottom,
					// lower-left and upper-left. Each UV places its corner on the unit square,
					// with the top at (0.5, 1) and the side corners at heights 0.25 and 0.75.
					vertices[indexVertices] = new Vector3(xz.x, 0, xz.z+this._tile_s);
					normals [indexVertices] = Vector3.up;
					uv [indexVertices] = new Vector2 (0.5f, 1f);

					vertices[indexVertices+1] = new Vector3(xz.x+this._tile_w_med, 0, xz.z+this._tile_s_med);
					normals [indexVertices +1] = Vector3.up;
					uv [indexVertices +1] = new Vector2 (1f, 0.75f);

					vertices[indexVertices+2] = new Vector3(xz.x+this._tile_w_med, 0, xz.z-this._tile_s_med);
					normals [indexVertices +2] = Vector3.up;
					uv [indexVertices +2] = new Vector2 (1f, 0.25f);

					vertices[indexVertices+3] = new Vector3(xz.x, 0, xz.z-this._tile_s);
					normals [indexVertices +3] = Vector3.up;
					uv [indexVertices +3] = new Vector2 (0.5f, 0f);

					vertices[indexVertices+4] = new Vector3(xz.x-this._tile_w_med, 0, xz.z-this._tile_s_med);
					normals [indexVertices +4] = Vector3.up;
					uv [indexVertices +4] = new Vector2 (0f, 0.25f);

					vertices[indexVertices+5] = new Vector3(xz.x-this._tile_w_med, 0, xz.z+this._tile_s_med);
					normals [indexVertices +5] = Vector3.up;
					uv [indexVertices +5] = new Vector2 (0f, 0.75f);

					if (type == HexTypeEnum.SevenVertices) {
						// The center vertex at index 6 exists only in the seven-vertex layout and
						// maps to the middle of the texture.
						vertices[indexVertices+6] = new Vector3(xz.x, 0, xz.z);
						normals [indexVertices +6] = Vector3.up;
						uv [indexVertices +6] = new Vector2 (0.5f, 0.5f);

						// Each triangle joins two neighbouring corners with the center; the last
						// one wraps from corner 5 back to corner 0.
						triangles [indexTriangles] = indexVertices;
						triangles [indexTriangles + 1] = indexVertices + 1;
						triangles [indexTriangles + 2] = indexVertices + 6;

						triangles [indexTriangles+3] = indexVertices+1;
						triangles [indexTriangles + 4] = indexVertices + 2;
						triangles [indexTriangles + 5] = indexVertices + 6;

						triangles [indexTriangles+6] = indexVertices+2;
						triangles [indexTriangles + 7] = indexVertices + 3;
						triangles [indexTriangles + 8] = indexVertices + 6;

						triangles [indexTriangles+9] = indexVertices+3;
						triangles [indexTriangles + 10] = indexVertices + 4;
						triangles [indexTriangles + 11] = indexVertices + 6;

						triangles [indexTriangles+12] = indexVertices+4;
						triangles [indexTriangles + 13] = indexVertices + 5;
						triangles [indexTriangles + 14] = indexVertices + 6;

						triangles [indexTriangles+15] = indexVertices+5;
						triangles [indexTriangles + 16] = indexVertices;
						triangles [indexTriangles + 17] = indexVertices + 6;
					} else {
						// The four triangles 0-1-2, 2-3-0, 3-5-0 and 3-4-5 cover the hexagon
						// without a center vertex.
						triangles [indexTriangles] = indexVertices;
						triangles [indexTriangles + 1] = indexVertices + 1;
						triangles [indexTriangles + 2] = indexVertices + 2;

						triangles [indexTriangles + 3] = indexVertices + 2;
						triangles [indexTriangles + 4] = indexVertices + 3;
						triangles [indexTriangles + 5] = indexVertices;

						triangles [indexTriangles + 6] = indexVertices + 3;
						triangles [indexTriangles + 7] = indexVertices + 5;
						triangles [indexTriangles + 8] = indexVertices;

						triangles [indexTriangles + 9] = indexVertices + 3;
						triangles [indexTriangles + 10] = indexVertices + 4;
						triangles [indexTriangles + 11] = indexVertices + 5;
					}
				}
			}

			// Every normal points straight up, so the mesh is lit as a flat horizontal surface.
			Mesh mesh = new Mesh { vertices = vertices, triangles = triangles, normals = normals, uv = uv };
			return mesh;

		}
	}
}
