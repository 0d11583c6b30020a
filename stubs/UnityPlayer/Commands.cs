// Stands in for the device and the user at the Unity player: frames, clicks, touches, keys and the values the screen would show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityPlayer
{
	/// <summary>
	/// Runs one command line and answers it: frames, call, click, set, get, tap, drag, pinch, key, add, quit.
	/// </summary>
	public static class Commands
	{
		const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		/// <summary>Runs the command and returns its answer line (ok, a value, or "error: ...").</summary>
		public static string Run(string line)
		{
			List<string> args = Regex.Matches(line.Trim(), "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToList();
			if (args.Count == 0)
				return "";
			try
			{
				switch (args[0])
				{
					case "frames":
						Engine.RunFrames(int.Parse(args[1]));
						return "ok";
					case "call":
						return Call(args[1], args.Skip(2).ToList());
					case "click":
						object target = Resolve(args[1]);
						Button button = target as Button ?? (target as GameObject ?? (target as Component)?.gameObject)?.GetComponent<Button>();
						if (button == null)
							return "error: no Button at " + args[1];
						button.onClick.Invoke();
						return "ok";
					case "set":
						string value = Regex.Match(line.Trim(), "^\\S+\\s+\\S+\\s?(.*)$").Groups[1].Value.Trim('"');
						return Set(args[1], value);
					case "get":
						return Format(Resolve(args[1]), true);
					case "tap":
						Vector2 at = new Vector2(Number(args[1]), Number(args[2]));
						int taps = args.Count > 3 ? int.Parse(args[3]) : 1;
						Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began, tapCount = taps });
						Engine.RunFrame();
						Input.SetTouches(new Touch { position = at, phase = TouchPhase.Ended, tapCount = taps });
						Engine.RunFrame();
						return "ok";
					case "drag":
						// One finger put down at the first point, moved to the second, lifted there.
						Vector2 from = new Vector2(Number(args[1]), Number(args[2])), to = new Vector2(Number(args[3]), Number(args[4]));
						Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began, tapCount = 1 });
						Engine.RunFrame();
						Input.SetTouches(new Touch { position = to, phase = TouchPhase.Moved, tapCount = 1, deltaPosition = to - from });
						Engine.RunFrame();
						Input.SetTouches(new Touch { position = to, phase = TouchPhase.Ended, tapCount = 1 });
						Engine.RunFrame();
						return "ok";
					case "pinch":
						EasyTouch.RaisePinch(Number(args[1]));
						Engine.RunFrame();
						return "ok";
					case "key":
						Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), args[1], true));
						Engine.RunFrame();
						return "ok";
					case "add":
						Type type = FindType(args[2]);
						if (type == null || !typeof(Component).IsAssignableFrom(type))
							return "error: no component type " + args[2];
						// As Add Component in the editor: onto the object of that name (a new one if none).
						Engine.AddComponentInEditor(FindObject(args[1]) ?? new GameObject(args[1]), type);
						return "ok";
					case "quit":
						return "bye";
					default:
						return "error: unknown command " + args[0];
				}
			}
			catch (Exception e)
			{
				if (e is TargetInvocationException && e.InnerException != null)
					e = e.InnerException;
				// The first frame in the game's scripts tells where a command went wrong.
				string[] frames = (e.StackTrace ?? "").Split('\n').Select(l => l.Trim()).ToArray();
				string at = frames.FirstOrDefault(l => l.Contains("/src/")) ?? frames.FirstOrDefault(l => !l.StartsWith("at System."));
				return "error: " + e.GetType().Name + ": " + e.Message + (at != null ? " " + at : "");
			}
		}

		/// <summary>Calls the public method of that name whose parameter count matches, with the arguments converted to its parameter types.</summary>
		static string Call(string path, List<string> args)
		{
			int dot = path.LastIndexOf('.');
			object target = Resolve(path.Substring(0, dot));
			string name = path.Substring(dot + 1);
			Type type = target as Type ?? target.GetType();
			BindingFlags flags = BindingFlags.Public | (target is Type ? BindingFlags.Static : BindingFlags.Instance | BindingFlags.Static);
			foreach (MethodInfo m in type.GetMethods(flags).Where(m => m.Name == name && m.GetParameters().Length == args.Count))
			{
				object[] values;
				try
				{
					values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
				}
				catch (Exception)
				{
					continue;
				}
				object result = m.Invoke(m.IsStatic ? null : target, values);
				return m.ReturnType == typeof(void) ? "ok" : Format(result, false);
			}
			return "error: no method " + name + " with " + args.Count + " arguments on " + type.Name;
		}

		/// <summary>Writes a field or property at the end of the path.</summary>
		static string Set(string path, string value)
		{
			int dot = path.LastIndexOf('.');
			object target = Resolve(path.Substring(0, dot));
			string name = path.Substring(dot + 1);
			Type type = target as Type ?? target.GetType();
			object owner = target is Type ? null : target;
			FieldInfo f = FindField(type, name);
			if (f != null)
				f.SetValue(owner, Convert(value, f.FieldType));
			else
			{
				PropertyInfo p = FindProperty(type, name);
				if (p == null)
					return "error: no member " + name + " on " + type.Name;
				p.SetValue(owner, Convert(value, p.PropertyType));
			}
			return "ok";
		}

		/// <summary>
		/// Follows a path: "Type.member…" (the first component of that type, or a static class), or "ObjectName/Type.member…";
		/// members are fields, properties, list indexes ("players.0" or "players[0]") or a component of an object by type name.
		/// </summary>
		static object Resolve(string path)
		{
			string[] parts = path.Replace("[", ".").Replace("]", "").Split('.');
			object current;
			int slash = parts[0].IndexOf('/');
			if (slash >= 0)
			{
				GameObject go = FindObject(parts[0].Substring(0, slash));
				if (go == null)
					throw new ArgumentException("no object " + parts[0].Substring(0, slash));
				current = slash == parts[0].Length - 1 ? go : ComponentOf(go, parts[0].Substring(slash + 1));
			}
			else
				current = AllObjects().SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(c => IsNamed(c.GetType(), parts[0]))
					?? (object)FindObject(parts[0]) ?? FindType(parts[0]);
			if (current == null)
				throw new ArgumentException("nothing named " + parts[0]);
			for (int i = 1; i < parts.Length; i++)
				current = Member(current, parts[i]);
			return current;
		}

		static object Member(object current, string name)
		{
			if (current == null)
				throw new NullReferenceException("null before ." + name);
			if (current is IList list && int.TryParse(name, out int index))
				return list[index];
			Type type = current as Type ?? current.GetType();
			object owner = current is Type ? null : current;
			FieldInfo f = FindField(type, name);
			if (f != null)
				return f.GetValue(owner);
			PropertyInfo p = FindProperty(type, name);
			if (p != null)
				return p.GetValue(owner);
			GameObject go = current as GameObject ?? (current as Component)?.gameObject;
			Component c = go != null ? ComponentOf(go, name) : null;
			if (c != null)
				return c;
			throw new ArgumentException("no member " + name + " on " + type.Name);
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
				if (f != null)
					return f;
			}
			return null;
		}

		static PropertyInfo FindProperty(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				PropertyInfo p = t.GetProperties(Members | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetIndexParameters().Length == 0);
				if (p != null)
					return p;
			}
			return null;
		}

		/// <summary>Every loaded GameObject, active ones first.</summary>
		static IEnumerable<GameObject> AllObjects()
		{
			GameObject[] all = Resources.FindObjectsOfTypeAll<GameObject>();
			return all.Where(g => g.activeInHierarchy).Concat(all.Where(g => !g.activeInHierarchy));
		}

		static GameObject FindObject(string name)
		{
			return AllObjects().FirstOrDefault(g => g.name == name);
		}

		static Component ComponentOf(GameObject go, string typeName)
		{
			return go.GetComponents<Component>().FirstOrDefault(c => IsNamed(c.GetType(), typeName));
		}

		/// <summary>Whether the type or one of its bases has that name.</summary>
		static bool IsNamed(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
				if (t.Name == name || t.FullName == name)
					return true;
			return false;
		}

		/// <summary>A type by name among the loaded assemblies (the game's scripts, the engine stand-in).</summary>
		static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
			{
				try { return a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
			}).FirstOrDefault(t => t.Name == name || t.FullName == name);
		}

		static float Number(string text)
		{
			return float.Parse(text, CultureInfo.InvariantCulture);
		}

		/// <summary>Converts a command argument to a parameter or member type: numbers, text, booleans, enums by name, vectors "x,y[,z]", a pointer event at "x,y", objects by name, "@PATH" for a live value, lists and data as json.</summary>
		static object Convert(string text, Type type)
		{
			if (type == typeof(string))
				return text;
			if (text == "null" && !type.IsValueType)
				return null;
			// "@PATH": a live value, as the editor lets one drag a scene object into a debug call.
			if (text.StartsWith("@"))
			{
				object value = Resolve(text.Substring(1));
				return type.IsInstanceOfType(value) ? value : throw new ArgumentException(text + " is no " + type.Name);
			}
			if (type.IsEnum)
				return Enum.Parse(type, text, true);
			if (type == typeof(Vector2) || type == typeof(Vector3))
			{
				float[] v = text.Split(',').Select(Number).ToArray();
				return type == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
			}
			if (type == typeof(BaseEventData) || type == typeof(PointerEventData))
				return new PointerEventData(EventSystem.current) { position = (Vector2)Convert(text, typeof(Vector2)) };
			if ((text.StartsWith("[") || text.StartsWith("{")) && !typeof(UnityEngine.Object).IsAssignableFrom(type))
				return JsonSerializer.Deserialize(text, type, new JsonSerializerOptions { IncludeFields = true });
			if (type == typeof(GameObject))
				return FindObject(text) ?? throw new ArgumentException("no object " + text);
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = FindObject(text) ?? throw new ArgumentException("no object " + text);
				return go.GetComponent(type) ?? throw new ArgumentException("no " + type.Name + " on " + text);
			}
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		/// <summary>A value as the screen would show it; a list shows its Count and (at the top level) its items.</summary>
		static string Format(object value, bool items)
		{
			switch (value)
			{
				case null:
					return "null";
				case string s:
					return s;
				case IFormattable f when value.GetType().IsPrimitive || value is decimal:
					return f.ToString(null, CultureInfo.InvariantCulture);
				case UnityEngine.Object o:
					return o == null ? "null (destroyed)" : o.name + " (" + o.GetType().Name + ")";
				case IList list:
					return "Count " + list.Count + (items ? ": [" + string.Join(", ", list.Cast<object>().Select(x => Format(x, false))) + "]" : "");
			}
			Type type = value.GetType();
			object name = type.GetField("name")?.GetValue(value) ?? type.GetProperty("name")?.GetValue(value);
			if (name != null && value.ToString() == type.FullName)
				return type.Name + " " + name;
			return value.ToString();
		}
	}
}
