// Stand-in for UnityEngine.Camera and Ray: a pinhole camera from the camera's transform, vertical field of view and the Screen size.
using System;
using System.Linq;

namespace UnityEngine
{
	/// <summary>A half-line from origin along a unit direction.</summary>
	public struct Ray
	{
		Vector3 _direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			float n = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y + direction.z * direction.z);
			_direction = n == 0 ? direction : new Vector3(direction.x / n, direction.y / n, direction.z / n);
		}

		public Vector3 origin { get; set; }

		public Vector3 direction
		{
			get { return _direction; }
		}
	}

	public class Camera : Behaviour
	{
		/// <summary>Vertical field of view in degrees.</summary>
		public float fieldOfView { get; } = 60f;

		/// <summary>The first enabled camera on an active object.</summary>
		public static Camera main
		{
			get { return Engine.LiveObjects(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled); }
		}

		float TanHalf
		{
			get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); }
		}

		/// <summary>The ray from the camera through a screen pixel.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float aspect = Screen.width / (float)Screen.height;
			float x = (position.x / Screen.width * 2 - 1) * TanHalf * aspect, y = (position.y / Screen.height * 2 - 1) * TanHalf;
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
		}

		/// <summary>The pixel a world point falls on; z is its depth in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Transform.Inverse(transform.rotation) * (position - transform.position);
			float aspect = Screen.width / (float)Screen.height;
			float x = l.z == 0 ? 0 : l.x / (l.z * TanHalf * aspect), y = l.z == 0 ? 0 : l.y / (l.z * TanHalf);
			return new Vector3((x + 1) / 2 * Screen.width, (y + 1) / 2 * Screen.height, l.z);
		}
	}
}
