// Drives the Unity stand-in in place of the Unity player: the scene table, the frame loop, Awake/Start/Update, coroutines and end-of-frame destruction.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Every live GameObject, in the order they were made.</summary>
		internal static List<GameObject> gameObjects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<AsyncOperation> sceneLoads = new List<AsyncOperation>();
		/// <summary>True while a scene is built and filled; Awake waits until the build ends.</summary>
		internal static bool building;
		/// <summary>The components added during the current build.</summary>
		internal static List<Component> built = new List<Component>();
		/// <summary>The current frame's number while a frame runs, else the next one's.</summary>
		internal static int frame;
		internal static bool inFrame;
		internal static bool endOfFramePhase;
		internal static double time;
		internal static Scene activeScene;
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Registers the builder of a scene: it creates the scene's root GameObjects and components.</summary>
		public static void AddScene(string name, Action build)
		{
			scenes[name] = build;
		}

		/// <summary>Adds a component as the editor's Add Component does: the serializer's defaults (references None) are in place before it awakes.</summary>
		public static Component AddComponentInEditor(GameObject go, Type type)
		{
			bool active = go.activeSelf;
			go.SetActive(false);
			Component c = go.AddComponent(type);
			SerializedFields.EditorDefaults(c);
			go.SetActive(active);
			return c;
		}

		/// <summary>Destroys every object and clears scene, time and input state.</summary>
		public static void Reset()
		{
			foreach (GameObject g in gameObjects.ToList())
				g.DestroyNow();
			gameObjects.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			sceneLoads.Clear();
			building = false;
			built = new List<Component>();
			frame = 0;
			inFrame = endOfFramePhase = false;
			time = 0;
			activeScene = new Scene();
			SceneManager.ClearHandlers();
			Application.ClearHandlers();
			Input.Clear();
			SerializedFields.Clear();
			Random.InitState(0);
		}

		/// <summary>Runs n frames.</summary>
		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
				RunFrame();
		}

		/// <summary>Runs one frame: scene loads, Start, Update, physics, coroutines, end of frame, destruction, then the clock advances.</summary>
		public static void RunFrame()
		{
			inFrame = true;
			endOfFramePhase = false;
			try
			{
				foreach (AsyncOperation op in sceneLoads.ToList())
					op.Advance();
				sceneLoads.RemoveAll(op => op.isDone);
				List<MonoBehaviour> behaviours = gameObjects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
				foreach (MonoBehaviour b in behaviours)
					if (b.awoken && !b.started && Runs(b))
					{
						b.started = true;
						Call(b, "Start");
					}
				foreach (MonoBehaviour b in behaviours)
					if (b.started && Runs(b))
						Call(b, "Update");
				foreach (Rigidbody r in gameObjects.ToList().SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
					if (!r.destroyed && r.gameObject.activeInHierarchy)
						r.Step(Time.deltaTime);
				foreach (Coroutine c in coroutines.ToList())
					if (c.Ready(false))
						c.Step();
				endOfFramePhase = true;
				foreach (Coroutine c in coroutines.ToList())
					if (c.Ready(true))
						c.Step();
				coroutines.RemoveAll(c => c.done);
				while (destroyQueue.Count > 0)
				{
					Object o = destroyQueue[0];
					destroyQueue.RemoveAt(0);
					Object.DestroyImmediate(o);
				}
				gameObjects.RemoveAll(g => g.destroyed);
			}
			finally
			{
				frame++;
				time += Time.deltaTime;
				inFrame = endOfFramePhase = false;
				Input.Clear();
			}
		}

		static bool Runs(Behaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		/// <summary>Calls Awake on those components that have not had it and whose object is active (after the build, during one).</summary>
		internal static void AwakeAll(IEnumerable<Component> components)
		{
			if (building)
				return;
			foreach (Component c in components.ToList())
				if (!c.awoken && !c.destroyed && c.gameObject.activeInHierarchy)
				{
					c.awoken = true;
					Call(c, "Awake");
				}
		}

		/// <summary>Calls a Unity message (a parameterless method of any access); an exception is logged as Unity logs it.</summary>
		internal static void Call(Component c, string message)
		{
			MethodInfo m = FindMethod(c.GetType(), message);
			if (m == null)
				return;
			try
			{
				m.Invoke(c, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		/// <summary>The parameterless instance method of that name on the type or its bases.</summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			methods[(type, name)] = found;
			return found;
		}

		/// <summary>The live GameObjects and components of the type.</summary>
		internal static IEnumerable<Object> LiveObjects(Type type, bool includeInactive)
		{
			foreach (GameObject g in gameObjects.ToList())
			{
				if (g.destroyed || (!includeInactive && !g.activeInHierarchy))
					continue;
				if (type.IsInstanceOfType(g))
					yield return g;
				foreach (Component c in g.components.ToList())
					if (!c.destroyed && type.IsInstanceOfType(c))
						yield return c;
			}
		}

		/// <summary>Destroys the current scene's objects and builds the named scene: builder, serialized fields, Awake, sceneLoaded.</summary>
		internal static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject g in gameObjects.ToList())
				g.DestroyNow();
			gameObjects.RemoveAll(g => g.destroyed);
			building = true;
			built = new List<Component>();
			try
			{
				build();
				activeScene = new Scene(name);
				string json = Path.Combine(Application.dataPath, "Scenes", name + ".json");
				SerializedFields.FillScene(built.ToList(), File.Exists(json) ? File.ReadAllText(json) : null);
			}
			finally
			{
				building = false;
			}
			AwakeAll(built);
			SceneManager.RaiseSceneLoaded(activeScene);
		}
	}
}
