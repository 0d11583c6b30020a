using UnityEngine;

namespace DalreLor.Shared.Hex
{
	/// <summary>
	/// One island of the world: it owns the island's HexMap and shows its terrain mesh. HexWorld
	/// sets the fields below right after making the island; the map is then generated and meshed
	/// once, the first time it is needed (read, given, or at Start).
	/// </summary>
	public class HexIsland : MonoBehaviour
	{
		public HexWorld hexWorld;
		/// <summary>Corner radius of a hex.</summary>
		public float hexSize;
		/// <summary>World position of the island's lower-left corner, and its first hex in the world.</summary>
		public Vector2 offset;
		public HexPoint hexOffset;
		public uint seed;
		public uint islandSeed;
		public HexMapShapeEnum islandShape;
		public double islandFactor;
		public HexMapSizeEnum islandSize;
		/// <summary>Whether biomes are drawn at random rather than from elevation and moisture.</summary>
		public bool randiomBiome;
		/// <summary>Holds the island's terrain mesh.</summary>
		public MeshFilter _filter;

		private HexMap _hexMap;
		private bool _built;

		/// <summary>
		/// The island's map. Read first, it is made from the fields above; a map given instead (a
		/// saved island) is generated from its own seeds. Either way it is generated at once.
		/// </summary>
		public HexMap hexMap
		{
			get
			{
				Build();
				return _hexMap;
			}
			set
			{
				_hexMap = value;
				_built = false;
				Build();
			}
		}

		void Start()
		{
			Build();
		}

		/// <summary>Generates the map and puts its terrain mesh on this object, once.</summary>
		private void Build()
		{
			if (_built)
			{
				return;
			}
			if (_hexMap == null)
			{
				// Without a size there is nothing to make yet (the island prefab itself).
				if (Hex.GetNumPointsFromHexMapSize(islandSize) == 0)
				{
					return;
				}
				_hexMap = new HexMap(hexSize, offset, hexOffset, hexWorld, seed, islandSeed, islandShape, islandFactor, islandSize, this, randiomBiome);
				// Saves find maps by id, so every island needs its own; 0 is the ocean's.
				_hexMap.id = hexWorld.maps.Count + 1;
			}
			_built = true;
			if (_hexMap.width == 0)
			{
				return;
			}
			_hexMap.Generate();
			_filter = GetComponent<MeshFilter>();
			if (_filter == null)
			{
				_filter = gameObject.AddComponent<MeshFilter>();
			}
			_filter.sharedMesh = _hexMap.GenerateMapWithBeach(this);
		}
	}
}
