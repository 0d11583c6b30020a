// Stands in for the UnityMainThreadDispatcher script: a queue of actions that run on the main thread.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets other threads hand actions to the main thread; they run in the next frame's Update.
/// </summary>
public class UnityMainThreadDispatcher : MonoBehaviour
{
	private static UnityMainThreadDispatcher _instance;
	private readonly Queue<Action> _queue = new Queue<Action>();

	/// <summary>
	/// The dispatcher of the scene; its GameObject is created when there is none.
	/// </summary>
	public static UnityMainThreadDispatcher Instance()
	{
		if (_instance == null)
		{
			_instance = new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
		}
		return _instance;
	}

	public void Enqueue(Action action)
	{
		lock (_queue)
		{
			_queue.Enqueue(action);
		}
	}

	void Update()
	{
		// The actions are taken out first, so one that enqueues another runs it on the next frame.
		Action[] actions;
		lock (_queue)
		{
			actions = _queue.ToArray();
			_queue.Clear();
		}
		for (int i = 0; i < actions.Length; i++)
		{
			actions[i]();
		}
	}
}
