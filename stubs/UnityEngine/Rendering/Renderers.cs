// Stand-in for Unity's MeshFilter and renderer components (Renderer, MeshRenderer, SkinnedMeshRenderer, ParticleSystemRenderer) and ShadowCastingMode; nothing is drawn.
namespace UnityEngine.Rendering
{
	/// <summary>Whether a renderer casts shadows.</summary>
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1
	}
}

namespace UnityEngine
{
	/// <summary>Holds the mesh of its object.</summary>
	public sealed class MeshFilter : Component
	{
		Mesh _mesh;

		/// <summary>The mesh; a new empty mesh is created and assigned if there is none, as in Unity.</summary>
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null)
					_mesh = new Mesh();
				return _mesh;
			}
			set { _mesh = value; }
		}

		/// <summary>The mesh (null if none; on a placeholder object, the unit cube its model stands for).</summary>
		public Mesh sharedMesh
		{
			get
			{
				if (_mesh == null && gameObject != null && gameObject.placeholder)
					_mesh = PlaceholderCube();
				return _mesh;
			}
			set { _mesh = value; }
		}

		/// <summary>A cube of size 1 around the origin: the model of a placeholder prefab.</summary>
		internal static Mesh PlaceholderCube()
		{
			Vector3[] v = new Vector3[8];
			for (int i = 0; i < 8; i++)
				v[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
			int[] quads = { 0, 2, 3, 1, 4, 5, 7, 6, 0, 4, 6, 2, 1, 3, 7, 5, 0, 1, 5, 4, 2, 6, 7, 3 };
			int[] t = new int[36];
			for (int q = 0; q < 6; q++)
			{
				int a = quads[q * 4], b = quads[q * 4 + 1], c = quads[q * 4 + 2], d = quads[q * 4 + 3];
				new[] { a, b, c, a, c, d }.CopyTo(t, q * 6);
			}
			Mesh m = new Mesh { name = "Cube", vertices = v, triangles = t };
			m.RecalculateNormals();
			return m;
		}
	}

	/// <summary>Base of the renderers: material, shadow settings and world bounds.</summary>
	public class Renderer : Component
	{
		Material _material;

		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;

		/// <summary>The material (null if none; on a placeholder object, a blank one for the material its model carries).</summary>
		public Material sharedMaterial
		{
			get
			{
				if (_material == null && gameObject != null && gameObject.placeholder)
					_material = new Material((Shader)null);
				return _material;
			}
			set { _material = value; }
		}

		/// <summary>The mesh whose bounds this renderer reports (null if none).</summary>
		protected virtual Mesh BoundsMesh
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				return f != null ? f.sharedMesh : null;
			}
		}

		/// <summary>World-space box around the mesh (empty at the object's position without one).</summary>
		public Bounds bounds
		{
			get
			{
				Mesh m = BoundsMesh;
				if (m == null || m.vertexCount == 0)
					return new Bounds(transform.position, Vector3.zero);
				Bounds local = m.bounds;
				Matrix4x4 w = transform.localToWorldMatrix;
				Vector3 c = local.center, e = local.extents;
				Bounds b = new Bounds(w.MultiplyPoint3x4(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(w.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}
	}

	/// <summary>Renders the mesh of the object's MeshFilter.</summary>
	public class MeshRenderer : Renderer
	{
	}

	/// <summary>Renders a skinned (animated) mesh.</summary>
	public class SkinnedMeshRenderer : Renderer
	{
		Mesh _mesh;

		/// <summary>The skinned mesh (on a placeholder object, the unit cube its model stands for).</summary>
		public Mesh sharedMesh
		{
			get
			{
				if (_mesh == null && gameObject != null && gameObject.placeholder)
					_mesh = MeshFilter.PlaceholderCube();
				return _mesh;
			}
		}

		protected override Mesh BoundsMesh { get { return sharedMesh; } }
	}

	/// <summary>Renders a particle system's particles.</summary>
	public class ParticleSystemRenderer : Renderer
	{
		protected override Mesh BoundsMesh { get { return null; } }
	}
}
