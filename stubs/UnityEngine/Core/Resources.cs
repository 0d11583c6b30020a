// Stand-in for UnityEngine.Resources and TextAsset: assets are the files under Application.dataPath/Resources, read as text.
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>A text file asset; its name is the file name without extension.</summary>
	public class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; }

		public override string ToString()
		{
			return text;
		}
	}

	public static class Resources
	{
		static string Root
		{
			get { return Path.Combine(Application.dataPath, "Resources"); }
		}

		static TextAsset Read(string file)
		{
			return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
		}

		/// <summary>The asset at the path (without extension) under Resources, or null.</summary>
		public static Object Load(string path)
		{
			string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir))
				return null;
			string file = Directory.GetFiles(dir).OrderBy(f => f).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
			return file == null ? null : Read(file);
		}

		/// <summary>Every asset in the folder under Resources.</summary>
		public static Object[] LoadAll(string path)
		{
			string dir = Path.Combine(Root, path);
			return Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f).Select(f => (Object)Read(f)).ToArray() : new Object[0];
		}

		/// <summary>Every live object of type T, active or not.</summary>
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return Engine.LiveObjects(typeof(T), true).Cast<T>().ToArray();
		}

		/// <summary>Frees unused assets (nothing to free here); the operation is done at once.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true };
		}
	}
}
