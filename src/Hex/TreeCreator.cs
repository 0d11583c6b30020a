using System.Collections.Generic;
using UnityEngine;

namespace DalreLor.Shared.Hex
{
	/// <summary>
	/// Sits on the forest and jungle prefabs: builds one hex's trees as a single mesh of billboards
	/// cut from a texture atlas, which the map then merges with the other hexes' trees.
	/// </summary>
	public class TreeCreator : MonoBehaviour
	{
		/// <summary>The tree pictures, and their rects in forestTexture; with shadows the last rect is the shadow's.</summary>
		public Texture2D[] forests;
		public Rect[] rects;
		public Texture2D forestTexture;
		public Texture2D shadowTexture;
		/// <summary>The hex's area in the object's space: the tree trunks stand inside it.</summary>
		public float minX, minZ, maxX, maxZ;
		public int nbTrees;
		/// <summary>Crossed quads per tree: 1 faces the camera's side, more are turned evenly about the trunk.</summary>
		public int nbBillBoards;
		/// <summary>Whether each tree gets a flat shadow quad on the ground.</summary>
		public bool createShadow;

		/// <summary>Builds the trees into this object's mesh and returns its vertex count.</summary>
		public int CreateMixedForest()
		{
			List<Vector3> vertices = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> triangles = new List<int>();
			float width = maxX - minX;
			float depth = maxZ - minZ;
			float treeHeight = width * 0.3f;

			// Without any tree picture the hex gets an empty mesh.
			for (int t = 0; t < nbTrees && forests.Length > 0; t++)
			{
				// Trunks stay in the middle band of the hex, clear of its slanted sides.
				Vector3 foot = new Vector3(minX + width * Random.Range(0.15f, 0.85f), 0, minZ + depth * Random.Range(0.3f, 0.7f));
				int kind = Random.Range(0, forests.Length);
				float treeWidth = treeHeight * forests[kind].width / Mathf.Max(1, forests[kind].height);
				for (int b = 0; b < nbBillBoards; b++)
				{
					Vector3 side = Quaternion.Euler(0, 180f * b / nbBillBoards, 0) * Vector3.right * (treeWidth * 0.5f);
					AddQuad(vertices, uvs, triangles, foot - side, foot + side, foot + side + Vector3.up * treeHeight, foot - side + Vector3.up * treeHeight, rects[kind]);
				}
				if (createShadow)
				{
					// The shadow lies just above the ground, cast towards +x and -z.
					Vector3 ground = foot + new Vector3(treeWidth * 0.3f, 0.05f, -treeWidth * 0.3f);
					Vector3 half = new Vector3(treeWidth * 0.5f, 0, 0);
					Vector3 deep = new Vector3(0, 0, treeWidth * 0.5f);
					AddQuad(vertices, uvs, triangles, ground - half - deep, ground + half - deep, ground + half + deep, ground - half + deep, rects[rects.Length - 1]);
				}
			}

			Vector3[] normals = new Vector3[vertices.Count];
			for (int i = 0; i < normals.Length; i++)
			{
				normals[i] = Vector3.up;
			}
			Mesh mesh = new Mesh();
			mesh.vertices = vertices.ToArray();
			mesh.uv = uvs.ToArray();
			mesh.normals = normals;
			mesh.triangles = triangles.ToArray();

			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter == null)
			{
				filter = gameObject.AddComponent<MeshFilter>();
			}
			filter.sharedMesh = mesh;
			MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
			if (meshRenderer != null && meshRenderer.sharedMaterial != null)
			{
				meshRenderer.sharedMaterial.mainTexture = forestTexture;
			}
			return vertices.Count;
		}

		/// <summary>Adds a two-sided quad through the corners a, b, c, d (bottom left, bottom right, top right, top left) showing rect of the atlas.</summary>
		private static void AddQuad(List<Vector3> vertices, List<Vector2> uvs, List<int> triangles, Vector3 a, Vector3 b, Vector3 c, Vector3 d, Rect rect)
		{
			int start = vertices.Count;
			vertices.Add(a);
			vertices.Add(b);
			vertices.Add(c);
			vertices.Add(d);
			uvs.Add(new Vector2(rect.xMin, rect.yMin));
			uvs.Add(new Vector2(rect.xMax, rect.yMin));
			uvs.Add(new Vector2(rect.xMax, rect.yMax));
			uvs.Add(new Vector2(rect.xMin, rect.yMax));
			triangles.AddRange(new int[] { start, start + 2, start + 1, start, start + 3, start + 2 });
			triangles.AddRange(new int[] { start, start + 1, start + 2, start, start + 2, start + 3 });
		}
	}
}
