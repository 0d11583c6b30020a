// Stand-in for UnityEngine.Transform and RectTransform: position, rotation and scale in a parent/child hierarchy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum Space
	{
		World = 0
	}

	public class Transform : Component, IEnumerable
	{
		internal List<Transform> children = new List<Transform>();
		Transform _parent;
		Quaternion _localRotation = new Quaternion(0, 0, 0, 1);

		internal Transform()
		{
		}

		/// <summary>Position relative to the parent.</summary>
		public Vector3 localPosition { get; set; }

		/// <summary>Scale relative to the parent.</summary>
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

		/// <summary>Rotation relative to the parent (a zero quaternion counts as none).</summary>
		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value.Normalized(); }
		}

		/// <summary>Position in world space.</summary>
		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		/// <summary>Rotation in world space.</summary>
		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { localRotation = _parent == null ? value : Inverse(_parent.rotation) * value.Normalized(); }
		}

		/// <summary>The parent; setting it keeps the world position.</summary>
		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToList().GetEnumerator();
		}

		/// <summary>The child at that name or slash-separated path, or null.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.gameObject.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		/// <summary>Moves the transform under p; with worldPositionStays the world position, rotation and scale are kept.</summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this || (p != null && p.IsUnder(this)))
				return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? new Vector3(1, 1, 1) : p.lossyScale;
				localScale = Div(scale, ps);
			}
		}

		bool IsUnder(Transform t)
		{
			for (Transform x = this; x != null; x = x._parent)
				if (x == t)
					return true;
			return false;
		}

		internal Vector3 lossyScale
		{
			get { return _parent == null ? localScale : Mul(_parent.lossyScale, localScale); }
		}

		/// <summary>Moves the transform by v along the world axes.</summary>
		public void Translate(Vector3 v, Space relativeTo)
		{
			position = position + v;
		}

		/// <summary>Turns the transform so its forward axis points at the world point.</summary>
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.x != 0 || d.y != 0 || d.z != 0)
				rotation = Quaternion.LookRotation(d);
		}

		/// <summary>A local vector in world space (scale and rotation, no translation).</summary>
		public Vector3 TransformVector(Vector3 v)
		{
			Vector3 w = _localRotation * Mul(localScale, v);
			return _parent == null ? w : _parent.TransformVector(w);
		}

		/// <summary>A local point in world space.</summary>
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 w = _localRotation * Mul(localScale, p) + localPosition;
			return _parent == null ? w : _parent.TransformPoint(w);
		}

		/// <summary>A world point in local space.</summary>
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = _parent == null ? p : _parent.InverseTransformPoint(p);
			return Div(Inverse(_localRotation) * (q - localPosition), localScale);
		}

		/// <summary>The matrix from local to world space.</summary>
		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Vector3 x = TransformVector(new Vector3(1, 0, 0)), y = TransformVector(new Vector3(0, 1, 0)), z = TransformVector(new Vector3(0, 0, 1)), t = position;
				Matrix4x4 m = new Matrix4x4();
				m.m00 = x.x; m.m01 = y.x; m.m02 = z.x; m.m03 = t.x;
				m.m10 = x.y; m.m11 = y.y; m.m12 = z.y; m.m13 = t.y;
				m.m20 = x.z; m.m21 = y.z; m.m22 = z.z; m.m23 = t.z;
				m.m33 = 1;
				return m;
			}
		}

		/// <summary>Replaces this plain Transform by a RectTransform with the same state, as UI objects carry.</summary>
		internal void BecomeRect()
		{
			RectTransform r = new RectTransform();
			r.gameObject = gameObject;
			r.localPosition = localPosition;
			r.localScale = localScale;
			r._localRotation = _localRotation;
			r._parent = _parent;
			r.children = children;
			if (_parent != null)
				_parent.children[_parent.children.IndexOf(this)] = r;
			foreach (Transform c in children)
				c._parent = r;
			gameObject.components[gameObject.components.IndexOf(this)] = r;
			gameObject.transform = r;
			destroyed = true;
		}

		/// <summary>The inverse of a unit quaternion: its conjugate.</summary>
		internal static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		static Vector3 Mul(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}
	}

	public sealed class RectTransform : Transform
	{
		internal RectTransform()
		{
		}

		/// <summary>Position of the pivot relative to the anchors (here: the local x and y).</summary>
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		/// <summary>Size of the rectangle (its anchors coincide).</summary>
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

		/// <summary>The rectangle in local space, centred on the pivot.</summary>
		public Rect rect
		{
			get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
		}

		/// <summary>Fills the four world corners: bottom-left, top-left, top-right, bottom-right.</summary>
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			float w = sizeDelta.x / 2, h = sizeDelta.y / 2;
			fourCornersArray[0] = TransformPoint(new Vector3(-w, -h, 0));
			fourCornersArray[1] = TransformPoint(new Vector3(-w, h, 0));
			fourCornersArray[2] = TransformPoint(new Vector3(w, h, 0));
			fourCornersArray[3] = TransformPoint(new Vector3(w, -h, 0));
		}
	}
}
