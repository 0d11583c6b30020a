// Stands in for the copying Unity's Object.Instantiate does: a GameObject hierarchy with its components and their field values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		/// <summary>Copies the object with its children and components; references into the copied hierarchy point at the copies; the copies then awake.</summary>
		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> added = new List<Component>();
			GameObject root = CopyTree(original, null, map, added);
			root.name = original.name + "(Clone)";
			root.transform.position = original.transform.position;
			root.transform.rotation = original.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
				if (pair.Key is Component c && !(c is Transform))
					CopyFields(c, (Component)pair.Value, map);
			if (Engine.building)
				Engine.built.AddRange(added);
			else
				Engine.AwakeAll(added);
			return root;
		}

		static GameObject CopyTree(GameObject g, Transform parent, Dictionary<Object, Object> map, List<Component> added)
		{
			GameObject c = new GameObject(g.name);
			c.placeholder = g.placeholder;
			c.layer = g.layer;
			c._activeSelf = g._activeSelf;
			if (g.transform is RectTransform rt)
			{
				c.transform.BecomeRect();
				((RectTransform)c.transform).sizeDelta = rt.sizeDelta;
			}
			if (parent != null)
				c.transform.SetParent(parent, false);
			c.transform.localPosition = g.transform.localPosition;
			c.transform.localRotation = g.transform.localRotation;
			c.transform.localScale = g.transform.localScale;
			map[g] = c;
			map[g.transform] = c.transform;
			foreach (Component comp in g.components.Where(x => !(x is Transform) && !x.destroyed))
			{
				Component nc = (Component)Activator.CreateInstance(comp.GetType(), true);
				nc.gameObject = c;
				c.components.Add(nc);
				map[comp] = nc;
				added.Add(nc);
			}
			foreach (Transform child in g.transform.children.ToList())
				CopyTree(child.gameObject, c.transform, map, added);
			return c;
		}

		/// <summary>Copies an engine component's fields and a script's serialized fields; lists, arrays and data classes are copied, engine objects remapped.</summary>
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b)
				((Behaviour)to).enabled = b.enabled;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (engine || SerializedFields.IsSerialized(f))
						f.SetValue(to, Copy(f.GetValue(from), map, 0));
			}
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null)
				return null;
			if (v is Object o)
				return map.TryGetValue(o, out Object r) ? r : o;
			Type t = v.GetType();
			if (depth > 10 || t.IsValueType || v is string || v is Delegate)
				return v;
			// This stub gives the copy a new, empty event, so it drops every listener, including
			// ones set in the inspector. Unity copies those persistent listeners with the event
			// and leaves out only listeners added at run time.
			if (v is Events.UnityEventBase)
				return Activator.CreateInstance(t, true); // listeners added at run time are not copied
			if (v is Array a && t.GetArrayRank() == 1)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					na.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
					nl.Add(Copy(item, map, depth + 1));
				return nl;
			}
			if (SerializedFields.IsDataClass(t) || (t.Assembly == typeof(Object).Assembly && t.IsClass))
			{
				object clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
				for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
					foreach (FieldInfo f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(clone, Copy(f.GetValue(v), map, depth + 1));
				return clone;
			}
			return v;
		}
	}
}
