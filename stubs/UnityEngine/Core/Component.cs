// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: the parts attached to a GameObject.
namespace UnityEngine
{
	public class Component : Object
	{
		/// <summary>Set once the engine has called Awake (or would have).</summary>
		internal bool awoken;

		/// <summary>The object this component is attached to.</summary>
		public GameObject gameObject { get; internal set; }

		/// <summary>The Transform of the component's object.</summary>
		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return gameObject.GetComponents<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return gameObject.GetComponentsInChildren<T>();
		}

		/// <summary>Removes the component from its object now (a Transform goes with its object).</summary>
		internal void DestroyNow()
		{
			if (this is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			destroyed = true;
			gameObject.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>Whether the engine updates this behaviour.</summary>
		public bool enabled { get; set; } = true;

		/// <summary>Enabled and on an active object.</summary>
		public bool isActiveAndEnabled
		{
			get { return enabled && gameObject.activeInHierarchy; }
		}
	}
}
