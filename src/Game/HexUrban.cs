using System.Collections.Generic;
using DalreLor.Shared.Hex;
using UnityEngine;

namespace DalreLor.Shared.Game
{
	/// <summary>
	/// Draws one urban network (roads or railroads): it keeps the hexes that carry it and rebuilds
	/// its mesh, a strip between the centres of every two neighbouring hexes that carry it.
	/// </summary>
	public class HexUrban : MonoBehaviour
	{
		/// <summary>
		/// Width of a strip, in world units.
		/// </summary>
		public float width = 2f;

		/// <summary>
		/// Height of the strips above the ground.
		/// </summary>
		public float height = 0.5f;

		List<HexData> _hexes = new List<HexData>();

		public void AddUrban(int x, int y)
		{
			HexData hex = HexWorld.instance.GetHexData(x, y);
			if (hex != null && !_hexes.Contains(hex))
			{
				_hexes.Add(hex);
			}
			RebuildMesh();
		}

		/// <summary>
		/// Draws the given hexes again, adding those not drawn yet.
		/// </summary>
		public void UpdateUrban(List<HexData> hexes)
		{
			foreach (HexData hex in hexes)
			{
				if (!_hexes.Contains(hex))
				{
					_hexes.Add(hex);
				}
			}
			RebuildMesh();
		}

		public void RemoveUrban(HexData hex)
		{
			_hexes.Remove(hex);
			RebuildMesh();
		}

		/// <summary>
		/// Each hex gets a square at its centre, so a lone hex shows too, and one strip to each
		/// neighbour listed after it.
		/// </summary>
		void RebuildMesh()
		{
			List<Vector3> vertices = new List<Vector3>();
			List<int> triangles = new List<int>();
			for (int i = 0; i < _hexes.Count; i++)
			{
				HexData hex = _hexes[i];
				Vector3 centre = HexWorld.instance.HexToPixel3(hex.worldPosition, height);
				AddStrip(vertices, triangles, centre - Vector3.forward * width / 2, centre + Vector3.forward * width / 2);
				foreach (HexData neighbor in hex.neighbors)
				{
					if (neighbor != null && _hexes.IndexOf(neighbor) > i)
					{
						AddStrip(vertices, triangles, centre, HexWorld.instance.HexToPixel3(neighbor.worldPosition, height));
					}
				}
			}
			Mesh mesh = new Mesh();
			mesh.vertices = vertices.ToArray();
			mesh.triangles = triangles.ToArray();
			mesh.RecalculateNormals();
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter == null)
			{
				filter = gameObject.AddComponent<MeshFilter>();
			}
			filter.sharedMesh = mesh;
		}

		void AddStrip(List<Vector3> vertices, List<int> triangles, Vector3 from, Vector3 to)
		{
			Vector3 side = Vector3.Cross(to - from, Vector3.up).normalized * width / 2;
			int first = vertices.Count;
			vertices.Add(from - side);
			vertices.Add(from + side);
			vertices.Add(to - side);
			vertices.Add(to + side);
			triangles.AddRange(new int[] { first, first + 2, first + 1, first + 1, first + 2, first + 3 });
		}
	}
}
