// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode) and UnityEngine.AsyncOperation.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
	/// <summary>A scene load in progress: progress rises to 0.9, then the scene is built once activation is allowed.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;

		public float progress { get; private set; }

		public bool isDone { get; internal set; }

		/// <summary>Whether the scene may be built once loaded.</summary>
		public bool allowSceneActivation { get; set; } = true;

		/// <summary>One frame of loading.</summary>
		internal void Advance()
		{
			if (progress < 0.9f)
				progress = Math.Min(0.9f, progress + 0.3f);
			else if (allowSceneActivation)
			{
				Engine.LoadScene(sceneName);
				progress = 1f;
				isDone = true;
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0
	}

	/// <summary>A loaded scene.</summary>
	public struct Scene
	{
		internal Scene(string name)
		{
			this.name = name;
		}

		public string name { get; }
	}

	public static class SceneManager
	{
		/// <summary>Raised after a scene is built and its components awake.</summary>
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene()
		{
			return Engine.activeScene;
		}

		/// <summary>Destroys the current scene and builds the named one now.</summary>
		public static void LoadScene(string sceneName)
		{
			Engine.LoadScene(sceneName);
		}

		/// <summary>Builds the named scene over the next frames.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			op.sceneName = sceneName;
			Engine.sceneLoads.Add(op);
			return op;
		}

		internal static void RaiseSceneLoaded(Scene scene)
		{
			sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
		}

		internal static void ClearHandlers()
		{
			sceneLoaded = null;
		}
	}
}
