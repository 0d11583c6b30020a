// Stand-in for Unity's MeshFilter and renderer components (Renderer, MeshRenderer, SkinnedMeshRenderer, ParticleSystemRenderer) and ShadowCastingMode; nothing is drawn.
namespace UnityEngine.Rendering
{
	/// <summary>Whether a renderer casts shadows.</summary>
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1,
		TwoSided = 2,
		ShadowsOnly = 3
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
				if (_mesh == null)
					_mesh = new Mesh();
				return _mesh;
			}
			set { _mesh = value; }
		}

		/// <summary>The mesh (null if none).</summary>
		public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; } }
	}

	/// <summary>Base of the renderers: material, shadow settings and world bounds.</summary>
	public class Renderer : Component
	{
		Material _material;
		bool _enabled = true;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;

		/// <summary>The material; a blank one stands for the material a scene's model carries when none was assigned.</summary>
		public Material sharedMaterial
		{
			get
			{
				if (_material == null)
					_material = new Material((Shader)null);
				return _material;
			}
			set { _material = value; }
		}

		/// <summary>This renderer's own copy of its material (made on first use, as in Unity).</summary>
		public Material material
		{
			get
			{
				if (!_ownMaterial)
				{
					_material = new Material(sharedMaterial);
					_ownMaterial = true;
				}
				return _material;
			}
			set { _material = value; _ownMaterial = true; }
		}

		bool _ownMaterial;

		/// <summary>The mesh whose bounds this renderer reports (null if none).</summary>
		protected virtual Mesh BoundsMesh
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				return f != null ? f.sharedMesh : null;
			}
		}

		/// <summary>World-space box around the mesh; without a mesh, a unit cube at the transform (a placeholder model).</summary>
		public Bounds bounds
		{
			get
			{
				Mesh m = BoundsMesh;
				Bounds local = m != null && m.vertexCount > 0 ? m.bounds : new Bounds(Vector3.zero, Vector3.one);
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
		/// <summary>The skinned mesh.</summary>
		public Mesh sharedMesh { get; set; }

		protected override Mesh BoundsMesh { get { return sharedMesh; } }
	}

	/// <summary>Renders a particle system's particles.</summary>
	public class ParticleSystemRenderer : Renderer
	{
		protected override Mesh BoundsMesh { get { return null; } }
	}
}
