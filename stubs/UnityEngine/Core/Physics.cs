// Stand-in for UnityEngine physics (Physics, RaycastHit, Rigidbody, Collision): rays hit the ground plane y = 0, bodies fall under gravity.
namespace UnityEngine
{
	/// <summary>Where a ray met the ground.</summary>
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
	}

	/// <summary>Contact information passed to collision messages.</summary>
	public class Collision
	{
	}

	public static class Physics
	{
		/// <summary>The acceleration applied to rigidbodies.</summary>
		public static Vector3 gravity { get; } = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity);
		}

		/// <summary>Intersects the ray with the ground plane y = 0 when it goes down toward it within maxDistance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 o = ray.origin, d = ray.direction;
			if (d.y >= 0 || o.y < 0)
				return false;
			float t = -o.y / d.y;
			if (t > maxDistance)
				return false;
			hitInfo.point = new Vector3(o.x + d.x * t, 0, o.z + d.z * t);
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }

		/// <summary>One frame of motion.</summary>
		internal void Step(float dt)
		{
			velocity = velocity + Physics.gravity * dt;
			transform.position = transform.position + velocity * dt;
		}
	}
}
