// Stand-in for UnityEngine.MonoBehaviour: the base of the game's scripts, with coroutines.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		/// <summary>Set once the engine has called Start.</summary>
		internal bool started;

		/// <summary>Runs the coroutine up to its first yield now, then on later frames as its yields ask.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.owner = this;
			c.stack.Push(routine);
			c.Step();
			if (!c.done)
				Engine.coroutines.Add(c);
			return c;
		}
	}
}
