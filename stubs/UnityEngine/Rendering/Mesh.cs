// Stand-in for Unity's Mesh and CombineInstance: mesh data arrays with real normal, bounds and combine operations.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Triangle mesh data; the array properties return and take copies, as in Unity.</summary>
	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector3[] _normals = new Vector3[0];
		Vector4[] _tangents = new Vector4[0];
		Vector2[] _uv = new Vector2[0];
		Vector2[] _uv2 = new Vector2[0];
		Color[] _colors = new Color[0];
		int[] _triangles = new int[0];
		Bounds _bounds;

		public Mesh() { }

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		/// <summary>Vertex positions; setting them recalculates the bounds.</summary>
		public Vector3[] vertices { get { return Copy(_vertices); } set { _vertices = Copy(value); RecalculateBounds(); } }
		public Vector3[] normals { get { return Copy(_normals); } set { _normals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(_tangents); } set { _tangents = Copy(value); } }
		public Vector2[] uv { get { return Copy(_uv); } set { _uv = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(_uv2); } set { _uv2 = Copy(value); } }
		public Color[] colors { get { return Copy(_colors); } set { _colors = Copy(value); } }
		/// <summary>Vertex indices, three per triangle.</summary>
		public int[] triangles { get { return Copy(_triangles); } set { _triangles = Copy(value); } }
		public int vertexCount { get { return _vertices.Length; } }
		/// <summary>Local-space box around the vertices.</summary>
		public Bounds bounds { get { return _bounds; } }

		/// <summary>Sets bounds to the box around the vertices.</summary>
		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				_bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(_vertices[0], Vector3.zero);
			for (int i = 1; i < _vertices.Length; i++)
				b.Encapsulate(_vertices[i]);
			_bounds = b;
		}

		/// <summary>Each vertex normal is the normalized sum of the (area-weighted) normals of its triangles.</summary>
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[_vertices.Length];
			for (int t = 0; t + 2 < _triangles.Length; t += 3)
			{
				int a = _triangles[t], b = _triangles[t + 1], c = _triangles[t + 2];
				Vector3 f = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
				n[a] += f;
				n[b] += f;
				n[c] += f;
			}
			for (int i = 0; i < n.Length; i++)
				n[i] = n[i].normalized;
			_normals = n;
		}

		/// <summary>Replaces this mesh by all instances' meshes, vertices moved by each instance's matrix, as one submesh.</summary>
		public void CombineMeshes(CombineInstance[] combine)
		{
			List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
			List<Vector4> tg = new List<Vector4>();
			List<Vector2> u = new List<Vector2>(), u2 = new List<Vector2>();
			List<Color> col = new List<Color>();
			List<int> tri = new List<int>();
			bool hasN = false, hasT = false, hasU = false, hasU2 = false, hasC = false;
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null)
					continue;
				hasN |= ci.mesh._normals.Length > 0; hasT |= ci.mesh._tangents.Length > 0; hasU |= ci.mesh._uv.Length > 0;
				hasU2 |= ci.mesh._uv2.Length > 0; hasC |= ci.mesh._colors.Length > 0;
			}
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null)
					continue;
				Matrix4x4 mat = ci.transform;
				Matrix4x4 inv = mat.inverse;
				int offset = v.Count, count = m._vertices.Length;
				for (int i = 0; i < count; i++)
				{
					v.Add(mat.MultiplyPoint3x4(m._vertices[i]));
					if (hasN)
					{
						Vector3 s = i < m._normals.Length ? m._normals[i] : Vector3.zero;
						n.Add(new Vector3(inv.m00 * s.x + inv.m10 * s.y + inv.m20 * s.z, inv.m01 * s.x + inv.m11 * s.y + inv.m21 * s.z, inv.m02 * s.x + inv.m12 * s.y + inv.m22 * s.z).normalized);
					}
					if (hasT)
					{
						Vector4 t = i < m._tangents.Length ? m._tangents[i] : Vector4.zero;
						Vector3 d = mat.MultiplyVector(new Vector3(t.x, t.y, t.z)).normalized;
						tg.Add(new Vector4(d.x, d.y, d.z, t.w));
					}
					if (hasU)
						u.Add(i < m._uv.Length ? m._uv[i] : Vector2.zero);
					if (hasU2)
						u2.Add(i < m._uv2.Length ? m._uv2[i] : Vector2.zero);
					if (hasC)
						col.Add(i < m._colors.Length ? m._colors[i] : Color.white);
				}
				foreach (int index in m._triangles)
					tri.Add(index + offset);
			}
			_vertices = v.ToArray(); _normals = n.ToArray(); _tangents = tg.ToArray(); _uv = u.ToArray();
			_uv2 = u2.ToArray(); _colors = col.ToArray(); _triangles = tri.ToArray();
			RecalculateBounds();
		}
	}

	/// <summary>One mesh and its matrix for Mesh.CombineMeshes.</summary>
	public struct CombineInstance
	{
		/// <summary>The mesh to combine.</summary>
		public Mesh mesh { get; set; }
		/// <summary>Matrix applied to the mesh's vertices.</summary>
		public Matrix4x4 transform { get; set; }
	}
}
