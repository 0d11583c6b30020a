// Stands in for what Unity's serializer restores when a scene loads: the inspector values of the components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>Fills the serialized fields a loaded scene would hold: scene components, blank placeholders, and values from the scene json.</summary>
	internal static class SerializedFields
	{
		/// <summary>Unity's nesting limit for serialized data classes.</summary>
		const int maxDepth = 10;
		static Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
		/// <summary>The components the scene table created.</summary>
		static List<Component> table = new List<Component>();
		/// <summary>The one placeholder made per project component type in this scene.</summary>
		static Dictionary<Type, Component> shared = new Dictionary<Type, Component>();
		static Queue<Component> pending = new Queue<Component>();
		static HashSet<object> visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
		/// <summary>True while a component added by hand gets the editor's defaults: references stay None.</summary>
		static bool editor;

		/// <summary>Fills every component of a freshly built scene; json maps component type names to field values.</summary>
		internal static void FillScene(List<Component> components, string json)
		{
			table = components;
			shared = new Dictionary<Type, Component>();
			visited.Clear();
			HashSet<string> used = new HashSet<string>();
			using JsonDocument doc = json == null ? null : JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			foreach (Component c in components)
				pending.Enqueue(c);
			while (pending.Count > 0)
			{
				Component c = pending.Dequeue();
				string key = c.GetType().Name;
				JsonElement values = default;
				bool has = doc != null && doc.RootElement.TryGetProperty(key, out values) && used.Add(key);
				Fill(c, has ? values : (JsonElement?)null, 0);
			}
		}

		/// <summary>What the editor's serializer gives a component added by hand: empty lists and arrays, new [Serializable] data; references stay None.</summary>
		internal static void EditorDefaults(Component c)
		{
			editor = true;
			try
			{
				Fill(c, null, 0);
			}
			finally
			{
				editor = false;
			}
		}

		/// <summary>Forgets the scene's table and shared placeholders.</summary>
		internal static void Clear()
		{
			table = new List<Component>();
			shared = new Dictionary<Type, Component>();
			pending.Clear();
			visited.Clear();
		}

		/// <summary>Adds a component to a placeholder and fills it (and what it brings) before it awakes.</summary>
		internal static Component AddFilled(GameObject go, Type type)
		{
			bool wasBuilding = Engine.building;
			List<Component> outer = Engine.built;
			Engine.building = true;
			Engine.built = new List<Component>();
			Component c;
			try
			{
				c = go.AddComponent(type);
				pending.Enqueue(c);
				while (pending.Count > 0)
					Fill(pending.Dequeue(), null, 0);
			}
			finally
			{
				Engine.building = wasBuilding;
			}
			List<Component> added = Engine.built;
			Engine.built = outer;
			if (wasBuilding)
				outer.AddRange(added);
			else
				Engine.AwakeAll(added);
			return c;
		}

		/// <summary>Whether Unity serializes the field: public or [SerializeField], not static, readonly, const or [NonSerialized].</summary>
		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		}

		/// <summary>The serialized fields of a type, its own and inherited (up to the engine's base classes).</summary>
		internal static FieldInfo[] Fields(Type type)
		{
			if (cache.TryGetValue(type, out FieldInfo[] fields))
				return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(IsSerialized));
			return cache[type] = list.ToArray();
		}

		/// <summary>A [Serializable] class of the game's own (not an engine object, delegate or System type).</summary>
		internal static bool IsDataClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		/// <summary>The element type of a T[] or List&lt;T&gt;, else null.</summary>
		internal static Type ElementType(Type t)
		{
			if (t.IsArray && t.GetArrayRank() == 1)
				return t.GetElementType();
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		}

		static bool IsElement(Type e)
		{
			return typeof(Object).IsAssignableFrom(e) || IsDataClass(e) || e.IsPrimitive || e.IsEnum || e == typeof(string) || (e.IsValueType && (e.Namespace == "UnityEngine" || e.IsDefined(typeof(SerializableAttribute), false)));
		}

		/// <summary>Fills the target's serialized fields: json values first, then the defaults for those still null.</summary>
		static void Fill(object target, JsonElement? json, int depth)
		{
			if (json.HasValue)
				foreach (JsonProperty p in json.Value.EnumerateObject())
					if (!Fields(target.GetType()).Any(f => f.Name == p.Name))
						Debug.LogWarning("Scene data: " + target.GetType().Name + " has no serialized field '" + p.Name + "'");
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				object v = f.GetValue(target);
				if (json.HasValue && json.Value.TryGetProperty(f.Name, out JsonElement j))
					f.SetValue(target, FromJson(j, f.FieldType, v, depth));
				else
				{
					object nv = Default(f.FieldType, f.Name, v, depth);
					if (!ReferenceEquals(nv, v))
						f.SetValue(target, nv);
				}
			}
		}

		/// <summary>A new data instance, as Unity's serializer makes one: through its parameterless constructor, else uninitialized.</summary>
		static object NewData(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		/// <summary>What a field holds after loading when the json says nothing about it.</summary>
		static object Default(Type t, string name, object v, int depth)
		{
			if (v == null)
			{
				if (editor && typeof(Object).IsAssignableFrom(t))
					return null;
				if (typeof(Component).IsAssignableFrom(t))
					return FindComponent(t, name);
				if (t == typeof(GameObject))
					return NewPlaceholder(name);
				if (typeof(Object).IsAssignableFrom(t))
					return NewAsset(t, name);
				Type e = ElementType(t);
				if (e != null && IsElement(e))
					return t.IsArray ? Array.CreateInstance(e, 0) : Activator.CreateInstance(t);
				if (IsDataClass(t) && depth < maxDepth)
				{
					object inst = NewData(t);
					visited.Add(inst);
					Fill(inst, null, depth + 1);
					return inst;
				}
				return null;
			}
			if (depth < maxDepth && IsDataClass(v.GetType()) && visited.Add(v))
				Fill(v, null, depth + 1);
			else if (v is IList list && ElementType(t) is Type et && IsDataClass(et))
				foreach (object item in list)
					if (item != null && depth < maxDepth && visited.Add(item))
						Fill(item, null, depth + 1);
			return v;
		}

		/// <summary>A component for a field: one the scene table made (not for UI widgets), else the scene's shared placeholder of a project type, else a new placeholder.</summary>
		static Component FindComponent(Type t, string name)
		{
			if (t == typeof(Transform) || t == typeof(RectTransform))
				return NewPlaceholder(name).transform;
			// UI widgets (Text, Button, Slider...) are each the inspector's own object, never another one of the scene.
			Component c = t.Namespace == "UnityEngine.UI" ? null : table.FirstOrDefault(x => !x.destroyed && t.IsInstanceOfType(x));
			if (c != null)
				return c;
			bool project = t.Assembly != typeof(Object).Assembly;
			if (project && shared.TryGetValue(t, out c) && !c.destroyed)
				return c;
			if (t.IsAbstract)
				return null;
			c = NewPlaceholder(name).AddComponent(t);
			if (project)
				shared[t] = c;
			pending.Enqueue(c);
			return c;
		}

		/// <summary>A blank GameObject standing for a prefab or panel the scene would hold.</summary>
		static GameObject NewPlaceholder(string name)
		{
			GameObject go = new GameObject(name);
			go.placeholder = true;
			go.transform.BecomeRect();
			return go;
		}

		/// <summary>A blank asset (sprite, material, clip...) named after the field, or null when the type cannot be made.</summary>
		static Object NewAsset(Type t, string name)
		{
			if (t.IsAbstract)
				return null;
			try
			{
				Object o = (Object)Activator.CreateInstance(t, true);
				o.name = name;
				return o;
			}
			catch (MissingMethodException)
			{
				return null;
			}
		}

		/// <summary>A json value converted to the field's type; objects fill the existing value (or a new one) field by field.</summary>
		static object FromJson(JsonElement e, Type t, object existing, int depth)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Null:
					return t.IsValueType ? Activator.CreateInstance(t) : null;
				case JsonValueKind.String:
					if (t.IsEnum)
						return Enum.Parse(t, e.GetString(), true);
					if (t == typeof(GameObject))
						return GameObject.Find(e.GetString()); // a reference to a scene object, by its name
					return t == typeof(string) || t == typeof(object) ? e.GetString() : Convert.ChangeType(e.GetString(), t, CultureInfo.InvariantCulture);
				case JsonValueKind.Number:
					if (t.IsEnum)
						return Enum.ToObject(t, e.GetInt64());
					return t == typeof(string) ? e.GetRawText() : Convert.ChangeType(e.GetDecimal(), t, CultureInfo.InvariantCulture);
				case JsonValueKind.True:
				case JsonValueKind.False:
					return e.GetBoolean();
				case JsonValueKind.Array:
					Type et = ElementType(t);
					if (et == null)
						return existing;
					List<object> items = e.EnumerateArray().Select(x => FromJson(x, et, null, depth + 1)).ToList();
					if (t.IsArray)
					{
						Array a = Array.CreateInstance(et, items.Count);
						for (int i = 0; i < items.Count; i++)
							a.SetValue(items[i], i);
						return a;
					}
					IList list = (IList)Activator.CreateInstance(t);
					foreach (object item in items)
						list.Add(item);
					return list;
				case JsonValueKind.Object:
					if (typeof(Object).IsAssignableFrom(t))
						return existing;
					object target = existing ?? NewData(t);
					if (!t.IsValueType)
						visited.Add(target);
					Fill(target, e, depth + 1);
					return target;
			}
			return existing;
		}
	}
}
