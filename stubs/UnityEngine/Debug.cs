// Stand-in for UnityEngine.Debug (the engine is not on these machines).
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { System.Console.WriteLine(message); }
	}
}
