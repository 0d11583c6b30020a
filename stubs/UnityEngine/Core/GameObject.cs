// Stand-in for UnityEngine.GameObject: a named, activatable holder of components with a place in the Transform hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		/// <summary>The components in the order they were added; the Transform comes first.</summary>
		internal List<Component> components = new List<Component>();
		/// <summary>Marks a blank object made for a serialized field (a prefab or panel the scene would hold).</summary>
		internal bool placeholder;
		internal bool _activeSelf = true;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			this.components.Add(transform);
			Engine.gameObjects.Add(this);
			foreach (Type t in components)
				AddComponent(t);
		}

		/// <summary>The object's Transform (a RectTransform on UI objects).</summary>
		public Transform transform { get; internal set; }

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>The layer the object is in.</summary>
		public int layer { get; set; }

		/// <summary>Whether the object itself is set active.</summary>
		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		/// <summary>Whether the object and all its parents are active.</summary>
		public bool activeInHierarchy
		{
			get { return _activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>Activates or deactivates the object; components awake when their object first becomes active.</summary>
		public void SetActive(bool value)
		{
			_activeSelf = value;
			if (value && activeInHierarchy)
				Engine.AwakeAll(GetComponentsInChildren<Component>(false));
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Adds a component; it awakes at once (after the build during a scene build) and starts before its first Update.</summary>
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform))
				return transform;
			bool rect = type == typeof(RectTransform) || IsUI(type);
			if (rect && !(transform is RectTransform))
				transform.BecomeRect();
			if (type == typeof(RectTransform))
				return transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (Engine.building)
				Engine.built.Add(c);
			else if (activeInHierarchy)
				Engine.AwakeAll(new[] { c });
			return c;
		}

		static bool IsUI(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
				if (t.Namespace == "UnityEngine.UI" || t.Namespace == "UnityEngine.EventSystems")
					return true;
			return false;
		}

		/// <summary>The first component of type T; a placeholder answers with a new one, as its prefab would carry it.</summary>
		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			Component c = components.FirstOrDefault(x => type.IsInstanceOfType(x) && !x.destroyed);
			if (c == null && placeholder)
				c = AddPlaceholderComponent(type);
			return c;
		}

		/// <summary>Adds and fills the component a placeholder is asked for, when it can be made.</summary>
		internal Component AddPlaceholderComponent(Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
				return null;
			return SerializedFields.AddFilled(this, type);
		}

		public T[] GetComponents<T>()
		{
			return components.Where(x => x is T && !x.destroyed).Cast<T>().ToArray();
		}

		/// <summary>The first component of type T on the object or its (active) children.</summary>
		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T found = GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
			if (found == null && placeholder)
				found = (T)(object)AddPlaceholderComponent(typeof(T));
			return found;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		/// <summary>The components of type T on the object and its children, depth first.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}

		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			list.AddRange(components.Where(x => x is T && !x.destroyed).Cast<T>());
			foreach (Transform child in transform.children.ToList())
				child.gameObject.Collect(list, includeInactive);
		}

		/// <summary>Calls the method of that name on every MonoBehaviour of the object.</summary>
		public void SendMessage(string methodName)
		{
			bool received = false;
			foreach (Component c in components.ToList())
			{
				if (!(c is MonoBehaviour))
					continue;
				MethodInfo m = Engine.FindMethod(c.GetType(), methodName);
				if (m == null)
					continue;
				received = true;
				try
				{
					m.Invoke(c, null);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>The active object of that name, or null.</summary>
		public static GameObject Find(string name)
		{
			return Engine.gameObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		/// <summary>Destroys the object, its children and components now (the engine drops it from its list at the end of the frame).</summary>
		internal void DestroyNow()
		{
			if (destroyed)
				return;
			foreach (Transform child in transform.children.ToList())
				child.gameObject.DestroyNow();
			// Detached first: a destroyed transform compares equal to null, and SetParent would take it for its new parent.
			transform.SetParent(null, false);
			foreach (Component c in components.ToList())
				c.destroyed = true;
			destroyed = true;
		}
	}
}
