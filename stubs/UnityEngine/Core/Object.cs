// Stand-in for UnityEngine.Object: the base of everything the engine owns (objects, components, assets).
using System;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		/// <summary>Set once the object is destroyed; it then compares equal to null.</summary>
		internal bool destroyed;
		string _name;

		/// <summary>The object's name (a component answers its GameObject's name).</summary>
		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : (other == null && IsNull(this));
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		/// <summary>Copies an object: a GameObject with its children and components, a component with its GameObject, or an asset.</summary>
		public static Object Instantiate(Object original)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go)
				return Cloner.Clone(go);
			if (original is Component c)
			{
				GameObject copy = Cloner.Clone(c.gameObject);
				return copy.components[c.gameObject.components.IndexOf(c)];
			}
			Object o = (Object)original.MemberwiseClone();
			o.name = original.name + "(Clone)";
			return o;
		}

		/// <summary>Copies an object and places the copy's root at position and rotation.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Instantiate(original);
			Transform t = o is GameObject g ? g.transform : (o as Component)?.transform;
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return o;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		/// <summary>Destroys the object at the end of the current frame.</summary>
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj))
				Engine.destroyQueue.Add(obj);
		}

		/// <summary>Obsolete Unity name of Destroy.</summary>
		public static void DestroyObject(Object obj)
		{
			Destroy(obj);
		}

		/// <summary>Destroys the object at once.</summary>
		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
				return;
			if (obj is GameObject go)
				go.DestroyNow();
			else if (obj is Component c)
				c.DestroyNow();
			else
				obj.destroyed = true;
		}

		/// <summary>The first component of type T on an active object.</summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		/// <summary>Every live GameObject or component of the type on active objects.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.LiveObjects(type, false).ToArray();
		}
	}
}
